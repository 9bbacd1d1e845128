/*
 * Maintains one on-screen measurement: its points in display coordinates, a stored Measurement
 * record in image coordinates, and two shape lists, drawn shapes and "catching" shapes that
 * receive mouse events. The owning tool passes each drawing click to OnDrawingClick, and when the
 * click count reaches DrawingClicksAmount, DrawingEndHandling attaches the hover and press
 * handlers and runs Calculate. Mouse events on catching shapes recolour the shapes, register this
 * measurement with the tool as entered or selected and, in Windows Forms mode, pass container
 * positions to the tool's MouseDown, MouseMove and MouseUp. Subclasses supply the shapes and the
 * maths through BuildFiguresFromDB, Calculate, UpdateShapes and MouseDownHandler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DICOMViewerDAL;
using DICOMViewLibrary;


 namespace DrawingToolsLibrary
{
    public class UIMeasurementBase : UIMeasurementInterface
     {
        #region public

         /// <summary>
         /// Shared by all measurements: the drawing constructor sets it true, and the end of
         /// drawing clears it.
         /// </summary>
         public static bool IsAnyDrawing;
         /// <summary>
         /// Shared hover flag: mouse enter on any measurement's catching shape sets it, and mouse
         /// leave clears it.
         /// </summary>
         public static bool IsAnyEntered;
       
         /// <summary>
         /// Number of clicks that completes drawing; subclasses set _DrawingClicksAmount, and
         /// OnDrawingClick compares the tool's click counter against it.
         /// </summary>
         public int DrawingClicksAmount{get { return _DrawingClicksAmount; }}
         public int FrameIndex { get { return _DBMeasurement.FrameNo;}}
         public string FilePath { get { return _DBMeasurement.FilePath; } }
         public bool InteractiveCalculation { get; set; }

         public UIMeasurementBase()
         {
             InteractiveCalculation = false;
         }
         /// <summary>
         /// Constructor for a measurement that is about to be drawn. It starts an empty point list
         /// and a new Measurement stamped with the tool's current analysis function, file, patient,
         /// study, series, instance, class and frame.
         /// </summary>
         public UIMeasurementBase(MeasurementCommonInfo pMCI, ToolCurrentData pCurrentData)
         {
             myCurrentData = pCurrentData;
             MCI = new MeasurementCommonInfo(pMCI);
             _Points = new List<MeasurementPoint>();
             _DBMeasurement = new Measurement(myCurrentData.myAnalysisFunction, myCurrentData.currentFilePath,
                 myCurrentData.currentPatientID, myCurrentData.currentStudyUID,
                 myCurrentData.currentSeriesUID, myCurrentData.currentSOPInstanceUID, 
                 myCurrentData.currentSOPClassUID, myCurrentData.currentFrameNo);
             InteractiveCalculation = false;
             IsAnyDrawing = true;
         }
         /// <summary>
         /// Constructor for a measurement loaded from a stored record; OnDBConstructor does the
         /// work apart from keeping the current data.
         /// </summary>
         public UIMeasurementBase(MeasurementCommonInfo pMCI, Measurement mes, UIToolInterface tl, double Zoom, ToolCurrentData pCurrentData)
         {
             myCurrentData = pCurrentData;
             
             InteractiveCalculation = false;
             OnDBConstructor(pMCI, mes, tl, Zoom);
         }
         public Measurement GetMeasurement()
         {
             return _DBMeasurement;
         }
         /// <summary>
         /// Detaches the hover and press handlers and disables every catching shape; Start reverses
         /// both.
         /// </summary>
         public void Stop()
         {
             SetShapeEvents(false);
             foreach (IShape sh in _catchingShapes)
                 sh.Enabled = false;
         }
         public void Start()
         {
             SetShapeEvents(true);
             foreach (IShape sh in _catchingShapes)
                 sh.Enabled = true;
         }
        #endregion

        #region protected and private

         protected int _DrawingClicksAmount;
         protected List<IShape> _shapes = new List<IShape>();
         protected List<IShape> _catchingShapes = new List<IShape>();
         protected ToolCurrentData myCurrentData;
         protected UIToolInterface _mesTool;
         
         protected MeasurementCommonInfo MCI;
         protected List<MeasurementPoint> _Points;
         protected Measurement _DBMeasurement;
        
         #region private methods

         /// <summary>
         /// Stored points are in image coordinates and are multiplied by Zoom to get display
         /// points, so a stored (100, 50) at Zoom 0.5 becomes (50, 25). The subclass builds its
         /// shapes before SetShapeEvents runs, because SetShapeEvents only wires catching shapes
         /// that already exist.
         /// </summary>
         protected void OnDBConstructor(MeasurementCommonInfo pMCI, Measurement mes, UIToolInterface tl ,double Zoom)
         {
                     MCI = new MeasurementCommonInfo(pMCI);
                     _Points = new List<MeasurementPoint>();
                     foreach (DBMeasurementPoint p in mes.Points)
                         _Points.Add(new MeasurementPoint(p.X * Zoom, p.Y * Zoom ,pMCI.iImageManipulator));
                     _DBMeasurement = mes;
                     _mesTool = tl;
                     BuildFiguresFromDB(mes);
                     SetShapeEvents(true);
                     
                     _DBMeasurement.HR_Minus = mes.HR_Minus;
                     _DBMeasurement.HR = mes.HR;
                     _DBMeasurement.HR_Minus = mes.HR_Minus;
         }
         /// <summary>
         /// Converts display points back to image coordinates by dividing by Zoom, so display (50,
         /// 25) at Zoom 0.5 is stored as (100, 50). Points are rewritten only when AddPoints is
         /// true or the record has none yet, but the values are always cleared and the record is
         /// always marked Changed.
         /// </summary>
         protected void BeforeSave(bool AddPoints, double Zoom)
         {
             if (AddPoints || _DBMeasurement.Points.Count == 0)
             {
                 _DBMeasurement.Points.Clear();
                 foreach (MeasurementPoint p in _Points)
                     _DBMeasurement.AddPoint(p.AbsolutePoint.X / Zoom, p.AbsolutePoint.Y / Zoom);
             }
             _DBMeasurement.Values.Clear();
             _DBMeasurement.Changed = true;
         }

         protected virtual void BuildFiguresFromDB(Measurement mes)
         {
         }
         public virtual void ResetScale(double Factor)
         {
             foreach (MeasurementPoint p in _Points)
                 p.ResetScale(Factor);
         }
         public virtual void SetFlipRotate()
         {
             foreach (MeasurementPoint p in _Points)
                 p.SetRealPointByAbsolute();
         }
         public virtual void Shift(double ShiftX, double ShiftY)
         {
             foreach (MeasurementPoint p in _Points)
                     p.UpdatePoints(ShiftX, ShiftY);
         }
         /// <summary>
         /// Scales absolute and real coordinates and truncates the result to int, so 101 at Zoom
         /// 1.5 becomes 151 rather than 151.5.
         /// </summary>
         public virtual void Zoom(double Zoom)
         {
             foreach (MeasurementPoint p in _Points)
             {
                 p.AbsolutePoint.X = (int)(p.AbsolutePoint.X * Zoom);
                 p.AbsolutePoint.Y = (int)(p.AbsolutePoint.Y * Zoom);
                 p.RealPoint.X = (int)(p.RealPoint.X * Zoom);
                 p.RealPoint.Y = (int)(p.RealPoint.Y * Zoom);
             }
         }
         public virtual void UpdateShapes(Point oldMousePosition, Point newMousePosition)
         {
         }
         /// <summary>
         /// Passes the new position through DisplayParameters.AdjustPoint with the current flip and
         /// rotation, then returns its difference from the old position as the shift.
         /// </summary>
         public PointF CalculateShifts(Point oldMousePosition, Point newMousePosition)
         {
             Point p = DisplayParameters.AdjustPoint(oldMousePosition, newMousePosition, MCI.iImageManipulator.CurrentDisplayParameters.FlipHorizontally,
                 MCI.iImageManipulator.CurrentDisplayParameters.FlipVertically,
                 MCI.iImageManipulator.CurrentDisplayParameters.Rotate);

             double shiftX = p.X - oldMousePosition.X;
             double shiftY = p.Y - oldMousePosition.Y;
             return new PointF((float)shiftX, (float)shiftY);
         }
         public virtual void OnDrawingClick(Point MousePosition, int ClicksNumber, double Zoom, out bool IsLastClick)
         {
             // ClicksNumber is the tool's counter after it has been incremented; with
             // DrawingClicksAmount 2, click 1 gives false and click 2 gives true and ends drawing.
             IsLastClick = ClicksNumber == DrawingClicksAmount;
             if (IsLastClick)
                 DrawingEndHandling(Zoom);
         }
         public virtual void OnMovingStart()
         {
         }
         /// <summary>
         /// Runs at the end of drawing. It attaches the hover and press handlers, clears the shared
         /// drawing flag and calls Calculate with AddPoints true, so the record's points are
         /// written.
         /// </summary>
         protected void DrawingEndHandling(double Zoom)
         {
             SetShapeEvents(true);
             IsAnyDrawing = false;
             Calculate(true, Zoom, false);
         }
         /// <summary>
         /// Only catching shapes that have a ShapeInfo tag whose description does not contain
         /// "Guide" are wired. With AttachEvents true a shape gets enter, leave and down handlers,
         /// and in WinForms mode its move and up handlers are cleared. With AttachEvents false,
         /// WinForms shapes get move and up handlers instead, so a drag keeps reaching the tool.
         /// </summary>
         public void SetShapeEvents(bool AttachEvents)
         {
        
             foreach (IShape shape in _catchingShapes)
                 if (shape.Tag != null && !(shape.Tag as ShapeInfo).Description.Contains("Guide"))
                 {
                     shape.MouseEnter = null;
                     // In WinForms mode the leave handler is kept even while detached, so
                     // onMouseLeave can still end a drag that leaves the shape.
                     if (! MCI.IsWinForms)
                         shape.MouseLeave = null;
                     shape.MouseDown = null;
                     if (MCI.IsWinForms)
                     {
                         shape.MouseMove = new ToolsMouseEventHandler(onMouseMove);
                         shape.MouseUp = new ToolsMouseEventHandler(onMouseUp);
                     }
                   
                     if (AttachEvents)
                     {
                         shape.MouseEnter = new ToolsMouseEventHandler(onMouseEnter);
                         shape.MouseLeave = new ToolsMouseEventHandler(onMouseLeave);
                         shape.MouseDown = new ToolsMouseEventHandler(onMouseDown);
                         if (MCI.IsWinForms)
                         {
                             shape.MouseMove = null;
                             shape.MouseUp = null;
                         }
                     }
                 }
            
         }
         public virtual void Calculate(bool AddPoints, double Zoom, bool FromMouseUp)
         {
         }
         public virtual void InteractiveCalculate(double Zoom)
         {
         }
         /// <summary>
         /// Removes both the drawn and the catching shapes from the container, then lets the
         /// subclass remove its labels.
         /// </summary>
         public void RemoveAllShapes()
         {
             foreach (IShape shape in _shapes)
                 MCI.iContainer.RemoveChild(shape);
             foreach (IShape shape in _catchingShapes)
                 MCI.iContainer.RemoveChild(shape);
             RemoveLabels();
         }
         public virtual void RemoveLabels()
         {
         }
         /// <summary>
         /// Only tagged shapes are recoloured; untagged ones keep their current colour.
         /// </summary>
         public void SetShapesColor(Color clr)
         {
             foreach (IShape shape in _shapes)
                 if (shape.Tag != null)
                     shape.SetColor(clr);
         }
         public virtual void SetVisibility(bool IsVisible)
         {
             foreach (IShape shape in _shapes)
                 shape.SetVisibility(IsVisible);
             foreach (IShape shape in _catchingShapes)
                 shape.SetVisibility(IsVisible);
         }
         /// <summary>
         /// The tagged shape whose description equals Desc gets its own EnteredColor, and every
         /// other tagged shape turns yellow.
         /// </summary>
         public void SetShapesColorToEntered(string Desc)
         {
             ShapeInfo s = null;
             foreach (IShape shape in _shapes)
                 if (shape.Tag != null)
                 {
                     s = shape.Tag as ShapeInfo;
                     if (s.Description == Desc)
                         shape.SetColor(s.EnteredColor);
                     else shape.SetColor(Color.Yellow);
                 }
         
         }
         public void LoadShapesToList(List<IShape> listToAdd)
         {
             foreach (IShape shape in _shapes)
                 listToAdd.Add(shape);
         }

         /// <summary>
         /// A tagged shape highlights its own part by description and shows the hand only if
         /// ShowHand is set. An untagged shape turns the whole measurement yellow and always shows
         /// the hand. In both cases the tool's EnteredMeasurement becomes this, which
         /// DeleteHiglightedMeasurement then uses.
         /// </summary>
         protected void onMouseEnter(object sender, MouseEventArgs e)
         {
             if (sender is IShape)
             {
                 if ((sender as IShape).Tag != null)
                 {
                     SetShapesColorToEntered(((sender as IShape).Tag as ShapeInfo).Description);
                     if (((sender as IShape).Tag as ShapeInfo).ShowHand)
                        (sender as IShape).SetCursorHand(true);
                 }
                 else
                 {
                     SetShapesColor(Color.Yellow);
                    (sender as IShape).SetCursorHand(true);
                 }
                 IsAnyEntered = true;
                _mesTool.EnteredMeasurement = this;
             }
         }
         /// <summary>
         /// Resets the colours to violet and clears the entered state. In WinForms mode, if the
         /// tool has a measurement selected, leaving the shape ends the drag with MouseUp at the
         /// shape's point.
         /// </summary>
         protected virtual void onMouseLeave(object sender, MouseEventArgs e)
         {
             if (sender is IShape)
             {
                 if (MCI.IsWinForms)
                 {
                     if (_mesTool.IsMoving)
                         _mesTool.MouseUp((sender as IShape).GetPoint());
                 }
                 SetShapesColor(Color.Violet);
                 (sender as IShape).SetCursorHand(false);
                 IsAnyEntered = false;
                 _mesTool.EnteredMeasurement = null;
             }
         }
         /// <summary>
         /// Adds the shape's GetPoint offset to the event position before calling the tool, turning
         /// a position on the shape into a position in the container.
         /// </summary>
         protected void onMouseUp(object sender, MouseEventArgs e)
         {
             if (MCI.IsWinForms)
             {
                 Point sp = (sender as IShape).GetPoint();
                 _mesTool.MouseUp(new Point(sp.X + e.X, sp.Y + e.Y));
             }
         }
         /// <summary>
         /// Only ShowHand parts start a move. Setting SelectedMeasurement makes the tool's IsMoving
         /// true, and MouseDownHandler tells the subclass which part, by description, is being
         /// dragged. In WinForms mode the tool's MouseDown then detaches this measurement's events,
         /// which gives its shapes the move and up handlers.
         /// </summary>
         protected void onMouseDown(object sender, MouseEventArgs e)
         {
             if (((sender as IShape).Tag as ShapeInfo).ShowHand)
             {
                 _mesTool.SelectedMeasurement = this;
                 string sd = ((sender as IShape).Tag as ShapeInfo).Description;
                 MouseDownHandler(sd);
                 if (MCI.IsWinForms)
                 {
                     Point sp = (sender as IShape).GetPoint();
                     _mesTool.MouseDown(new Point(sp.X + e.X, sp.Y + e.Y));
                 }
             }
         }
         /// <summary>
         /// Passed to the tool only while a drag is in progress.
         /// </summary>
         protected void onMouseMove(object sender, MouseEventArgs e)
         {
             if (MCI.IsWinForms && _mesTool.IsMoving)
             {
                 Point sp = (sender as IShape).GetPoint();
                 _mesTool.MouseMove(new Point(sp.X + e.X, sp.Y + e.Y));
             }
         }
         
         protected virtual void MouseDownHandler(string senderDesc)
         {
         }
         #endregion

        #endregion
     }
}
