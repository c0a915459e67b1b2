/*
 * Holds the acoustic and front-end characteristics of one probe and sends them to the beamformer.
 * Each probe starts from SetDefaults. That sets common values, takes a few more from a
 * StructSaveProbeHR_3 built for the ID, and picks the name, geometry, frequencies and focus by ID.
 * An unknown ID gets the linear 7.5 MHz layout under a fallback name. The EEPROM readers lay a
 * record read from the device over these values, but only when the record's leading ID matches the
 * probe's; otherwise the defaults stay. InitializeHardware then pushes the resulting fields to the
 * hardware in a fixed order, for a given depth and given frequency and focus indexes.
 */
using System;
using System.Runtime.InteropServices;

namespace LanvoVex.Controls
{
    /// <summary>
    /// Characteristics of one probe: the built-in values for its ID (usable with no device), replaced by the
    /// probe record read from the EEPROM (StructSaveProbe, or StructSaveProbeHR_3 on an HR board).
    /// The three probes the GalreNor screens select by name are SP-L01 (linear 7.5 MHz), GP-C01 (convex 5 MHz)
    /// and SP-C01 (micro-convex 8 MHz).
    /// </summary>
    internal class ProbesClass
    {
        #region Fields
        /// <summary>
        /// The GalreNor screens match the three product names (SP-L01, GP-C01, SP-C01) exactly as
        /// set here.
        /// </summary>
        internal string strName;
        internal int iID;
        internal ProbeArray eProbeArray;
        /// <summary>
        /// Lines across one array: 127 by default and 128 for the split arrays.
        /// </summary>
        internal uint uiLinesPerArray;
        /// <summary>
        /// True only for the two split IDs.
        /// </summary>
        internal bool bSliptArray;
        internal int iMaxDepth;
        /// <summary>
        /// Span from the first to the last line, scaled by 1000. For example, 127 lines at pitch
        /// 0.0003 give 126 × 0.0003 × 1000 = 37.8, and a split array's 128 lines give 38.1.
        /// </summary>
        internal float fltLinearWidth { get { return (uiLinesPerArray - 1) * fltPiezoPitch * 1000f; } }

        internal float fltAngle;
        internal float fltPiezoRadius;
        internal float fltKerf;
        internal float fltPiezoPitch;
        internal float fltRxKamax;
        internal float fltRxKamin;
        internal int iRxAptLimit;
        internal float fltTxKa;
        /// <summary>
        /// Three transmit frequencies in hertz, e.g. 7500000 for 7.5 MHz, highest first in every
        /// built-in table.
        /// </summary>
        internal int[] aiTxFreq;
        internal int iTxBurstLength;
        internal int iTxCfmBurstLength;
        /// <summary>
        /// Three focus values, increasing in every built-in table.
        /// </summary>
        internal int[] aiFocus;
        internal int[] aiIndexRxBPF;
        internal byte bytRxHighFrequency;
        internal int iRxDelay;
        internal int iHighVoltage;
        internal int iHighVoltageCfm;

        /// <summary>
        /// Beyond the shared fields, this group is what the standard EEPROM record carries; the
        /// filter, VCA and high-pass values feed the non-HR AFE set-up.
        /// </summary>
        internal byte bytATGCStartIndex;
        internal byte bytATGCStopIndex;
        internal byte bytATGCStartGain;
        internal byte bytATGCGainSlope;
        internal byte bytFilterBW;
        internal byte bytVCALowNoise;
        internal byte bytHighPassFilter;

        /// <summary>
        /// Set from the HR record; most of these feed the HR AFE and TGC A set-up in
        /// InitializeHardware.
        /// </summary>
        internal byte bytTgcAInc;
        internal byte bytTgcAStart;
        internal byte bytTgcAEnd;
        internal ushort usLowNoise;
        internal byte bytGainLNA;
        internal byte bytGainPGA;
        internal byte bytInputImpedance;
        internal byte bytPACenterLines;

        /// <summary>
        /// Frame-rate limits and values for the normal, doubler and quad tiers.
        /// </summary>
        internal int iCompoundAngle;
        internal int iLimitDepthFR;
        internal short shHighFR;
        internal short shLowFR;
        internal int iLimitDepthFRDoubler;
        internal short shHighFRDoubler;
        internal short shLowFRDoubler;
        internal int iLimitDepthFRQuad;
        internal short shHighFRQuad;
        internal short shLowFRQuad;
        #endregion

