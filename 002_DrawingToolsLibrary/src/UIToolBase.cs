/*
 * Drives a list of measurements from mouse input. MouseDown starts a drag if a shape has already
 * selected a measurement; otherwise it starts drawing and takes the last entry in the list as the
 * new measurement. MouseMove updates either the dragged measurement or the one being drawn.
 * MouseUp either ends the drag or counts a drawing click until the measurement reports its last
 * click. ResetScale brings the measurements in line with the image manipulator's width, start
 * point, flip and rotation, and the other members show measurements per frame, collect them into a
 * study, or remove them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DICOMViewerDAL;
using DICOMViewLibrary;

namespace DrawingToolsLibrary
{
    public class UIToolBase : UIToolInterface
    {
        #region public

        public float CurrentZoom { get { return _CurrentZoom; } }
        public UIMeasurementInterface SelectedMeasurement { get { return _selectedMes; } set { _selectedMes = value; } }
        public UIMeasurementInterface EnteredMeasurement { get { return _enteredMes; } set { _enteredMes = value; } }
        /// <summary>
        /// A drag is in progress exactly while a measurement is selected: a measurement shape sets
        /// it on mouse down, and MouseUp clears it.
        /// </summary>
        public bool IsMoving{get{ return _selectedMes != null; }}
        public bool CalculateOnMove { get { return _CalculateOnMove; } set { _CalculateOnMove = value; } }
        public bool IsUpFromMoving { get { return _IsUpFromMoving; } set { _IsUpFromMoving = value; } }
        /// <summary>
        /// _DrawingClicksCounter is -1 when no drawing is in progress, 0 once drawing starts, and
        /// then counts the valid mouse-up clicks.
        /// </summary>
        public bool IsDrawing{get{ return _DrawingClicksCounter > -1; }}
        public bool IsLastClick{ get { return _IsLastClick; } set { _IsLastClick = value; } }
        public bool IsFirstClick{get{return _IsFirstClick;}set{_IsFirstClick = value;}}

        public OnMouseUp OnMouseUpHandler { get { return _OnMouseUp; } set { _OnMouseUp = value; } }

        public AnalysisFunction GetAnalysisFunction() { return myCurrentData.myAnalysisFunction; }
        
        #endregion

        #region protected and private

        protected ToolCurrentData myCurrentData;
        protected MeasurementCommonInfo MCI;
        private float _CurrentZoom;
        /// <summary>
        /// Display zoom of the image; it is multiplied by _CurrentZoom to convert between display
        /// and image coordinates.
        /// </summary>
        private double _CurrentImageZoom = 1;
         protected bool _CalculateOnMove = true;
        private int _CurrentWidth;
       
        protected Point _CurrentStartPoint;
        protected bool FlipHorizontally;
        protected bool FlipVertically;
        protected int Rotate;
        protected List<UIMeasurementInterface> _Measurements;
        protected UIMeasurementInterface _selectedMes;
        protected UIMeasurementInterface _enteredMes;
        private bool _IsUpFromMoving;
        private bool _IsFirstClick = true;
        /// <summary>
        /// (-1, -1) means there is no previous drag position.
        /// </summary>
        protected Point _mousePosition = new Point(-1, -1);
        protected int _DrawingClicksCounter;
        private bool _IsLastClick;
        
        private OnMouseUp _OnMouseUp;

        /// <summary>
        /// Starts with no drawing in progress and takes the zoom from the manipulator's current
        /// relation when a manipulator is present.
        /// </summary>
        public UIToolBase(MeasurementCommonInfo pMCI, AnalysisFunction iAnalysisFunction)
        {
            this.myCurrentData = new ToolCurrentData(iAnalysisFunction);
            MCI = pMCI;
            if (MCI != null && MCI.iImageManipulator != null)
                _CurrentZoom = MCI.iImageManipulator.CurrentRelation;
            _DrawingClicksCounter = -1;
        }
        #region public methods
        public void ClearAll()
        {
        }
        public void HideAll()
        {
          foreach(UIMeasurementInterface m in _Measurements)
              m.SetVisibility(false);
        }
        /// <summary>
        /// Returns the new Measurement record only when drawing starts; a press during a drag or in
        /// the middle of drawing returns null.
        /// </summary>
        public Measurement MouseDown(Point MousePosition)
        {
            Measurement res = null;
            _mousePosition = MousePosition;
            if (IsMoving)
            {
                ((UIMeasurementBase)_selectedMes).SetShapeEvents(false);
                OnMovingStart();
            }
            else if (!IsDrawing)
            {
                _DrawingClicksCounter = 0;
                _IsFirstClick = true;
                OnDrawingStart(MousePosition);
                // The newest list entry is taken as the measurement that OnDrawingStart just
                // created, and it gets the next tempID from the shared counter.
                res = _Measurements[_Measurements.Count - 1].GetMeasurement(); 
                res.tempID = ++StaticRepository.NewMeasurementId;
            }
            return res;
        }
        protected virtual void OnMovingStart()
        {
        }
        /// <summary>
        /// During a drag the measurement moves its shapes between the stored position and the new
        /// one, and the stored position is then updated. Each call therefore sees only the movement
        /// since the previous call: positions 10, 13 and 15 give moves of 3 and then 2.
        /// </summary>
        public void MouseMove(Point MousePosition)
        {
            if (IsMoving)
            {
                _selectedMes.UpdateShapes(_mousePosition, MousePosition);
                // Values are recalculated on each move only while CalculateOnMove is true, which
                // is its default.
                if (CalculateOnMove)  
                    _selectedMes.Calculate(false, _CurrentZoom * MCI.iImageManipulator.CurrentDisplayParameters.Zoom, false);
                _mousePosition = MousePosition;
            }
            else if (IsDrawing)
            {
                OnDrawing(MousePosition);
                UIMeasurementInterface m = _Measurements[_Measurements.Count - 1];
                if (m.InteractiveCalculation)
                    m.Calculate(false, _CurrentZoom * _CurrentImageZoom, false);
            }
        }
        /// <summary>
        /// Ending a drag runs a final Calculate with FromMouseUp set, reattaches the hover and
        /// press events, resets the colour to violet and returns the moved record. Otherwise null
        /// is returned.
        /// </summary>
        public Measurement MouseUp(Point MousePosition)
        {
            if (IsMoving)
            {
                _IsUpFromMoving = true;
                _selectedMes.Calculate(false, _CurrentZoom * _CurrentImageZoom , true);
                UIMeasurementBase t = ((UIMeasurementBase)_selectedMes);   
                t.SetShapeEvents(true);
                t.SetShapesColor(Color.Violet);
                Measurement mes = _selectedMes.GetMeasurement();
                _selectedMes = null;
                _mousePosition.X = -1;
                _mousePosition.Y = -1;
                if (_OnMouseUp != null)
                    _OnMouseUp();
                return mes;
            }
            _IsUpFromMoving = false;
            if (IsDrawing)
            {
                // Each valid mouse-up while drawing counts as one click; once the measurement
                // reports its last click, the counter returns to -1.
                UIMeasurementInterface m = _Measurements[_Measurements.Count - 1];
                if (DrawingIsValid(MousePosition))
                {
                    // True only when the counter is still 0, that is, for the first counted click.
                    _IsFirstClick =  _DrawingClicksCounter == 0;
                    _DrawingClicksCounter++;
                    _IsLastClick = false;
                    m.OnDrawingClick(MousePosition, _DrawingClicksCounter,
                        _CurrentZoom * MCI.iImageManipulator.CurrentDisplayParameters .Zoom , out _IsLastClick);
                    if (_IsLastClick)
                        _DrawingClicksCounter = -1;
                }
            }
            // The callback runs after every mouse-up, whether or not anything changed.
            if(_OnMouseUp != null)
            _OnMouseUp();
            return null;
        }
        public virtual bool DrawingIsValid(Point MousePosition)
        {
            return true;
        }
        protected virtual void OnDrawingStart(Point MousePosition)
        {

        }
        protected virtual void OnDrawing(Point newMousePosition)
        {

        }
        /// <summary>
        /// Discards any drawing in progress first. Factor is the new scaled width over the old one,
        /// so a change from 400 to 600 gives 1.5. Points are rescaled only if the width or start
        /// point changed, and remapped only if the flip or rotation changed. All cached values are
        /// then refreshed, so the next call compares against the current state.
        /// </summary>
        public void ResetScale()
        {
            if (IsDrawing)
                InterruptDrawing();
            float Factor = (float)MCI.iImageManipulator.LastScaledWidth / _CurrentWidth;
            if (_CurrentWidth != MCI.iImageManipulator.LastScaledWidth ||
                _CurrentStartPoint.X != MCI.iImageManipulator.StartPoint.X ||
                _CurrentStartPoint.Y != MCI.iImageManipulator.StartPoint.Y)
                foreach (UIMeasurementInterface m in _Measurements)
                    ((UIMeasurementBase)m).ResetScale(Factor);

            if (MCI.iImageManipulator.CurrentDisplayParameters.FlipHorizontally != FlipHorizontally ||
                MCI.iImageManipulator.CurrentDisplayParameters.FlipVertically != FlipVertically ||
                MCI.iImageManipulator.CurrentDisplayParameters.Rotate != Rotate)
                foreach (UIMeasurementInterface m in _Measurements)
                    ((UIMeasurementBase)m).SetFlipRotate();

            _CurrentWidth = MCI.iImageManipulator.LastScaledWidth;
            _CurrentZoom = MCI.iImageManipulator.CurrentRelation;
            _CurrentImageZoom = MCI.iImageManipulator.CurrentDisplayParameters.Zoom;
            _CurrentStartPoint = MCI.iImageManipulator.StartPoint;
            
            FlipHorizontally = MCI.iImageManipulator.CurrentDisplayParameters.FlipHorizontally;
            FlipVertically = MCI.iImageManipulator.CurrentDisplayParameters.FlipVertically;
            Rotate = MCI.iImageManipulator.CurrentDisplayParameters.Rotate;
        }
        public virtual void Calculate()
        {
         }
        public virtual void AddMeasurement(Measurement mes)
        {
         }
     
        public void DeleteHiglightedMeasurement()
        {
                if (EnteredMeasurement != null)
                    DeleteMeasurementFromView(EnteredMeasurement.GetMeasurement());
            }
        public UIMeasurementInterface GetLastMeasurement()
        {
            if (_Measurements.Count > 0)
                return _Measurements[_Measurements.Count - 1];
            return null;
        }
        /// <summary>
        /// Matches records with Equals and removes only the first match. It returns right after
        /// Remove so the foreach does not continue over a list that has changed.
        /// </summary>
        public bool DeleteMeasurementFromView(Measurement mes)
        {
            foreach (UIMeasurementInterface m in _Measurements)
            {
                if (m.GetMeasurement() .Equals((mes)))
                {
                    m.RemoveAllShapes();
                    _Measurements.Remove(m);
                    return true;
                }
            }
            return false;
        }
        public void Stop()
        {
            foreach (UIMeasurementInterface m in _Measurements)
                m.Stop();
        }
        public void Start()
        {
            foreach (UIMeasurementInterface m in _Measurements)
                m.Start();
        }
        /// <summary>
        /// Drops the last measurement, the one being drawn, together with its shapes, and resets
        /// the drawing state, including the shared flag.
        /// </summary>
        public void InterruptDrawing()
        {
                UIMeasurementInterface m = _Measurements[_Measurements.Count - 1];
                m.RemoveAllShapes();
                _Measurements.Remove(m);
                _DrawingClicksCounter = -1;
                UIMeasurementBase.IsAnyDrawing = false;
        }
        
        /// <summary>
        /// A measurement is shown only if it belongs to the tool's current file and to the given
        /// frame.
        /// </summary>
        public virtual void DisplayFrameGraphics(int pFrameIndex)
        {
            foreach (UIMeasurementInterface m in _Measurements)
                m.SetVisibility(m.FilePath == this.myCurrentData.currentFilePath && m.FrameIndex == pFrameIndex);

        }
        /// <summary>
        /// Adds to st.Measurements each record whose patient ID and study UID match the study.
        /// </summary>
        public void RefreshStudyMeasurements(Study st)
        {
            Measurement m;
            foreach (UIMeasurementInterface mv in this._Measurements)
            {
                m = mv.GetMeasurement();
                if (m.PatientID == st.PatientInfo.PatientID && m.StudyUID == st.StudyInstanceUID)
                {
                    st.Measurements.Add(m);
                }
            }
        }
        public void RemoveMeasurementsFromMemory(Study st)
        {
            Measurement m;
            UIMeasurementInterface mv;
            // Walks the list backwards so that removing an entry keeps the remaining indexes
            // valid.
            for (int i = _Measurements.Count - 1; i >= 0; i--)
                    {
                        mv = _Measurements[i];
                        m = mv.GetMeasurement();
                        if (m.PatientID == st.PatientInfo.PatientID && m.StudyUID == st.StudyInstanceUID)
                        {
                            mv.RemoveAllShapes();
                            _Measurements.Remove(mv);
                        }
                    }
        }
        /// <summary>
        /// Stores the image's identity so new measurements are stamped with it, together with the
        /// zoom values, the start point and the ultrasound regions.
        /// </summary>
        public void SetFileInfo(ImageFile img, float Relation, List<DrawingToolsLibrary.USRegionView> _USRegions, Point startPnt, double pCurrentImageZoom)
        {
            myCurrentData.currentFilePath = img.FilePath;
            myCurrentData.myAnalysisFunction.SetFileInfo( img);           
            myCurrentData.currentSOPInstanceUID = img.SOPInstanceUID;
            myCurrentData.currentSOPClassUID = img.SOPClassUID;
            myCurrentData.currentSeriesUID = img.SeriesUID;
            myCurrentData.currentPatientID = img.ParentInfo.GetMyInfo().StudyInfo.PatientInfo.PatientID;
            myCurrentData.currentStudyUID = img.ParentInfo.GetMyInfo().StudyInfo.StudyInstanceUID;
            _CurrentZoom = Relation;
            MCI.iUSRegions = _USRegions;
            _CurrentStartPoint = startPnt;
            _CurrentImageZoom = pCurrentImageZoom;
        }
        public void SetFrame(int pFrameNo)
        {
            // Frame number stamped on measurements created from now on.
            myCurrentData.currentFrameNo = pFrameNo;

        }
        #endregion
        #endregion

    }
}
