/*
 * Models one line measurement between a start and an end point. The first click fixes the start,
 * LineTool drags the end point until the second click, which adds the end cross and the
 * transparent grab shapes. Every change to the points ends in UpdateLines, which repositions the
 * line, crosses, grab areas and the length label. Calculate stores both points in zoom-independent
 * coordinates with the length from the analysis function and shows the record's display string.
 */
using System.Drawing;

using DICOMViewerDAL;

namespace DrawingToolsLibrary
{
    public class LineMeasurement : UIMeasurementBase, UIMeasurementInterface
    {
        public const int END_DRAWING = 2;

        private SelectedAnglePart _selectedPart;

        private MeasurementPoint _startPoint;
        private MeasurementPoint _endPoint;
        public MeasurementPoint EndPoint
        {
            get { return _endPoint; }
        }

        private CrossFigure _crossStart;
        private CrossFigure _crossEnd;
        private SquareFigure _catchingCrossStart;
        private SquareFigure _catchingCrossEnd;
        private LineFigure _line;
        private LineFigure _catchingLine;
        private LabelFigure _ValueText;

        /// <summary>
        /// Starts a new line at the first click with both points on the mouse position.
        /// </summary>
        public LineMeasurement(Point MousePosition, LineTool pLineTool, MeasurementCommonInfo MCI, ToolCurrentData pCurrentData)
            : base(MCI, pCurrentData)
        {
            _DrawingClicksAmount = END_DRAWING;

            _mesTool = pLineTool;

            _startPoint = new MeasurementPoint(MousePosition, MCI.iImageManipulator);
            _Points.Add(_startPoint);
            _endPoint = new MeasurementPoint(MousePosition, MCI.iImageManipulator);
            _Points.Add(_endPoint);

            CreateLineAndStartCross();

            _ValueText = MCI.GraphicHandler.CreateLabel(Color.Cyan, _shapes);
            UpdateLines(false);

            InteractiveCalculation = true;
        }

        /// <summary>
        /// Rebuilds a saved line from its database record at the given zoom.
        /// </summary>
        public LineMeasurement(Measurement mes, LineTool pLineTool, MeasurementCommonInfo MCI, double Zoom, ToolCurrentData pCurrentData)
            : base(MCI, mes, pLineTool, Zoom, pCurrentData)
        {
            _DrawingClicksAmount = END_DRAWING;

            _ValueText = MCI.GraphicHandler.CreateLabel(Color.Cyan, _shapes);
            _ValueText.UpdateText(_DBMeasurement.DisplayString);

            InteractiveCalculation = true;

            UpdateLines(true);
        }

        protected override void BuildFiguresFromDB(Measurement mes)
        {
            if (_Points != null && _Points.Count > 1)
            {
                _startPoint = _Points[0];
                _endPoint = _Points[1];

                CreateLineAndStartCross();
                CreateEndCrossAndCatchingShapes();
            }
        }

        private void CreateLineAndStartCross()
        {
            _line = MCI.GraphicHandler.CreateLine(_startPoint.RealPoint, _endPoint.RealPoint, _shapes, new ShapeInfo("Line", _mesTool, Color.Yellow), Color.YellowGreen, false, StaticRepository.LineWidth);
            _crossStart = MCI.GraphicHandler.CreateCross(_startPoint.RealPoint, _shapes, new ShapeInfo("Start", _mesTool, Color.Orange), Color.YellowGreen);
        }

        /// <summary>
        /// The end cross and the transparent grab shapes of a finished line.
        /// </summary>
        private void CreateEndCrossAndCatchingShapes()
        {
            _crossEnd = MCI.GraphicHandler.CreateCross(_endPoint.RealPoint, _shapes, new ShapeInfo("End", _mesTool, Color.Orange), Color.YellowGreen);
            _catchingLine = MCI.GraphicHandler.CreateLine(_startPoint.RealPoint, _endPoint.RealPoint, _catchingShapes, new ShapeInfo("Line", _mesTool, Color.Orange), Color.Transparent, false, StaticRepository.CatchingLineWidth);
            _catchingCrossStart = MCI.GraphicHandler.CreateSquare(_startPoint.RealPoint, Color.Transparent, _catchingShapes, new ShapeInfo("Start", _mesTool, Color.Transparent), StaticRepository.CatchingRectangleSize);
            _catchingCrossEnd = MCI.GraphicHandler.CreateSquare(_endPoint.RealPoint, Color.Transparent, _catchingShapes, new ShapeInfo("End", _mesTool, Color.Transparent), StaticRepository.CatchingRectangleSize);
        }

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

