/*
 * Creates density probes with one click each, forwards the start of a move to the selected probe
 * and restores saved probes at the current zoom.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using DICOMViewerDAL;
using System.Windows.Forms;

namespace DrawingToolsLibrary
{
    public class DensityTool : UIToolBase, UIToolInterface
    {
        public DensityTool(MeasurementCommonInfo pMCI, AnalysisFunction pAnalysisFunction)
            : base(pMCI, pAnalysisFunction)
        {
            _Measurements = new List<DensityMeasurement>().OfType<UIMeasurementInterface>().ToList();
        }

        protected override void OnDrawingStart(Point MousePosition)
        {
            DensityMeasurement newMeasurement = new DensityMeasurement(MousePosition, this, MCI, myCurrentData);
            _Measurements.Add(newMeasurement);            
        }

        /// <summary>
        /// Nothing to do at tool level; each DensityMeasurement computes its own value in its
        /// Calculate.
        /// </summary>
        public override void Calculate()
        {
        }               

        protected override void OnMovingStart()
        {
            // Passes the start of a move on to the measurement held in _selectedMes.
            _selectedMes.OnMovingStart();
        }

        public override void AddMeasurement(DICOMViewerDAL.Measurement mes)
        {
            DensityMeasurement newMeasurement = new DensityMeasurement(mes, this, MCI, CurrentZoom, myCurrentData);
            _Measurements.Add(newMeasurement);
        }
    }
}
