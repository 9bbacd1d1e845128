/*
 * Draws measurement figures on a PictureBox: the container is a WinFormsContainer on it, and each
 * figure makes WinFormsShapes and moves them when its points change.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DrawingToolsLibrary
{
    /// <summary>
    /// Follows the same pattern as the WPF handler, but the container wraps a PictureBox and the
    /// figures build WinFormsShape objects. A ContainerSource of any other type throws
    /// InvalidCastException in CreateContainer.
    /// </summary>
    public class WinFormsGraphicHandler : BaseGraphicHandler, IGraphicHandler
    {
        public WinFormsGraphicHandler(object ContainerSource) : base(ContainerSource) { }

        protected override void CreateContainer(object ContainerSource)
        {
            _container = new WinFormsContainer((PictureBox)ContainerSource);
        }

        public LineFigure CreateLine(Point StartPoint, Point EndPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr, bool IsDash, double LineWidth)
        {
            return new WinFormsLineFigure(StartPoint, EndPoint, listToAdd, pShapeInfo, clr, IsDash, LineWidth, _container);
        }

        public CrossFigure CreateCross(Point CenterPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr)
        {
            return new WinFormsCrossFigure(CenterPoint, listToAdd, pShapeInfo, clr, _container);
        }

        public SquareFigure CreateSquare(Point CenterPoint, Color clr, List<IShape> listToAdd, ShapeInfo pShapeInfo, int RectSize)
        {
            return new WinFormsSquareFigure(CenterPoint, clr, listToAdd, pShapeInfo, RectSize, _container);
        }

        public LabelFigure CreateLabel(Color clr, List<IShape> listToAdd)
        {
            return new WinFormsLabelFigure(clr, listToAdd, _container);
        }
    }

    public class WinFormsLineFigure : LineFigure
    {
        public WinFormsLineFigure(Point StartPoint, Point EndPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr, bool IsDash, double LineWidth, IContainer pContainer)
            : base(StartPoint, EndPoint, listToAdd, pShapeInfo, clr, IsDash, LineWidth, pContainer) { }

        public override IShape CreateLine(Point startPoint, Point endPoint, Color clr, bool IsDash, double LineWidth)
        {
            return WinFormsShape.NewLine(startPoint, endPoint, clr, IsDash, LineWidth);
        }

        /// <summary>
        /// Moves the figure's first shape in place by setting the LineShape's end points, so its
        /// mouse handlers stay attached.
        /// </summary>
        public override void UpdatePosition(Point StartPoint, Point EndPoint)
        {
            ((WinFormsShape)_shapes[0]).SetLine(StartPoint, EndPoint);
        }
    }

    /// <summary>
    /// The arms reach CROSS_SIZE pixels from the centre, one horizontal and one vertical.
    /// </summary>
    public class WinFormsCrossFigure : CrossFigure
    {
        /// <summary>
        /// The WPF cross uses this value too. The tests find crosses as horizontal lines exactly 2
        /// × CROSS_SIZE = 10 pixels long, so changing it changes what they match.
        /// </summary>
        public const int CROSS_SIZE = 5;

        public WinFormsCrossFigure(Point CenterPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr, IContainer pContainer)
            : base(CenterPoint, listToAdd, pShapeInfo, clr, pContainer) { }

        public override IShape CreateLine(Point startPoint, Point endPoint, Color clr, bool IsDash, double LineWidth)
        {
            return WinFormsShape.NewLine(startPoint, endPoint, clr, IsDash, LineWidth);
        }

        /// <summary>
        /// Centre (100, 60) gives arms from (95, 60) to (105, 60) and from (100, 55) to (100, 65).
        /// </summary>
        public override void UpdatePosition(Point CenterPoint)
        {
            ((WinFormsShape)_shapes[0]).SetLine(new Point(CenterPoint.X - CROSS_SIZE, CenterPoint.Y), new Point(CenterPoint.X + CROSS_SIZE, CenterPoint.Y));
            ((WinFormsShape)_shapes[1]).SetLine(new Point(CenterPoint.X, CenterPoint.Y - CROSS_SIZE), new Point(CenterPoint.X, CenterPoint.Y + CROSS_SIZE));
        }
    }

    public class WinFormsSquareFigure : SquareFigure
    {
        public WinFormsSquareFigure(Point CenterPoint, Color clr, List<IShape> listToAdd, ShapeInfo pShapeInfo, int RectSize, IContainer pContainer)
            : base(CenterPoint, clr, listToAdd, pShapeInfo, RectSize, pContainer) { }

        public override IShape CreateRectangle(Point CenterPoint, Color clr, int RectSize)
        {
            return WinFormsShape.NewSquare(CenterPoint, clr, RectSize);
        }

        /// <summary>
        /// SetCenter keeps the rectangle's size and moves its top-left corner to the centre less
        /// half the width and height.
        /// </summary>
        public override void UpdatePosition(Point CenterPoint)
        {
            ((WinFormsShape)_shapes[0]).SetCenter(CenterPoint);
        }
    }

    public class WinFormsLabelFigure : LabelFigure
    {
        public WinFormsLabelFigure(Color clr, List<IShape> listToAdd, IContainer pContainer)
            : base(clr, listToAdd, pContainer) { }

        /// <summary>
        /// The label gets no mouse wiring, since WinFormsShape passes handlers on only to
        /// PowerPacks shapes.
        /// </summary>
        public override IShape CreateLabel(Color clr)
        {
            return WinFormsShape.NewLabel(clr);
        }

        public override void UpdatePosition(Point CenterPoint)
        {
            // The point becomes the label's top-left Location, not its centre.
            Label label = ((WinFormsShape)_shapes[0]).WinLabel;
            label.Location = CenterPoint;
            // The label is a control of its own in the PictureBox, beside the shape container, so
            // BringToFront keeps its text above the drawn shapes after each move.
            label.BringToFront();
        }

        /// <summary>
        /// Setting the text resizes the label, because NewLabel makes it AutoSize.
        /// </summary>
        public override void UpdateText(string value)
        {
            ((WinFormsShape)_shapes[0]).WinLabel.Text = value;
        }
    }
}
