/*
 * Tests the imaging library in two ways: scan conversion and image building with no device, and
 * probe control and acquisition on the simulated probe. Both classes are in the "SimulatedProbe"
 * collection, so xUnit runs them one after another with the other tests that share that probe.
 * Idle builds a converter and fills an ImageBuilding from a probe ID, a line count and a
 * colour-flow flag. Open finds and selects the one simulated probe before any hardware call.
 * Acquire hooks the new-image event, waits for a frame count and then stops reading and
 * acquisition. The pixel checks read the red channel at positions worked out from the millimetres
 * per pixel.
 */
using System;
using System.Drawing;
using LanvoVex.Controls;
using LanvoVex.Imaging;
using Xunit;

// Scan conversion and image building with no device (IdleInitScanConverter: per-ID probe geometry).
[Collection("SimulatedProbe")]
public class LanvoVexScanTests
{
    /// <summary>
    /// The converter fills ib through its ref parameter. The 60 and 512 give 60/512 mm per pixel,
    /// which the colour-flow box test relies on.
    /// </summary>
    static ScanConverter Idle(out ImageBuilding ib, short id, uint lines, bool cfm)
    {
        var sc = new ScanConverter();
        ib = new ImageBuilding();
        var ret = sc.IdleInitScanConverter(60, 512, 512, id, 0, 20, false, false, 0, false, false, lines, cfm, ref ib);
        // Any other result fails the test here, before an image is built from an uninitialised
        // converter.
        Assert.Equal(ScanConverter.ScanConverterError.SUCCESS, ret);
        return sc;
    }

    [Fact]
    public void EvenLineCountLinearTablePutsEachHalfOfTheLinesOnItsHalfOfTheImage()
    {
        var sc = Idle(out var ib, (short)HWControls.ID_A_7_5MHz, 128, false);   // 128 lines threw in Arc before
        Assert.Equal(128u, sc.GetAcquisitionLines());
        // The raw frame is indexed [line, sample], with 1024 samples per line.
        var raw = new byte[128, 1024];
        for (int l = 0; l < 128; l++)
            for (int s = 0; s < 1024; s++)
                raw[l, s] = (byte)(l < 64 ? 200 : 40);
        Bitmap bmp = null;
        ib.Build2D(ref bmp, raw, sc);
        Assert.Equal(new Size(512, 512), bmp.Size);
        Assert.Equal(200, bmp.GetPixel(240, 300).R);
        Assert.Equal(40, bmp.GetPixel(272, 300).R);
        // The array is 38.1 / (60/512) ≈ 325 pixels wide and centred on 256, so it spans x ≈
        // 93..419. x 20 falls outside it and stays black.
        Assert.Equal(0, bmp.GetPixel(20, 300).R);   // outside the 38.1 mm array width
    }

    [Fact]
    public void ConvexCentreLineRunsDownTheMiddleBelowTheArc()
    {
        var sc = Idle(out var ib, (short)HWControls.ID_CA_5_0MHz, 127, false);
        Assert.True(sc.ZeroOfYScale > 0);   // the sector edges start below the bitmap top
        var raw = new byte[127, 1024];
        // Only the middle line of 127 (index 63) is bright. So the centre column x 256 must be
        // bright at depth row 400, and x 230 must stay black.
        for (int s = 0; s < 1024; s++) raw[63, s] = 250;
        Bitmap bmp = null;
        ib.Build2D(ref bmp, raw, sc);
        Assert.True(bmp.GetPixel(256, 400).R > 150);
        Assert.Equal(0, bmp.GetPixel(230, 400).R);
    }

