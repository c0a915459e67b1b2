/*
 * Defines a single probe record as a fixed binary layout of integer, float, byte and short fields.
 * Declaration order sets the byte layout, so adding, removing, reordering or retyping a field
 * changes the record's marshalled size and offsets. The int constructor stamps the ID and sets one
 * nonzero default.
 */
using System.Runtime.InteropServices;

namespace LanvoVex.Controls
{
    /// <summary>
    /// Pack = 1 removes all padding, so the marshalled size is just the sum of the fields: 26
    /// four-byte fields (104), nine bytes, one ushort (2) and four shorts (8), giving 123 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    internal struct StructSaveProbeHR
    {
        internal int iID;
        internal float fltAngle;
        internal float fltPiezoRadius;
        internal float fltKerf;
        internal float fltPiezoPitch;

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
        /// <summary>
        /// With no padding, this byte sits at offset 80, after twenty four-byte fields, so iRxDelay
        /// starts at the odd offset 81.
        /// </summary>
        internal byte bytRxHighFrequency;

        internal int iRxDelay;
        internal int iHighVoltage;
        internal int iHighVoltageCfm;

        internal byte bytTgcAInc;
        internal byte bytTgcAStart;
        internal byte bytTgcAEnd;

        internal byte bytFilterBW;
        internal ushort usLowNoise;
        internal byte bytHighPassFilter;
        internal byte bytGainLNA;
        internal byte bytGainPGA;

        internal byte bytInputImpedance;
        internal int iCompoundAngle;

        internal int iLimitDepthFR;
        internal short shHighFR;
        internal short shLowFR;

        internal int iLimitDepthFRDoubler;
        internal short shHighFRDoubler;
        internal short shLowFRDoubler;


        /// <summary>
        /// Every field must be assigned here. A default or parameterless instance leaves
        /// iCompoundAngle at 0, unlike this constructor.
        /// </summary>
        internal StructSaveProbeHR(int init)
        {
            iID = init;
            fltAngle = 0;
            fltPiezoRadius = 0;
            fltKerf = 0;
            fltPiezoPitch = 0;

            fltRxKamax = 0;
            fltRxKamin = 0;
            iRxAptLimit = 0;
            fltTxKa = 0;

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

            bytTgcAInc = 0;
            bytTgcAStart = 0;
            bytTgcAEnd = 0;

            bytFilterBW = 0;
            usLowNoise = 0;
            bytHighPassFilter = 0;
            bytGainLNA = 0;
            bytGainPGA = 0;

            bytInputImpedance = 0;
            // Apart from iID, this is the only field this constructor sets to a nonzero value.
            iCompoundAngle = 5;

            iLimitDepthFR = 0;
            shHighFR = 0;
            shLowFR = 0;

            // The doubler trio repeats the iLimitDepthFR, shHighFR and shLowFR types, so both
            // trios have the same 8-byte layout.
            iLimitDepthFRDoubler = 0;
            shHighFRDoubler = 0;
            shLowFRDoubler = 0;
        }
    }
}
