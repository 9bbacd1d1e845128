/*
 * Creates and drags angle measurements while the user clicks. OnDrawingStart appends a new
 * AngleMeasurement, and OnDrawing then moves the peak or the end point of the newest entry by the
 * mouse delta, depending on how many clicks have been made; AddMeasurement restores saved angles
 * at the current zoom.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using DICOMViewerDAL;

namespace DrawingToolsLibrary
{
    public class AngleTool : UIToolBase, UIToolInterface
    {
        public AngleTool(MeasurementCommonInfo MCI, AnalysisFunction pAnalysisFunction)
            : base(MCI, pAnalysisFunction)
        {
            _Measurements = new List<AngleMeasurement>().OfType<UIMeasurementInterface>().ToList();
        }

        protected override void OnDrawingStart(Point MousePosition)
        {
            AngleMeasurement newMeasurement = new AngleMeasurement(MousePosition, this, MCI, myCurrentData);
            _Measurements.Add(newMeasurement);
        }

        protected override void OnDrawing(Point newMousePosition)
        {
            // The measurement being drawn is taken as the last one in the list, where
            // OnDrawingStart appended it.
            AngleMeasurement curMes = _Measurements[_Measurements.Count - 1] as AngleMeasurement;

            // The delta is measured from the stored mouse position, which is updated at the end of
            // each call, so each move shifts the point only by the step since the previous move.
            PointF points = curMes.CalculateShifts(_mousePosition, newMousePosition);
            double ShiftX = points.X;
            double ShiftY = points.Y;

            if (_DrawingClicksCounter == AngleMeasurement.MAX_DRAWING)
            {
                curMes.PeakPoint.UpdatePoints(ShiftX, ShiftY);              
            }
            else if (_DrawingClicksCounter == AngleMeasurement.START_DRAWING)
            {
                curMes.EndPoint.UpdatePoints(ShiftX, ShiftY);                
            }       

            // false refreshes only the arms and label, leaving crosses and catching shapes
            // untouched while the mouse moves.
            curMes.UpdateLines(false);

            _mousePosition = newMousePosition;
        }

        public override void Calculate()
        {
        }

        public override void AddMeasurement(DICOMViewerDAL.Measurement mes)
        {
            AngleMeasurement newMeasurement = new AngleMeasurement(mes, this, MCI, CurrentZoom, myCurrentData);
            _Measurements.Add(newMeasurement);
        }
    }
}