        #region Constructors
        /// <summary>
        /// Probe with the built-in characteristics of its ID.
        /// </summary>
        internal ProbesClass(int iProbeId) : this(iProbeId, false)
        {
        }

        /// <summary>
        /// Probe with the built-in characteristics of its ID; with bReadEEprom the record of the open device replaces them.
        /// </summary>
        internal ProbesClass(int iProbeId, bool bReadEEprom)
        {
            // Defaults come first, so every field has a value even when the EEPROM read is skipped
            // or fails.
            SetDefaults(iProbeId);
            if (bReadEEprom)
            {
                ProbesClass probe = this;
                HWControls.ReadEEtoProbe(ref probe);
            }
        }

        private void SetDefaults(int iProbeId)
        {
            // Built here only for the defaults it carries for this ID.
            StructSaveProbeHR_3 stDefault = new StructSaveProbeHR_3(iProbeId);
            iID = iProbeId;
            uiLinesPerArray = 127;
            bSliptArray = false;
            fltKerf = 0.00003f;
            fltRxKamax = 1.0f;
            fltRxKamin = 0.5f;
            iRxAptLimit = 2;
            fltTxKa = 1.0f;
            iTxBurstLength = 0;
            iTxCfmBurstLength = 3;
            aiIndexRxBPF = new int[] { 3, 2, 1 };
            iRxDelay = 25;
            iHighVoltage = 50;
            iHighVoltageCfm = 30;
            bytATGCStartIndex = 0;
            bytATGCStopIndex = 15;
            bytATGCStartGain = 20;
            bytATGCGainSlope = 8;
            // Each hardware setting starts at an entry of the HWControls tables; the EEPROM
            // records may replace it.
            bytFilterBW = HWControls.abytFilterBW[0];
            bytVCALowNoise = HWControls.abytVCALowNoise[0];
            bytHighPassFilter = HWControls.abytHighPassFilter[2];
            bytTgcAInc = stDefault.bytTgcAInc;
            bytTgcAStart = stDefault.bytTgcAStart;
            bytTgcAEnd = stDefault.bytTgcAEnd;
            usLowNoise = HWControls.ausLowNoise[0];
            bytGainLNA = HWControls.abytGainLNA[0];
            bytGainPGA = HWControls.abytGainPGA[0];
            bytInputImpedance = HWControls.abytInImpedance[0];
            bytPACenterLines = stDefault.bytPACenterLines;
            iCompoundAngle = stDefault.iCompoundAngle;
            // All three frame-rate tiers start at the default record's depth limit, and every
            // frame rate starts at zero.
            iLimitDepthFR = iLimitDepthFRDoubler = iLimitDepthFRQuad = stDefault.iLimitDepthFR;
            shHighFR = shLowFR = shHighFRDoubler = shLowFRDoubler = shHighFRQuad = shLowFRQuad = 0;

            // Chooses the name and array layout by ID; IDs that share a case differ only in name.
            switch (iProbeId)
            {
                case HWControls.ID_A_7_5MHz:
                case HWControls.ID_A_7_5MHz_HR:
                case HWControls.ID_SLA_7_5MHz:
                    // For example, ID_A_7_5MHz is named SP-L01 and the HR and split IDs get their
                    // own names, while all three share one layout.
                    strName = (iProbeId == HWControls.ID_SLA_7_5MHz) ? "Split Linear 7.5 MHz" : ((iProbeId == HWControls.ID_A_7_5MHz_HR) ? "Linear 7.5 MHz HR" : "SP-L01");
                    SetArray(ProbeArray.LINEAR, 0.0003f, 0, 0, HWControls.TxHighFreq, 80, new int[] { 7500000, 6000000, 5000000 }, new int[] { 10, 20, 30 });
                    break;
                case HWControls.ID_A_OP_10MHz:
                    strName = "Linear OP 10 MHz";
                    SetArray(ProbeArray.LINEAR, 0.0002f, 0, 0, HWControls.TxHighFreq, 60, new int[] { 10000000, 7500000, 6000000 }, new int[] { 10, 20, 30 });
                    break;
                case HWControls.ID_A_OP_12MHz:
                    strName = "Linear OP 12 MHz";
                    SetArray(ProbeArray.LINEAR, 0.0002f, 0, 0, HWControls.TxHighFreq, 50, new int[] { 12000000, 10000000, 7500000 }, new int[] { 10, 20, 30 });
                    break;
                case HWControls.ID_A_OP_15MHz_HR:
                case HWControls.ID_A_15MHz_HR:
                    strName = (iProbeId == HWControls.ID_A_OP_15MHz_HR) ? "Linear OP 15 MHz HR" : "Linear 15 MHz HR";
                    SetArray(ProbeArray.LINEAR, 0.0001f, 0, 0, HWControls.TxVeryHighFreq, 40, new int[] { 15000000, 12000000, 10000000 }, new int[] { 5, 10, 20 });
                    break;
                case HWControls.ID_CA_5_0MHz:
                case HWControls.ID_SCA_5_0MHz:
                    strName = (iProbeId == HWControls.ID_SCA_5_0MHz) ? "Split Convex 5.0 MHz" : "GP-C01";
                    // Convex layouts also pass a radius and an array angle; linear layouts pass
                    // zero for both.
                    SetArray(ProbeArray.CONVEX, 0.0005f, 60f, 1.05f, HWControls.TxLowFreq, 200, new int[] { 5000000, 3750000, 3330000 }, new int[] { 40, 80, 120 });
                    break;
                case HWControls.ID_CA_OP_10MHz:
                    strName = "Convex OP 10 MHz";
                    SetArray(ProbeArray.CONVEX, 0.0002f, 20f, 1.26f, HWControls.TxHighFreq, 80, new int[] { 10000000, 7500000, 6000000 }, new int[] { 15, 30, 45 });
                    break;
                case HWControls.ID_CA_MC_8MHz:
                    strName = "SP-C01";
                    SetArray(ProbeArray.CONVEX, 0.00015f, 10f, 1.89f, HWControls.TxHighFreq, 100, new int[] { 8000000, 6000000, 5000000 }, new int[] { 20, 40, 60 });
                    break;
                case HWControls.ID_CA_MC_5MHz:
                    strName = "Micro-Convex 5 MHz";
                    SetArray(ProbeArray.CONVEX, 0.0003f, 20f, 1.89f, HWControls.TxLowFreq, 150, new int[] { 5000000, 3750000, 3330000 }, new int[] { 30, 60, 90 });
                    break;
                // Any ID without its own case gets the linear 7.5 MHz layout.
                default:
                    strName = "Fenvario USB2";
                    SetArray(ProbeArray.LINEAR, 0.0003f, 0, 0, HWControls.TxHighFreq, 80, new int[] { 7500000, 6000000, 5000000 }, new int[] { 10, 20, 30 });
                    break;
            }

            // Split arrays: the two halves are shown side by side
            if (iProbeId == HWControls.ID_SCA_5_0MHz || iProbeId == HWControls.ID_SLA_7_5MHz)
            {
                // Set after the switch so it overrides the 127 set above; both split IDs have
                // already taken their name and layout from the cases.
                bSliptArray = true;
                uiLinesPerArray = 128;
            }
        }

