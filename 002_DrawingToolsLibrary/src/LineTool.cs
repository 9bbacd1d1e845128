/*
 * Creates and drags line measurements while the user clicks. OnDrawingStart appends a new
 * LineMeasurement, and OnDrawing then moves the end point of the newest entry by the mouse delta
 * until the second click; AddMeasurement restores saved lines at the current zoom.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using DICOMViewerDAL;

namespace DrawingToolsLibrary
{
    public class LineTool : UIToolBase, UIToolInterface
    {
        public LineTool(MeasurementCommonInfo MCI, AnalysisFunction pAnalysisFunction)
            : base(MCI, pAnalysisFunction)
        {
            _Measurements = new List<LineMeasurement>().OfType<UIMeasurementInterface>().ToList();
        }

        protected override void OnDrawingStart(Point MousePosition)
        {
            LineMeasurement newMeasurement = new LineMeasurement(MousePosition, this, MCI, myCurrentData);
            _Measurements.Add(newMeasurement);
        }

        protected override void OnDrawing(Point newMousePosition)
        {
            LineMeasurement curMes = _Measurements[_Measurements.Count - 1] as LineMeasurement;

            PointF points = curMes.CalculateShifts(_mousePosition, newMousePosition);

            if (_DrawingClicksCounter == LineMeasurement.END_DRAWING - 1)
                curMes.EndPoint.UpdatePoints(points.X, points.Y);

            curMes.UpdateLines(false);

            _mousePosition = newMousePosition;
        }

        public override void Calculate()
        {
        }

        public override void AddMeasurement(DICOMViewerDAL.Measurement mes)
        {
            LineMeasurement newMeasurement = new LineMeasurement(mes, this, MCI, CurrentZoom, myCurrentData);
            _Measurements.Add(newMeasurement);
        }
    }
}
