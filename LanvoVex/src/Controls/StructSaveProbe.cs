/*
 * Stores one probe's saved settings as a mutable value type made of float, int, short and byte
 * fields, with a single constructor and no methods. Because it is a struct, any assignment or
 * argument pass copies every field, so changes made to a copy never reach the original.
 */
namespace LanvoVex.Controls;

internal struct StructSaveProbe
{
    internal int iID;

    internal float fltAngle;

    internal float fltPiezoRadius;

    internal float fltKerf;

    internal float fltPiezoPitch;

    /// <summary>
    /// These four fields are public, but the struct is internal, so they are still reachable only
    /// inside this assembly.
    /// </summary>
    public float fltRxKamax;

    public float fltRxKamin;

    public int iRxAptLimit;

    public float fltTxKa;

    internal int aiTxFreq1;

    internal int aiTxFreq2;

    internal int aiTxFreq3;

    internal int iTxBurstLength;

    internal int iTxCfmBurstLength;

    internal int aiFocus1;

    internal int aiFocus2;

    internal int aiFocus3;

    internal int aiIndexRxBPF1;

    internal int aiIndexRxBPF2;

    internal int aiIndexRxBPF3;

    internal byte bytRxHighFrequency;

    internal int iRxDelay;

    internal int iHighVoltage;

    internal int iHighVoltageCfm;

    /// <summary>
    /// These ATGC settings are bytes, so each holds only 0 to 255.
    /// </summary>
    internal byte bytATGCStartIndex;

    internal byte bytATGCStopIndex;

    internal byte bytATGCStartGain;

    internal byte bytATGCGainSlope;

    internal byte bytFilterBW;

    internal byte bytVCALowNoise;

    internal byte bytHighPassFilter;

    internal int iCompoundAngle;

    internal int iLimitDepthFR;

    /// <summary>
    /// These limits are 16-bit shorts, so each ranges from -32768 to 32767.
    /// </summary>
    internal short shHighFR;

    internal short shLowFR;

    internal int iLimitDepthFRDoubler;

    internal short shHighFRDoubler;

    internal short shLowFRDoubler;

    /// <summary>
    /// Takes only the identifier. For example, new StructSaveProbe(3) yields iID 3 and
    /// iCompoundAngle 5, with every other field 0.
    /// </summary>
    internal StructSaveProbe(int init)
    {
        iID = init;
        fltAngle = 0f;
        fltPiezoRadius = 0f;
        fltKerf = 0f;
        fltPiezoPitch = 0f;
        fltRxKamax = 0f;
        fltRxKamin = 0f;
        iRxAptLimit = 0;
        fltTxKa = 0f;
        aiTxFreq1 = 0;
        aiTxFreq2 = 0;
        aiTxFreq3 = 0;
        iTxBurstLength = 0;
        iTxCfmBurstLength = 0;
        aiFocus1 = 0;
        aiFocus2 = 0;
        aiFocus3 = 0;
        aiIndexRxBPF1 = 0;
        aiIndexRxBPF2 = 0;
        aiIndexRxBPF3 = 0;
        bytRxHighFrequency = 0;
        iRxDelay = 0;
        iHighVoltage = 0;
        iHighVoltageCfm = 0;
        bytATGCStartIndex = 0;
        bytATGCStopIndex = 0;
        bytATGCStartGain = 0;
        bytATGCGainSlope = 0;
        bytFilterBW = 0;
        bytVCALowNoise = 0;
        bytHighPassFilter = 0;
        // This is the only non-zero starting value, and default(StructSaveProbe) leaves it at 0
        // instead.
        iCompoundAngle = 5;
        iLimitDepthFR = 0;
        shHighFR = 0;
        shLowFR = 0;
        iLimitDepthFRDoubler = 0;
        shHighFRDoubler = 0;
        shLowFRDoubler = 0;
    }
}
