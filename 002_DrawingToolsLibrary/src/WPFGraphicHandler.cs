/*
 * Draws measurement figures on a WPF Canvas: lines, squares and text blocks are its children,
 * placed in canvas coordinates, and their mouse events reach the measurements with positions on
 * the canvas.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;

namespace DrawingToolsLibrary
{
    /// <summary>
    /// Each Create method gives the new figure the same _container that CreateContainer built from
    /// the constructor's argument, so every figure of this handler goes onto one Canvas.
    /// </summary>
    public class WPFGraphicHandler : BaseGraphicHandler, IGraphicHandler
    {
        public WPFGraphicHandler(object ContainerSource) : base(ContainerSource) { }

        /// <summary>
        /// ContainerSource must be a Canvas; any other type throws InvalidCastException here.
        /// </summary>
        protected override void CreateContainer(object ContainerSource)
        {
            _container = new WPFContainer((Canvas)ContainerSource);
        }

        public LineFigure CreateLine(Point StartPoint, Point EndPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr, bool IsDash, double LineWidth)
        {
            return new WPFLineFigure(StartPoint, EndPoint, listToAdd, pShapeInfo, clr, IsDash, LineWidth, _container);
        }

        public CrossFigure CreateCross(Point CenterPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr)
        {
            return new WPFCrossFigure(CenterPoint, listToAdd, pShapeInfo, clr, _container);
        }

        public SquareFigure CreateSquare(Point CenterPoint, Color clr, List<IShape> listToAdd, ShapeInfo pShapeInfo, int RectSize)
        {
            return new WPFSquareFigure(CenterPoint, clr, listToAdd, pShapeInfo, RectSize, _container);
        }

        public LabelFigure CreateLabel(Color clr, List<IShape> listToAdd)
        {
            return new WPFLabelFigure(clr, listToAdd, _container);
        }
    }

    /// <summary>
    /// Maps the container calls onto the Canvas children. Each call casts the IShape to WPFShape,
    /// so only shapes made by this file's figures can be passed.
    /// </summary>
    public class WPFContainer : IContainer
    {
        private Canvas _canvas;

        public WPFContainer(Canvas pCanvas)
        {
            _canvas = pCanvas;
        }

        public void AddChild(IShape child)
        {
            _canvas.Children.Add(((WPFShape)child).Element);
        }

        public void RemoveChild(IShape child)
        {
            _canvas.Children.Remove(((WPFShape)child).Element);
        }

        public void ClearAll()
        {
            // Children.Clear removes every element on the canvas, including any the host put there
            // itself, not only the figures' elements.
            _canvas.Children.Clear();
        }
    }

    /// <summary>
    /// IShape on a WPF Line, Rectangle or TextBlock. Transparent shapes get a nearly transparent
    /// stroke so that they are still hit.
    /// </summary>
    public class WPFShape : IShape
    {
        public FrameworkElement Element;

        public WPFShape(FrameworkElement pElement)
        {
            Element = pElement;
            // The lambdas read the handler property when the event fires, not when they are
            // subscribed. A handler assigned after construction, or set to null, therefore takes
            // effect at once.
            Element.MouseEnter += (s, e) => Raise(MouseEnter, e);
            Element.MouseLeave += (s, e) => Raise(MouseLeave, e);
            Element.MouseDown += (s, e) => Raise(MouseDown, e);
            Element.MouseMove += (s, e) => Raise(MouseMove, e);
            Element.MouseUp += (s, e) => Raise(MouseUp, e);
        }

        private void Raise(ToolsMouseEventHandler handler, MouseEventArgs e)
        {
            if (handler == null) return;
            // Positions are measured against the element's parent, the canvas once it is added, so
            // handlers get canvas coordinates. They are truncated to int (10.7 becomes 10), and
            // the button is always None with zero clicks.
            System.Windows.Point p = e.GetPosition(Element.Parent as IInputElement);
            handler(this, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, (int)p.X, (int)p.Y, 0));
        }

        public object Tag { get; set; }
        /// <summary>
        /// Enabled maps to IsHitTestVisible, so a disabled shape is still drawn but gets no mouse
        /// events and lets them through to what lies beneath.
        /// </summary>
        public bool Enabled { get { return Element.IsHitTestVisible; } set { Element.IsHitTestVisible = value; } }
        public ToolsMouseEventHandler MouseEnter { get; set; }
        public ToolsMouseEventHandler MouseLeave { get; set; }
        public ToolsMouseEventHandler MouseDown { get; set; }
        public ToolsMouseEventHandler MouseMove { get; set; }
        public ToolsMouseEventHandler MouseUp { get; set; }

        public void SetColor(Color clr)
        {
            // Alpha 0 becomes 1 and any other alpha is kept, so Color.Transparent gives ARGB (1,
            // R, G, B). A new brush is made on each call, and an element that is neither a Shape
            // nor a TextBlock throws InvalidCastException.
            Brush b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(clr.A == 0 ? (byte)1 : clr.A, clr.R, clr.G, clr.B));
            if (Element is Shape) ((Shape)Element).Stroke = b; else ((TextBlock)Element).Foreground = b;
        }

        public void SetVisibility(bool IsVisible)
        {
            // Hidden leaves the element in the canvas, but it is neither drawn nor hit by the
            // mouse.
            Element.Visibility = IsVisible ? Visibility.Visible : Visibility.Hidden;
        }

        public void SetCursorHand(bool IsHand)
        {
            // A null Cursor makes the element show its parent's cursor.
            Element.Cursor = IsHand ? Cursors.Hand : null;
        }

        public Point GetPoint()
        {
            return Point.Empty;
        }

        public void SetLine(Point startPoint, Point endPoint)
        {
            // Works only for shapes made by NewLine; a Rectangle or TextBlock throws
            // InvalidCastException.
            Line line = (Line)Element;
            line.X1 = startPoint.X; line.Y1 = startPoint.Y; line.X2 = endPoint.X; line.Y2 = endPoint.Y;
        }

        public void SetPosition(Point TopLeft)
        {
            // Canvas.Left and Canvas.Top place the element's top-left corner, and they take effect
            // only while its parent is a Canvas.
            Canvas.SetLeft(Element, TopLeft.X);
            Canvas.SetTop(Element, TopLeft.Y);
        }

        public static IShape NewLine(Point startPoint, Point endPoint, Color clr, bool IsDash, double LineWidth)
        {
            Line line = new Line { StrokeThickness = LineWidth };
            // The dash pattern is counted in multiples of the stroke thickness, so with LineWidth
            // 2 the line shows 8 pixels drawn, then a 4-pixel gap.
            if (IsDash) line.StrokeDashArray = new DoubleCollection(new double[] { 4, 2 });
            WPFShape shape = new WPFShape(line);
            shape.SetColor(clr);
            shape.SetLine(startPoint, endPoint);
            return shape;
        }
    }

    public class WPFLineFigure : LineFigure
    {
        public WPFLineFigure(Point StartPoint, Point EndPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr, bool IsDash, double LineWidth, IContainer pContainer)
            : base(StartPoint, EndPoint, listToAdd, pShapeInfo, clr, IsDash, LineWidth, pContainer) { }

        public override IShape CreateLine(Point startPoint, Point endPoint, Color clr, bool IsDash, double LineWidth)
        {
            return WPFShape.NewLine(startPoint, endPoint, clr, IsDash, LineWidth);
        }

        /// <summary>
        /// Moves the existing Line in place rather than making a new one, so its handlers and its
        /// place among the canvas children stay.
        /// </summary>
        public override void UpdatePosition(Point StartPoint, Point EndPoint)
        {
            ((WPFShape)_shapes[0]).SetLine(StartPoint, EndPoint);
        }
    }

    public class WPFCrossFigure : CrossFigure
    {
        public WPFCrossFigure(Point CenterPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr, IContainer pContainer)
            : base(CenterPoint, listToAdd, pShapeInfo, clr, pContainer) { }

        public override IShape CreateLine(Point startPoint, Point endPoint, Color clr, bool IsDash, double LineWidth)
        {
            return WPFShape.NewLine(startPoint, endPoint, clr, IsDash, LineWidth);
        }

        public override void UpdatePosition(Point CenterPoint)
        {
            // Uses the WinForms arm length, so both handlers draw the same cross. For example,
            // centre (100, 60) gives a horizontal arm from (95, 60) to (105, 60) and a vertical
            // one from (100, 55) to (100, 65).
            int size = WinFormsCrossFigure.CROSS_SIZE;
            ((WPFShape)_shapes[0]).SetLine(new Point(CenterPoint.X - size, CenterPoint.Y), new Point(CenterPoint.X + size, CenterPoint.Y));
            ((WPFShape)_shapes[1]).SetLine(new Point(CenterPoint.X, CenterPoint.Y - size), new Point(CenterPoint.X, CenterPoint.Y + size));
        }
    }

    public class WPFSquareFigure : SquareFigure
    {
        public WPFSquareFigure(Point CenterPoint, Color clr, List<IShape> listToAdd, ShapeInfo pShapeInfo, int RectSize, IContainer pContainer)
            : base(CenterPoint, clr, listToAdd, pShapeInfo, RectSize, pContainer) { }

        public override IShape CreateRectangle(Point CenterPoint, Color clr, int RectSize)
        {
            // The transparent Fill makes the inside of the square hit-testable in WPF, so a press
            // anywhere within it reaches the shape, not only a press on its outline.
            WPFShape shape = new WPFShape(new Rectangle { Width = RectSize, Height = RectSize, Fill = Brushes.Transparent });
            shape.SetColor(clr);
            // The top-left corner is the centre less half the size, rounded down by integer
            // division: RectSize 7 at centre (100, 60) puts it at (97, 57).
            shape.SetPosition(new Point(CenterPoint.X - RectSize / 2, CenterPoint.Y - RectSize / 2));
            return shape;
        }

        public override void UpdatePosition(Point CenterPoint)
        {
            // Reads the size back from the Rectangle itself, so a move keeps the centring that
            // CreateRectangle gave.
            FrameworkElement rect = ((WPFShape)_shapes[0]).Element;
            ((WPFShape)_shapes[0]).SetPosition(new Point(CenterPoint.X - (int)rect.Width / 2, CenterPoint.Y - (int)rect.Height / 2));
        }
    }

    public class WPFLabelFigure : LabelFigure
    {
        public WPFLabelFigure(Color clr, List<IShape> listToAdd, IContainer pContainer)
            : base(clr, listToAdd, pContainer) { }

        public override IShape CreateLabel(Color clr)
        {
            WPFShape shape = new WPFShape(new TextBlock());
            shape.SetColor(clr);
            return shape;
        }

        /// <summary>
        /// The point becomes the top-left corner of the text, not its centre.
        /// </summary>
        public override void UpdatePosition(Point CenterPoint)
        {
            ((WPFShape)_shapes[0]).SetPosition(CenterPoint);
        }

        public override void UpdateText(string value)
        {
            ((TextBlock)((WPFShape)_shapes[0]).Element).Text = value;
        }
    }
}
