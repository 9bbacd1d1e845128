/*
 * A square of the given size at a centre point, kept as one shape in the figure's and caller's
 * lists; measurements make it transparent as a grab area.
 */
using System.Collections.Generic;
using System.Drawing;

namespace DrawingToolsLibrary
{
    public class SquareFigure : FigureBase
    {
        public SquareFigure(Point CenterPoint, Color clr, List<IShape> listToAdd, ShapeInfo pShapeInfo, int RectSize, IContainer pContainer)
        {
            _shapes.Add(CreateFigureRectangle(CenterPoint, clr, listToAdd, pShapeInfo, RectSize, pContainer));
            listToAdd.Add(_shapes[0]);
        }

        public virtual void UpdatePosition(Point CenterPoint) { }
    }
}
