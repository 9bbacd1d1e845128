/*
 * IShape on a PowerPacks shape (lines and grab squares) or on a Label (value texts). Assigned mouse
 * handlers are passed on to the PowerPacks shape, with this object as the sender, so a shape with
 * none lets the mouse through to the container.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.VisualBasic.PowerPacks;

namespace DrawingToolsLibrary
{
    /// <summary>
    /// Exactly one of WinShape and WinLabel is set, by whichever constructor made the object. The
    /// members that serve both kinds test WinShape for null and otherwise work on WinLabel.
    /// </summary>
    public class WinFormsShape : IShape
    {
        public Shape WinShape;
        public Label WinLabel;
        /// <summary>
        /// These keep the handlers as assigned, so the getters return them and not the wrappers
        /// given to the PowerPacks shape.
        /// </summary>
        private ToolsMouseEventHandler _enter, _leave, _down, _move, _up;

        public WinFormsShape(Shape pShape)
        {
            WinShape = pShape;
        }

        public WinFormsShape(Label pLabel)
        {
            WinLabel = pLabel;
        }

        public static IShape NewLine(Point startPoint, Point endPoint, Color clr, bool IsDash, double LineWidth)
        {
            LineShape line = new LineShape(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y);
            line.BorderColor = clr;
            // BorderWidth is an int, so LineWidth 1.5 is truncated to 1.
            line.BorderWidth = (int)LineWidth;
            line.BorderStyle = IsDash ? DashStyle.Dash : DashStyle.Solid;
            return new WinFormsShape(line);
        }

        public static IShape NewSquare(Point CenterPoint, Color clr, int RectSize)
        {
            // RectSize 7 at centre (100, 60) gives bounds at (97, 57), 7 by 7; the integer halving
            // matches SetCenter.
            RectangleShape rect = new RectangleShape(CenterPoint.X - RectSize / 2, CenterPoint.Y - RectSize / 2, RectSize, RectSize);
            rect.BorderColor = clr;
            return new WinFormsShape(rect);
        }

        /// <summary>
        /// The minimum size keeps a label that starts empty from staying unpainted under Mono once
        /// its text is set.
        /// </summary>
        public static IShape NewLabel(Color clr)
        {
            return new WinFormsShape(new Label { ForeColor = clr, BackColor = Color.Transparent, AutoSize = true, MinimumSize = new Size(1, 1) });
        }

        public object Tag { get; set; }

        public bool Enabled
        {
            get { return WinShape != null ? WinShape.Enabled : WinLabel.Enabled; }
            set { if (WinShape != null) WinShape.Enabled = value; else WinLabel.Enabled = value; }
        }

        private MouseEventHandler Pass(ToolsMouseEventHandler handler)
        {
            // A null handler yields null, which clears the PowerPacks field instead of leaving a
            // wrapper that would call a null delegate.
            if (handler == null) return null;
            // The sender becomes this IShape, and the mouse arguments pass on unchanged.
            return (s, e) => handler(this, e);
        }

        private System.EventHandler PassWithoutPosition(ToolsMouseEventHandler handler)
        {
            if (handler == null) return null;
            // Enter and leave events carry no position, so handlers get (0, 0) with no button.
            return (s, e) => handler(this, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
        }

        public ToolsMouseEventHandler MouseEnter
        {
            get { return _enter; }
            // The PowerPacks field is set with =, so each assignment replaces the earlier handler.
            // On a label the handler is only stored, and no Label event ever calls it.
            set { _enter = value; if (WinShape != null) WinShape.MouseEnter = PassWithoutPosition(value); }
        }

        public ToolsMouseEventHandler MouseLeave
        {
            get { return _leave; }
            set { _leave = value; if (WinShape != null) WinShape.MouseLeave = PassWithoutPosition(value); }
        }

        public ToolsMouseEventHandler MouseDown
        {
            get { return _down; }
            set { _down = value; if (WinShape != null) WinShape.MouseDown = Pass(value); }
        }

        public ToolsMouseEventHandler MouseMove
        {
            get { return _move; }
            set { _move = value; if (WinShape != null) WinShape.MouseMove = Pass(value); }
        }

        public ToolsMouseEventHandler MouseUp
        {
            get { return _up; }
            set { _up = value; if (WinShape != null) WinShape.MouseUp = Pass(value); }
        }

        public void SetColor(Color clr)
        {
            if (WinShape != null) WinShape.BorderColor = clr; else WinLabel.ForeColor = clr;
        }

        public void SetVisibility(bool IsVisible)
        {
            if (WinShape != null) WinShape.Visible = IsVisible; else WinLabel.Visible = IsVisible;
        }

        public void SetCursorHand(bool IsHand)
        {
            Cursor c = IsHand ? Cursors.Hand : Cursors.Default;
            if (WinShape != null)
            {
                WinShape.Cursor = c;
                // The container's cursor is set as well, but only once the shape has been added
                // and has a Parent.
                if (WinShape.Parent != null) WinShape.Parent.Cursor = c;
            }
            else WinLabel.Cursor = c;
        }

        /// <summary>
        /// The top-left corner of the line's or square's bounds, or the label's location.
        /// </summary>
        public Point GetPoint()
        {
            LineShape line = WinShape as LineShape;
            if (line != null)
                return new Point(System.Math.Min(line.StartPoint.X, line.EndPoint.X), System.Math.Min(line.StartPoint.Y, line.EndPoint.Y));
            RectangleShape rect = WinShape as RectangleShape;
            return rect != null ? rect.Location : WinLabel.Location;
        }

        public void SetLine(Point startPoint, Point endPoint)
        {
            // Works only for lines made by NewLine; a square or a label throws
            // InvalidCastException here, just as SetCenter does for anything but a square.
            LineShape line = (LineShape)WinShape;
            line.StartPoint = startPoint;
            line.EndPoint = endPoint;
        }

        public void SetCenter(Point CenterPoint)
        {
            RectangleShape rect = (RectangleShape)WinShape;
            rect.Location = new Point(CenterPoint.X - rect.Width / 2, CenterPoint.Y - rect.Height / 2);
        }
    }
}
