/*
 * The contracts between tools, measurements, shapes, containers and graphic handlers, and the
 * delegates and enum they share.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DICOMViewerDAL;

namespace DrawingToolsLibrary
{
    /// <summary>
    /// This is the type of a tool's OnMouseUpHandler property and takes no arguments.
    /// </summary>
    public delegate void OnMouseUp();

    /// <summary>
    /// The signature of the mouse handlers that IShape stores as properties.
    /// </summary>
    public delegate void ToolsMouseEventHandler(object sender, MouseEventArgs e);

    /// <summary>
    /// LineMeasurement maps a shape description to a part: "Line" selects AllShapes, "Start"
    /// selects StartPoint and "End" selects EndPoint. PeakPoint is not used by lines.
    /// </summary>
    public enum SelectedAnglePart { StartPoint, PeakPoint, EndPoint, AllShapes }

    /// <summary>
    /// A tool owns the measurements of one kind; the example host feeds it surface mouse positions
    /// and calls ResetScale after every change of zoom, flip, rotation or size.
    /// </summary>
    public interface UIToolInterface
    {
        float CurrentZoom { get; }
        UIMeasurementInterface SelectedMeasurement { get; set; }
        UIMeasurementInterface EnteredMeasurement { get; set; }
        bool IsMoving { get; }
        bool CalculateOnMove { get; set; }
        bool IsUpFromMoving { get; set; }
        bool IsDrawing { get; }
        bool IsLastClick { get; set; }
        bool IsFirstClick { get; set; }
        OnMouseUp OnMouseUpHandler { get; set; }
        AnalysisFunction GetAnalysisFunction();
        void ClearAll();
        void HideAll();
        Measurement MouseDown(Point MousePosition);
        void MouseMove(Point MousePosition);
        Measurement MouseUp(Point MousePosition);
        bool DrawingIsValid(Point MousePosition);
        void ResetScale();
        void Calculate();
        void AddMeasurement(Measurement mes);
        /// <summary>
        /// The example host calls this on every tool when Delete is pressed.
        /// </summary>
        void DeleteHiglightedMeasurement();
        UIMeasurementInterface GetLastMeasurement();
        bool DeleteMeasurementFromView(Measurement mes);
        void Stop();
        void Start();
        void InterruptDrawing();
        void DisplayFrameGraphics(int pFrameIndex);
        void RefreshStudyMeasurements(Study st);
        void RemoveMeasurementsFromMemory(Study st);
        /// <summary>
        /// The example host passes CurrentRelation, StartPoint, the display zoom and an empty
        /// region list.
        /// </summary>
        void SetFileInfo(ImageFile img, float Relation, List<USRegionView> _USRegions, Point startPnt, double pCurrentImageZoom);
        void SetFrame(int pFrameNo);
    }

    public interface UIMeasurementInterface
    {
        int FrameIndex { get; }
        string FilePath { get; }
        bool InteractiveCalculation { get; set; }
        Measurement GetMeasurement();
        /// <summary>
        /// LineMeasurement converts the difference between the two positions into a shift and moves
        /// the selected point or points by it.
        /// </summary>
        void UpdateShapes(Point oldMousePosition, Point newMousePosition);
        /// <summary>
        /// In LineMeasurement, coordinates are divided by Zoom, and the stored points are
        /// overwritten when AddPoints is false.
        /// </summary>
        void Calculate(bool AddPoints, double Zoom, bool FromMouseUp);
        /// <summary>
        /// IsLastClick is reported through the out parameter; a line ends at its second click.
        /// </summary>
        void OnDrawingClick(Point MousePosition, int ClicksNumber, double Zoom, out bool IsLastClick);
        void OnMovingStart();
        void SetVisibility(bool IsVisible);
        void RemoveAllShapes();
        void Stop();
        void Start();
    }

    /// <summary>
    /// One drawn element. The mouse handlers are assigned, and set to null to detach them;
    /// GetPoint is the shape's offset in the container, which the event positions are relative to.
    /// </summary>
    public interface IShape
    {
        object Tag { get; set; }
        bool Enabled { get; set; }
        ToolsMouseEventHandler MouseEnter { get; set; }
        ToolsMouseEventHandler MouseLeave { get; set; }
        ToolsMouseEventHandler MouseDown { get; set; }
        ToolsMouseEventHandler MouseMove { get; set; }
        ToolsMouseEventHandler MouseUp { get; set; }
        void SetColor(Color clr);
        void SetVisibility(bool IsVisible);
        void SetCursorHand(bool IsHand);
        Point GetPoint();
    }

    /// <summary>
    /// LineMeasurement removes the shapes of its label from the container with RemoveChild.
    /// </summary>
    public interface IContainer
    {
        void AddChild(IShape child);
        void RemoveChild(IShape child);
        void ClearAll();
    }

    public interface IFigureBase
    {
        /// <summary>
        /// LineMeasurement iterates these shapes to take its label off the container.
        /// </summary>
        List<IShape> Shapes { get; }
        void Delete(IContainer fromContainer);
    }

    /// <summary>
    /// Each Create method takes the list that receives the figure's shapes: LineMeasurement passes
    /// its visible list for the line and crosses, and its catching list for the transparent grab
    /// shapes.
    /// </summary>
    public interface IGraphicHandler
    {
        IContainer iContainer { get; }
        void ClearAll();
        /// <summary>
        /// LineMeasurement draws the visible line with width 1 and the transparent grab line with
        /// width 8, both without dashes.
        /// </summary>
        LineFigure CreateLine(Point StartPoint, Point EndPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr, bool IsDash, double LineWidth);
        CrossFigure CreateCross(Point CenterPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr);
        /// <summary>
        /// Unlike the other Create methods, the colour comes before the list; grab squares use
        /// RectSize 12.
        /// </summary>
        SquareFigure CreateSquare(Point CenterPoint, Color clr, List<IShape> listToAdd, ShapeInfo pShapeInfo, int RectSize);
        LabelFigure CreateLabel(Color clr, List<IShape> listToAdd);
    }
}