        /// <summary>
        /// Stores the geometry a case picks; the arrays are kept as given, not copied.
        /// </summary>
        private void SetArray(ProbeArray eArray, float fltPitch, float fltRadius, float fltArrayAngle, byte bytRxFreq, int iDepthMax, int[] aiFreq, int[] aiFoc)
        {
            eProbeArray = eArray;
            fltPiezoPitch = fltPitch;
            fltPiezoRadius = fltRadius;
            fltAngle = fltArrayAngle;
            bytRxHighFrequency = bytRxFreq;
            iMaxDepth = iDepthMax;
            aiTxFreq = aiFreq;
            aiFocus = aiFoc;
        }
        #endregion

        #region EEPROM
        /// <summary>
        /// Read the probe record (StructSaveProbe) of the EEPROM into SaveProbe; false when it cannot be read or
        /// belongs to another probe ID.
        /// </summary>
        internal static bool ReadEEtoProbe(ref ProbesClass SaveProbe)
        {
            // Filled by ReadRecord; nothing in SaveProbe changes unless that call returns true.
            StructSaveProbe st = new StructSaveProbe(0);
            if (!ReadRecord(ref st, SaveProbe.iID))
                return false;

            // Shared fields go first, then the ones only this record has; fields this record lacks
            // keep their defaults.
            SaveProbe.SetCommon(st.fltAngle, st.fltPiezoRadius, st.fltKerf, st.fltPiezoPitch, st.fltRxKamax, st.fltRxKamin, st.iRxAptLimit, st.fltTxKa,
                new int[] { st.aiTxFreq1, st.aiTxFreq2, st.aiTxFreq3 }, st.iTxBurstLength, st.iTxCfmBurstLength,
                new int[] { st.aiFocus1, st.aiFocus2, st.aiFocus3 }, new int[] { st.aiIndexRxBPF1, st.aiIndexRxBPF2, st.aiIndexRxBPF3 },
                st.bytRxHighFrequency, st.iRxDelay, st.iHighVoltage, st.iHighVoltageCfm, st.iCompoundAngle,
                st.iLimitDepthFR, st.shHighFR, st.shLowFR, st.iLimitDepthFRDoubler, st.shHighFRDoubler, st.shLowFRDoubler);
            SaveProbe.bytATGCStartIndex = st.bytATGCStartIndex;
            SaveProbe.bytATGCStopIndex = st.bytATGCStopIndex;
            SaveProbe.bytATGCStartGain = st.bytATGCStartGain;
            SaveProbe.bytATGCGainSlope = st.bytATGCGainSlope;
            SaveProbe.bytFilterBW = st.bytFilterBW;
            SaveProbe.bytVCALowNoise = st.bytVCALowNoise;
            SaveProbe.bytHighPassFilter = st.bytHighPassFilter;
            return true;
        }

