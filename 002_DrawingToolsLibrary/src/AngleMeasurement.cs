/*
 * Models one angle measurement defined by three points (start, peak at the vertex, end) and keeps
 * its on-screen figures in step with those points. Drawing goes by clicks: the constructor puts
 * start and peak at the first mouse position, OnDrawingClick adds the end point and second arm on
 * the second click and the transparent grab shapes on the third, and AngleTool drags the peak and
 * then the end between clicks. Every change to the points, whether from dragging, shifting,
 * zooming, flipping or rotating, ends in UpdateLines, which repositions the lines, crosses, grab
 * areas and label. Calculate turns the three points into zoom-independent coordinates, stores them
 * and the computed value in the database record, and shows the record's display string.
 */
using System.Drawing;

using DICOMViewerDAL;

namespace DrawingToolsLibrary
{
    public class AngleMeasurement : UIMeasurementBase, UIMeasurementInterface
    {
        /// <summary>
        /// Click counts compared with ClicksNumber in OnDrawingClick and with the tool's click
        /// counter in AngleTool.OnDrawing: after click 1 the peak follows the mouse, after click 2
        /// the end point does, and click 3 finishes the angle.
        /// </summary>
        public const int MAX_DRAWING = 1;
        public const int START_DRAWING = 2;
        public const int END_DRAWING = 3;

        /// <summary>
        /// Part hit at mouse-down, set by MouseDownHandler and read by UpdateShapes to decide which
        /// points a drag moves.
        /// </summary>
        private SelectedAnglePart _selectedAnglePart;

        private MeasurementPoint _startPoint;
        public MeasurementPoint StartPoint
        {
            get { return _startPoint; }
            set { _startPoint = value; }
        }

        private MeasurementPoint _peakPoint;
        public MeasurementPoint PeakPoint
        {
            get { return _peakPoint; }
            set { _peakPoint = value; }
        }

        private MeasurementPoint _endPoint;
        public MeasurementPoint EndPoint
        {
            // Null until the second drawing click, or until BuildFiguresFromDB runs; AngleTool
            // dereferences it only once its counter has reached START_DRAWING.
            get { return _endPoint;  }
        }

        /// <summary>
        /// Visible point markers; in a new drawing _crossPeak and _crossEnd stay null until the
        /// second and third clicks.
        /// </summary>
        private CrossFigure _crossStart;
        private CrossFigure _crossPeak;
        private CrossFigure _crossEnd;

        /// <summary>
        /// Transparent squares and wide transparent lines added to _catchingShapes serve as grab
        /// areas; they exist only after the third click or a load from the database, which is why
        /// UpdateLines checks each for null.
        /// </summary>
        private SquareFigure _catchingCrossStart;
        private SquareFigure _catchingCrossPeak;
        private SquareFigure _catchingCrossEnd;

        private LineFigure _firstLine;
        private LineFigure _catchingFirstLine;

        private LineFigure _secondLine;
        private LineFigure _catchingSecondLine;

        private LabelFigure _ValueText;

        /// <summary>
        /// Starts a new angle at the first click: start and peak share the mouse position, so the
        /// first line has zero length until the peak is dragged away.
        /// </summary>
        public AngleMeasurement(Point MousePosition, AngleTool pAngleTool, MeasurementCommonInfo MCI, ToolCurrentData pCurrentData)
            : base(MCI, pCurrentData)
        {
            _DrawingClicksAmount = END_DRAWING;

            _mesTool = pAngleTool;

            _startPoint = new MeasurementPoint(MousePosition, MCI.iImageManipulator);
            _Points.Add(_startPoint);

            _peakPoint = new MeasurementPoint(MousePosition, MCI.iImageManipulator);
            _Points.Add(_peakPoint);

            _firstLine = MCI.GraphicHandler.CreateLine(MousePosition, MousePosition, _shapes, new ShapeInfo("First line", pAngleTool, Color.Yellow), Color.YellowGreen, true, StaticRepository.LineWidth);
            _crossStart = MCI.GraphicHandler.CreateCross(MousePosition, _shapes, new ShapeInfo("Start", _mesTool, Color.Orange), Color.YellowGreen);

            _ValueText = MCI.GraphicHandler.CreateLabel(Color.Cyan, _shapes);
            // Provisional label spot 20 pixels above the vertex; the next UpdateLines call
            // replaces it with GetLabelPosition.
            _ValueText.UpdatePosition(new Point(_peakPoint.RealPoint.X + 5, _peakPoint.RealPoint.Y - 20));

            InteractiveCalculation = true; 
        }

