/*
 * Groups the shapes that make up one drawn figure and builds them through virtual factories for
 * lines, rectangles and labels, which return null at this level. Each Create helper asks its
 * factory for a shape, tags lines and rectangles with their ShapeInfo so the owning tool and
 * description travel with the shape, and adds it to the container. The derived figures'
 * constructors then record the shape in their own list and in the caller's list, and Delete undoes
 * the container part.
 */
using System.Collections.Generic;
using System.Drawing;

namespace DrawingToolsLibrary
{
    public class FigureBase : IFigureBase
    {
        private ShapeInfo _ShapeInfo;
        public ShapeInfo FigureShapeInfo
        {
            get { return _ShapeInfo; }
            set { _ShapeInfo = value; }
        }

        protected List<IShape> _shapes = new List<IShape>();

        public List<IShape> Shapes
        {
            get { return _shapes; }
        }

        /// <summary>
        /// Removes shapes from the container back to front, then empties this figure's list; the
        /// caller's lists that the constructors also filled are not touched.
        /// </summary>
        public void Delete(IContainer fromContainer)
        {
            for (int i = _shapes.Count - 1; i >= 0; i--)
            {
                fromContainer.RemoveChild(_shapes[i]);
            }
            _shapes.Clear();
        }

        public void SetVisibility(bool Visible)
        {
        }

        public virtual IShape CreateLine(Point startPoint, Point endPoint, Color clr, bool IsDash, double LineWidth)
        {
            return null;
        }

        protected IShape CreateFigureLine(Point startPoint, Point endPoint, ShapeInfo pShapeInfo, Color clr, bool IsDash, double LineWidth, IContainer pContainer)
        {
            IShape newLine = CreateLine(startPoint, endPoint, clr, IsDash, LineWidth);
            // FigureShapeInfo keeps only the last ShapeInfo passed in; a cross calls this twice
            // with the same one.
            FigureShapeInfo = pShapeInfo;
            newLine.Tag = pShapeInfo;

            pContainer.AddChild(newLine);

            return newLine;
        }

        public virtual IShape CreateRectangle(Point CenterPoint, Color clr, int RectSize)
        {
            return null;
        }

        protected IShape CreateFigureRectangle(Point CenterPoint, Color clr, List<IShape> listToAdd, ShapeInfo pShapeInfo, int RectSize, IContainer pContainer)
        {
            IShape newRectangle = CreateRectangle(CenterPoint, clr, RectSize);
            FigureShapeInfo = pShapeInfo;
            newRectangle.Tag = pShapeInfo;

            pContainer.AddChild(newRectangle);

            return newRectangle;
        }

        /// <summary>
        /// Labels get no Tag, so they carry no ShapeInfo.
        /// </summary>
        protected IShape CreateFigureLabel(Color clr, List<IShape> listToAdd, IContainer pContainer)
        {
            IShape newLabel = CreateLabel(clr);

            pContainer.AddChild(newLabel);

            return newLabel;
        }

        public virtual IShape CreateLabel(Color clr)
        {
            return null;
        }
    }
}
