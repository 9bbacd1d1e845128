/*
 * Computes measurement values: the density is the grey value of the image file's pixel at the
 * point, the line its length and the angle the angle at its middle point, in degrees. Points are
 * in image pixels.
 */
using System;
using System.Drawing;

namespace DICOMViewerDAL
{
    public enum MeasurementSpecs { Density = 1, Length = 2, Angle = 3 }

    public class MeasurementSpec
    {
        public MeasurementSpecs MeasurementSpecID;

        public static string Unit(MeasurementSpecs spec)
        {
            return spec == MeasurementSpecs.Length ? " px" : spec == MeasurementSpecs.Angle ? "°" : "";
        }
    }

    public class CalculationResult
    {
        public MeasurementSpec spec;
        public double Value;

        public CalculationResult(MeasurementSpecs pSpec, double pValue)
        {
            spec = new MeasurementSpec { MeasurementSpecID = pSpec };
            Value = pValue;
        }
    }

    public class AnalysisFunction
    {
        private ImageFile _file;
        private Bitmap _image;

        public void SetFileInfo(ImageFile img)
        {
            if (_file == null || _file.FilePath != img.FilePath)
                _image = null;
            _file = img;
        }

        /// <summary>
        /// Throws when the point is off the image.
        /// </summary>
        public CalculationResult Calculate(PointF p)
        {
            if (_image == null)
                _image = new Bitmap(_file.FilePath);
            Color c = _image.GetPixel((int)Math.Floor(p.X), (int)Math.Floor(p.Y));
            return new CalculationResult(MeasurementSpecs.Density, (c.R + c.G + c.B) / 3.0);
        }

        public CalculationResult Calculate(PointF start, PointF end)
        {
            return new CalculationResult(MeasurementSpecs.Length, Math.Sqrt(Math.Pow(end.X - start.X, 2) + Math.Pow(end.Y - start.Y, 2)));
        }

        public CalculationResult Calculate(PointF start, PointF peak, PointF end)
        {
            double a = Math.Atan2(start.Y - peak.Y, start.X - peak.X) - Math.Atan2(end.Y - peak.Y, end.X - peak.X);
            double deg = Math.Abs(a * 180 / Math.PI) % 360;
            return new CalculationResult(MeasurementSpecs.Angle, deg > 180 ? 360 - deg : deg);
        }
    }
}
