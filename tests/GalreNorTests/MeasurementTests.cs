/*
 * Tests measurements, calculations, M-mode and the automatic bladder volume through
 * UltrasoundArrayControl on the simulated probe. Host puts the control on a 715×537 form, starts
 * the hardware and the probe, and on dispose resets M-mode and the customer type and closes the
 * control. Mouse input never goes through Windows: the control's private pictureBox1_ handlers are
 * invoked by reflection, and Drag sends down, two moves and up. Results are read from Module1's
 * static counters and handles and from private fields through FilterCfmCineVoiceTests.Field.
 * Module1 state outlives each Host, so tests reset what they read (the customer type,
 * iBladderDistance1) before using it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using UltrasoundControl;
using Xunit;

// Measurements, calculations and the automatic bladder volume, through the imaging control on the simulated probe.
// The mouse is the control's own picture box handlers; measurements are made on the frozen image.
[Collection("SimulatedProbe")]
public class MeasurementTests
{
    /// <summary>
    /// Owns the form and the control for one test. The constructor leaves a running probe, and
    /// Dispose undoes the shared settings.
    /// </summary>
    sealed class Host : IDisposable
    {
        public readonly Form Form = new Form { ClientSize = new Size(715, 537) };
        public readonly UltrasoundArrayControl Control = new UltrasoundArrayControl();

        public Host(bool mmode = false, Action<UltrasoundArrayControl> beforeStart = null)
        {
            // The control fills the form, so picture-box coordinates match the 715×537 client
            // area.
            Control.Dock = DockStyle.Fill;
            Form.Controls.Add(Control);
            Form.Show();
            try
            {
                Control.InitializeUltrasoundControlHardware();
                Control.SelectThisProbe(0);
                if (mmode)
                    Control.SetMmode(true);
                // Runs after the probe is selected and before StartProbe, so settings such as the
                // customer type, depth or cine size apply from the first scan.
                beforeStart?.Invoke(Control);
                Control.StartProbe();
                // Waits 1.5 s so frames have arrived before the test freezes or reads anything.
                ControlProbeTests.Wait(1500);
            }
            catch
            {
                // If any setup step throws, the form and control are closed before the exception
                // goes on, so they don't carry over into the next test.
                Dispose();
                throw;
            }
        }

        public void Freeze()
        {
            // Stops the probe and waits 200 ms so the image and its fields have settled before
            // measuring.
            Control.StopProbe();
            ControlProbeTests.Wait(200);
        }

        public void Mouse(string what, Point pt)
        {
            // Finds the private handler named "pictureBox1_" plus the event name. The control is
            // passed as sender, with a single left click and no wheel delta. An unknown name gives
            // a null method and throws.
            typeof(UltrasoundArrayControl).GetMethod("pictureBox1_" + what, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Control, new object[] { Control, new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0) });
        }

        public void Drag(Point from, Point to)
        {
            Mouse("MouseDown", from);
            // One move at the midpoint (integer division) and one at the end point, so the handler
            // sees a drag in progress before the release.
            Mouse("MouseMove", new Point((from.X + to.X) / 2, (from.Y + to.Y) / 2));
            Mouse("MouseMove", to);
            Mouse("MouseUp", to);
        }

        public void Dispose()
        {
            // Resets M-mode and the customer type to 0 before closing, so the next Host does not
            // start with them.
            Module1.SetM_Mode(false);
            Control.SetCustomerType(0);
            Control.CloseComponent();
            Form.Dispose();
        }
    }

    static unsafe List<float> Distances()
    {
        // Resolves Module1's measurement graphics handle to its object and returns its private
        // fDistanceMeasurement list as it is, not a copy.
        object graphics = Module1.ResolveGraphics((GraphicsHandle*)Module1.measGraphics);
        return (List<float>)GalreNorTests.FilterCfmCineVoiceTests.Field(graphics, "fDistanceMeasurement");
    }

    [Fact]
    public void DistanceDraggedWithTheMouseIsItsPixelLengthTimesTheScale()
    {
        using (var h = new Host())
        {
            h.Freeze();
            float mmPerPixel = h.Control.GetMMPerPixel();
            Assert.True(mmPerPixel > 0f);

            h.Control.SetMeasurementsType("DISTANCE");
            // dx 60 and dy 80 give a length of sqrt(60² + 80²) = 100 pixels.
            h.Drag(new Point(300, 100), new Point(360, 180));   // 100 pixels

            Assert.Equal(1, Module1.GetNoOfMeasurementEntities());
            Assert.Equal(100.0 * mmPerPixel, Distances()[0], 3);
        }
    }

    [Fact]
    public unsafe void FivePointAreaIsTheAreaInsideTheCurveDrawnThroughItsClicks()
    {
        using (var h = new Host())
        {
            h.Freeze();
            h.Control.SetMeasurementsType("SPLINE");
            for (int i = 0; i < 5; i++)       // on a circle of 80 pixels: the curve drawn through them encloses 0.943 of it, their pentagon 0.757
            {
                // Five points at 0°, 72° … 288°, clockwise from the top on screen, on a radius of
                // 80 around (300, 250), rounded to whole pixels.
                var pt = new Point(300 + (int)Math.Round(80 * Math.Sin(i * 0.4 * Math.PI)), 250 - (int)Math.Round(80 * Math.Cos(i * 0.4 * Math.PI)));
                h.Mouse("MouseDown", pt);
                h.Mouse("MouseUp", pt);
            }
            Assert.Equal(1, Module1.GetNoOfAerialMeasurements());
            object graphics = Module1.ResolveGraphics((GraphicsHandle*)Module1.measGraphics);
            double circle = Math.PI * Math.Pow(80 * h.Control.GetMMPerPixel(), 2);
            // The 0.92..0.96 range holds the curve's 0.943 of the circle's area and rules out the
            // pentagon's 0.757.
            Assert.InRange((float)GalreNorTests.FilterCfmCineVoiceTests.Field(graphics, "fEntityData"), circle * 0.92, circle * 0.96);
        }
    }

    [Fact]
    public void UndoRemovesTheLastMeasurementAndClearRemovesAll()
    {
        using (var h = new Host())
        {
            h.Freeze();
            h.Control.SetMeasurementsType("DISTANCE");
            h.Drag(new Point(300, 100), new Point(300, 200));
            h.Drag(new Point(250, 150), new Point(350, 150));
            h.Control.SetMeasurementsType("CIRCLE");
            h.Drag(new Point(300, 250), new Point(340, 250));
            // Two distances and one circle make three entities. Only the circle is an area
            // measurement.
            Assert.Equal(3, Module1.GetNoOfMeasurementEntities());
            Assert.Equal(1, Module1.GetNoOfAerialMeasurements());

            // RemoveEntities gives the number of entities left after removing the last one.
            Assert.Equal(2, Module1.RemoveEntities());        // undo: the circle
            Assert.Equal(1, Module1.RemoveEntities());        // undo: the second distance
            Assert.Single(Distances());

            h.Control.SetMeasurementsType("DISTANCE");
            h.Drag(new Point(300, 100), new Point(300, 150));
            // ClearAllMeasurements empties both Module1's entity count and the distance list.
            h.Control.ClearAllMeasurements();
            Assert.Equal(0, Module1.GetNoOfMeasurementEntities());
            Assert.Empty(Distances());
        }
    }

    [Fact]
    public unsafe void AnnotationTypedAfterAClickIsKeptWithItsText()
    {
        using (var h = new Host())
        {
            h.Freeze();
            h.Control.SetMeasurementsType("ANNOTATE");
            h.Mouse("MouseDown", new Point(100, 100));
            h.Mouse("MouseUp", new Point(100, 100));
            // "\b" deletes the B and "\r" ends the entry, leaving "AC".
            foreach (string key in new[] { "A", "B", "\b", "C", "\r" })
                h.Control.EnterAnnotationString(key);

            Assert.Equal(1, Module1.GetNoOfMeasurementEntities());
            // GetAnnotations is read only after WriteAnnotationsToString has filled it.
            Module1.WriteAnnotationsToString();
            Assert.Equal("AC", new string(Module1.GetAnnotations()));
        }
    }

    [Fact]
    public unsafe void CalculationAsksForItsDistancesThenGivesTheVolumeAndStops()
    {
        using (var h = new Host())
        {
            h.Freeze();
            // The screenshot and ImageRect are taken before the calculation starts, for the mirror
            // check on the saved image.
            var screen = new Bitmap(h.Control.GetScreenshotImage());
            var view = (Rectangle)GalreNorTests.FilterCfmCineVoiceTests.Field(Module1.GetManagedImage((ImageHandle*)Module1.usbProbeImage), "ImageRect");
            string folder = PatientTests.NewFolder();
            var messages = new List<string>();
            h.Control.CalculationsUpdated += (s, msg) => messages.Add(msg);
            Assert.True(h.Control.SetCalculationsType("Bladder Volume 2D"));
            h.Control.InitializeCalculations(folder + "\\");   // as the screens give it
            Assert.True(ControlProbeTests.Pump(() => messages.Count == 1));
            // The first message is sent on initialisation and asks for the first distance.
            Assert.Equal("Bladder Volume 2D: Distance 1 of 2", messages[0]);

            h.Drag(new Point(300, 50), new Point(300, 450));   // 400 pixels
            Assert.True(ControlProbeTests.Pump(() => messages.Count == 2));
            Assert.Equal("Bladder Volume 2D: Distance 2 of 2", messages[1]);
            h.Drag(new Point(150, 250), new Point(450, 250));  // 300 pixels
            Assert.True(ControlProbeTests.Pump(() => messages.Count == 3));

            // V = d2 * 0.7 d1 * (d1 + d2) / 2 * (d1 + d2) / 205 * 1.3, mm³ -> ml
            float d1 = (float)(400.0 * h.Control.GetMMPerPixel()), d2 = (float)(300.0 * h.Control.GetMMPerPixel());
            // For example, at 0.1 mm per pixel d1 = 40 and d2 = 30. Then 30 × 28 × 35 × 70/205 ×
            // 1.3 ≈ 13051 mm³, which is 13.05 ml. The message is then "V:   13 ml", since
            // (int)(13.05 + 0.5) = 13 padded to four characters.
            float volume = (float)((float)(d2 * (d1 * 0.7) * (float)((d1 + (double)d2) * 0.5) * (float)((d1 + (double)d2) / 205.0)) * 1.3) / 1000f;
            Assert.True(volume > 5f);
            Assert.Equal(string.Format("V: {0,4:d} ml", (int)(volume + 0.5)), messages[2]);
            Assert.False(Module1.GetPerformingCalculations());
            // Finishing the second distance ends the calculation and writes calculations.txt into
            // the folder.
            Assert.True(File.Exists(Path.Combine(folder, "calculations.txt")));
            // the image as the user sees it: yellow calipers and volume over the grey image
            using (var calc = new Bitmap(Path.Combine(folder, "CalcImage1.jpg")))
            {
                // A pixel counts as yellow when both red and green exceed blue by more than 80.
                Func<int, int, bool> yellow = (x, y) => { Color c = calc.GetPixel(x, y); return c.R - c.B > 80 && c.G - c.B > 80; };
                // The second drag runs along y 250 from x 150 to 450, so its caliper must cross
                // column 200 within rows 248..252.
                Assert.Contains(Enumerable.Range(248, 5), y => yellow(200, y));                              // the second caliper
                Assert.Contains(Enumerable.Range(45, 40), y => Enumerable.Range(40, 100).Any(x => yellow(x, y)));  // "V: ... ml"
                // the image as the screen showed it, not its mirror (mean red difference)
                Func<bool, double> off = mirror => Enumerable.Range(0, view.Width / 3).Average(i => Enumerable.Range(0, view.Height / 9).Average(j =>
                    Math.Abs(calc.GetPixel(i * 3, j * 9).R - screen.GetPixel(view.X + (mirror ? view.Width - 1 - i * 3 : i * 3), view.Y + j * 9).R)));
                // off samples every third column and every ninth row of ImageRect. It gives the
                // mean red difference between the saved image and the screen, either as is or
                // mirrored left to right. The saved image must be less than half as far from the
                // screen as from its mirror.
                Assert.True(off(false) < off(true) / 2, off(false) + " to the screen, " + off(true) + " to its mirror");
            }
            h.Control.StopCalculations();
        }
    }

    // The MIDEREN session as the program joins it: the control has the customer type 1 from the start, a
    // calculation's distances and volume go to the exchange file, the file picked in review is written over
    // a fresh read of it, and the control's close keeps both.
    [Fact]
    public void MiderenCalculationAndReviewedFileBothReachTheExchangeFile()
    {
        // The exchange folder under LocalApplicationData is created, and its MIDEREN.ini is set to
        // Review mode before the Host starts.
        string exchange = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\MIDEREN";
        Directory.CreateDirectory(exchange);
        File.WriteAllText(exchange + @"\MIDEREN.ini", "[MIDEREN]\nOperation Mode=Review\n");
        // The customer type is 1 before StartProbe, as the program sets it.
        using (var h = new Host(beforeStart: c => c.SetCustomerType(1)))
        {
            h.Freeze();
            var messages = new List<string>();
            h.Control.CalculationsUpdated += (s, msg) => messages.Add(msg);
            h.Control.SetCalculationsType("Bladder Volume 2D");
            // The folder is passed without a trailing backslash here.
            h.Control.InitializeCalculations(PatientTests.NewFolder());
            Assert.True(ControlProbeTests.Pump(() => messages.Count == 1));
            h.Drag(new Point(300, 50), new Point(300, 450));
            Assert.True(ControlProbeTests.Pump(() => messages.Count == 2));
            h.Drag(new Point(150, 250), new Point(450, 250));
            Assert.True(ControlProbeTests.Pump(() => messages.Count == 3));

            // A separate CustomerMIDEREN writes the picked file name and is disposed before the
            // control closes. Closing must then keep both that name and the calculation's values.
            using (var picked = new CustomizationLibrary.CustomerMIDEREN())
            {
                picked.MIDERENCurrentFileName = "Image1.bs";
                picked.WriteMIDERENConfigFile();
            }
            h.Control.StopCalculations();
            h.Control.CloseComponent();
        }
        // A fresh instance reads the exchange file back after the control is closed.
        var back = new CustomizationLibrary.CustomerMIDEREN();
        Assert.Equal("Image1.bs", back.MIDERENCurrentFileName);
        Assert.InRange(back.MIDERENDistance1, 1, 1000);
        Assert.InRange(back.MIDERENVolume, 1, 1000000);
    }

    // The simulated probe's dark round region (stubs/probe_stub.c): radius 4 mm, so a sphere of 8 mm = 0.268 ml
    [Fact]
    public unsafe void DarkRoundRegionGivesTheSphereVolumeAClickedWallStaysAndItIsSaved()
    {
        string folder = PatientTests.NewFolder();
        var messages = new List<string>();
        // The distance is reset first, so the Pump below waits for a value from this run.
        Module1.iBladderDistance1 = 0;
        using (var h = new Host(beforeStart: c =>
        {
            c.CalculationsUpdated += (s, msg) => messages.Add(msg);
            c.SetCalculationsType("Bladder Volume");
            c.SetViewBladderMode(true);
            c.InitializeCalculations(folder);
        }))
        {
            // Waits until the automatic calculation has given a first distance and sent at least
            // one message.
            Assert.True(ControlProbeTests.Pump(() => Module1.iBladderDistance1 > 0 && messages.Count > 0));
            Assert.StartsWith("V:", messages[messages.Count - 1]);

            object bladder = Module1.GetAutoBladderVolumeObject((AutoBladderHandle*)Module1.autoBladderVolume);
            float volume = (float)GalreNorTests.FilterCfmCineVoiceTests.Field(bladder, "fVolume");
            // A sphere 8 mm across is π/6 × 512 / 1000 ≈ 0.268 ml. Within ±20 % that is about
            // 0.214..0.322 ml.
            double sphere = Math.PI / 6.0 * 8.0 * 8.0 * 8.0 / 1000.0;
            Assert.InRange(volume, sphere * 0.8, sphere * 1.2);
            Assert.InRange(Module1.iBladderDistance1, 7, 9);
            Assert.InRange(Module1.iBladderDistance2, 7, 9);

            // a click on the bottom wall of the frozen image keeps the wall there
            h.Freeze();
            // The bottom wall point ptCorrV2 is clicked where it is. It must stay within one pixel
            // of that spot.
            Point bottom = (Point)GalreNorTests.FilterCfmCineVoiceTests.Field(bladder, "ptCorrV2");
            h.Mouse("MouseDown", bottom);
            h.Mouse("MouseUp", bottom);
            Assert.InRange(((Point)GalreNorTests.FilterCfmCineVoiceTests.Field(bladder, "ptCorrV2")).Y, bottom.Y - 1, bottom.Y + 1);

            // saved in the calculations folder and, for the MIDEREN customer, in its exchange file
            h.Control.SetCustomerType(1);
            // With customer type 1, saving writes BladderVolume.ini in the folder and also
            // "Distance 2=" in the exchange file. The Frame line must hold a real frame, not -1.
            h.Control.SaveBladderAutoCalculationData();
            string[] lines = File.ReadAllLines(Path.Combine(folder, "BladderVolume.ini"));
            Assert.Contains("Distance1=" + Module1.iBladderDistance1, lines);
            Assert.Contains(lines, l => l.StartsWith("Frame") && l != "Frame=-1");
            string exchange = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\MIDEREN\MIDEREN.ini";
            Assert.Contains("Distance 2=" + Module1.iBladderDistance2, File.ReadAllLines(exchange));
            h.Control.StopCalculations();
        }
    }

    // the view drawn into a bitmap: the control's graphics (SetControlsGraphics) before M-mode lays the view out
    [Fact]
    public unsafe void MmodeDrawsTheVectorOverTheImageTheCalipersTheTimeScaleAndTheInfo()
    {
        // The bitmap has the form's client size, so the view drawn into it uses the screen's
        // coordinates.
        var screen = new Bitmap(715, 537);
        using (var h = new Host(beforeStart: c => { Module1.SetControlsGraphics(Graphics.FromImage(screen)); c.SetMmode(true); }))
        {
            h.Freeze();
            object image = Module1.GetManagedImage((ImageHandle*)Module1.usbProbeImage);
            Func<string, object> field = name => GalreNorTests.FilterCfmCineVoiceTests.Field(image, name);
            // Counts the pixels in a rectangle of the drawn view whose brightness is above 0.9.
            Func<Rectangle, int> white = r => Enumerable.Range(r.X, r.Width).Sum(x => Enumerable.Range(r.Y, r.Height).Count(y => screen.GetPixel(x, y).GetBrightness() > 0.9f));
            Rectangle bImage = (Rectangle)field("ImageRect"), trace = (Rectangle)field("MmodeImgRect");
            Point tip = (Point)field("ptVectorTip");

            // The vector's tip starts in the middle third of the B-mode image.
            Assert.InRange(tip.X, bImage.Left + bImage.Width / 3, bImage.Right - bImage.Width / 3);
            // The vector is a bright vertical line: over 90 % of the image height at the tip's
            // column is white.
            Assert.True(white(new Rectangle(tip.X, bImage.Y, 1, bImage.Height)) > bImage.Height * 0.9);
            // The time caliper is a vertical line down the trace and the distance caliper a
            // horizontal line across it. Each must be white over more than a third of the trace.
            Assert.True(white(new Rectangle((int)field("iTimeCaliper1"), trace.Y, 1, trace.Height)) > trace.Height / 3);
            Assert.True(white(new Rectangle(0, (int)field("iDistCaliper2"), trace.Width, 1)) > trace.Width / 3);
            Assert.True(white(new Rectangle(0, screen.Height - 10, screen.Width, 10)) > 20);    // time scale ticks
            Assert.True(white(new Rectangle(bImage.Right + 10, bImage.Y + 10, 150, 60)) > 50);  // info text

            int x = bImage.X + bImage.Width / 4;                                                // the tip dragged
            // Drags the tip to a quarter of the image width, 4 pixels lower. The tip must then lie
            // within 2 pixels of that column.
            h.Drag(tip, new Point(x, tip.Y + 4));
            Assert.InRange(((Point)field("ptVectorTip")).X, x - 2, x + 2);
        }
    }

    // the trace holds the cine buffer across its width: a caliper pair across N frames reads N frame times
    [Fact]
    public unsafe void MmodeTraceSpreadsTheCineSoCalipersAcrossNFramesReadNFrameTimesAndDragsAddNothing()
    {
        using (var h = new Host(mmode: true, beforeStart: c => c.SetCineBufferSize(16)))
        {
            // The frame time is read from the frame rate while the probe is still running.
            double frameTime = 1.0 / h.Control.GetFramesPerSecRate();
            h.Freeze();
            object image = Module1.GetManagedImage((ImageHandle*)Module1.usbProbeImage);
            Func<string, object> field = name => GalreNorTests.FilterCfmCineVoiceTests.Field(image, name);
            Bitmap trace = (Bitmap)field("bmpMmodeImageOut");
            byte[] before = ControlImageTests.Pixels(new Bitmap(trace));
            // Counts the columns that differ from the column to their left: 16 frames in the cine
            // give 15 boundaries.
            int w = trace.Width;                               // 16 frames: 15 boundaries between their runs of columns
            // (14 where, under load, two neighbouring frames' columns came out alike)
            Assert.InRange(Enumerable.Range(1, w - 1).Count(x => Enumerable.Range(0, trace.Height).Any(y => before[y * w + x] != before[y * w + x - 1])), 14, 15);

            int y0 = ((Rectangle)field("MmodeImgRect")).Y + 20;
            // Columns 6/16 and 2/16 of the width are four frame runs apart. The +2 puts each
            // caliper inside a run, not on a boundary.
            h.Drag(new Point((int)field("iTimeCaliper2"), y0), new Point(w * 6 / 16 + 2, y0));
            h.Drag(new Point((int)field("iTimeCaliper1"), y0), new Point(w * 2 / 16 + 2, y0));
            // Four frame times, allowing from half to twice the nominal value.
            Assert.InRange(h.Control.MmodeTime, 4 * frameTime * 0.5, 4 * frameTime * 2);   // the frames' own cycle times: slower under load
            // Dragging the calipers must leave the trace's pixels unchanged.
            Assert.Equal(before, ControlImageTests.Pixels(new Bitmap(trace)));
        }
    }

    // the vector dragged until it is drawn inside the (-10, 10) mm reflector on the screen (it snaps to the lines):
    // the trace is of that line, in both horizontal orientations, and its rows span the depth; a tall view at 40 mm
    // gives four pixels a line
    [Fact]
    public unsafe void MmodeTraceIsOfTheDrawnLineInBothHorizontalOrientations()
    {
        // A 1000-pixel-tall window at 40 mm depth, with M-mode and a 16-frame cine set before the
        // start.
        using (var h = new Host(beforeStart: c => { c.FindForm().ClientSize = new Size(715, 1000); c.SetDepth(40); c.SetMmode(true); c.SetCineBufferSize(16); }))
        {
            object image = Module1.GetManagedImage((ImageHandle*)Module1.usbProbeImage);
            Func<string, object> field = name => GalreNorTests.FilterCfmCineVoiceTests.Field(image, name);
            double depth = h.Control.GetDepth();
            foreach (bool left in new[] { false, true })
            {
                h.Freeze();
                h.Control.SetImageHorizontalLeftOrientation(left);
                h.Control.RefreshImageDisplay();
                Rectangle b = (Rectangle)field("ImageRect");
                // The screen row at 10 mm depth, where the (-10, 10) reflector lies.
                int row = b.Y + (int)(10 / h.Control.GetMMPerPixel());
                int[] bright;
                // The bright columns are those with a pixel above 0.9 brightness within two rows
                // of that row.
                using (var shot = new Bitmap(h.Control.GetScreenshotImage()))
                    bright = Enumerable.Range(b.X, b.Width).Where(x => Enumerable.Range(row - 2, 5).Any(y => shot.GetPixel(x, y).GetBrightness() > 0.9f)).ToArray();
                // Tries up to 12 columns, nearest first to the mean bright column. Any stops at
                // the first column where the snapped tip has bright columns on both sides, meaning
                // it is drawn inside the reflector.
                Assert.True(Enumerable.Range(b.X, b.Width).OrderBy(x => Math.Abs(x - bright.Average())).Take(12).Any(x =>
                {
                    h.Drag((Point)field("ptVectorTip"), new Point(x, b.Y + 4));
                    int tip = ((Point)field("ptVectorTip")).X;
                    return bright.Contains(tip - 1) && bright.Contains(tip + 1);
                }));

                ControlProbeTests.Scan(h.Control, 1500);
                Bitmap trace = (Bitmap)field("bmpMmodeImageOut");
                byte[] grey = ControlImageTests.Pixels(new Bitmap(trace));
                // at(mm) maps a depth to its trace row as mm / depth × height and gives the
                // highest mean grey over the seven rows around it.
                Func<double, double> at = mm => Enumerable.Range((int)(mm / depth * trace.Height) - 3, 7)
                    .Max(j => Enumerable.Range(0, trace.Width).Average(i => grey[j * trace.Width + i]));
                // The line is bright at 10 mm and dim at 35 mm. The 35 mm reflector lies on the
                // other side of the array, so it is not on this line.
                Assert.True(at(10) > 150 && at(35) < at(10) / 2, left + ": " + at(10) + " at 10 mm, " + at(35) + " at 35 mm");
            }
        }
    }

    [Fact]
    public unsafe void MmodeDistanceCaliperDraggedRaisesTheInfoEventAndChangesTheDistance()
    {
        using (var h = new Host(mmode: true))
        {
            h.Freeze();
            int events = 0;
            h.Control.MmodeInfoUpdated += (s, e) => events++;
            object image = Module1.GetManagedImage((ImageHandle*)Module1.usbProbeImage);
            // The distance caliper's row in the trace. The press at x 50 on that row grabs it, and
            // the caliper is moved 30 pixels down.
            int y = (int)GalreNorTests.FilterCfmCineVoiceTests.Field(image, "iDistCaliper1");
            int before = h.Control.MmodeDistance;

            h.Mouse("MouseDown", new Point(50, y));
            h.Mouse("MouseMove", new Point(50, y + 30));
            h.Mouse("MouseUp", new Point(50, y + 30));

            Assert.True(events > 0);
            // The drag must raise MmodeInfoUpdated at least once and change MmodeDistance.
            Assert.NotEqual(before, h.Control.MmodeDistance);
        }
    }
}
