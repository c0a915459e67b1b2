/*
 * Drives the imaging control on the simulated probe and checks what it draws: live and frozen
 * frames, cine frames and playback, raw images and cines saved and reopened, the screenshot's
 * mirroring and centre line, contrast, zoom, grid, M-mode, the depth scale, the trapezoid and the
 * field gains. Every test runs inside WithControl, which sets intensity and contrast to 0 before
 * the body runs. Most bodies call ControlProbeTests.Scan, so the image is frozen at its last frame
 * before it is read. Images are compared as one grey byte per pixel, and small helpers count,
 * average or spread those bytes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using UltrasoundControl;
using Xunit;

// The live image of the imaging control on the simulated probe.
[Collection("SimulatedProbe")]
public class ControlImageTests
{
    // the control made, initialised and closed by ControlProbeTests.WithControl
    static void WithControl(Action<UltrasoundArrayControl> body)
    {
        // Wraps ControlProbeTests.WithControl, so the control is still made, initialised and
        // closed there. The beep, intensity and contrast are set before every body, so brightness
        // comparisons start from the same levels.
        ControlProbeTests.WithControl(control =>
        {
            control.DisableProbeBeep(true);
            control.SetIntensity(0);
            control.SetContrast(0);
            body(control);
        });
    }

    // grey levels of the image bitmap
    internal static byte[] Pixels(Bitmap bmp)
    {
        // Locking the bitmap object stops two callers that also lock it from calling LockBits at
        // the same time, and LockBits fails while the bits are already locked.
        lock (bmp)
        {
            // Asking for Format32bppArgb gives four bytes per pixel whatever the bitmap's own
            // format. The stride is then the width times four, and the copy holds exactly one
            // pixel per four bytes.
            var data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var argb = new byte[data.Stride * bmp.Height];
            Marshal.Copy(data.Scan0, argb, 0, argb.Length);
            // The bits are unlocked right after the copy, before the LINQ work, so the bitmap
            // stays locked only for the Marshal.Copy.
            bmp.UnlockBits(data);
            // In memory a 32bpp ARGB pixel is stored as blue, green, red, alpha, so byte i*4+1 is
            // the green channel, which is taken as the grey level. For example, pixel 2 is read
            // from argb[9]. The result has one byte per pixel, row by row.
            return Enumerable.Range(0, argb.Length / 4).Select(i => argb[i * 4 + 1]).ToArray();
        }
    }

    /// <summary>
    /// Counts the positions where the two arrays hold different bytes. Zip stops at the shorter
    /// array, so extra bytes in a longer one are not counted.
    /// </summary>
    static int Differences(byte[] a, byte[] b)
    {
        return a.Zip(b, (x, y) => x != y ? 1 : 0).Sum();
    }

    [Fact]
    public void LiveImageChangesFromFrameToFrameAndShowsBrightReflectors()
    {
        WithControl(control =>
        {
            // StartProbe alone does not deliver frames. The 1.5 s pump lets the control's timers
            // run, so IsScanning and a frame rate above 0 can be read before the probe is stopped.
            control.StartProbe();
            ControlProbeTests.Wait(1500);
            Assert.True(control.IsScanning);
            Assert.True(control.GetFramesPerSecRate() > 0);
            control.StopProbe();
            byte[] first = Pixels(control.GetImageBitmap());

            ControlProbeTests.Scan(control, 1000);
            byte[] second = Pixels(control.GetImageBitmap());

            // More than one pixel in twenty must change between the two frozen frames; for
            // example, 131072 pixels need over 6553 changes.
            Assert.True(Differences(first, second) > first.Length / 20);
            // The second frame must hold at least one near-white pixel above 200, and more than a
            // tenth of its pixels must be above 30.
            Assert.True(second.Count(p => p > 200) > 0);
            Assert.True(second.Count(p => p > 30) > second.Length / 10);
        });
    }

    [Fact]
    public void StoppedProbeFreezesTheImage()
    {
        WithControl(control =>
        {
            ControlProbeTests.Scan(control, 1000);
            // Scan ends with StopProbe, so the control reports itself frozen.
            Assert.True(control.IsFrozen);
            byte[] frozen = Pixels(control.GetImageBitmap());
            // Messages are pumped for half a second so that any pending timer or redraw runs, and
            // the frozen image must still match byte for byte.
            ControlProbeTests.Wait(500);
            Assert.Equal(0, Differences(frozen, Pixels(control.GetImageBitmap())));
        });
    }

    [Fact]
    public void CineBufferKeepsTheFramesAndPlaysThem()
    {
        WithControl(control =>
        {
            // SetCineBufferSize returns the size it took, and after a 2 s scan the buffer still
            // reports 16 frames.
            Assert.Equal(16, control.SetCineBufferSize(16));
            ControlProbeTests.Scan(control, 2000);
            Assert.Equal(16, control.GetCineBufferSize());

            // Frame 0 and frame 8 drawn from the buffer must differ in more than a twentieth of
            // their pixels, and drawing a frame also makes it the current index.
            control.DrawCineFrameImage(0);
            byte[] first = Pixels(control.GetImageBitmap());
            control.DrawCineFrameImage(8);
            Assert.Equal(8, control.GetCineFrameIndex());
            Assert.True(Differences(first, Pixels(control.GetImageBitmap())) > first.Length / 20);
            control.SetCineFrameIndex(0);                      // the selected frame is the one shown
            Assert.Equal(0, Differences(first, Pixels(control.GetImageBitmap())));

            // While the cine plays, the index is sampled twelve times 50 ms apart, about 600 ms in
            // all, and at least three distinct frames must be seen.
            control.PlayCine(true);
            Assert.True(control.IsPlayingCine);
            var shown = new System.Collections.Generic.HashSet<int>();
            for (int i = 0; i < 12; i++)
            {
                ControlProbeTests.Wait(50);
                shown.Add(control.GetCineFrameIndex());
            }
            Assert.True(shown.Count >= 3);
            control.PlayCine(false);
            Assert.False(control.IsPlayingCine);
        });
    }

    [Fact]
    public void RawImageSavedAndOpenedShowsTheSamePixelsAndItsSettings()
    {
        // The saved .bs and .jpg files go into a fresh folder from PatientTests.NewFolder, which
        // is removed with its contents at the end.
        string folder = PatientTests.NewFolder();
        WithControl(control =>
        {
            // At a depth of 80 mm, for example, the image is saved at 80*3/4 = 60 mm. Integer
            // division drops any fraction, and the file's depth is checked against the same
            // rounded value.
            int depth = control.GetDepth();
            control.SetDepth(depth * 3 / 4);                                   // saved shallower than it is opened
            control.SetIntensity(3);
            control.SetNearFieldGain(7);
            ControlProbeTests.Scan(control, 1000);
            // RefreshImageDisplay redraws the frozen frame with the intensity and gain just set,
            // and these are the pixels the opened raw file must reproduce.
            control.RefreshImageDisplay();
            byte[] saved = Pixels(control.GetImageBitmap());
            control.SaveRawImage(Path.Combine(folder, "image1.bs"));
            control.SaveImageAsGraphicsFile(folder + "\\image1.jpg", "jpg");   // joined as the screens join it
            using (var jpg = Image.FromFile(Path.Combine(folder, "image1.jpg")))
                Assert.True(jpg.Width > 0 && jpg.RawFormat.Guid == ImageFormat.Jpeg.Guid);

            // a darker live setting changes the shown image
            control.SetIntensity(-3);
            control.RefreshImageDisplay();
            Assert.True(Pixels(control.GetImageBitmap()).Sum(p => p) < saved.Sum(p => p));
            // Before any file is opened, the file intensity getter returns -1.
            Assert.Equal(-1, control.GetImageFileIntensity());
            // Back at the full depth, a short scan records the live bitmap width, which is
            // compared after the file has been opened and scanning restarts.
            control.SetDepth(depth);
            ControlProbeTests.Scan(control, 300);
            int liveWidth = control.GetImageBitmap().Width;

            // OpenRawImage refuses a missing file, and OpenCine refuses both the JPEG and the raw
            // .bs file, before the raw file is opened.
            Assert.False(control.OpenRawImage(Path.Combine(folder, "missing.bs")));
            Assert.False(control.OpenCine(Path.Combine(folder, "image1.jpg")));
            Assert.False(control.OpenCine(Path.Combine(folder, "image1.bs")));
            // Opening the raw file must show exactly the saved pixels and report the settings
            // stored in it, while the live intensity stays at the -3 set before.
            Assert.True(control.OpenRawImage(Path.Combine(folder, "image1.bs")));
            Assert.Equal(saved.Length, Pixels(control.GetImageBitmap()).Length);
            Assert.Equal(0, Differences(saved, Pixels(control.GetImageBitmap())));
            Assert.Equal(3, control.GetImageFileIntensity());
            Assert.Equal(7, control.GetImageFileNearFieldGain());
            Assert.Equal(depth * 3 / 4, control.GetImageFileDepth());
            Assert.Equal(control.GetCurrentProbeName(), control.GetImageFileProbeName());
            Assert.Equal(-3, control.GetIntensity());
            ControlProbeTests.Scan(control, 300);                             // scanning again: the probe's layout
            Assert.Equal(liveWidth, control.GetImageBitmap().Width);
        });
        Directory.Delete(folder, true);
    }

    [Fact]
    public void ShippedPlaceholderReferenceImageOpensBlankAndAShownOneIsBlanked()
    {
        string folder = PatientTests.NewFolder();
        // The placeholder path is built from the configured reference-data folder plus a fixed
        // subfolder and file name.
        string placeholder = new DataPersistance.ConfigFiles().DefaultReferenceDataFolder + @"\Application SP-L01\Standard.bs";
        WithControl(control =>
        {
            ControlProbeTests.Scan(control, 1000);
            control.SaveRawImage(Path.Combine(folder, "Liver.bs"));        // a preset's reference image
            Assert.True(control.OpenRawImage(placeholder));                // the shipped application preset's
            // The placeholder opens as an all-black image, with every grey level at 0.
            Assert.Equal(0, Pixels(control.GetImageBitmap()).Max());
            Assert.Equal(40, control.GetImageFileDepth());                 // SP-L01's default depth

            // The image saved from the scan opens instead with bright pixels.
            Assert.True(control.OpenRawImage(Path.Combine(folder, "Liver.bs")));
            Assert.True(Pixels(control.GetImageBitmap()).Max() > 100);    // the phantom's reflectors
            control.BlankImage();                                          // "Show reference image" unchecked
            // After BlankImage, every pixel of the image just opened is 0 again.
            Assert.Equal(0, Pixels(control.GetImageBitmap()).Max());
        });
        Directory.Delete(folder, true);
    }

    [Fact]
    public void ProbeIsSelectedByItsNameAndGivesFirmwareAndSerial()
    {
        WithControl(control =>
        {
            // The current name must not be empty, and selecting by that name keeps the same probe
            // current. The serial checked is the one the simulated probe reports.
            string name = control.GetCurrentProbeName();
            Assert.NotEqual("", name);
            control.SelectProbeByName(name);
            Assert.Equal(name, control.GetCurrentProbeName());
            Assert.NotEqual("", control.GetProbeFirmwareVersion());
            Assert.Equal("SIM00001", control.GetProbeSerialNumber());
        });
    }

    [Fact]
    public void CineSavedAndOpenedGivesItsFramesAndSettings()
    {
        string session = PatientTests.NewFolder();
        // The exchange folder under LocalApplicationData gets an ini file naming the session
        // folder and a current file of loop1.bs. The customer save later puts loop1.cine in that
        // session folder, as opening it from there shows.
        string exchange = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MIDEREN");
        Directory.CreateDirectory(exchange);
        File.WriteAllText(Path.Combine(exchange, "MIDEREN.ini"), "[MIDEREN]\nSession Folder=" + session + "\nCurrent File=loop1.bs\n");
        WithControl(control =>
        {
            control.SetCineBufferSize(8);
            control.SetIntensity(2);
            control.SetFarFieldGain(5);
            ControlProbeTests.Scan(control, 1000);
            // Frame 3 of the eight-frame buffer is drawn and kept as the reference.
            control.DrawCineFrameImage(3);
            byte[] recorded = Pixels(control.GetImageBitmap());
            // The customer cine save runs with customer type 1, and type 0 is restored afterwards.
            // The exchange file's current file name then ends in .cine instead of the .bs written
            // before.
            control.SetCustomerType(1);
            control.SaveCustomerCineFile();
            control.SetCustomerType(0);
            Assert.EndsWith("loop1.cine", new CustomizationLibrary.CustomerMIDEREN().MIDERENCurrentFileName);

            // Intensity and buffer size are changed before opening, so the checks show that the
            // values come from the file. The buffer size goes back to 8, and frame 3 matches byte
            // for byte.
            control.SetIntensity(0);
            control.SetCineBufferSize(32);
            Assert.True(control.OpenCine(Path.Combine(session, "loop1.cine")));
            Assert.Equal(8, control.GetCineBufferSize());
            control.DrawCineFrameImage(3);
            Assert.Equal(0, Differences(recorded, Pixels(control.GetImageBitmap())));
            Assert.Equal(2, control.GetImageFileIntensity());
            Assert.Equal(5, control.GetImageFileFarFieldGain());
        });
        Directory.Delete(session, true);
    }

    // grey levels of the screenshot, row by row
    static byte[,] Screen(UltrasoundArrayControl control)
    {
        // The control is redrawn first, so the screenshot reflects settings changed just before
        // the call.
        control.RefreshImageDisplay();
        // The screenshot is copied into a new Bitmap, which is disposed here. Pixels gives one
        // grey byte per pixel, row by row, and BlockCopy lays these into [row, column] order
        // because a C# rectangular array is row-major too. In a shot 4 pixels wide, for example,
        // byte 5 lands at [1, 1].
        using (var shot = new Bitmap(control.GetScreenshotImage()))
        {
            var grey = new byte[shot.Height, shot.Width];
            Buffer.BlockCopy(Pixels(shot), 0, grey, 0, grey.Length);
            return grey;
        }
    }

    [Fact]
    public void ScreenshotShowsTheMirroredImageAndTheCentreLine()
    {
        WithControl(control =>
        {
            ControlProbeTests.Scan(control, 800);
            control.SetImageCenterline(false);
            byte[,] normal = Screen(control);
            control.SetImageHorizontalLeftOrientation(true);
            byte[,] mirrored = Screen(control);
            control.SetImageHorizontalLeftOrientation(false);
            // The lower half is sampled every seventh row and every fifth column. Each normal
            // pixel must equal the mirrored pixel in the opposite column, width - 1 - x, so x = 0
            // is checked against the last column.
            int height = normal.GetLength(0), width = normal.GetLength(1);
            for (int y = height / 2; y < height; y += 7)
                for (int x = 0; x < width; x += 5)
                    Assert.Equal(normal[y, x], mirrored[y, width - 1 - x]);

            // With the centre line on, one of the three pixels around the middle column, at three
            // quarters of the height, must have red and green both more than 80 above blue.
            control.SetImageCenterline(true);
            control.RefreshImageDisplay();
            using (var shot = new Bitmap(control.GetScreenshotImage()))
            {
                Assert.Contains(Enumerable.Range(width / 2 - 1, 3).Select(x => shot.GetPixel(x, height * 3 / 4)),
                    c => c.R - c.B > 80 && c.G - c.B > 80);
            }
            // The centre line is turned off again before the control is closed.
            control.SetImageCenterline(false);
        });
    }

    static double Spread(byte[] grey)
    {
        // This is the population standard deviation of the grey levels: the mean, then the square
        // root of the average squared distance from it. Levels 0 and 100, for example, give a mean
        // of 50 and a spread of 50.
        double mean = grey.Average(p => (double)p);
        return Math.Sqrt(grey.Average(p => (p - mean) * (p - mean)));
    }

    [Fact]
    public void ContrastStretchesTheGreyLevelsOfTheImage()
    {
        WithControl(control =>
        {
            ControlProbeTests.Scan(control, 800);
            control.RefreshImageDisplay();
            double normal = Spread(Pixels(control.GetImageBitmap()));
            // Contrast 4 must widen the spread of grey levels by more than 20 percent over
            // contrast 0, on the same frozen frame.
            control.SetContrast(4);
            control.RefreshImageDisplay();
            double stretched = Spread(Pixels(control.GetImageBitmap()));
            Assert.True(stretched > normal * 1.2, stretched + " / " + normal);
            Assert.Equal(4, control.GetContrast());
        });
    }

    /// <summary>
    /// Counts the cells the predicate accepts; the predicate receives the column, the row and the
    /// grey level, in that order.
    /// </summary>
    static int Count(byte[,] grey, Func<int, int, byte, bool> match)
    {
        int n = 0;
        for (int y = 0; y < grey.GetLength(0); y++)
            for (int x = 0; x < grey.GetLength(1); x++)
                if (match(x, y, grey[y, x]))
                    n++;
        return n;
    }

    [Fact]
    public void ZoomMagnifiesTheCentreOfTheImage()
    {
        WithControl(control =>
        {
            ControlProbeTests.Scan(control, 800);
            // Dark screenshot pixels, below 15, are counted before and after zooming in by 0.5,
            // and the zoomed image must have more than twice as many.
            int dark = Count(Screen(control), (x, y, g) => g < 15);
            control.IncrementZoom(0.5f);
            int zoomedDark = Count(Screen(control), (x, y, g) => g < 15);
            // IncrementZoom(0f) is expected to bring back the unzoomed view, since the dark count
            // must then equal the first one exactly.
            control.IncrementZoom(0f);
            Assert.True(zoomedDark > dark * 2, zoomedDark + " / " + dark);
            Assert.Equal(dark, Count(Screen(control), (x, y, g) => g < 15));
        });
    }

    [Fact]
    public void GridDrawsTheDepthScaleOnTheImage()
    {
        WithControl(control =>
        {
            ControlProbeTests.Scan(control, 800);
            control.SetLinearScaleGrid(0);
            // Only the leftmost eight columns are counted, and there the near-white pixels above
            // 250 must rise by more than 20 once the grid is set to 5.
            int white = Count(Screen(control), (x, y, g) => x < 8 && g > 250);
            control.SetLinearScaleGrid(5);
            int scale = Count(Screen(control), (x, y, g) => x < 8 && g > 250);
            control.SetLinearScaleGrid(0);
            Assert.True(scale > white + 20, scale + " / " + white);
        });
    }

    [Fact]
    public void MmodeSharesTheViewWithTheImageAndRecordsTheMiddleLine()
    {
        WithControl(control =>
        {
            ControlProbeTests.Scan(control, 500);
            // The full image height is noted before M-mode. With M-mode on, the image takes about
            // half of it, within two pixels, and the full height returns when M-mode is turned
            // off.
            int height = control.GetImageBitmap().Height;
            Assert.True(control.SetMmode(true));
            ControlProbeTests.Scan(control, 800);
            Assert.True(control.GetMmode());
            Assert.InRange(control.GetImageBitmap().Height, height / 2 - 2, height / 2 + 2);
            // 127 / 2 is integer division, so the M-mode line expected is 63.
            Assert.Equal(127 / 2, control.MmodeVectorNumber);
            // MmodeDistance must lie between 1 and the current depth.
            Assert.InRange(control.MmodeDistance, 1, control.GetDepth());
            Assert.True(control.SetMmode(false));
            Assert.Equal(height, control.GetImageBitmap().Height);
        });
    }

    // depth (pixels) of the reflector on the middle line (x = 0 mm, depth 15 mm in the simulated probe)
    static double ReflectorRow(Bitmap bmp)
    {
        byte[] grey = Pixels(bmp);
        int width = bmp.Width;
        // Keeps the pixel indices that are within four columns of the middle and at least 240,
        // then turns each into its row with i / width. For a width of 200, the columns kept are 96
        // to 104.
        var rows = Enumerable.Range(0, grey.Length).Where(i => Math.Abs(i % width - width / 2) <= 4 && grey[i] >= 240).Select(i => i / width).ToList();
        Assert.NotEmpty(rows);
        // This is the mean row of those bright pixels; multiplied by the mm per pixel, it gives
        // the reflector's depth.
        return rows.Average();
    }

    [Fact]
    public void DepthChangeMovesTheReflectorsAsTheScaleSays()
    {
        WithControl(control =>
        {
            int depth = control.GetDepth();
            ControlProbeTests.Scan(control, 600);
            // At the starting depth, the bright row times the scale must fall between 14 and 16
            // mm.
            double row = ReflectorRow(control.GetImageBitmap());
            Assert.InRange(row * control.GetMMPerPixel(), 14.0, 16.0);

            // Halving the depth is expected to double the pixels per mm, so the same reflector
            // lands at about twice the row. For example, row 60 at 0.25 mm per pixel becomes row
            // 120 at 0.125, both at 15 mm.
            control.SetDepth(depth / 2);
            ControlProbeTests.Scan(control, 600);
            double deeperRow = ReflectorRow(control.GetImageBitmap());
            Assert.InRange(deeperRow * control.GetMMPerPixel(), 14.0, 16.0);
            Assert.InRange(deeperRow / row, 1.8, 2.2);
            control.SetDepth(depth);
        });
    }

    [Fact]
    public void AtHalfTheDepthTheImageWidensToTheSideReflectors()
    {
        WithControl(control =>
        {
            // The depth is halved, then a short scan freezes the frame that is read.
            control.SetDepth(control.GetDepth() / 2);
            ControlProbeTests.Scan(control, 600);
            Bitmap bmp = control.GetImageBitmap();
            byte[] grey = Pixels(bmp);
            double mm = control.GetMMPerPixel();
            // bright reflector pixels about x mm from the middle line (reflectors at -10 and 10 mm)
            Func<double, bool> reflector = x => Enumerable.Range(0, grey.Length).Any(i => grey[i] >= 240 && Math.Abs((i % bmp.Width - bmp.Width / 2) * mm - x) < 1.5);
            // Both sides must show a reflector, and the failure message gives the image width in
            // mm.
            Assert.True(reflector(-10) && reflector(10), bmp.Width * mm + " mm wide");
        });
    }

    [Fact]
    public void OnAnHrBoardTheTrapezoidWidensTheImageWithDepth()
    {
        Environment.SetEnvironmentVariable("SIMPROBE_HR", "1"); // read by the stand-in when the probe is opened
        try
        {
            WithControl(control =>
            {
                // Trapezoidal mode is switched on before scanning, so the frozen frame uses it.
                control.SetTrapezoidal(true);
                ControlProbeTests.Scan(control, 600);
                Bitmap bmp = control.GetImageBitmap();
                byte[] grey = Pixels(bmp);
                // tissue(row) counts the pixels above 20 in one row. Row 2, near the top, must
                // have more than 5 fewer than the row at three quarters of the height.
                Func<int, int> tissue = row => Enumerable.Range(0, bmp.Width).Count(x => grey[row * bmp.Width + x] > 20);
                Assert.True(tissue(2) < tissue(bmp.Height * 3 / 4) - 5, tissue(2) + " / " + tissue(bmp.Height * 3 / 4));
            });
        }
        finally
        {
            // The finally block clears the variable even when an assertion fails, so later tests
            // open the probe without it.
            Environment.SetEnvironmentVariable("SIMPROBE_HR", null);
        }
    }

    // mean grey of the image rows between two depths (mm)
    static double BandMean(UltrasoundArrayControl control, double fromMm, double toMm)
    {
        // Each pixel's row comes from integer division of its index by the width and is then
        // converted to mm. Only rows whose depth lies in [fromMm, toMm) are averaged; at 0.25 mm
        // per pixel, for example, the band from 2 to 9 mm covers rows 8 to 35. LINQ Average throws
        // if no row falls inside the band.
        Bitmap bmp = control.GetImageBitmap();
        byte[] grey = Pixels(bmp);
        double mm = control.GetMMPerPixel();
        return Enumerable.Range(0, grey.Length).Where(i => i / bmp.Width * mm >= fromMm && i / bmp.Width * mm < toMm).Average(i => (double)grey[i]);
    }

    [Fact]
    public void FarFieldGainBrightensItsRangeStepAndVoltageTheEchoes()
    {
        WithControl(control =>
        {
            // at this probe's 80 mm the program gives near, mid and far to range steps 1-2, 3-4 and 5-8
            // (10 mm each on the simulated line); flat gains give even tissue to the bottom
            control.SetNearFieldGain(25);
            control.SetMidFieldGain(25);
            control.SetFarFieldGain(25);
            ControlProbeTests.Scan(control, 600);
            // The two reference bands are read at the flat gains, and the band just above the
            // bottom must stay within 15 grey levels of the 20 to 30 mm band.
            double shallow = BandMean(control, 2, 9), deep = BandMean(control, 60, 70);
            Assert.InRange(BandMean(control, 72, 78), BandMean(control, 20, 30) - 15, BandMean(control, 20, 30) + 15);
            // Raising only the far gain must brighten the 60 to 70 mm band by more than 20 levels
            // beyond whatever change the 2 to 9 mm band shows.
            control.SetFarFieldGain(40);
            ControlProbeTests.Scan(control, 600);
            double shallowFar = BandMean(control, 2, 9), deepFar = BandMean(control, 60, 70);
            Assert.True(deepFar - deep > shallowFar - shallow + 20, deep + " -> " + deepFar + ", " + shallow + " -> " + shallowFar);

            // Going from voltage 20 to 50 must raise the shallow band by more than 15 grey levels.
            control.SetVoltage(20);
            ControlProbeTests.Scan(control, 600);
            double low = BandMean(control, 2, 9);
            control.SetVoltage(50);
            ControlProbeTests.Scan(control, 600);
            Assert.True(BandMean(control, 2, 9) > low + 15, low + " -> " + BandMean(control, 2, 9));
        });
    }
}
