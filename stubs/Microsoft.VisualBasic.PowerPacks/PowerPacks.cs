/*
 * Stand-in for the part of Microsoft.VisualBasic.PowerPacks that DrawingToolsLibrary uses; no
 * package registry serves the real library. ShapeContainer is a transparent control that draws its
 * line and rectangle shapes and raises each shape's mouse events from its own, hit-testing the
 * topmost visible, enabled shape (index 0 is on top). Shape events carry positions relative to the
 * shape's top-left corner. A pressed shape keeps the mouse until the button is released. Events
 * that the shape under the mouse does not handle reach the container's own events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Microsoft.VisualBasic.PowerPacks
{
    public class ShapeContainer : Control
    {
        private readonly ShapeCollection _shapes;
        private Shape _hovered;
        private Shape _pressed;

        public ShapeContainer()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            BackColor = Color.Transparent;
            _shapes = new ShapeCollection(this);
        }

        public ShapeCollection Shapes { get { return _shapes; } }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int i = _shapes.List.Count - 1; i >= 0; i--)
                if (_shapes.List[i].Visible)
                    _shapes.List[i].Draw(e.Graphics);
        }

        private Shape HitTest(Point p)
        {
            foreach (Shape s in _shapes.List)
                if (s.Visible && s.Enabled && s.Contains(p))
                    return s;
            return null;
        }

        private static MouseEventArgs Relative(MouseEventArgs e, Shape s)
        {
            Point o = s.Origin;
            return new MouseEventArgs(e.Button, e.Clicks, e.X - o.X, e.Y - o.Y, e.Delta);
        }

        private void UpdateHover(Point p)
        {
            Shape hit = HitTest(p);
            if (hit == _hovered)
                return;
            Shape left = _hovered;
            _hovered = hit;
            if (left != null && left.MouseLeave != null)
                left.MouseLeave(left, EventArgs.Empty);
            if (hit != null && hit.MouseEnter != null)
                hit.MouseEnter(hit, EventArgs.Empty);
            Cursor = hit != null ? hit.Cursor : Cursors.Default;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_pressed == null)
                UpdateHover(e.Location);
            Shape target = _pressed ?? _hovered;
            if (target != null && target.MouseMove != null)
                target.MouseMove(target, Relative(e, target));
            else
                base.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            UpdateHover(e.Location);
            Shape target = _hovered;
            if (target != null && target.MouseDown != null)
            {
                _pressed = target;
                target.MouseDown(target, Relative(e, target));
            }
            else
                base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            Shape target = _pressed ?? HitTest(e.Location);
            _pressed = null;
            if (target != null && target.MouseUp != null)
                target.MouseUp(target, Relative(e, target));
            else
                base.OnMouseUp(e);
            UpdateHover(e.Location);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            if (_pressed == null)
                UpdateHover(new Point(-10000, -10000));
            base.OnMouseLeave(e);
        }

        internal void Forget(Shape s)
        {
            if (_hovered == s) _hovered = null;
            if (_pressed == s) _pressed = null;
        }
    }

    public class ShapeCollection
    {
        internal readonly List<Shape> List = new List<Shape>();
        private readonly ShapeContainer _owner;

        internal ShapeCollection(ShapeContainer owner) { _owner = owner; }

        public int Count { get { return List.Count; } }
        public Shape this[int index] { get { return List[index]; } }

        public void Add(Shape s)
        {
            List.Add(s);
            s.Parent = _owner;
            _owner.Invalidate();
        }

        public void Remove(Shape s)
        {
            if (List.Remove(s))
            {
                _owner.Forget(s);
                s.Parent = null;
            }
            _owner.Invalidate();
        }

        public void Clear()
        {
            foreach (Shape s in List.ToArray())
                Remove(s);
        }

        public void SetChildIndex(Shape s, int index)
        {
            List.Remove(s);
            List.Insert(index, s);
            _owner.Invalidate();
        }
    }

    public abstract class Shape
    {
        private Color _borderColor = Color.Black;
        private int _borderWidth = 1;
        private DashStyle _borderStyle = DashStyle.Solid;
        private bool _visible = true;

        public ShapeContainer Parent { get; internal set; }
        public bool Enabled { get; set; } = true;
        public Cursor Cursor { get; set; } = Cursors.Default;
        public Color BorderColor { get { return _borderColor; } set { _borderColor = value; Invalidate(); } }
        public int BorderWidth { get { return _borderWidth; } set { _borderWidth = value; Invalidate(); } }
        public DashStyle BorderStyle { get { return _borderStyle; } set { _borderStyle = value; Invalidate(); } }
        public bool Visible { get { return _visible; } set { _visible = value; Invalidate(); } }

        /// <summary>
        /// These are plain delegate fields, so assigning one replaces the previous handler; in
        /// PowerPacks they are events, to which handlers are added with +=.
        /// </summary>
        public EventHandler MouseEnter;
        public EventHandler MouseLeave;
        public MouseEventHandler MouseDown;
        public MouseEventHandler MouseMove;
        public MouseEventHandler MouseUp;

        internal abstract Point Origin { get; }
        internal abstract bool Contains(Point p);
        internal abstract void Draw(Graphics g);

        protected Pen CreatePen()
        {
            return new Pen(_borderColor, _borderWidth) { DashStyle = _borderStyle };
        }

        protected void Invalidate()
        {
            if (Parent != null)
                Parent.Invalidate();
        }
    }

    public class LineShape : Shape
    {
        private Point _start;
        private Point _end;

        public LineShape(int x1, int y1, int x2, int y2)
        {
            _start = new Point(x1, y1);
            _end = new Point(x2, y2);
        }

        public Point StartPoint { get { return _start; } set { _start = value; Invalidate(); } }
        public Point EndPoint { get { return _end; } set { _end = value; Invalidate(); } }

        internal override Point Origin { get { return new Point(Math.Min(_start.X, _end.X), Math.Min(_start.Y, _end.Y)); } }

        /// <summary>
        /// A point hits the line when its distance from the segment is within half the border
        /// width, and at least two pixels.
        /// </summary>
        internal override bool Contains(Point p)
        {
            double dx = _end.X - _start.X, dy = _end.Y - _start.Y;
            double len2 = dx * dx + dy * dy;
            double t = len2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - _start.X) * dx + (p.Y - _start.Y) * dy) / len2));
            double ex = _start.X + t * dx - p.X, ey = _start.Y + t * dy - p.Y;
            return Math.Sqrt(ex * ex + ey * ey) <= Math.Max(2, BorderWidth / 2.0);
        }

        internal override void Draw(Graphics g)
        {
            using (Pen pen = CreatePen())
                g.DrawLine(pen, _start, _end);
        }
    }

    public class RectangleShape : Shape
    {
        private Rectangle _bounds;

        public RectangleShape(int left, int top, int width, int height)
        {
            _bounds = new Rectangle(left, top, width, height);
        }

        public Point Location { get { return _bounds.Location; } set { _bounds.Location = value; Invalidate(); } }
        /// <summary>
        /// Width and Height are fixed by the constructor in this stub, whereas PowerPacks
        /// RectangleShape lets them be set.
        /// </summary>
        public int Width { get { return _bounds.Width; } }
        public int Height { get { return _bounds.Height; } }

        internal override Point Origin { get { return _bounds.Location; } }

        internal override bool Contains(Point p)
        {
            return _bounds.Contains(p);
        }

        internal override void Draw(Graphics g)
        {
            using (Pen pen = CreatePen())
                g.DrawRectangle(pen, _bounds);
        }
    }
}
