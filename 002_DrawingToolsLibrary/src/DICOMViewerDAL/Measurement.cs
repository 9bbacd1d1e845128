/*
 * A measurement record: the image it was taken on, its points in image coordinates and its values
 * by spec ID. DisplayString shows the values with their units.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DICOMViewerDAL
{
    /// <summary>
    /// Program builds one tool and one tool bar button per value, in the order Line, Density,
    /// Angle.
    /// </summary>
    public enum MeasurementTools { Line, Density, Angle }

    public class DBMeasurementPoint
    {
        public double X;
        public double Y;
    }

    public class Measurement
    {
        public AnalysisFunction Function;
        public string FilePath;
        public string PatientID;
        public string StudyUID;
        public string SeriesUID;
        public string SOPInstanceUID;
        public string SOPClassUID;
        public int FrameNo;
        public List<DBMeasurementPoint> Points = new List<DBMeasurementPoint>();
        /// <summary>
        /// Keys are MeasurementSpecs values cast to int, for example 2 for Length.
        /// </summary>
        public Dictionary<int, double> Values = new Dictionary<int, double>();
        public bool Changed;
        public double HR;
        public double HR_Minus;
        public int tempID;

        /// <summary>
        /// A new record holds only the image identity; it has no points and no values yet.
        /// </summary>
        public Measurement(AnalysisFunction pFunction, string pFilePath, string pPatientID, string pStudyUID, string pSeriesUID, string pSOPInstanceUID, string pSOPClassUID, int pFrameNo)
        {
            Function = pFunction;
            FilePath = pFilePath;
            PatientID = pPatientID;
            StudyUID = pStudyUID;
            SeriesUID = pSeriesUID;
            SOPInstanceUID = pSOPInstanceUID;
            SOPClassUID = pSOPClassUID;
            FrameNo = pFrameNo;
        }

        public void AddPoint(double x, double y)
        {
            Points.Add(new DBMeasurementPoint { X = x, Y = y });
        }

        public void AddValue(int specID, double value)
        {
            // The indexer assignment replaces an existing value, so recalculating a length
            // overwrites it instead of throwing as Dictionary.Add would.
            Values[specID] = value;
        }

        public string DisplayString
        {
            // Each value gets one decimal in invariant culture and its unit, so a length of 12.34
            // shows as "12.3 px". An empty Values gives an empty string.
            get { return string.Join(" ", Values.Select(v => v.Value.ToString("0.0", CultureInfo.InvariantCulture) + MeasurementSpec.Unit((MeasurementSpecs)v.Key))); }
        }
    }
}