        /// <summary>
        /// Rebuilds a saved angle from its database record at the given zoom. UpdateLines here
        /// reads _peakPoint and the line figures, which BuildFiguresFromDB sets when the record
        /// holds at least three points.
        /// </summary>
        public AngleMeasurement(Measurement mes, AngleTool pAngleTool, MeasurementCommonInfo MCI, double Zoom, ToolCurrentData pCurrentData)
            :base(MCI, mes, pAngleTool, Zoom, pCurrentData)
        {
            _DrawingClicksAmount = END_DRAWING;

            _ValueText = MCI.GraphicHandler.CreateLabel(Color.Cyan, _shapes);
            _ValueText.UpdateText(_DBMeasurement.DisplayString);
            _ValueText.UpdatePosition(GetLabelPosition());

            InteractiveCalculation = true;

            _ValueText.SetVisibility(true);
            UpdateLines(true);   
        }

        /// <summary>
        /// Places the label near the vertex, normally 5 pixels right and 10 up. When the peak lies
        /// left of both start and end, both arms run rightwards, so the label is pushed left by 10
        /// pixels per display-string character; when the peak is left of the start only, the label
        /// is lifted to 20 pixels up instead. Example: peak (100,100), start (200,100), end
        /// (150,50) and a 5-character string give (50,90).
        /// </summary>
        private Point GetLabelPosition()
        {
            int labelCoordX = _peakPoint.RealPoint.X + 5;
            int labelCoordY = _peakPoint.RealPoint.Y - 10;

            if (_endPoint != null)
                if (_peakPoint.RealPoint.X < _startPoint.RealPoint.X)
                {
                    if (_peakPoint.RealPoint.X < _endPoint.RealPoint.X)
                    {
                        labelCoordX = _peakPoint.RealPoint.X - _DBMeasurement.DisplayString.Length * 10;
                    }
                    else
                        labelCoordY = _peakPoint.RealPoint.Y - 20;
                }

            return new Point(labelCoordX, labelCoordY);
        }

