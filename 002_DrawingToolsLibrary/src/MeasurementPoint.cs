/*
 * One point of a measurement in two forms. AbsolutePoint is the image point times relation times
 * zoom, before flip and rotation; RealPoint is where it shows in the container, with the start
 * point, flip and rotation applied. Each change to one form recomputes the other.
 */
using System;
using System.Drawing;
using DICOMViewLibrary;

namespace DrawingToolsLibrary
{
    public class MeasurementPoint
    {
        public Point AbsolutePoint;
        public Point RealPoint;
        private ImageManipulator _manipulator;

        /// <summary>
        /// A mouse position in the container.
        /// </summary>
        public MeasurementPoint(Point RealPosition, ImageManipulator pManipulator)
        {
            _manipulator = pManipulator;
            RealPoint = RealPosition;
            Point start = _manipulator.StartPoint;
            AbsolutePoint = _manipulator.CurrentDisplayParameters.ToImage(new Point(RealPosition.X - start.X, RealPosition.Y - start.Y), _manipulator.ScaledSize);
        }

        /// <summary>
        /// An absolute position, such as a stored point times the zoom.
        /// </summary>
        public MeasurementPoint(double X, double Y, ImageManipulator pManipulator)
        {
            _manipulator = pManipulator;
            AbsolutePoint = new Point((int)Math.Round(X), (int)Math.Round(Y));
            SetRealPointByAbsolute();
        }

        /// <summary>
        /// Moves the point by a shift in unflipped, unrotated space.
        /// </summary>
        public void UpdatePoints(double ShiftX, double ShiftY)
        {
            AbsolutePoint.X = (int)Math.Round(AbsolutePoint.X + ShiftX);
            AbsolutePoint.Y = (int)Math.Round(AbsolutePoint.Y + ShiftY);
            SetRealPointByAbsolute();
        }

        /// <summary>
        /// Scales the absolute point by the change of the scaled width: 1.5 when it went from 400
        /// to 600, so (100, 40) becomes (150, 60).
        /// </summary>
        public void ResetScale(double Factor)
        {
            AbsolutePoint.X = (int)Math.Round(AbsolutePoint.X * Factor);
            AbsolutePoint.Y = (int)Math.Round(AbsolutePoint.Y * Factor);
            SetRealPointByAbsolute();
        }

        public void SetRealPointByAbsolute()
        {
            Point start = _manipulator.StartPoint;
            Point p = _manipulator.CurrentDisplayParameters.ToDisplay(AbsolutePoint, _manipulator.ScaledSize);
            RealPoint = new Point(start.X + p.X, start.Y + p.Y);
        }
    }
}
