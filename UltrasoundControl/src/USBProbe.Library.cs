/*
 * Exposes the LanvoVex HWControls probe API as C-style calls: numbers and flags come back
 * directly, frequency and focal lists come back as pointers into buffers the object allocates once
 * and refills, and text is written as NUL-terminated narrow strings into buffers the caller
 * supplies. CheckProbesConnected refreshes iNumberAttachedProbes and the name list. The ID,
 * frequency-setting, voltage-switch, scan, button and serial-number calls act only while that
 * count is above zero, so CheckProbesConnected must run first. SetHighVoltage and SetCFMVoltage
 * share the two voltage levels, and each sends both. ProbeButtonPressed keeps the last button
 * state between calls.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using LanvoVex.Controls;

/// <summary>
/// The probe library's own entry points (Module1's prb* functions): the attached probes, the selected
/// probe's depth, frequencies, focal points, voltages, scanning, button and version strings.
/// </summary>
internal partial class USBProbe
{
    public USBProbe()
    {
        hwControls = new HWControls();
        strcolProbesName = new StringCollection();
        // Nine entries each for the TGC values and gains.
        scTGCValue = new sbyte[9];
        scTGCGain = new sbyte[9];
        // The four-part version of this assembly, which GetProbeDLLVersion later copies out.
        sProbeLibraryVersion = typeof(USBProbe).Assembly.GetName().Version.ToString();
    }

    // looks for the attached probes; their names come in the order FindProbe takes
    public int CheckProbesConnected()
    {
        StringCollection names = new StringCollection();
        // A fresh collection is filled and then swapped in, so the name list and the count change
        // together.
        hwControls.FindAllProbes(ref names);
        strcolProbesName = names;
        iNumberAttachedProbes = names.Count;
        // GC.KeepAlive(this) keeps this object from being collected before this point; the same
        // call ends the other hardware-facing methods.
        GC.KeepAlive(this);
        return iNumberAttachedProbes;
    }

    public short GetProbeID(int index)
    {
        short result = 0;
        if (iNumberAttachedProbes > 0 && index >= 0 && index < iNumberAttachedProbes)
        {
            // index only gates the call. The ID comes from the static HWControls.GetProbeID(), and
            // 0 is returned when the gate fails.
            result = HWControls.GetProbeID();
        }
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void GetProbeName(int index, sbyte* name)
    {
        // An out-of-range index writes an empty string, which is a single NUL byte.
        string str = (index >= 0 && index < strcolProbesName.Count) ? strcolProbesName[index] : "";
        CopyString(str, name);
    }

    public int GetProbeMaxDepth(int index)
    {
        // The depth is hwControls.ValidDepth(0), whatever index is passed.
        int result = hwControls.ValidDepth(0);
        GC.KeepAlive(this);
        return result;
    }

    // the probe's transmit frequencies in MHz and its focal depths, in buffers the library keeps
    // (its callers read them and never free them)
    private unsafe float* pfFrequencies;
    /// <summary>
    /// Null until the first GetProbeFocalPoints call, then a Module1.NewBuffer block of 4 bytes per
    /// focal depth, reused by every later call; pfFrequencies works the same way for frequencies.
    /// </summary>
    private unsafe int* piFocalPoints;

    // the probe's three transmit frequencies in MHz
    public unsafe float* GetProbeFrequencies(int index)
    {
        int[] array = hwControls.GetFrequency();
        if (pfFrequencies == null)
            pfFrequencies = (float*)Module1.NewBuffer((uint)(array.Length * 4));
        float* ptr = pfFrequencies;
        for (int i = 0; i < array.Length; i++)
        {
            // Converts Hz to MHz: 3500000 becomes 3.5.
            ptr[i] = (float)(array[i] / 1000000.0);
        }
        GC.KeepAlive(this);
        return ptr;
    }

    public float RoundProbeFrequencyValue(float freq)
    {
        return (float)Math.Round(freq, 1);
    }

    public int GetProbeFrequencyIndex(float freq)
    {
        int[] array = hwControls.GetFrequency();
        for (int i = 0; i < array.Length; i++)
        {
            // Both sides are rounded to one decimal, so 3.54 matches a hardware value of 3500000
            // (3.5). With no match the method returns −1.
            if (RoundProbeFrequencyValue((float)(array[i] / 1000000.0)) == RoundProbeFrequencyValue(freq))
            {
                return i;
            }
        }
        return -1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetProbeFrequencyByIndex(int index, byte focus)
    {
        bool result = false;
        int[] array = hwControls.GetFrequency();
        if (iNumberAttachedProbes > 0 && index >= 0 && index < array.Length)
        {
            result = HWControls.SetFrequencyAndFocus((byte)index, focus, 0);
            // m_fProbeFrequency is recorded whatever SetFrequencyAndFocus returns.
            m_fProbeFrequency = RoundProbeFrequencyValue((float)(array[index] / 1000000.0));
        }
        GC.KeepAlive(this);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetProbeFrequency(float freq, byte focus)
    {
        // An unknown frequency gives index −1, which fails the index check, so the call returns
        // false without touching the hardware.
        return SetProbeFrequencyByIndex(GetProbeFrequencyIndex(freq), focus);
    }

    // the focal depths (mm) of the probe
    public unsafe int* GetProbeFocalPoints(int index)
    {
        int[] array = hwControls.GetFocus();
        if (piFocalPoints == null)
            piFocalPoints = (int*)Module1.NewBuffer((uint)(array.Length * 4));
        int* ptr = piFocalPoints;
        for (int i = 0; i < array.Length; i++)
        {
            // Depths are copied unchanged into the shared piFocalPoints block.
            ptr[i] = array[i];
        }
        GC.KeepAlive(this);
        return ptr;
    }

    public float GetArrayProbeRadius()
    {
        float result = hwControls.GetArrayRadius();
        GC.KeepAlive(this);
        return result;
    }

    // the angle (radians) of a convex array
    public float GetArrayProbeAngle()
    {
        float result = hwControls.GetArrayAngle();
        GC.KeepAlive(this);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool EnableHighVoltage()
    {
        // The && short-circuit means that with no probes the hardware is never called and the
        // result is false.
        return iNumberAttachedProbes > 0 && HWControls.EnableHighVoltage();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool DisableHighVoltage()
    {
        return iNumberAttachedProbes > 0 && HWControls.DisableHighVoltage();
    }

    public void SetHighVoltage(byte voltage)
    {
        ucVoltageLevel = (byte)Math.Min(voltage, hwControls.GetHighVoltage()); // the probe runs at most its own voltage
        // Both the working and the probe copy of the level take the clamped value. For example, a
        // request of 120 against a probe maximum of 90 stores and sends 90.
        ucProbeVoltageLevel = ucVoltageLevel;
        // The CFM level goes out too, at whatever SetCFMVoltage last set.
        HWControls.SendHighVoltage(ucVoltageLevel, ucCFMVoltageLevel);
    }

    public void SetCFMVoltage(byte voltage)
    {
        // Unlike SetHighVoltage, this value is not clamped.
        ucCFMVoltageLevel = voltage;
        ucProbeCFMVoltageLevel = voltage;
        HWControls.SendHighVoltage(ucVoltageLevel, ucCFMVoltageLevel);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool StartBModeScan()
    {
        return iNumberAttachedProbes > 0 && HWControls.StartBmode();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool StopScan()
    {
        return iNumberAttachedProbes > 0 && HWControls.StopAcquisition();
    }

    // true once per press of the probe's button (the button reads 0 while it is held down)
    [return: MarshalAs(UnmanagedType.U1)]
    public bool ProbeButtonPressed()
    {
        bool pressed = iNumberAttachedProbes > 0 && HWControls.ReadHardButton() == 0;
        // Reports only the released-to-pressed edge. Reads of 0, 0, 1, 0 return true, false,
        // false, true.
        bool result = pressed && !m_bButtonAlreadyPressed;
        // With no probe attached, pressed is false, so the flag resets and the next press counts.
        m_bButtonAlreadyPressed = pressed;
        return result;
    }

    public unsafe void GetProbeVersion(sbyte* version)
    {
        // Unlike the serial number, this call is made even when no probe is attached.
        CopyString(HWControls.ReadFPGAVersion(), version);
    }

    public unsafe void GetProbeSerialNumber(sbyte* serialnum)
    {
        CopyString(iNumberAttachedProbes > 0 ? HWControls.GetProbeSerialNumber() : "", serialnum);
    }

    public unsafe void GetProbeDLLVersion(sbyte* version)
    {
        CopyString(sProbeLibraryVersion, version);
    }

    // the base library (LanvoVex) version after its 20-character title
    public unsafe void GetDLLVersion(sbyte* version)
    {
        CopyString("Base Library Version" + typeof(HWControls).Assembly.GetName().Version.ToString(), version);
    }

    /// <summary>
    /// Writes the low 8 bits of each char and then a NUL, so the buffer must hold str.Length + 1
    /// bytes. Characters above U+00FF lose their high byte.
    /// </summary>
    private static unsafe void CopyString(string str, sbyte* buffer)
    {
        int i = 0;
        for (; i < str.Length; i++)
        {
            buffer[i] = (sbyte)str[i];
        }
        buffer[i] = 0;
    }
}