        /// <summary>
        /// Maps stored points in order to start, peak and end, then builds for each arm a visible
        /// line plus a wider transparent catching line, and for each point a cross plus a
        /// transparent catching square. With fewer than three points nothing is built.
        /// </summary>
        protected override void BuildFiguresFromDB(Measurement mes)
        {
            if (_Points != null && _Points.Count > 2)
            {
                _startPoint = _Points[0];
                _peakPoint = _Points[1];
                _endPoint = _Points[2];

                // The descriptions passed here ("First line", "Start" and so on) are the strings
                // MouseDownHandler matches to decide what a drag moves.
                _firstLine = MCI.GraphicHandler.CreateLine(_startPoint.RealPoint, _peakPoint.RealPoint, _shapes, new ShapeInfo("First line", _mesTool, Color.Yellow), Color.YellowGreen, true, StaticRepository.LineWidth);
                _catchingFirstLine = MCI.GraphicHandler.CreateLine(_startPoint.RealPoint, _peakPoint.RealPoint, _catchingShapes, new ShapeInfo("First line", _mesTool, Color.Orange), Color.Transparent, false, StaticRepository.CatchingLineWidth);
                // When _catchingShapes is empty on entry, index 0 is the first catching line and
                // index 1 the second, since each LineFigure adds exactly one shape; only these two
                // are enabled.
                _catchingShapes[0].Enabled = true;

                _secondLine = MCI.GraphicHandler.CreateLine(_peakPoint.RealPoint, _endPoint.RealPoint, _shapes, new ShapeInfo("Second line", _mesTool, Color.Yellow), Color.YellowGreen, true, StaticRepository.LineWidth);
                _catchingSecondLine = MCI.GraphicHandler.CreateLine(_peakPoint.RealPoint, _endPoint.RealPoint, _catchingShapes, new ShapeInfo("Second line", _mesTool, Color.Orange), Color.Transparent, false, StaticRepository.CatchingLineWidth);
                _catchingShapes[1].Enabled = true;

                _crossStart = MCI.GraphicHandler.CreateCross(_startPoint.RealPoint, _shapes, new ShapeInfo("Start", _mesTool, Color.Orange), Color.YellowGreen);
                _catchingCrossStart = MCI.GraphicHandler.CreateSquare(_startPoint.RealPoint, Color.Transparent, _catchingShapes, new ShapeInfo("Start", _mesTool, Color.Transparent), StaticRepository.CatchingRectangleSize);

                _crossPeak = MCI.GraphicHandler.CreateCross(_peakPoint.RealPoint, _shapes, new ShapeInfo("Peak", _mesTool, Color.Orange), Color.YellowGreen);
                _catchingCrossPeak = MCI.GraphicHandler.CreateSquare(_peakPoint.RealPoint, Color.Transparent, _catchingShapes, new ShapeInfo("Peak", _mesTool, Color.Transparent), StaticRepository.CatchingRectangleSize);

                _crossEnd = MCI.GraphicHandler.CreateCross(_endPoint.RealPoint, _shapes, new ShapeInfo("End", _mesTool, Color.Orange), Color.YellowGreen);
                _catchingCrossEnd = MCI.GraphicHandler.CreateSquare(_endPoint.RealPoint, Color.Transparent, _catchingShapes, new ShapeInfo("End", _mesTool, Color.Transparent), StaticRepository.CatchingRectangleSize);
            }
        }

        /// <summary>
        /// As in Shift, Zoom and SetFlipRotate, the base adjusts the points first and
        /// UpdateLines(true) then moves every figure, crosses and grab areas included.
        /// </summary>
        public override void ResetScale(double Factor)
        {
            base.ResetScale(Factor);

            UpdateLines(true);
        }

        public override void SetFlipRotate()
        {
            base.SetFlipRotate();

            UpdateLines(true);
        }

        /// <summary>
        /// Takes the label's shapes off the drawing container; the label figure still keeps them in
        /// its own list.
        /// </summary>
        public override void RemoveLabels()
        {
            foreach (IShape shape in _ValueText.Shapes)
            {
                MCI.iContainer.RemoveChild(shape);
            }
        }

        public override void Shift(double ShiftX, double ShiftY)
        {
            base.Shift(ShiftX, ShiftY);

            UpdateLines(true);
        }

        public override void Zoom(double Zoom)
        {
            base.Zoom(Zoom);

            UpdateLines(true);
        }

        /// <summary>
        /// Moves points by the mouse delta from CalculateShifts according to the part picked at
        /// mouse-down: a cross moves its own point, and either arm moves all three so the angle is
        /// translated unchanged. With no part matched the points stay put, but the figures are
        /// still refreshed.
        /// </summary>
        public override void UpdateShapes(Point oldMousePosition, Point newMousePosition)
        {
            PointF points = CalculateShifts(oldMousePosition, newMousePosition);
            double ShiftX = points.X;
            double ShiftY = points.Y;

            bool needUpdateLines = true;

            switch (_selectedAnglePart)
            {
                case SelectedAnglePart.StartPoint:
                    _startPoint.UpdatePoints(ShiftX, ShiftY);                    
                    break;
                case SelectedAnglePart.PeakPoint:
                    _peakPoint.UpdatePoints(ShiftX, ShiftY);                    
                    break;
                case SelectedAnglePart.AllShapes:
                    _startPoint.UpdatePoints(ShiftX, ShiftY);
                    _endPoint.UpdatePoints(ShiftX, ShiftY);
                    _peakPoint.UpdatePoints(ShiftX, ShiftY);
                    break;
                case SelectedAnglePart.EndPoint:
                    _endPoint.UpdatePoints(ShiftX, ShiftY);
                    break;
                default:
                    break;
            }

            if (needUpdateLines)
                UpdateLines(true);
        }

