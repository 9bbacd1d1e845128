/*
 * Tests of both parts, run as a plain program under Mono (Windows Forms needs a display, so run it
 * under xvfb-run). Each test prints PASS or FAIL; the last line counts them and the exit code is 1
 * when any failed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DICOMViewerDAL;
using DICOMViewLibrary;
using DrawingToolsLibrary;
using Microsoft.VisualBasic.PowerPacks;
using Microsoft.Win32;

static class Tests
{
    static int passed, failed;

    /// <summary>
    /// Windows Forms controls need a single-threaded apartment on the thread that creates them.
    /// </summary>
    [STAThread]
    static int Main()
    {
        Run("RemoveInterop moves the Interop DLL up and deletes the open commands", RemoveInteropJob);
        Run("RemoveInterop leaves a folder without the Interop copy as it is", RemoveInteropNoCopy);
        Run("density: a click draws a cross and the pixel value", DensityJob);
        Run("density: a point off the image shows N/A", DensityOffImage);
        Run("angle: three clicks draw both arms and the angle", AngleJob);
        Run("line: two clicks, the end following the mouse, give the line and its length", LineJob);
        Run("restore: saved line, density and angle show at the current zoom", RestoreJob);
        Run("rescale: zoom, flip and rotation move the shapes, the image point stays", RescaleJob);
        Run("drag: pressing a shape and moving through the container moves the measurement", DragJob);
        Run("delete: the measurement under the mouse is deleted", DeleteHighlighted);
        Run("frames: only the current file's frame is shown", FrameJob);
        Run("study: measurements are collected and removed by patient and study", StudyJob);
        Run("ClearAll empties the box", ClearAllJob);
        Run("MeasurementPoint maps absolute and real points both ways", PointMapping);
        Run("AdjustPoint turns a screen move into image space", AdjustPointRule);
        Console.WriteLine(passed + " passed, " + failed + " failed");
        return failed == 0 ? 0 : 1;
    }

    static void Run(string name, Action test)
    {
        // Calls made through reflection wrap a thrown exception in TargetInvocationException, so
        // the inner exception is printed when there is one.
        try { test(); passed++; Console.WriteLine("PASS " + name); }
        catch (Exception e) { failed++; Console.WriteLine("FAIL " + name + ": " + (e.InnerException ?? e)); }
    }

    static void Equal(object expected, object actual, string what)
    {
        // object.Equals compares boxed numbers and Points by value and passes null against null,
        // but the types must match: an int 2 does not equal a long 2.
        if (!Equals(expected, actual))
            throw new Exception(what + ": expected " + expected + ", got " + actual);
    }

    // ---- RemoveInterop ----

    static void RunRemoveInterop(string folder)
    {
        // Finds the assembly by name and invokes its entry point directly. The path is split at
        // spaces, so a folder name containing a space reaches the program as several arguments.
        Assembly.Load("RemoveInterop").EntryPoint.Invoke(null, new object[] { folder.Split(' ') });
    }

    static string NewFolder()
    {
        // The name holds a space and a 32-digit GUID, so each test gets its own folder, and
        // RunRemoveInterop splits the path.
        string dir = Path.Combine(Path.GetTempPath(), "remove interop " + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "Interop.rzdcxLib.dll"), "old");
        return dir;
    }

    static void RemoveInteropJob()
    {
        string dir = NewFolder();
        Directory.CreateDirectory(Path.Combine(dir, "Interop"));
        File.WriteAllText(Path.Combine(dir, "Interop", "Interop.rzdcxLib.dll"), "new");
        // Creates each class's open command key under HKEY_CLASSES_ROOT with a value named
        // command, which the run must delete.
        foreach (string cls in new[] { "DCM file", "DICOM file" })
            using (RegistryKey k = Registry.ClassesRoot.CreateSubKey(cls + "\\shell\\open\\command"))
                k.SetValue("command", "viewer.exe %1");

        RunRemoveInterop(dir);

        Equal("new", File.ReadAllText(Path.Combine(dir, "Interop.rzdcxLib.dll")), "root DLL");
        Equal(false, File.Exists(Path.Combine(dir, "Interop", "Interop.rzdcxLib.dll")), "subfolder DLL left");
        // OpenSubKey gives null for a missing key, so GetValue here would throw; the test thus
        // expects each key kept and only its command value removed.
        foreach (string cls in new[] { "DCM file", "DICOM file" })
            using (RegistryKey k = Registry.ClassesRoot.OpenSubKey(cls + "\\shell\\open\\command"))
                Equal(null, k.GetValue("command"), cls + " command");
        Directory.Delete(dir, true);
    }

    static void RemoveInteropNoCopy()
    {
        string dir = NewFolder();
        Directory.CreateDirectory(Path.Combine(dir, "Interop"));
        RunRemoveInterop(dir);
        // Adds one more argument, missing, after the path parts. The call must still not throw,
        // and the root copy must keep its old text.
        RunRemoveInterop(dir + " missing");
        Equal("old", File.ReadAllText(Path.Combine(dir, "Interop.rzdcxLib.dll")), "root DLL");
        Directory.Delete(dir, true);
    }

    // ---- DrawingToolsLibrary, hosted as a viewer hosts it ----

    /// <summary>
    /// A 200x150 image whose pixel (x, y) is (x, y, 0), so its density is (x + y) / 3, shown in a
    /// PictureBox of the given size.
    /// </summary>
    class Host
    {
        public readonly PictureBox Box = new PictureBox();
        public readonly ImageManipulator IM;
        public readonly IGraphicHandler Handler;
        public readonly ImageFile Image;
        public readonly List<UIToolInterface> Tools = new List<UIToolInterface>();

        public Host(int width = 400, int height = 300)
        {
            Box.Size = new Size(width, height);
            // Pixel (x, y) gets red x and green y; both stay within 0 to 255 because the image is
            // 200 by 150.
            Bitmap bmp = new Bitmap(200, 150);
            for (int x = 0; x < 200; x++)
                for (int y = 0; y < 150; y++)
                    bmp.SetPixel(x, y, Color.FromArgb(x, y, 0));
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            bmp.Save(file);
            IM = new ImageManipulator(bmp, Box.ClientSize);
            // The properties below look for a ShapeContainer and Labels in Box.Controls, so they
            // assume this call yields the PictureBox handler.
            Handler = GraphicHandlerFactory.CreateGraphicHandler(true, Box);
            // Saved builds measurements with this file path and these UIDs and patient ID, so they
            // match this image.
            Image = new ImageFile { FilePath = file, SOPInstanceUID = "1.2.3", SeriesUID = "1.2", ParentInfo = new SeriesInfo { StudyInfo = new Study { StudyInstanceUID = "1" } } };
            Image.ParentInfo.StudyInfo.PatientInfo.PatientID = "P1";
        }

        public UIToolInterface Tool(MeasurementTools id)
        {
            UIToolInterface tool = UIToolFactory.CreateUITool(id, new MeasurementCommonInfo(IM, Handler, true), new AnalysisFunction());
            // Each tool gets the file and the current scale and then ResetScale before use;
            // keeping it in Tools lets Redisplay rescale it later.
            tool.SetFileInfo(Image, IM.CurrentRelation, new List<USRegionView>(), IM.StartPoint, IM.CurrentDisplayParameters.Zoom);
            tool.ResetScale();
            Tools.Add(tool);
            return tool;
        }

        public ShapeContainer Container { get { return Box.Controls.OfType<ShapeContainer>().Single(); } }
        /// <summary>
        /// ShapeCollection offers only Count and an indexer, so shapes are read by index; index 0
        /// is the shape drawn on top.
        /// </summary>
        public List<LineShape> Lines { get { return Enumerable.Range(0, Container.Shapes.Count).Select(i => Container.Shapes[i]).OfType<LineShape>().ToList(); } }
        public string[] Texts { get { return Box.Controls.OfType<Label>().Select(l => l.Text).ToArray(); } }

        /// <summary>
        /// Centres of the crosses: a cross is a horizontal line 10 pixels long.
        /// </summary>
        public List<Point> Crosses
        {
            // A line measurement that happened to be horizontal and 10 pixels long would be
            // counted as well.
            get { return Lines.Where(l => l.StartPoint.Y == l.EndPoint.Y && l.EndPoint.X - l.StartPoint.X == 10).Select(l => new Point(l.StartPoint.X + 5, l.StartPoint.Y)).ToList(); }
        }

        public Measurement Click(UIToolInterface tool, int x, int y)
        {
            Point p = new Point(x, y);
            // The move comes first, so the tool sees the mouse at the point before the press.
            tool.MouseMove(p);
            Measurement m = tool.MouseDown(p);
            tool.MouseUp(p);
            return m;
        }

        public void Mouse(string name, int x, int y)
        {
            // Calls the ShapeContainer's protected OnMouseMove, OnMouseDown or OnMouseUp through
            // reflection, so it hit-tests and dispatches as for a real event, always with the left
            // button and one click.
            typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Container, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        public void Redisplay(Action<DisplayParameters> change)
        {
            // Changes the display parameters in place, then every tool made by Tool rescales its
            // shapes.
            change(IM.CurrentDisplayParameters);
            Tools.ForEach(t => t.ResetScale());
        }
    }

    static void Points(Measurement m, params double[] xy)
    {
        Equal(xy.Length / 2, m.Points.Count, "point count");
        for (int i = 0; i < m.Points.Count; i++)
            Equal(xy[2 * i] + "," + xy[2 * i + 1], m.Points[i].X + "," + m.Points[i].Y, "point " + i);
    }

    static void DensityJob()
    {
        Host h = new Host();
        // The box is twice the image, so (100, 60) is image point (50, 30), with density (50 + 30)
        // / 3 = 26.67, shown as 26.7.
        Measurement m = h.Click(h.Tool(MeasurementTools.Density), 100, 60);
        Points(m, 50, 30);
        Equal("26.7", h.Texts.Single(), "label");
        Equal(new Point(100, 60), h.Crosses.Single(), "cross");
        // Index 0 is the topmost shape, so the transparent square must lie above the cross lines
        // to catch the mouse.
        Equal(Color.Transparent, h.Container.Shapes[0].BorderColor, "catching square on top");
    }

    static void DensityOffImage()
    {
        Host h = new Host(400, 400);
        // In a 400x400 box the doubled image is 400x300 and starts 50 pixels down (PointMapping
        // takes 50 off Y), so y = 20 lies above it.
        h.Click(h.Tool(MeasurementTools.Density), 100, 20);
        Equal("N/A", h.Texts.Single(), "label");
    }

    static void AngleJob()
    {
        Host h = new Host();
        UIToolInterface tool = h.Tool(MeasurementTools.Angle);
        Measurement m = h.Click(tool, 100, 200);
        h.Click(tool, 100, 100);
        tool.MouseMove(new Point(150, 120));
        h.Click(tool, 200, 100);
        // The clicks (100, 200), (100, 100) and (200, 100) are image points (50, 100), (50, 50)
        // and (100, 50): arms straight down and straight right from the vertex, 90 degrees. The
        // move in between adds no point.
        Points(m, 50, 100, 50, 50, 100, 50);
        Equal("90.0°", h.Texts.Single(), "label");
        Equal(3, h.Crosses.Count, "crosses");
        Equal(false, tool.IsDrawing, "drawing ended");
    }

    static void LineJob()
    {
        Host h = new Host();
        UIToolInterface tool = h.Tool(MeasurementTools.Line);
        Measurement m = h.Click(tool, 20, 20);
        tool.MouseMove(new Point(60, 50));
        Equal(true, h.Lines.Any(l => l.StartPoint == new Point(20, 20) && l.EndPoint == new Point(60, 50)), "end follows the mouse");
        h.Click(tool, 80, 100);
        // (20, 20) and (80, 100) halve to (10, 10) and (40, 50): an offset of 30 by 40, so the
        // line is 50 long.
        Points(m, 10, 10, 40, 50);
        Equal("50.0 px", h.Texts.Single(), "label");
        Equal(2, h.Crosses.Count, "crosses");
    }

    static Measurement Saved(Host h, int value, params double[] xy)
    {
        Measurement m = new Measurement(new AnalysisFunction(), h.Image.FilePath, "P1", "1", "1.2", "1.2.3", "", 0);
        for (int i = 0; i < xy.Length; i += 2)
            m.AddPoint(xy[i], xy[i + 1]);
        m.AddValue(value, 42);
        return m;
    }

    static void RestoreJob()
    {
        Host h = new Host();
        h.Tool(MeasurementTools.Line).AddMeasurement(Saved(h, 2, 10, 10, 40, 50));
        // Saved points are image points, so doubled by the relation, (10, 10) and (40, 50) show at
        // (20, 20) and (80, 100).
        Equal(true, h.Lines.Any(l => l.StartPoint == new Point(20, 20) && l.EndPoint == new Point(80, 100)), "line");
        h.Tool(MeasurementTools.Density).AddMeasurement(Saved(h, 1, 50, 30));
        h.Tool(MeasurementTools.Angle).AddMeasurement(Saved(h, 3, 50, 100, 50, 50, 100, 50));
        Equal(true, h.Texts.Contains("42.0 px") && h.Texts.Contains("42.0") && h.Texts.Contains("42.0°"), "labels");
        // Expects the newest figures first in Container.Shapes (angle, then density, then line),
        // with each figure's points from last to first.
        Equal("200,100|100,100|100,200|100,60|80,100|20,20", string.Join("|", h.Crosses.Select(p => p.X + "," + p.Y)), "crosses");
    }

    static void RescaleJob()
    {
        Host h = new Host();
        UIToolInterface tool = h.Tool(MeasurementTools.Density);
        Measurement m = h.Click(tool, 100, 60);
        h.Redisplay(dp => dp.Zoom = 2);
        // At zoom 2 the absolute point is (200, 120); a cross at (0, -30) means the start point
        // moved to (-200, -150).
        Equal(new Point(0, -30), h.Crosses.Single(), "zoom 2");
        h.Redisplay(dp => { dp.Zoom = 1; dp.FlipHorizontally = true; });
        // Flipped horizontally at zoom 1, x = 100 becomes 300 across the 400-wide image.
        Equal(new Point(300, 60), h.Crosses.Single(), "flipped");
        h.Redisplay(dp => { dp.FlipHorizontally = false; dp.Rotate = 90; });
        Equal(new Point(267, 75), h.Crosses.Single(), "rotated");
        Equal("26.7", h.Texts.Single(), "label");
        // Pressing and releasing on the moved cross without moving must leave the image point at
        // (50, 30).
        h.Mouse("OnMouseDown", 267, 75);
        h.Mouse("OnMouseUp", 267, 75);
        Points(m, 50, 30);
    }

    static void DragJob()
    {
        Host h = new Host();
        UIToolInterface tool = h.Tool(MeasurementTools.Line);
        Measurement m = h.Click(tool, 20, 20);
        h.Click(tool, 80, 100);
        // The move before the press sets the container's hovered shape at the line's end.
        h.Mouse("OnMouseMove", 80, 100);
        h.Mouse("OnMouseDown", 80, 100);
        Equal(true, tool.IsMoving, "drag started");
        h.Mouse("OnMouseMove", 86, 108);
        h.Mouse("OnMouseMove", 110, 120);
        h.Mouse("OnMouseUp", 110, 120);
        Equal(false, tool.IsMoving, "drag ended");
        // The end was dragged by (30, 20) on screen, which is (15, 10) in the image: (40, 50)
        // becomes (55, 60), and the length is √(45² + 50²) ≈ 67.3.
        Points(m, 10, 10, 55, 60);
        Equal("67.3 px", h.Texts.Single(), "label");
        h.Mouse("OnMouseMove", 65, 70);
        // (65, 70) is the middle of the line from (20, 20) to (110, 120), and dragging it 10 to
        // the right moves both points 5 in the image.
        h.Mouse("OnMouseDown", 65, 70);
        h.Mouse("OnMouseMove", 75, 70);
        h.Mouse("OnMouseUp", 75, 70);
        Points(m, 15, 10, 60, 60);
    }

    static void DeleteHighlighted()
    {
        Host h = new Host();
        UIToolInterface tool = h.Tool(MeasurementTools.Density);
        h.Click(tool, 100, 60);
        h.Click(tool, 200, 60);
        // Hovering the first cross through the container picks that measurement for
        // DeleteHiglightedMeasurement.
        h.Mouse("OnMouseMove", 100, 60);
        tool.DeleteHiglightedMeasurement();
        Equal(new Point(200, 60), h.Crosses.Single(), "cross left");
    }

    static void FrameJob()
    {
        Host h = new Host();
        UIToolInterface tool = h.Tool(MeasurementTools.Density);
        // The measurement is made on frame 1, so showing frame 0 must hide all its lines, and
        // going back to 1 must show them.
        tool.SetFrame(1);
        h.Click(tool, 100, 60);
        tool.DisplayFrameGraphics(0);
        Equal(false, h.Lines.Any(l => l.Visible), "shown on frame 0");
        tool.DisplayFrameGraphics(1);
        Equal(true, h.Lines.All(l => l.Visible), "hidden on frame 1");
    }

    static void StudyJob()
    {
        Host h = new Host();
        UIToolInterface tool = h.Tool(MeasurementTools.Density);
        Measurement m = h.Click(tool, 100, 60);
        Study other = new Study { StudyInstanceUID = "2" };
        other.PatientInfo.PatientID = "P1";
        // A study with the same patient but another UID collects nothing, and removing it leaves
        // the tool's own measurement in place.
        tool.RefreshStudyMeasurements(other);
        tool.RemoveMeasurementsFromMemory(other);
        Equal(0, other.Measurements.Count, "other study");
        Study st = h.Image.ParentInfo.StudyInfo;
        tool.RefreshStudyMeasurements(st);
        Equal(m, st.Measurements.Single(), "collected");
        tool.RemoveMeasurementsFromMemory(st);
        // Removing the file's own study drops the measurement and every line and label it drew.
        Equal(null, tool.GetLastMeasurement(), "removed");
        Equal(0, h.Lines.Count + h.Texts.Length, "shapes left");
    }

    static void ClearAllJob()
    {
        Host h = new Host();
        h.Click(h.Tool(MeasurementTools.Density), 100, 60);
        h.Handler.ClearAll();
        Equal(0, h.Container.Shapes.Count + h.Texts.Length, "shapes left");
    }

    static void PointMapping()
    {
        Host h = new Host(400, 400);
        DisplayParameters dp = h.IM.CurrentDisplayParameters;
        // The start point is (0, 50) here, so real (100, 150) is absolute (100, 100), which is
        // image point (50, 50) times 2.
        Equal(new Point(100, 100), new MeasurementPoint(new Point(100, 150), h.IM).AbsolutePoint, "start point taken off");
        dp.FlipVertically = true;
        dp.Rotate = 270;
        MeasurementPoint p = new MeasurementPoint(new Point(100, 150), h.IM);
        // The constructor taking the absolute (250, 250) must map back to the real (100, 150)
        // under the same flip and rotation.
        Equal(new Point(250, 250), p.AbsolutePoint, "absolute");
        Equal(new Point(100, 150), new MeasurementPoint(250, 250, h.IM).RealPoint, "real");
        p.ResetScale(0.5);
        // ResetScale(0.5) halves the absolute point to (125, 125), which then shows at (225, 275).
        Equal(new Point(225, 275), p.RealPoint, "rescaled");
    }

    static void AdjustPointRule()
    {
        Point from = new Point(10, 10);
        // A screen move of (0, +10) under a 90-degree rotation becomes an image move of (+10, 0).
        Equal(new Point(20, 10), DisplayParameters.AdjustPoint(from, new Point(10, 20), false, false, 90), "rotate 90");
        // Flipped horizontally, a screen move of (+5, 0) becomes (-5, 0).
        Equal(new Point(5, 10), DisplayParameters.AdjustPoint(from, new Point(15, 10), true, false, 0), "flip");
        // With the flip and 270 degrees together, the same (+5, 0) becomes (0, +5).
        Equal(new Point(10, 15), DisplayParameters.AdjustPoint(from, new Point(15, 10), true, false, 270), "flip, rotate 270");
    }
}