        public override void RemoveLabels()
        {
            foreach (IShape shape in _ValueText.Shapes)
                MCI.iContainer.RemoveChild(shape);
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
        /// A cross moves its own point and the line moves both.
        /// </summary>
        public override void UpdateShapes(Point oldMousePosition, Point newMousePosition)
        {
            PointF points = CalculateShifts(oldMousePosition, newMousePosition);

            if (_selectedPart != SelectedAnglePart.EndPoint)
                _startPoint.UpdatePoints(points.X, points.Y);
            if (_selectedPart != SelectedAnglePart.StartPoint)
                _endPoint.UpdatePoints(points.X, points.Y);

            UpdateLines(true);
        }

        /// <summary>
        /// The label sits 5 pixels right of and 15 above the middle of the line. With AllLines
        /// false only the line and the label follow.
        /// </summary>
        public void UpdateLines(bool AllLines)
        {
            _line.UpdatePosition(_startPoint.RealPoint, _endPoint.RealPoint);
            _ValueText.UpdatePosition(new Point((_startPoint.RealPoint.X + _endPoint.RealPoint.X) / 2 + 5, (_startPoint.RealPoint.Y + _endPoint.RealPoint.Y) / 2 - 15));

            if (AllLines)
            {
                if (_catchingLine != null)
                {
                    _catchingLine.UpdatePosition(_startPoint.RealPoint, _endPoint.RealPoint);
                    _catchingCrossStart.UpdatePosition(_startPoint.RealPoint);
                    _catchingCrossEnd.UpdatePosition(_endPoint.RealPoint);
                }
                _crossStart.UpdatePosition(_startPoint.RealPoint);
                if (_crossEnd != null)
                    _crossEnd.UpdatePosition(_endPoint.RealPoint);
            }
        }

        /// <summary>
        /// The second click adds the end cross and the grab shapes of the finished line.
        /// </summary>
        public override void OnDrawingClick(Point MousePosition, int ClicksNumber, double Zoom, out bool IsLastClick)
        {
            if (ClicksNumber == END_DRAWING)
                CreateEndCrossAndCatchingShapes();

            UpdateLines(true);

            base.OnDrawingClick(MousePosition, ClicksNumber, Zoom, out IsLastClick);
        }

        protected override void MouseDownHandler(string senderDesc)
        {
            switch (senderDesc)
            {
                case "Line":
                    _selectedPart = SelectedAnglePart.AllShapes;
                    break;
                case "Start":
                    _selectedPart = SelectedAnglePart.StartPoint;
                    break;
                case "End":
                    _selectedPart = SelectedAnglePart.EndPoint;
                    break;
            }
        }

        /// <summary>
        /// Points are divided by Zoom into image coordinates, overwrite the stored points unless
        /// AddPoints is true, and go to the analysis function for the length.
        /// </summary>
        public override void Calculate(bool AddPoints, double Zoom, bool FromMouseUp)
        {
            BeforeSave(AddPoints, Zoom);

            if (!AddPoints)
            {
                _DBMeasurement.Points[0].X = _startPoint.AbsolutePoint.X / Zoom;
                _DBMeasurement.Points[0].Y = _startPoint.AbsolutePoint.Y / Zoom;
                _DBMeasurement.Points[1].X = _endPoint.AbsolutePoint.X / Zoom;
                _DBMeasurement.Points[1].Y = _endPoint.AbsolutePoint.Y / Zoom;
            }

            PointF start = new PointF(_startPoint.AbsolutePoint.X / (float)Zoom, _startPoint.AbsolutePoint.Y / (float)Zoom);
            PointF end = new PointF(_endPoint.AbsolutePoint.X / (float)Zoom, _endPoint.AbsolutePoint.Y / (float)Zoom);

            CalculationResult calcResult = myCurrentData.myAnalysisFunction.Calculate(start, end);

            _DBMeasurement.AddValue((int)calcResult.spec.MeasurementSpecID, calcResult.Value);

            _ValueText.UpdateText(_DBMeasurement.DisplayString);
        }
    }
}
