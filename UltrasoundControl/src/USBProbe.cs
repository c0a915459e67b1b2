/*
 * Wraps the probe hardware layer for one probe session. Instance calls go through the held
 * hwControls object, and static calls go straight to HWControls. Fixed limits such as voltage,
 * gain and minimum depth are returned as constants. State that the getters read back is cached in
 * fields: voltage levels, depth, and the doubler and quad flags. These are seeded from the
 * hardware in FindProbe or stored by the matching setter, so they show the last request rather
 * than a fresh hardware read. Gains are scaled in two steps: SetGainsRange fixes the factor and
 * offset that SetGains later uses to turn slider values into signed TGC steps. Buffers from GetPRF
 * and GetAPRF come from Module1.NewBuffer and are left to the caller to free.
 */
using System;
using System.Runtime;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Security;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Versioning;
using System.Threading;
using LanvoVex.Controls;

internal partial class USBProbe : IDisposable
{
    private unsafe kv* CNTRL;

    /// <summary>
    /// Index of the probe whose maximum depth SetGains reads to lay out the TGC steps.
    /// </summary>
    public int iProbeIndex;

    private StringCollection strcolProbesName;

    private HWControls hwControls;

    /// <summary>
    /// SetGains writes indices 0 to 8 here, so the array must hold at least nine elements.
    /// </summary>
    private sbyte[] scTGCValue;

    private sbyte[] scTGCGain;

    private string sProbeLibraryVersion;

    private string str3D_ID;

    private string strSerialNum;

    private float m_fProbeFrequency;

    private float fOverallGainScaleFactor;

    /// <summary>
    /// Set by SetGainsRange and read by SetGains, so SetGainsRange must run first; the probe
    /// manager calls it in InitializeProbeVariables with the 0 to 50 slider range.
    /// </summary>
    private float fGainsScaleFactor;

    private int m_iDepth;

    private int iNumberAttachedProbes;

    private int iOverallGainScaleOffset;

    private int iGainsScaleOffset;

    private int iNoAllProbes;

    /// <summary>
    /// Working high-voltage levels; the ucProbe… pair keeps the levels the probe reported in
    /// FindProbe.
    /// </summary>
    private byte ucVoltageLevel;

    private byte ucProbeVoltageLevel;

    private byte ucCFMVoltageLevel;

    private byte ucProbeCFMVoltageLevel;

    private sbyte scMainGainValue;

    private byte byTgcStep;

    /// <summary>
    /// Static, so a single dynamic-filter value is shared by every instance.
    /// </summary>
    private static byte byDynamicFilter;

    private bool m_bButtonAlreadyPressed;

    /// <summary>
    /// Store the last value passed to EnableDoubler and EnableQuad; the getters return these flags
    /// without querying the hardware.
    /// </summary>
    private bool m_DoublerEnabled;

    private bool m_QuadEnabled;

    private void Cleanup()
    {
    }