        /// <summary>
        /// Read the probe record of an HR board (StructSaveProbeHR_3) into SaveProbe; false when it cannot be read or
        /// belongs to another probe ID.
        /// </summary>
        internal static bool ReadEEtoProbe_HR_3(ref ProbesClass SaveProbe)
        {
            StructSaveProbeHR_3 st = new StructSaveProbeHR_3(0);
            if (!ReadRecord(ref st, SaveProbe.iID))
                return false;

            SaveProbe.SetCommon(st.fltAngle, st.fltPiezoRadius, st.fltKerf, st.fltPiezoPitch, st.fltRxKamax, st.fltRxKamin, st.iRxAptLimit, st.fltTxKa,
                new int[] { st.aiTxFreq1, st.aiTxFreq2, st.aiTxFreq3 }, st.iTxBurstLength, st.iTxCfmBurstLength,
                new int[] { st.aiFocus1, st.aiFocus2, st.aiFocus3 }, new int[] { st.aiIndexRxBPF1, st.aiIndexRxBPF2, st.aiIndexRxBPF3 },
                st.bytRxHighFrequency, st.iRxDelay, st.iHighVoltage, st.iHighVoltageCfm, st.iCompoundAngle,
                st.iLimitDepthFR, st.shHighFR, st.shLowFR, st.iLimitDepthFRDoubler, st.shHighFRDoubler, st.shLowFRDoubler);
            // Beyond the shared fields, the HR record brings the AFE, TGC A, PA centre-line and
            // quad frame-rate values.
            SaveProbe.bytTgcAInc = st.bytTgcAInc;
            SaveProbe.bytTgcAStart = st.bytTgcAStart;
            SaveProbe.bytTgcAEnd = st.bytTgcAEnd;
            SaveProbe.bytFilterBW = st.bytFilterBW;
            SaveProbe.usLowNoise = st.usLowNoise;
            SaveProbe.bytHighPassFilter = st.bytHighPassFilter;
            SaveProbe.bytGainLNA = st.bytGainLNA;
            SaveProbe.bytGainPGA = st.bytGainPGA;
            SaveProbe.bytInputImpedance = st.bytInputImpedance;
            SaveProbe.bytPACenterLines = st.bytPACenterLines;
            // The quad frame rate has no depth limit of its own: it switches at the doubler limit
            SaveProbe.iLimitDepthFRQuad = st.iLimitDepthFRDoubler;
            SaveProbe.shHighFRQuad = st.shHighFRQuad;
            SaveProbe.shLowFRQuad = st.shLowFRQuad;
            return true;
        }

