/*
 * Models a single-point density probe: a cross, a transparent catching square for grabbing it, and
 * a value label 2 pixels right and 15 pixels up from the point. Every change of the point, from
 * dragging or from shifting, zooming, flipping or rotating, repositions all three figures with
 * that same offset. Calculate stores the point in unzoomed coordinates, checks that it lies on the
 * current frame bitmap, asks the analysis function for the value and shows the record's display
 * string, or N/A when any step throws.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DICOMViewerDAL;

namespace DrawingToolsLibrary
{
    public class DensityMeasurement : UIMeasurementBase, UIMeasurementInterface
    {
        private MeasurementPoint _crossPoint;
        public MeasurementPoint CrossPoint
        {
            get { return _crossPoint; }
        }

        private CrossFigure _cross;
        private SquareFigure _catchingCross;
        private LabelFigure _ValueText;

        Random _random = new Random();


        public DensityMeasurement(Point MousePosition, DensityTool pDensityTool, MeasurementCommonInfo MCI, ToolCurrentData pCurrentData)
            : base(MCI, pCurrentData)
        {
            // One click finishes a probe.
            _DrawingClicksAmount = 1;

            _mesTool = pDensityTool;

            _crossPoint = new MeasurementPoint(MousePosition, MCI.iImageManipulator);
            _Points.Add(_crossPoint);

            CreateFigures();
        }

        private void CreateFigures()
        {
            _cross = MCI.GraphicHandler.CreateCross(_crossPoint.RealPoint, _shapes, new ShapeInfo("Main", _mesTool, Color.Yellow), Color.Violet);
            _catchingCross = MCI.GraphicHandler.CreateSquare(_crossPoint.RealPoint, Color.Transparent, _catchingShapes, new ShapeInfo("Main", _mesTool, Color.Transparent), StaticRepository.CatchingRectangleSize);

            _ValueText = MCI.GraphicHandler.CreateLabel(Color.Cyan, _shapes);
            _ValueText.UpdatePosition(new Point(_crossPoint.RealPoint.X + 2, _crossPoint.RealPoint.Y - 15));
        }

        /// <summary>
        /// Restores a saved probe; this body sets only the click count.
        /// </summary>
        public DensityMeasurement(Measurement mes,  DensityTool pDensityTool, MeasurementCommonInfo MCI, double Zoom, ToolCurrentData pCurrentData)
            : base(MCI, mes, pDensityTool, Zoom, pCurrentData)
        {
            _DrawingClicksAmount = 1;
        }

        /// <summary>
        /// Builds the figures of a saved probe at its first point and shows the stored value.
        /// </summary>
        protected override void BuildFiguresFromDB(Measurement mes)
        {
            _crossPoint = _Points[0];
            CreateFigures();
            _ValueText.UpdateText(mes.DisplayString);
        }

        /// <summary>
        /// The base adjusts the point, then cross, grab square and label are moved to it with the
        /// usual label offset.
        /// </summary>
        public override void ResetScale(double Factor)
        {
            base.ResetScale(Factor);

            _cross.UpdatePosition(_crossPoint.RealPoint);
            _catchingCross.UpdatePosition(_crossPoint.RealPoint);
            _ValueText.UpdatePosition(new Point(_crossPoint.RealPoint.X + 2, _crossPoint.RealPoint.Y - 15));               
        }

        public override void SetFlipRotate()
        {
            base.SetFlipRotate();

            _cross.UpdatePosition(_crossPoint.RealPoint);
            _catchingCross.UpdatePosition(_crossPoint.RealPoint);
            _ValueText.UpdatePosition(new Point(_crossPoint.RealPoint.X + 2, _crossPoint.RealPoint.Y - 15));
        }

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

            _cross.UpdatePosition(_crossPoint.RealPoint);
            _catchingCross.UpdatePosition(_crossPoint.RealPoint);
            _ValueText.UpdatePosition(new Point(_crossPoint.RealPoint.X + 2, _crossPoint.RealPoint.Y - 15)); 
        }

        public override void Zoom(double Zoom)
        {
            base.Zoom(Zoom);

            _cross.UpdatePosition(_crossPoint.RealPoint);
            _catchingCross.UpdatePosition(_crossPoint.RealPoint);
            _ValueText.UpdatePosition(new Point(_crossPoint.RealPoint.X + 2, _crossPoint.RealPoint.Y - 15)); 
        }

        public override void OnDrawingClick(Point MousePosition, int ClicksNumber, double Zoom, out bool IsLastClick)
        {
            base.OnDrawingClick(MousePosition, ClicksNumber, Zoom, out IsLastClick);
        }

        /// <summary>
        /// Unlike the angle, there is no early return, since the single point exists from
        /// construction.
        /// </summary>
        public override void Calculate(bool AddPoints, double Zoom, bool FromMouseUp)
        {
            BeforeSave(AddPoints, Zoom);

            // When AddPoints is false the stored point is overwritten with its absolute position
            // divided by Zoom, so (400,240) at zoom 2 becomes (200,120).
            if (!AddPoints)
            {
                _DBMeasurement.Points[0].X = _crossPoint.AbsolutePoint.X / Zoom;
                _DBMeasurement.Points[0].Y = _crossPoint.AbsolutePoint.Y / Zoom;
            }

            PointF pFrom = new PointF(_crossPoint.AbsolutePoint.X / (float)Zoom, _crossPoint.AbsolutePoint.Y / (float)Zoom);

            // Coordinates are taken down to the pixel that holds them before the check, so (511.6,20.2)
            // reads pixel (511,20). Any exception, from the pixel check or the analysis call, ends in
            // the N/A label.
            try
            {
                //test whether density measurement is within image bounds, exception otherwise
                Color clr = MCI.iImageManipulator.GetCurrentFrameBitmap().GetPixel((int)Math.Floor(pFrom.X), (int)Math.Floor(pFrom.Y));

                CalculationResult calcResult = myCurrentData.myAnalysisFunction.Calculate(pFrom);

                _DBMeasurement.AddValue((int)calcResult.spec.MeasurementSpecID, calcResult.Value);

                _ValueText.UpdateText(_DBMeasurement.DisplayString);
            }
            catch (Exception)
            {
                _ValueText.UpdateText("N/A");
            }
            
        }

        /// <summary>
        /// Drag handler: shifts the point by the mouse delta and moves cross, catching square and
        /// label to it.
        /// </summary>
        public override void UpdateShapes(Point oldMousePosition, Point newMousePosition)
        {
            PointF points = CalculateShifts(oldMousePosition, newMousePosition);
            double ShiftX = points.X;
            double ShiftY = points.Y;

            _crossPoint.UpdatePoints(ShiftX, ShiftY);                

            _cross.UpdatePosition(_crossPoint.RealPoint);                
            _catchingCross.UpdatePosition(_crossPoint.RealPoint);
            _ValueText.UpdatePosition(new Point(_crossPoint.RealPoint.X + 2, _crossPoint.RealPoint.Y - 15));
        }
    }
}
