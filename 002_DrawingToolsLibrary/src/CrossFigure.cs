/*
 * A cross built from two lines that share one ShapeInfo, so a hit on either arm reports the same
 * part. Both lines start at zero length on the centre, and the constructor then calls the virtual
 * UpdatePosition with that centre, which does nothing at this level.
 */
using System.Collections.Generic;
using System.Drawing;

namespace DrawingToolsLibrary
{
    public class CrossFigure : FigureBase
    {
        IShape _crossLine1;
        IShape _crossLine2;

        public CrossFigure(Point CenterPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr, IContainer pContainer)
        {
            _crossLine1 = CreateFigureLine(CenterPoint, CenterPoint, pShapeInfo, clr, false, StaticRepository.LineWidth, pContainer);            
            _crossLine2 = CreateFigureLine(CenterPoint, CenterPoint, pShapeInfo, clr, false, StaticRepository.LineWidth, pContainer);
            _shapes.Add(_crossLine1);
            _shapes.Add(_crossLine2);

            listToAdd.Add(_shapes[0]);
            listToAdd.Add(_shapes[1]);

            UpdatePosition(CenterPoint);
        }

        public virtual void UpdatePosition(Point CenterPoint) { }
    }
}