        /// <summary>
        /// Reads the record's size in bytes from the start of the probe EEPROM and unmarshals them
        /// into T. A failed device read returns false before anything is unmarshalled. Otherwise
        /// the record is accepted only when its first four bytes equal the expected ID and that ID
        /// passes ValidProbeID.
        /// </summary>
        private static bool ReadRecord<T>(ref T stRecord, int iExpectedId) where T : struct
        {
            // The unmanaged layout size is the byte count read, so it must stay below 65536 to
            // survive the ushort cast below.
            int iSize = Marshal.SizeOf(typeof(T));
            byte[] abytData = new byte[iSize];
            if (!HWControls.DoReadEEPROBE(ref abytData, 0, (ushort)iSize))
                return false;
            // The bytes are copied to unmanaged memory because PtrToStructure reads from a
            // pointer; finally frees that memory even if unmarshalling throws.
            IntPtr ptr = Marshal.AllocHGlobal(iSize);
            try
            {
                Marshal.Copy(abytData, 0, ptr, iSize);
                stRecord = (T)Marshal.PtrToStructure(ptr, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            // The ID comes from the raw bytes in the machine's byte order. The equality compares
            // all 32 bits, while ValidProbeID sees only the low 16 through the short cast.
            int iId = BitConverter.ToInt32(abytData, 0);
            return (iId == iExpectedId) && HWControls.ValidProbeID((short)iId);
        }

        /// <summary>
        /// Copies the fields both record types share; the arrays passed in replace the default
        /// ones.
        /// </summary>
        private void SetCommon(float angle, float radius, float kerf, float pitch, float kamax, float kamin, int aptLimit, float txKa,
            int[] txFreq, int burst, int cfmBurst, int[] focus, int[] indexBpf, byte rxHighFreq, int rxDelay, int highVolt, int highVoltCfm,
            int compoundAngle, int limitFR, short highFR, short lowFR, int limitFRDbl, short highFRDbl, short lowFRDbl)
        {
            fltAngle = angle;
            fltPiezoRadius = radius;
            fltKerf = kerf;
            fltPiezoPitch = pitch;
            fltRxKamax = kamax;
            fltRxKamin = kamin;
            iRxAptLimit = aptLimit;
            fltTxKa = txKa;
            aiTxFreq = txFreq;
            iTxBurstLength = burst;
            iTxCfmBurstLength = cfmBurst;
            aiFocus = focus;
            aiIndexRxBPF = indexBpf;
            bytRxHighFrequency = rxHighFreq;
            iRxDelay = rxDelay;
            iHighVoltage = highVolt;
            iHighVoltageCfm = highVoltCfm;
            iCompoundAngle = compoundAngle;
            iLimitDepthFR = limitFR;
            shHighFR = highFR;
            shLowFR = lowFR;
            iLimitDepthFRDoubler = limitFRDbl;
            shHighFRDoubler = highFRDbl;
            shLowFRDoubler = lowFRDbl;
        }
        #endregion

        #region Hardware
        /// <summary>
        /// Send the probe characteristics to the beamformer: focusing constants, Rx delay and frequency, AFE, high
        /// voltage, frame rate for iDepth (mm), then the transmit frequency and focus of indexes bytFreq and bytFocus.
        /// </summary>
        internal void InitializeHardware(int iDepth, int bytFreq, int bytFocus)
        {
            // The focusing constants are set before anything else is sent to the board.
            FocusingApertureClass.InitConstantforDelayAndApt();
            // The byte casts keep only the low 8 bits, so the delay and voltages must stay within
            // 0–255; the defaults 25, 50 and 30 pass unchanged.
            HWControls.AdjustRxDelay((byte)iRxDelay);
            HWControls.SetRxFrequency(bytRxHighFrequency);
            // The board type picks the AFE call, and an HR board also gets its TGC A start, end
            // and step.
            if (!HWControls.bFpgaBrdHR)
            {
                HWControls.InitAFE(bytFilterBW, bytVCALowNoise, bytHighPassFilter);
            }
            else
            {
                HWControls.InitAFE_HR(bytGainLNA, bytGainPGA, bytFilterBW, bytInputImpedance, usLowNoise, bytHighPassFilter);
                HWControls.SetTgca(bytTgcAStart, bytTgcAEnd, bytTgcAInc);
            }
            HWControls.SendHighVoltage((byte)iHighVoltage, (byte)iHighVoltageCfm);
            // The frame rate depends on the requested depth and on the lines per array: 127, or
            // 128 for a split probe.
            HWControls.UpdateFrameRate(iDepth, uiLinesPerArray);
            // Both indexes are cast to byte, so they must be within 0–255; the last argument is
            // always 0 here.
            HWControls.SetFrequencyAndFocus((byte)bytFreq, (byte)bytFocus, 0);
        }
        #endregion
    }
}
