/*
 * Zoom, flips and clockwise rotation (in degrees) of the shown image. The flips are applied
 * first and the rotation after them; ToDisplay and ToImage map points of an image of the given
 * size both ways.
 */
using System.Drawing;

namespace DICOMViewLibrary
{
    public class DisplayParameters
    {
        public double Zoom = 1;
        public bool FlipHorizontally;
        public bool FlipVertically;
        public int Rotate;

        public int NormalizedRotate { get { return (Rotate % 360 + 360) % 360; } }

        public Point ToDisplay(Point p, Size s)
        {
            int x = FlipHorizontally ? s.Width - p.X : p.X;
            int y = FlipVertically ? s.Height - p.Y : p.Y;
            switch (NormalizedRotate)
            {
                case 90: return new Point(s.Height - y, x);
                case 180: return new Point(s.Width - x, s.Height - y);
                case 270: return new Point(y, s.Width - x);
            }
            return new Point(x, y);
        }

        public Point ToImage(Point p, Size s)
        {
            int x = p.X, y = p.Y;
            switch (NormalizedRotate)
            {
                case 90: x = p.Y; y = s.Height - p.X; break;
                case 180: x = s.Width - p.X; y = s.Height - p.Y; break;
                case 270: x = s.Width - p.Y; y = p.X; break;
            }
            return new Point(FlipHorizontally ? s.Width - x : x, FlipVertically ? s.Height - y : y);
        }

        /// <summary>
        /// Returns the old position moved by the mouse move turned back into unflipped, unrotated
        /// space: with a 90 degree rotation, a move of (0, 10) on screen is (10, 0) in the image.
        /// </summary>
        public static Point AdjustPoint(Point oldPosition, Point newPosition, bool FlipHorizontally, bool FlipVertically, int Rotate)
        {
            DisplayParameters dp = new DisplayParameters { FlipHorizontally = FlipHorizontally, FlipVertically = FlipVertically, Rotate = Rotate };
            Point d = dp.ToImage(new Point(newPosition.X - oldPosition.X, newPosition.Y - oldPosition.Y), Size.Empty);
            return new Point(oldPosition.X + d.X, oldPosition.Y + d.Y);
        }
    }
}
