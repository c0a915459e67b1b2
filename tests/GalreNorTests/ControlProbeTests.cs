/*
 * Opens the imaging control against the simulated probe and checks what the control reports about
 * the probe and what it writes to the probe's registers. The helpers here are shared with the
 * other test classes. WithControl makes, initialises and always closes one control; Pump and Wait
 * run the message loop so the control's timers fire on the test's thread; and Scan starts the
 * probe, pumps and stops it, leaving the image frozen. The simulated probe's library is called
 * directly to read registers, press the button or unplug the probe, and tests that change it
 * restore it in a finally block.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using UltrasoundControl;
using Xunit;

// The imaging control's probe jobs and its start, on the simulated probe (stubs/probe_stub.c: one linear
// 7.5 MHz probe, ID 0x0100, depth up to 80 mm, frequencies 7.5/6/5 MHz). Each test makes its own control,
// so that the control's timers run on the thread where the test pumps the messages.
[Collection("SimulatedProbe")]
public class ControlProbeTests
{
    [DllImport("libprobe_stub.so")]
    internal static extern void simprobe_set_button(int pressed);

    [DllImport("libprobe_stub.so")]
    static extern int simprobe_get_register(int addr);

    [DllImport("libprobe_stub.so")]
    internal static extern void simprobe_set_present(int present);

    // Module1's state is global: one control at a time, always closed (its timers would take the events)
    public static void WithControl(Action<UltrasoundArrayControl> job)
    {
        var control = new UltrasoundArrayControl();
        try
        {
            // CreateControl runs before the hardware is initialised, and the job starts only after
            // both have returned.
            control.CreateControl();
            control.InitializeUltrasoundControlHardware();
            job(control);
        }
        finally
        {
            // The finally block stops, closes and disposes the control even when the job throws,
            // so the next test can make its own control.
            control.StopProbe();
            control.CloseComponent();
            control.Dispose();
        }
    }

    public static bool Pump(Func<bool> until)
    {
        // Checks the condition between rounds of DoEvents and 20 ms sleeps, for at most 10 s, then
        // returns one last evaluation. A condition that never holds, for example, gives false
        // after about 10 s.
        var sw = Stopwatch.StartNew();
        while (!until() && sw.ElapsedMilliseconds < 10000)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        return until();
    }

    public static void Wait(int milliseconds)
    {
        // Because Pump stops after 10 s, a Wait longer than 10000 ms returns after about 10 s.
        var sw = Stopwatch.StartNew();
        Pump(() => sw.ElapsedMilliseconds >= milliseconds);
    }

    // scan a moment and freeze
    public static void Scan(UltrasoundArrayControl control, int milliseconds)
    {
        control.StartProbe();
        Wait(milliseconds);
        control.StopProbe();
    }

    [Fact]
    public void TheSimulatedProbeIsCountedWithItsId()
    {
        WithControl(control =>
        {
            Assert.Equal(1, control.GetNumberOfProbes());
            Assert.Equal(0x0100, control.GetProbeID(0));
        });
    }

    [Fact]
    public void SelectingTheProbeSetsItAtItsFullDepth()
    {
        WithControl(control =>
        {
            // Selecting probe 0 must make it current and set the depth to that probe's maximum.
            control.SelectThisProbe(0);
            Assert.Equal(0, control.GetCurrentProbeIndex());
            Assert.Equal(control.GetMaximumDepth(0), control.GetDepth());
        });
    }

    [Fact]
    public void DepthRangeAndIncrementComeFromTheProbe()
    {
        WithControl(control =>
        {
            Assert.Equal(10, control.GetMinimumDepth(0));
            Assert.Equal(80, control.GetMaximumDepth(0));
            Assert.Equal(10, control.GetDepthIncrement(0));
        });
    }

    [Fact]
    public void FrequenciesAreTheProbesInMegahertz()
    {
        WithControl(control =>
        {
            Assert.Equal(new[] { 7.5f, 6f, 5f }, new[] { control.GetFrequency(0), control.GetFrequency(1), control.GetFrequency(2) });
            Assert.Equal(1, control.GetFrequencyIndex(6f));
        });
    }

    [Fact]
    public void SelectingTheProbeAgainSendsItsFocusAndFrequency()
    {
        WithControl(control =>
        {
            // the first selection sent the focus of the full depth; opening the probe again resets it
            int focus = simprobe_get_register(0x140);
            // The focus register is read before the probe is selected again, and it must be
            // unchanged afterwards.
            control.SelectThisProbe(0);
            Assert.Equal(focus, simprobe_get_register(0x140));
            Assert.Equal(1, control.GetFrequencyIndex());
        });
    }

    [Fact]
    public void VoltagesSetAreReadBack()
    {
        WithControl(control =>
        {
            // the probe's own 60 V and 30 V CFM (register 76) as opened; it runs at most 60 V
            Assert.Equal(60, control.GetVoltage());
            // Each voltage set is read back: 40 is kept, 90 is held to 60, and 10 pulls the CFM
            // voltage down from 20 to 10.
            control.SetVoltage(40);
            Assert.Equal(76, simprobe_get_register(0x603));
            control.SetCFMVoltage(20);
            Assert.Equal(40, control.GetVoltage());
            Assert.Equal(20, control.GetCFMVoltage());
            control.SetVoltage(90);
            Assert.Equal(60, control.GetVoltage());
            control.SetVoltage(10); // CFM is sent at most at the B-mode level
            Assert.Equal(10, control.GetCFMVoltage());
        });
    }

    [Fact]
    public void CfmGainStartsAtItsDefaultBelowTheProbesMaximum()
    {
        WithControl(control =>
        {
            Assert.Equal(9, control.GetMaxCFMGain());
            Assert.Equal(control.GetDefaultCFMGain(), control.GetCFMGain());
        });
    }

    [Fact]
    public void DigitalGainIsSentToTheProbe()
    {
        WithControl(control =>
        {
            // A digital gain of 20 must appear unchanged in the probe register.
            control.SetDigitalGainValue(20);
            Assert.Equal(20, simprobe_get_register(0x0300));
        });
    }

    [Fact]
    public void StartingTheProbeRaisesImageUpdated()
    {
        WithControl(control =>
        {
            control.SelectThisProbe(0);
            // updates counts the ImageUpdated events, and the pump waits for at least two, giving
            // up after 10 s.
            int updates = 0;
            control.ImageUpdated += (s, e) => updates++;
            control.StartProbe();
            Assert.True(Pump(() => updates >= 2));
        });
    }

    [Fact]
    public void PressingTheProbeButtonRaisesScanOnButtonPress()
    {
        WithControl(control =>
        {
            control.SelectThisProbe(0);
            control.PushbuttonImageEnabled(true);
            bool pressed = false;
            control.ScanOnButtonPress += (s, e) => pressed = true;
            try
            {
                // The button is released in the finally block, so a failing assertion does not
                // leave it pressed for later tests.
                simprobe_set_button(1);
                Assert.True(Pump(() => pressed));
            }
            finally
            {
                simprobe_set_button(0);
            }
        });
    }

    [Fact]
    public void UnpluggingTheProbeRaisesProbeDetachedAndNoButtonPress()
    {
        try
        {
            WithControl(control =>
            {
                control.PushbuttonImageEnabled(true);
                bool pressed = false, detached = false;
                control.ScanOnButtonPress += (s, e) => pressed = true;
                control.ProbeDetached += (s, e) => detached = true;
                Wait(1500); // the probe check (each second) has counted the probe
                // Unplugging must raise ProbeDetached within the pump, and no button press may be
                // reported in the meantime.
                simprobe_set_present(0);
                Assert.True(Pump(() => detached));
                Assert.False(pressed);
            });
        }
        finally
        {
            // The probe is plugged back in even if WithControl throws.
            simprobe_set_present(1);
        }
    }

    [Fact]
    public void APluggedInProbeRaisesProbeAttached()
    {
        // The probe is unplugged before the control is made, so the control starts with no probes
        // counted.
        simprobe_set_present(0);
        try
        {
            WithControl(control =>
            {
                Assert.Equal(0, control.GetNumberOfProbes());
                bool attached = false;
                control.ProbeAttached += (s, e) => attached = true;
                simprobe_set_present(1);
                Assert.True(Pump(() => attached));
                Assert.Equal("SP-L01", control.GetProbeName(0));   // the program then shows its probe button
            });
        }
        finally
        {
            simprobe_set_present(1);
        }
    }

    [Fact]
    public void ProbeTestFindsNoBadVectorsAndTheVersionsAreTheAssemblies()
    {
        WithControl(control =>
        {
            control.SelectThisProbe(0);
            float scale = control.GetMMPerPixel();
            // TestProbe must pass with no bad vectors and must leave the mm-per-pixel scale as it
            // was; all three reported versions are 1.0.0.0.
            Assert.True(control.TestProbe());
            Assert.Empty(control.GetBadVectorsList());
            Assert.Equal(scale, control.GetMMPerPixel()); // the image is at the depth again
            Assert.Equal("1.0.0.0", control.GetComponentVersion());
            Assert.Equal("1.0.0.0", control.GetBaseLibraryVersion());
            Assert.Equal("1.0.0.0", control.GetProbeLibraryVersion());
        });
    }
}