        /// <summary>
        /// Always moves the visible arms and the label to the current points. With AllLines false,
        /// as while the mouse moves during drawing, crosses and catching shapes are left where they
        /// are; with true they follow too. The null checks cover figures not yet created at the
        /// current drawing stage.
        /// </summary>
        public void UpdateLines(bool AllLines)
        {
            _firstLine.UpdatePosition(_startPoint.RealPoint, _peakPoint.RealPoint);

            if (_secondLine != null)
            {
                _secondLine.UpdatePosition(_peakPoint.RealPoint, _endPoint.RealPoint);
            }

            _ValueText.UpdatePosition(GetLabelPosition());

            if (AllLines)
            {
                if (_catchingFirstLine != null)
                {
                    _catchingFirstLine.UpdatePosition(_startPoint.RealPoint, _peakPoint.RealPoint);
                }
                if (_catchingSecondLine != null)
                {
                    _catchingSecondLine.UpdatePosition(_peakPoint.RealPoint, _endPoint.RealPoint);
                }

                if (_catchingCrossStart != null)
                    _catchingCrossStart.UpdatePosition(_startPoint.RealPoint);
                if (_catchingCrossPeak != null)
                    _catchingCrossPeak.UpdatePosition(_peakPoint.RealPoint);
                if (_catchingCrossEnd != null)
                    _catchingCrossEnd.UpdatePosition(_endPoint.RealPoint);

                if (_crossStart != null)
                    _crossStart.UpdatePosition(_startPoint.RealPoint);
                if (_crossPeak != null)
                    _crossPeak.UpdatePosition(_peakPoint.RealPoint);
                if (_crossEnd != null)
                    _crossEnd.UpdatePosition(_endPoint.RealPoint);
            }
        }

        /// <summary>
        /// On the second click, adds the end point at the mouse, starts the second arm there at
        /// zero length and drops the peak cross where the peak was dragged. On the third click,
        /// adds the end cross and builds all catching shapes from the final points so the finished
        /// angle can be grabbed. Figures are refreshed before the base implementation runs and sets
        /// IsLastClick.
        /// </summary>
        public override void OnDrawingClick(Point MousePosition, int ClicksNumber, double Zoom, out bool IsLastClick)
        {
            if (ClicksNumber == START_DRAWING)
            {
                _endPoint = new MeasurementPoint(MousePosition, MCI.iImageManipulator);
                _Points.Add(_endPoint);
                _secondLine = MCI.GraphicHandler.CreateLine(MousePosition, MousePosition, _shapes, new ShapeInfo("Second line", _mesTool, Color.Yellow), Color.YellowGreen, true, StaticRepository.LineWidth);
                _crossPeak = MCI.GraphicHandler.CreateCross(MousePosition, _shapes, new ShapeInfo("Peak", _mesTool, Color.Orange), Color.YellowGreen);
            }
            else if (ClicksNumber == END_DRAWING)
            {                
                _crossEnd = MCI.GraphicHandler.CreateCross(MousePosition, _shapes, new ShapeInfo("End", _mesTool, Color.Orange), Color.YellowGreen);

                _catchingFirstLine = MCI.GraphicHandler.CreateLine(_startPoint.RealPoint, _peakPoint.RealPoint, _catchingShapes, new ShapeInfo("First line", _mesTool, Color.Orange), Color.Transparent, false, StaticRepository.CatchingLineWidth);
                _catchingShapes[0].Enabled = true;
                _catchingSecondLine = MCI.GraphicHandler.CreateLine(_peakPoint.RealPoint, _endPoint.RealPoint, _catchingShapes, new ShapeInfo("Second line", _mesTool, Color.Orange), Color.Transparent, false, StaticRepository.CatchingLineWidth);
                _catchingShapes[1].Enabled = true;

                _catchingCrossStart = MCI.GraphicHandler.CreateSquare(_startPoint.RealPoint, Color.Transparent, _catchingShapes, new ShapeInfo("Start", _mesTool, Color.Transparent), StaticRepository.CatchingRectangleSize);
                _catchingCrossPeak = MCI.GraphicHandler.CreateSquare(_peakPoint.RealPoint, Color.Transparent, _catchingShapes, new ShapeInfo("Peak", _mesTool, Color.Transparent), StaticRepository.CatchingRectangleSize);
                _catchingCrossEnd = MCI.GraphicHandler.CreateSquare(_endPoint.RealPoint, Color.Transparent, _catchingShapes, new ShapeInfo("End", _mesTool, Color.Transparent), StaticRepository.CatchingRectangleSize);               
            }

            UpdateLines(true);

            base.OnDrawingClick(MousePosition, ClicksNumber, Zoom, out  IsLastClick);
        }