    [Fact]
    public void ColourFlowIsDrawnInsideTheBoxOverHalvedGreyBMode()
    {
        var sc = Idle(out var ib, (short)HWControls.ID_A_7_5MHz, 127, true);
        var raw = new byte[127, 1024];
        for (int l = 0; l < 127; l++)
            for (int s = 0; s < 1024; s++) raw[l, s] = 100;
        // The CFM buffer is flat and line-major: sample s of line l is at l * stride + s.
        int stride = 512;   // normal receive frequency: 512 CFM samples per line
        var cfm = new byte[63 * stride];
        for (int l = 0; l < 63; l++)
            for (int s = 0; s < stride; s++) cfm[l * stride + s] = 0x80 | 20;   // flow toward the probe
        Bitmap bmp = null;
        ib.Build2D(ref bmp, raw, cfm, sc);
        var box = ib.GetRectCfmBox(sc, 20);
        // 20 mm / (60/512 mm per pixel) = 170.7 pixels, hence the 170..172 range.
        Assert.InRange(box.Yloc, 170, 172);   // 20 mm at 60/512 mm per pixel
        Color inside = bmp.GetPixel(256, (int)(box.Yloc + box.Height / 2));
        // Inside the box the flow colour is red-dominant with no blue, not grey.
        Assert.True(inside.R > 100 && inside.B == 0 && inside.R > inside.G);
        Color above = bmp.GetPixel(256, (int)box.Yloc - 20);
        Assert.Equal(Color.FromArgb(255, 100, 100, 100), above);   // B-mode 100 -> index 50 -> grey 100
        ib.DrawCFMBox(ref bmp, sc, 20, Color.Yellow);
        // DrawCFMBox draws the box's top edge at row Yloc, so the centre column at that row turns
        // yellow.
        Assert.Equal(Color.Yellow.ToArgb(), bmp.GetPixel(256, (int)box.Yloc).ToArgb());
    }
}

