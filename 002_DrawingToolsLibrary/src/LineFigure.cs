/*
 * One line as a single shape, added to the figure's list and the caller's list, such as a
 * measurement's visible or catching shapes; UpdatePosition is empty here.
 */
using System.Collections.Generic;
using System.Drawing;

namespace DrawingToolsLibrary
{
    public class LineFigure : FigureBase
    {
        public LineFigure(Point StartPoint, Point EndPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr, bool IsDash, double LineWidth, IContainer pContainer)
        {
            _shapes.Add(CreateFigureLine(StartPoint, EndPoint, pShapeInfo, clr, IsDash, LineWidth, pContainer));
            listToAdd.Add(_shapes[0]);
        }

        public virtual void UpdatePosition(Point StartPoint, Point EndPoint) { }
    }
}
