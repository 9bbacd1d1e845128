/*
 * Example host of DrawingToolsLibrary: shows an image file in a PictureBox and passes the mouse to
 * the chosen tool, so the user draws line, density and angle measurements on it and drags them.
 * The Delete key removes the measurement under the mouse; the tool bar also changes zoom, flip
 * and rotation. Usage: DrawingToolsExample.exe <image file>
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DICOMViewerDAL;
using DICOMViewLibrary;
using DrawingToolsLibrary;

namespace DrawingToolsExample
{
    static class Program
    {
        /// <summary>
        /// Windows Forms expects its UI thread to run in a single-threaded apartment, so the entry
        /// point carries this attribute.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Without an argument the program writes the usage line to standard error and exits
            // without opening a window.
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: DrawingToolsExample.exe <image file>");
                return;
            }
            // Only the first argument is used, as the image path; any further arguments are
            // ignored.
            Application.Run(new ExampleForm(args[0]));
        }
    }

    class ExampleForm : Form
    {
        /// <summary>
        /// The black background shows around the image wherever the fitted picture does not fill
        /// the box.
        /// </summary>
        private readonly PictureBox _box = new PictureBox { Dock = DockStyle.Fill, BackColor = Color.Black };
        private readonly ImageManipulator _manipulator;
        /// <summary>
        /// Holds one tool per MeasurementTools value, in enum order, so each index matches the
        /// position of its tool bar button.
        /// </summary>
        private readonly List<UIToolInterface> _tools = new List<UIToolInterface>();
        /// <summary>
        /// Receives every mouse event on the surface; it is set before the mouse handlers are
        /// attached.
        /// </summary>
        private UIToolInterface _tool;

        public ExampleForm(string path)
        {
            Text = "Drawing tools - " + path;
            ClientSize = new Size(800, 600);
            // KeyPreview lets the form's KeyDown see the Delete key even while the surface or the
            // tool bar has focus.
            KeyPreview = true;
            ToolStrip bar = new ToolStrip();
            // The fill box is added before the tool bar, so the bar docks at the top first and the
            // box fills the rest instead of lying under the bar.
            Controls.Add(_box);
            Controls.Add(bar);

            // The display area starts at the box's current size; the Resize handler below keeps it
            // up to date afterwards.
            _manipulator = new ImageManipulator(new Bitmap(path), _box.ClientSize);
            IGraphicHandler handler = GraphicHandlerFactory.CreateGraphicHandler(true, _box);
            MeasurementCommonInfo mci = new MeasurementCommonInfo(_manipulator, handler, true);
            // Every identifier, study included, is the file path, so all measurements of this
            // image belong to one study and one patient ID.
            ImageFile image = new ImageFile { FilePath = path, SOPInstanceUID = path, SeriesUID = path, ParentInfo = new SeriesInfo { StudyInfo = new Study { StudyInstanceUID = path } } };
            // PatientInfo already exists here because Study creates it in its field initializer.
            image.ParentInfo.StudyInfo.PatientInfo.PatientID = path;

            foreach (MeasurementTools id in Enum.GetValues(typeof(MeasurementTools)))
            {
                // All tools share one MeasurementCommonInfo, but each gets its own
                // AnalysisFunction.
                UIToolInterface tool = UIToolFactory.CreateUITool(id, mci, new AnalysisFunction());
                // Each tool gets the manipulator's current fit relation, start point and zoom, and
                // an empty list of ultrasound regions.
                tool.SetFileInfo(image, _manipulator.CurrentRelation, new List<USRegionView>(), _manipulator.StartPoint, _manipulator.CurrentDisplayParameters.Zoom);
                tool.ResetScale();
                _tools.Add(tool);
                // The lambda captures the foreach variable, which is fresh in each iteration, so
                // each button selects its own tool; the button text is the enum name, such as
                // "Line".
                bar.Items.Add(id.ToString(), null, (s, e) => ChooseTool(tool, (ToolStripButton)s));
            }
            // The first button belongs to the first tool because buttons are added in tool order,
            // before the separator.
            ChooseTool(_tools[0], (ToolStripButton)bar.Items[0]);
            bar.Items.Add(new ToolStripSeparator());
            // The zoom, flip and rotate buttons change this one object in place, so they depend on
            // the manipulator keeping the same DisplayParameters instance.
            DisplayParameters dp = _manipulator.CurrentDisplayParameters;
            // Each step multiplies by 1.25, so 1 becomes 1.25 and then 1.5625; "Zoom -" divides by
            // the same factor.
            bar.Items.Add("Zoom +", null, (s, e) => Redisplay(() => dp.Zoom *= 1.25));
            bar.Items.Add("Zoom -", null, (s, e) => Redisplay(() => dp.Zoom /= 1.25));
            bar.Items.Add("Flip H", null, (s, e) => Redisplay(() => dp.FlipHorizontally = !dp.FlipHorizontally));
            bar.Items.Add("Flip V", null, (s, e) => Redisplay(() => dp.FlipVertically = !dp.FlipVertically));
            // Rotation advances by 90 and wraps: 0, 90, 180, 270, then back to 0.
            bar.Items.Add("Rotate", null, (s, e) => Redisplay(() => dp.Rotate = (dp.Rotate + 90) % 360));

            // The library's shape container covers the PictureBox and receives the mouse.
            Control surface = _box.Controls[0];
            surface.MouseDown += (s, e) => _tool.MouseDown(e.Location);
            surface.MouseMove += (s, e) => _tool.MouseMove(e.Location);
            surface.MouseUp += (s, e) => _tool.MouseUp(e.Location);
            surface.Paint += (s, e) => PaintImage(e.Graphics);
            // A resize hands the new client size to the manipulator, which changes the fit
            // relation and the start point.
            _box.Resize += (s, e) => Redisplay(() => _manipulator.DisplayArea = _box.ClientSize);
            // Delete goes to every tool, not only the current one, so a highlighted measurement of
            // any type is removed.
            KeyDown += (s, e) => { if (e.KeyCode == Keys.Delete) _tools.ForEach(t => t.DeleteHiglightedMeasurement()); };
        }

        private void ChooseTool(UIToolInterface tool, ToolStripButton button)
        {
            _tool = tool;
            // The loop checks only the chosen button; all other buttons are unchecked, and the
            // separator is skipped because it is not a ToolStripButton.
            foreach (ToolStripItem item in button.Owner.Items)
                if (item is ToolStripButton)
                    ((ToolStripButton)item).Checked = item == button;
        }

        /// <summary>
        /// The change is applied first, then each tool rescales its measurements to the new
        /// geometry, and finally the surface is invalidated so the image is repainted.
        /// </summary>
        private void Redisplay(Action change)
        {
            change();
            _tools.ForEach(t => t.ResetScale());
            _box.Controls[0].Invalidate();
        }

        /// <summary>
        /// Draws the frame flipped, then rotated, at the manipulator's start point and scale.
        /// </summary>
        private void PaintImage(Graphics g)
        {
            DisplayParameters dp = _manipulator.CurrentDisplayParameters;
            // The frame is cloned because RotateFlip changes the bitmap, and GetCurrentFrameBitmap
            // returns the manipulator's own frame.
            using (Bitmap shown = (Bitmap)_manipulator.GetCurrentFrameBitmap().Clone())
            {
                // The flips run before the rotation, in the same order that DisplayParameters maps
                // points.
                if (dp.FlipHorizontally) shown.RotateFlip(RotateFlipType.RotateNoneFlipX);
                if (dp.FlipVertically) shown.RotateFlip(RotateFlipType.RotateNoneFlipY);
                shown.RotateFlip(dp.NormalizedRotate == 90 ? RotateFlipType.Rotate90FlipNone : dp.NormalizedRotate == 180 ? RotateFlipType.Rotate180FlipNone : dp.NormalizedRotate == 270 ? RotateFlipType.Rotate270FlipNone : RotateFlipType.RotateNoneFlipNone);
                Size s = _manipulator.ScaledSize;
                // ScaledSize is measured before rotation, so a 400x300 result at 90 or 270 degrees
                // is drawn as 300x400, matching the size StartPoint centres.
                Size turned = dp.NormalizedRotate % 180 != 0 ? new Size(s.Height, s.Width) : s;
                g.DrawImage(shown, new Rectangle(_manipulator.StartPoint, turned));
            }
        }
    }
}
