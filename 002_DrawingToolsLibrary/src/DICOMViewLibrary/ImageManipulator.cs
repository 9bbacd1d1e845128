/*
 * Shows one frame in a display area: the relation fits the (rotated) frame into the area, the
 * display zoom multiplies it, and the shown image is centred, so StartPoint is its top-left corner
 * in the area. ScaledSize is the frame's size times relation and zoom, before flip and rotation.
 */
using System;
using System.Drawing;

namespace DICOMViewLibrary
{
    public class ImageManipulator
    {
        private Bitmap _frame;

        public Size DisplayArea { get; set; }
        public DisplayParameters CurrentDisplayParameters { get; set; }

        public ImageManipulator(Bitmap frame, Size displayArea)
        {
            _frame = frame;
            DisplayArea = displayArea;
            CurrentDisplayParameters = new DisplayParameters();
        }

        public Bitmap GetCurrentFrameBitmap()
        {
            return _frame;
        }

        private bool IsTurned { get { return CurrentDisplayParameters.NormalizedRotate % 180 != 0; } }

        public float CurrentRelation
        {
            get
            {
                float w = IsTurned ? _frame.Height : _frame.Width;
                float h = IsTurned ? _frame.Width : _frame.Height;
                return Math.Min(DisplayArea.Width / w, DisplayArea.Height / h);
            }
        }

        public Size ScaledSize
        {
            get
            {
                double scale = CurrentRelation * CurrentDisplayParameters.Zoom;
                return new Size((int)Math.Round(_frame.Width * scale), (int)Math.Round(_frame.Height * scale));
            }
        }

        public int LastScaledWidth { get { return ScaledSize.Width; } }

        public Point StartPoint
        {
            get
            {
                Size s = ScaledSize;
                int w = IsTurned ? s.Height : s.Width;
                int h = IsTurned ? s.Width : s.Height;
                return new Point((DisplayArea.Width - w) / 2, (DisplayArea.Height - h) / 2);
            }
        }
    }
}