// The same library on the simulated probe (stubs/: one linear 7.5 MHz probe, ID 0x0100, FPGA 2.02).
[Collection("SimulatedProbe")]
public class LanvoVexProbeTests
{
    /// <summary>
    /// The probe must be selected before the static HWControls calls in the tests that follow.
    /// </summary>
    static HWControls Open()
    {
        var hw = new HWControls();
        var names = new System.Collections.Specialized.StringCollection();
        hw.FindAllProbes(ref names);
        // Exactly one probe name, "SP-L01", must be found. A second or missing probe fails here.
        Assert.Equal(new[] { "SP-L01" }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<string>(names)));
        hw.FindMyProbe(0);
        return hw;
    }

    // Acquire until `frames` frames have arrived, then stop.
    static int Acquire(Capture capt, Func<bool> start, Action<Capture> startRead, int frames)
    {
        int count = 0;
        var done = new System.Threading.ManualResetEventSlim();
        // The count is incremented with Interlocked because the event can be raised off the test
        // thread. done is set once the count reaches frames.
        Capture.NewImageHandler h = (c, e) => { if (System.Threading.Interlocked.Increment(ref count) >= frames) done.Set(); };
        capt.NewImageTick += h;
        // The handler is attached and the reader started before acquisition starts, so that the
        // first frames are counted.
        startRead(capt);
        Assert.True(start());
        // The wait times out after 15 s without throwing. The caller's check on the returned count
        // is what fails on a timeout.
        done.Wait(15000);
        // Reading stops first, then acquisition, then the handler is removed so later tests on the
        // same Capture don't count into this one.
        capt.StopReadScan();
        HWControls.StopAcquisition();
        capt.NewImageTick -= h;
        return count;
    }

    /// <summary>
    /// Returns the largest red value in the (2r+1)² square around (x, y). It does no bounds check,
    /// so the square must lie inside the bitmap.
    /// </summary>
    static int Max(Bitmap bmp, int x, int y, int r)
    {
        int m = 0;
        for (int i = x - r; i <= x + r; i++)
            for (int j = y - r; j <= y + r; j++) m = Math.Max(m, bmp.GetPixel(i, j).R);
        return m;
    }

    [Fact]
    public void ProbeIsFoundAndItsIdFpgaVersionAndEepromRecordAreRead()
    {
        var hw = Open();
        Assert.True(hw.FindFenvarioDevice());
        Assert.Equal(HWControls.ID_A_7_5MHz, HWControls.GetProbeID());
        Assert.Equal("2.02.00.0.P", HWControls.ReadFPGAVersion());
        Assert.Equal(new[] { 15, 25, 45 }, hw.GetFocus());   // from the EEPROM record; the built-in ones are 10, 20, 30
        Assert.Equal(127u, hw.GetLinesPerArray());
        // The 39.06 mm width is compared to three decimal places.
        Assert.Equal(39.06f, hw.GetArrayWidth(), 3);
        Assert.Equal(80, hw.ValidDepth(500));
        Assert.Equal(512, hw.GetMaxCfmSamples());
    }

    [Fact]
    public void FrequencyFocusAndDepthAreSent()
    {
        var hw = Open();
        Assert.True(HWControls.SetFrequencyAndFocus(0, 2, 0));
        Assert.True(HWControls.SetFrequencyAndFocus(2, 0, -10));
        var sc = new ScanConverter();
        var capt = new Capture();
        var ib = new ImageBuilding();
        // The 60 and 500 give a true depth of 0.060 and 60/500 = 0.12 mm per pixel, as checked
        // below.
        Assert.Equal(ScanConverter.ScanConverterError.SUCCESS, sc.HardInitScanConverter(60, 400, 500, 0, 10, ref capt, ref ib));
        Assert.Equal(127u, sc.GetAcquisitionLines());
        Assert.Equal(0.060, sc.TrueDepth, 3);
        Assert.Equal(60f / 500f, sc.MmPerPixel, 4);
        Assert.Equal(30, hw.GetProbeFrameRate());   // shHighFR of the record below iLimitDepthFR (80 mm)
    }

    // The simulated scene (stubs/probe_stub.c): point reflectors (x mm from the array centre, depth mm), dark vessel.
    static readonly (double x, double z)[] Reflectors = { (-10, 10), (0, 15), (10, 35) };
    /// <summary>
    /// The dark disc: centre 2 mm right of the array centre, 25 mm deep, radius 4 mm.
    /// </summary>
    static readonly (double x, double z, double r) Disc = (2, 25, 4);

    [Fact]
    public void BModeFramesArriveAndTheImageShowsTheReflectorsWhereTheScanConversionPutsThem()
    {
        Open();
        Assert.True(HWControls.SetFrequencyAndFocus(1, 1, 0));
        var sc = new ScanConverter();
        var capt = new Capture();
        var ib = new ImageBuilding();
        Assert.Equal(ScanConverter.ScanConverterError.SUCCESS, sc.HardInitScanConverter(60, 512, 512, 0, 20, ref capt, ref ib));
        var raw = new byte[127, 1024];
        Assert.True(Acquire(capt, HWControls.StartBmode, c => c.StartReadScan(ref raw), 10) >= 10);
        Bitmap bmp = null;
        ib.Build2D(ref bmp, raw, sc);
        float mm = sc.MmPerPixel;
        foreach (var (x, z) in Reflectors)
        {
            // At 60/512 ≈ 0.117 mm per pixel, the reflector (-10, 10) maps to px = 256 - 85 = 171
            // and py = 85. It must be bright within 3 pixels and dim 20 pixels lower, so the echo
            // is a point and not a streak.
            int px = 256 + (int)Math.Round(x / mm), py = (int)Math.Round(z / mm);
            Assert.True(Max(bmp, px, py, 3) > 200 && Max(bmp, px, py + 20, 2) < 150, $"reflector {x},{z}");
        }
        int cx = 256 + (int)Math.Round(Disc.x / mm), cy = (int)Math.Round(Disc.z / mm);
        // The disc centre maps to (273, 213). The region 2r / 0.117 ≈ 68 pixels above it must be
        // more than twice as bright as the disc.
        Assert.True(Max(bmp, cx, cy, 5) < Max(bmp, cx, cy - (int)(2 * Disc.r / mm), 5) / 2, "dark disc");
    }

    [Fact]
    public void ColourFlowFramesArriveAndFlowIsDrawnInsideTheCfmBox()
    {
        var hw = Open();
        var sc = new ScanConverter();
        var capt = new Capture();
        var ib = new ImageBuilding();
        // CFMData is set before the converter's init and reset in finally, so a failed assertion
        // still leaves it off.
        capt.CFMData = true;
        try
        {
            Assert.Equal(ScanConverter.ScanConverterError.SUCCESS, sc.HardInitScanConverter(60, 512, 512, 0, 20, ref capt, ref ib));
            HWControls.UpdateCfmPrf(60, 3000, sc.GetAcquisitionLines());
            var raw = new byte[127, 1024];
            // 63 CFM lines times the maximum CFM samples (512) gives 32256 bytes.
            var cfm = new byte[63 * hw.GetMaxCfmSamples()];
            Assert.True(Acquire(capt, HWControls.StartCFMmode, c => c.StartCFMReadScan(ref raw, ref cfm), 5) >= 5);
            // At least one sample must have its top bit set.
            Assert.Contains(cfm, b => b >= 0x80);
            Bitmap bmp = null;
            ib.Build2D(ref bmp, raw, cfm, sc);
            var box = ib.GetRectCfmBox(sc, 20);
            int inside = 0, outside = 0;
            for (int x = 0; x < 512; x += 2)
                for (int y = 0; y < 512; y += 2)
                {
                    Color c = bmp.GetPixel(x, y);
                    // Grey pixels (R = G = B) are B-mode and are skipped, so only coloured pixels
                    // are counted.
                    if (c.R == c.G && c.G == c.B) continue;
                    // The box test allows one pixel of margin on the sides and top and has no
                    // bottom limit. Every second pixel in each direction is checked, 256 × 256
                    // positions in all.
                    if (x >= box.Xloc - 1 && x <= box.Xloc + box.Width + 1 && y >= box.Yloc - 1) inside++; else outside++;
                }
            Assert.True(inside > 0);
            Assert.Equal(0, outside);
            ib.DrawCFMBox(ref bmp, sc, 20, Color.Yellow);
            Assert.Equal(Color.Yellow.ToArgb(), bmp.GetPixel(256, (int)box.Yloc).ToArgb());
        }
        finally
        {
            capt.CFMData = false;
        }
    }

    [Fact]
    public void HardwareButtonPressAndReleaseAreReported()
    {
        var hw = Open();
        bool pressed = false, released = false;
        hw.HWButtonTickPressed += (h, e) => pressed = true;
        hw.HWButtonTickReleased += (h, e) => released = true;
        hw.EnableHardButton();
        try
        {
            // By these checks ReadHardButton gives 1 while the button is released and 0 while it
            // is pressed.
            Assert.Equal(1, HWControls.ReadHardButton());
            ControlProbeTests.simprobe_set_button(1);
            // Pump returns once the event handler has set the flag.
            ControlProbeTests.Pump(() => pressed);
            Assert.Equal(0, HWControls.ReadHardButton());
            ControlProbeTests.simprobe_set_button(0);
            ControlProbeTests.Pump(() => released);
            Assert.True(pressed && released);
            pressed = false;
            ControlProbeTests.simprobe_set_present(0); // a probe pulled out reads as released
            // pressed was cleared just before, and after the finally block it must still be false,
            // so removing the probe must not raise a press.
            ControlProbeTests.Wait(500);
        }
        finally
        {
            // Presence and button are restored even on failure, so later tests in the collection
            // see a present, released probe.
            ControlProbeTests.simprobe_set_present(1);
            ControlProbeTests.simprobe_set_button(0);
            hw.DisableHardButton();
        }
        Assert.False(pressed);
    }

    [Fact]
    public void VelbeRixWrapperDrivesTheSameProbe()
    {
        Open();
        var impl = new VelbeRix.Controls.HWControlsImpl();
        impl.FindMyProbe(0);
        Assert.Equal(HWControls.ID_A_7_5MHz, impl.GetProbeID());
        Assert.Equal(127u, impl.GetLinesPerArray());
        // The wrapper gives the maximum CFM samples as uint, where HWControls gives an int.
        Assert.Equal(512u, impl.GetMaxCfmSamples());
        Assert.Equal(7, impl.GetDefaultCfmGain());
        Assert.Equal(10, impl.CompoundAngle);
        Assert.True(impl.SetFrequencyAndFocus(1, 1, 0));
        Assert.True(impl.SendHighVoltage(40, 20));
        Assert.True(impl.StartBmode());
        Assert.True(impl.StopAcquisition());
        Assert.Equal(1, impl.ReadHardButton());
        bool called = false;
        // PressedHandlerFunction must call the delegate passed to the handler's constructor.
        new VelbeRix.Controls.HWPressedHandler((h, e) => called = true).PressedHandlerFunction();
        Assert.True(called);
    }
}