        /// <summary>
        /// Maps the Description of the hit shape to a part; either line selects the whole angle. An
        /// unknown description keeps the previous selection.
        /// </summary>
        protected override void MouseDownHandler(string senderDesc)
        {
            switch (senderDesc)
            {
                case "First line":
                case "Second line":
                    _selectedAnglePart = SelectedAnglePart.AllShapes;
                    break;
                case "Start":
                    _selectedAnglePart = SelectedAnglePart.StartPoint;
                    break;
                case "Peak":
                    _selectedAnglePart = SelectedAnglePart.PeakPoint;
                    break;
                case "End":
                    _selectedAnglePart = SelectedAnglePart.EndPoint;
                    break;
            }
        }

        /// <summary>
        /// Skipped until the end point exists, that is before the second drawing click. Points are
        /// divided by Zoom into unzoomed coordinates, so an absolute (300,150) at zoom 1.5 becomes
        /// (200,100); these overwrite the stored points unless AddPoints is true and go to the
        /// analysis function, whose value is stored under its spec ID.
        /// </summary>
        public override void Calculate(bool AddPoints, double Zoom, bool FromMouseUp)
        {
            //Check for the need of calculation
            if (_endPoint == null)
                return;

            BeforeSave(AddPoints, Zoom);       

            if (!AddPoints)
            {
                _DBMeasurement.Points[0].X = _startPoint.AbsolutePoint.X / Zoom;
                _DBMeasurement.Points[0].Y = _startPoint.AbsolutePoint.Y / Zoom;
                _DBMeasurement.Points[1].X = _peakPoint.AbsolutePoint.X / Zoom;
                _DBMeasurement.Points[1].Y = _peakPoint.AbsolutePoint.Y / Zoom;
                _DBMeasurement.Points[2].X = _endPoint.AbsolutePoint.X / Zoom;
                _DBMeasurement.Points[2].Y = _endPoint.AbsolutePoint.Y / Zoom;
            }

            PointF firstLineStart = new PointF(_startPoint.AbsolutePoint.X / (float)Zoom, _startPoint.AbsolutePoint.Y / (float)Zoom);
            PointF firstLineEnd = new PointF(_peakPoint.AbsolutePoint.X / (float)Zoom, _peakPoint.AbsolutePoint.Y / (float)Zoom);
            PointF secondLineEnd = new PointF(_endPoint.AbsolutePoint.X / (float)Zoom, _endPoint.AbsolutePoint.Y / (float)Zoom);

            CalculationResult calcResult = myCurrentData.myAnalysisFunction.Calculate(firstLineStart, firstLineEnd, secondLineEnd);

            _DBMeasurement.AddValue((int)calcResult.spec.MeasurementSpecID, calcResult.Value);

            _ValueText.UpdateText(_DBMeasurement.DisplayString);
        }
    }
}