    public void FindProbe(int index)
    {
        // With no probe counted, the hardware is not queried and the cached voltages keep their
        // earlier values.
        if (iNumberAttachedProbes > 0)
        {
            hwControls.FindMyProbe(index);
            // Seeds both the working level and the probe's own level from the hardware, so
            // GetHighVoltage and GetProbeHighVoltage agree until the working level changes.
            ucVoltageLevel = ucProbeVoltageLevel = (byte)hwControls.GetHighVoltage();
            ucCFMVoltageLevel = ucProbeCFMVoltageLevel = (byte)hwControls.GetHighVoltageCfm();
        }
        // Keeps this instance reachable until the hardware calls above have returned.
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool FindIntersonDevice()
    {
        bool result = hwControls.FindFenvarioDevice();
        GC.KeepAlive(this);
        return result;
    }

    public int GetNumberAttachedProbes()
    {
        int result = iNumberAttachedProbes;
        return result;
    }

    public int GetProbeMinDepth(int index)
    {
        int result = 10;
        return result;
    }

    public void SetDepth(int depth)
    {
        m_iDepth = depth;
    }

    public int GetDepth()
    {
        int result = m_iDepth;
        return result;
    }

    public void SetAPRF(int index)
    {
    }

    public unsafe float* GetAPRF()
    {
        float* result = (float*)Module1.NewBuffer(4u);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int* GetPRF()
    {
        int[] array = null;
        array = hwControls.GetPRF();
        int slotNum = 7;
        // Seven slots times 4 bytes gives 28 bytes; the guard turns a slot count whose byte size
        // would overflow into a uint.MaxValue request. The caller owns the buffer; SelectPRF reads
        // one entry and frees it with Module1.DeleteBuffer.
        int* ptr = (int*)Module1.NewBuffer((uint)(((uint)slotNum <= 1073741823u) ? (slotNum * 4) : (-1)));
        for (int i = 0; i < slotNum; i++)
        {
            // The hardware array needs at least seven entries, or this indexing throws
            // IndexOutOfRangeException.
            ptr[i] = array[i];
        }
        GC.KeepAlive(this);
        return ptr;
    }

    public void UpdateCFMProfile(int depth, int prf, uint Blines)
    {
        HWControls.UpdateCfmPrf(depth, prf, Blines);
        GC.KeepAlive(this);
    }

    public void SetCFMGain(byte gain)
    {
        hwControls.UpdateCfmGain(gain);
        GC.KeepAlive(this);
    }

    public byte GetDefaultCFMGain()
    {
        byte result = hwControls.GetDefaultCfmGain();
        GC.KeepAlive(this);
        return result;
    }

    public byte GetMaxCFMGain()
    {
        byte result = 10;
        return result;
    }

    public void SetDigitalGain(byte gain)
    {
        HWControls.SendRxTgcGain((sbyte)gain);
        GC.KeepAlive(this);
    }

    public float GetProbeCurrentFrequency()
    {
        float result;
        if (iNumberAttachedProbes > 0)
        {
            result = m_fProbeFrequency;
        }
        else
        {
            result = 0f;
        }
        return result;
    }

    public int GetHighVoltageMin()
    {
        int result = 20;
        return result;
    }

    public int GetHighVoltageMax()
    {
        int result = 50;
        return result;
    }

    public int GetCFMVoltageMin()
    {
        int result = 10;
        return result;
    }

    public int GetCFMVoltageMax()
    {
        int result = 50;
        return result;
    }

    public byte GetHighVoltage()
    {
        byte result = ucVoltageLevel;
        return result;
    }

    public byte GetProbeHighVoltage()
    {
        byte result = ucProbeVoltageLevel;
        return result;
    }

    public byte GetCFMVoltage()
    {
        byte result = Math.Min(ucCFMVoltageLevel, ucVoltageLevel); // the probe runs CFM at most at the B-mode level
        return result;
    }

    public byte GetProbeCFMVoltage()
    {
        byte result = ucProbeCFMVoltageLevel;
        return result;
    }

    public int GetArrayProbeScanWidth()
    {
        // The width is truncated toward zero to a whole number.
        int result = (int)(double)hwControls.GetArrayWidth();
        GC.KeepAlive(this);
        return result;
    }

    public short GetProbeFrameRate()
    {
        short result;
        if (iNumberAttachedProbes > 0)
        {
            short probeFrameRate = hwControls.GetProbeFrameRate();
            GC.KeepAlive(this);
            result = probeFrameRate;
            return result;
        }
        GC.KeepAlive(this);
        result = 0;
        return result;
    }

    public byte GetDynamicFilter()
    {
        byte result = byDynamicFilter;
        return result;
    }

    public int GetMinGain()
    {
        int result = -127;
        return result;
    }

    public int GetMaxGain()
    {
        int result = 127;
        return result;
    }

    public void SetOverallGain(int gain)
    {
        // Uses the same rounding as a TGC step: factor times gain, minus the offset, plus 0.5,
        // truncated toward zero, then narrowed to sbyte.
        scMainGainValue = (sbyte)(int)((double)fOverallGainScaleFactor * (double)(float)gain - (float)iOverallGainScaleOffset + 0.5);
    }

    public void SetGainsRange(int min, int max)
    {
        // Maps max minus min slider units onto 254 signed steps; max must exceed min. Example with
        // 0 and 50: the factor is 254/50 = 5.08 and the offset is 5.08×0 + 127 = 127. A value v
        // then scales to 5.08v − 127 + 0.5, truncated: 50 gives 127, 25 gives 0 and 0 gives −126.
        int val = max - min;
        fGainsScaleFactor = (float)(254.0 / (double)(float)val);
        iGainsScaleOffset = (int)((double)fGainsScaleFactor * (double)(float)min - -127.0);
    }

    public void SetGains(int iTGC1, int iTGC2, int iTGC3)
    {
        int num = GetProbeMaxDepth(iProbeIndex) / 10; // the depth is in mm, the TGC steps are laid out per cm
        int first = 0;
        int second = 1;
        int third = 2;
        // Chooses how many of steps 1 to 8 take the near and mid values. Depths of 40, 60, 80 and
        // 100 to 109 mm have their own layouts; any other depth keeps 0/1/2, so step 1 is mid and
        // steps 2 to 8 are far. Example: 60 mm gives num 6, which is case 4: step 1 is near, steps
        // 2 and 3 are mid, and steps 4 to 8 are far.
        switch (num - 2)
        {
            case 0:
                first = 0;
                second = 1;
                third = 2;
                break;
            case 2:
                first = 1;
                second = 2;
                third = 4;
                break;
            case 4:
                first = 1;
                second = 3;
                third = 5;
                break;
            case 6:
                first = 2;
                second = 4;
                third = 6;
                break;
            case 8:
                first = 2;
                second = 5;
                third = 8;
                break;
        }
        scTGCValue[0] = (sbyte)iTGC1;
        // Step 0 is sent as an absolute scaled value. The loop below sends every later step as a
        // change from the step before, tracked in num3.
        scTGCValue[0] = (sbyte)(int)((double)fGainsScaleFactor * (double)(float)scTGCValue[0] - (float)iGainsScaleOffset + 0.5);
        int num3 = scTGCValue[0];
        HWControls.SendRxTgcInc(scTGCValue[0], 0);
        for (int i = 1; i < 9; i++)
        {
            if (i <= first)
            {
                scTGCValue[i] = (sbyte)iTGC1;
            }
            if (i > first && i <= second)
            {
                scTGCValue[i] = (sbyte)iTGC2;
            }
            if (i > second)
            {
                scTGCValue[i] = (sbyte)iTGC3;
            }
            sbyte b = (sbyte)(int)((double)fGainsScaleFactor * (double)(float)scTGCValue[i] - (float)iGainsScaleOffset + 0.5);
            // The change is half the scaled difference, rounded by adding 0.5 and truncating, then
            // narrowed to a byte. Example: previous 0 and next 20 give 20/2 + 0.5 = 10.5, which is
            // sent as 10.
            byte right = (byte)((uint)((float)(b - num3) / 2.0 + 0.5) & 0xFFu);
            HWControls.SendRxTgcInc((sbyte)right, (byte)i);
            num3 = b;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool StartAModeScan()
    {
        bool result = false;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool StartRFModeScan()
    {
        bool result = false;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool StartCFMModeScan()
    {
        // Waits 2 ms, then starts colour-flow mode only when a probe is counted; returns false
        // with no probe or when the start call fails.
        Thread.Sleep(2);
        bool result;
        if (iNumberAttachedProbes > 0)
        {
            if (!HWControls.StartCFMmode())
            {
                GC.KeepAlive(this);
                result = false;
            }
            else
            {
                result = true;
            }
        }
        else
        {
            result = false;
        }
        return result;
    }

    public unsafe void SetProbeSerialNumber(sbyte* serialnum)
    {
        string str = null;
        // The string(sbyte*) constructor reads up to the first zero byte, so serialnum must be
        // zero-terminated.
        str = new string(serialnum);
        strSerialNum = str;
    }

    public int GetMaximumVectors()
    {
        int result;
        // With no probe counted, a fixed count is returned instead of the hardware's lines per
        // array.
        if (iNumberAttachedProbes > 0)
        {
            uint linesPerArray = hwControls.GetLinesPerArray();
            GC.KeepAlive(this);
            result = (int)linesPerArray;
        }
        else
        {
            GC.KeepAlive(this);
            result = 127;
        }
        return result;
    }

    public int GetMaximumCFMSamples()
    {
        int result;
        if (iNumberAttachedProbes > 0)
        {
            int maxCfmSamples = hwControls.GetMaxCfmSamples();
            GC.KeepAlive(this);
            result = maxCfmSamples;
        }
        else
        {
            GC.KeepAlive(this);
            result = 683;
        }
        return result;
    }

    public void EnableCompound([MarshalAs(UnmanagedType.U1)] bool enable)
    {
        if (enable)
        {
            HWControls.EnableCompound();
        }
        else
        {
            HWControls.DisableCompound();
        }
        GC.KeepAlive(this);
    }

    public int GetProbeCompoundAngle()
    {
        int result;
        if (iNumberAttachedProbes > 0)
        {
            int compoundAngle = hwControls.CompoundAngle;
            GC.KeepAlive(this);
            result = compoundAngle;
        }
        else
        {
            GC.KeepAlive(this);
            result = 0;
        }
        return result;
    }

    public void EnableDoubler([MarshalAs(UnmanagedType.U1)] bool enable)
    {
        if (enable)
        {
            HWControls.EnableDoubler();
        }
        else
        {
            HWControls.DisableDoubler();
        }
        m_DoublerEnabled = enable;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetDoublerEnabled()
    {
        bool result = m_DoublerEnabled;
        return result;
    }

    public void EnableQuad([MarshalAs(UnmanagedType.U1)] bool enable)
    {
        if (enable)
        {
            HWControls.EnableQuad();
        }
        else
        {
            HWControls.DisableQuad();
        }
        m_QuadEnabled = enable;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetQuadEnabled()
    {
        bool result = m_QuadEnabled;
        return result;
    }

    public void SetLowPowerCPU([MarshalAs(UnmanagedType.U1)] bool low)
    {
        // LowCPU is set on the HWControls type, so the setting is not tied to this instance.
        HWControls.LowCPU = low;
        GC.KeepAlive(this);
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            Cleanup();
        }
    }

    public void Dispose()
    {
        // Dispose(true) runs Cleanup, then finalization is suppressed for this object.
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
