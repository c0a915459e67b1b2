using LanvoVex.Imaging;
using LanvoVex.UsbAccess;
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Timer = System.Windows.Forms.Timer;

namespace LanvoVex.Controls
{
    /// <summary>
    /// Manage all of the harware controls of Array Suite.
    /// </summary>
    public class HWControls
    {
        #region "Enumeration"
        /// <summary>
        /// Item of clutter filter selection for CFM parameters
        /// </summary>
        internal enum Enum_Clutter : int
        {
            /// <summary>
            /// High clutter filter(3 times)
            /// </summary>
            Enum_High = 0,
            /// <summary>
            /// Low clutter filter(2 times)
            /// </summary>
            Enum_Low,
            /// <summary>
            /// High clutter filter(3 times) symmetric
            /// </summary>
            Enum_HighSymetric
        }

        /// <summary>
        /// Item of band-pass filter selection for CFM parameters
        /// </summary>
        internal enum Enum_BP : int
        {
            /// <summary>
            /// Default
            /// </summary>
            BP_Default = 0,
            /// <summary>
            /// Linear array 7.5MHz
            /// </summary>
            BP_Linear_1,
            /// <summary>
            /// Linear array 15MHz
            /// </summary>
            BP_Linear_2,
            /// <summary>
            /// Linear array 10MHz
            /// </summary>
            BP_Linear_3,
            /// <summary>
            /// Convex array 8MHz
            /// </summary>
            BP_Convex_1,
            /// <summary>
            /// Convex array 5MHz
            /// </summary>
            BP_Convex_2,
        }
        #endregion

        #region "Structure"
        /// <summary>
        /// Save the structure of CFM parameters
        /// </summary>
        internal struct structCFMparameters
        {
            internal ushort inILASet;
            internal ushort inoneSideMedianLengthSet;
            internal ushort inWall_FilterSelectionSet;
            internal ushort inBP_FilterSelectionSet;
            internal int inBPGainSet;
            internal uint inSensSet;
            internal byte inGainSet;
            internal double inrangeGainCompensationSet;
            internal short invertOffsetSet;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="i">Linear/convex</param>
            /// <param name="id">Probe ID</param>
            internal structCFMparameters(int i, int id)
            {
                if (i == 0)
                {
                    inILASet = 2;
                    inoneSideMedianLengthSet = 4;
                    inWall_FilterSelectionSet = 1;
                    inBP_FilterSelectionSet = (ushort)Enum_BP.BP_Default;
                    inBPGainSet = 920;
                    inSensSet = 930000;
                    inGainSet = 7;
                    inrangeGainCompensationSet = RangeGainCompensationSet_DEFAULT;
                    invertOffsetSet = 10;
                }
                else
                {   // arrayType = CONVEX
                    if(id == HWControls.ID_CA_MC_8MHz)
                    {
                        inILASet = 2;
                        inoneSideMedianLengthSet = 4;
                        inWall_FilterSelectionSet = 1;
                        inBP_FilterSelectionSet = (ushort)Enum_BP.BP_Default;
                        inBPGainSet = 900;
                        inSensSet = 1000000;
                        inGainSet = 5;
                        inrangeGainCompensationSet = RangeGainCompensationSet_PROBE6_CVX;
                        invertOffsetSet = 10;
                    }
                    else
                    {
                        inILASet = 2;
                        inoneSideMedianLengthSet = 4;
                        inWall_FilterSelectionSet = 1;
                        inBP_FilterSelectionSet = (ushort)Enum_BP.BP_Convex_2;
                        inBPGainSet = 1000;
                        inSensSet = 8000000;
                        inGainSet = 9;
                        inrangeGainCompensationSet = RangeGainCompensationSet_DEFAULT_CVX;
                        invertOffsetSet = 10;
                    }
                }
            }
        }
        #endregion

        #region "Event"

        /// <summary>
        /// Event signal that the hardware switch is released
        /// </summary>
        public event HWButtonHandlerReleased HWButtonTickReleased = null;
        /// <summary>
        /// Event signal that the hardware switch is pressed
        /// </summary>
        public event HWButtonHandlerPressed HWButtonTickPressed = null;

        #endregion

        #region "Delegate"

        /// <summary>
        /// Delegate definition of handler of Hardware Button pressed event 
        /// </summary>
        public delegate void HWButtonHandlerPressed(HWControls HWctrls, EventArgs e);
        /// <summary>
        /// Delegate definition of handler of Hardware Button released event 
        /// </summary>
        public delegate void HWButtonHandlerReleased(HWControls HWctrls, EventArgs e);

        #endregion

        #region "Constants"
        private const byte FPGAHW = 0xD8;

        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVNODES_CHANGED = 0x0007;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        private const byte Mask1 = 0x01;
        private const byte Mask3 = 0x03;
        private const byte Mask7 = 0x07;
        private const byte MaskF = 0x0F;
        private const byte Mask7F = 0x7F;
        private const byte MaskFF = 0xFF;
        private const int Mask100 = 0x100;

        internal const int iSeqPrf0 = 123;
        private const int PRF0 = 1890;
        internal const int iSeqPrf1 = 70;
        private const int PRF1 = 3301;
        internal const int DEFAULT_FRAME_RATE = 15;
        internal const int MAX_FRAME_RATE = 60;

        public const int DIG_GAIN_MIN = -127;
        public const int DIG_GAIN_INIT = 0;
        public const int DIG_GAIN_MAX = 127;
        public const int MAX_FREQ = 3;
        public const int MAX_FOCUS = 3;
        public const int MAX_STEERING_ANGLE = 30;

        private const int ID_NO_PROBES = 0;
        public const int ID_A_7_5MHz = 0x0100;
        public const int ID_CA_5_0MHz = 0x0200;
        public const int ID_CA_OP_10MHz = 0x0300;
        public const int ID_A_OP_10MHz = 0x0400;
        public const int ID_A_OP_12MHz = 0x0500;
        public const int ID_CA_MC_8MHz = 0x0600;
        public const int ID_CA_MC_5MHz = 0x0700;
        public const int ID_A_7_5MHz_HR = 0x0800;
        public const int ID_A_OP_15MHz_HR = 0x0900;
        public const int ID_SCA_5_0MHz = 0x0A00;
        public const int ID_A_15MHz_HR = 0x0B00;
        public const int ID_SLA_7_5MHz = 0x0C00;

        private const ushort EEBootOffset = 0;
        private const ushort EEBootSpace = 16384;
        private const ushort EEProbeIdOffset = 16384;
        private const ushort EEProbeIdSpace = 2;
        private const ushort EEProbeSerialNumberOffset = 16511;
        private const ushort EEProbeSerialNumberSizeAddr = 0;
        private const ushort EEProbeSerialNumberAddr = 1;
        private const ushort EEProbeSerialNumberSpace = 16;
        private const ushort EEOEMIdOffset = 16640;
        private const ushort EEOEMIdSizeAddr = 0;
        private const ushort EEOEMIdAddr = 1;
        internal const ushort EEOEMIdSpace = 64;
        private const ushort EEFilterIdOffset = 16767;
        private const ushort EEFilterIdSizeAddr = 0;
        private const ushort EEFilterIdAddr = 1;
        internal const ushort EEFilterIdSpace = 64;
        private const ushort EE3DIdOffset = 16896;
        private const ushort EE3DIdSizeAddr = 0;
        private const ushort EE3DIdAddr = 1;
        internal const ushort EE3DIdSpace = 64;
        private const ushort EEProbeOffset = 18432;
        internal const ushort EEProbeSpace = 6144;
        private const ushort EECfmOffset = 24576;
        internal const ushort EECfmSpace = 2048;
        private const ushort EEOEMOffset = 26624;
        public const ushort EEOEMSpace = 6144;
        internal const int MaxAlphaNumId = 9;
        internal const int MaxAlphaNumFilterId = 32;
        internal const int MaxAlphaNum3DId = 32;

        private const float fltFpgaRF_CFM = 2.01f;
        private const float fltFpgaDetect2 = 2.0101f;
        private const float fltFpgaSAHnic = 2.04f;
        private const int RF_3072 = 1;
        private const float fltFpgaOemSpiData = 2.0401f;
        private const float fltFpgaSample = 2.0402f;
        private const float fltFpgaDbl127 = 2.0405f;
        private const float fltFpgaBrdHR = 3f;
        private const float fltFpgaDbl127HR = 3.0008f;
        private const float fltFpgaTrapHR = 3.001f;
        private const float fltFpgaQuadHR = 3.0011f;
        private const float fltFpgaAptHR = 3.0012f;

        private const ushort SeqAcqModeAddr = 0;
        private const byte StopAcqMode = 0;
        private const byte StartAcqBmode = 1;
        private const byte StartAcqRFmode = 2;
        private const byte StartAcqCFMmode = 3;
        private const ushort SeqDoublerEnAddr = 1;
        private const byte DoublerDisable = 0;
        private const byte DoublerEnable = 1;
        private const byte SingleEn = 0;
        private const byte Disable = 1;
        private const byte DoublerEn = 2;
        private const byte QuadEn = 3;
        private const ushort SeqMultiFramesEnAddr = 2;
        private const byte OneFrame = 0;
        private const byte TwoFrames = 1;
        private const byte ThreeFrames = 2;
        private const byte FourFrames = 3;
        private const ushort SeqDualFrameEnAddr = 3;
        private const byte DualFrDisable = 0;
        private const byte DualFrEnable = 1;
        private const ushort SeqSplitArrayEnAddr = 4;
        private const byte SplitArrayDisable = 0;
        private const byte SplitArrayEnable = 1;
        private const ushort SeqOemSpiDataEnAddr = 5;
        private const byte OemSpiDataDisable = 0;
        private const byte OemSpiDataEnable = 1;
        private const ushort SeqPrfAddrOld = 3;
        private const ushort SeqRxDelayAddrOld = 4;
        private const byte DefaultDelay = 0;
        private const ushort SeqLineAddrOld = 5;
        private const ushort SeqSampleAddr = 16;
        private const ushort SeqRfSampleAddr = 17;
        private const ushort SeqCfmSampleAddr = 18;

        private const ushort VersionAddr0 = 0;
        private const ushort VersionAddr1 = 1;
        private const ushort VersionAddrPulsePol = 2;

        private const int MAX_ACTUALFREQ_HR = 64;
        private const int MAX_ACTUALFREQ = 16;
        private const byte DefaultTxBurstLength = 0;
        private const byte DefaultTxBurstCfmLength = 3;
        private const ushort TxFrequencyOneAddr = 0x0102;
        private const ushort TxBurstLengthOneAddr = 0x0103;
        private const ushort TxPulserSelectAddrBH = 0x0102;
        private const byte TxPulserB = 1;
        private const byte TxPulserCFMH = 3;
        private const ushort TxFreqHighAddrBH = 0x0103;
        public const byte TxVeryHighFreq = 2;
        public const byte TxHighFreq = 1;
        public const byte TxLowFreq = 0;
        private const ushort TxFrequencyOneAddrBH = 0x0104;
        private const ushort TxBurstLengthOneAddrBH = 0x0105;
        private const ushort TxPulserSelectOneAddrBH = 0x0106;
        private const ushort TxFreqHighOneAddrBH = 0x0107;
        internal const ushort TxDelaysAddr = 0x0140;
        internal const ushort TxDelaysOneAddr = 0x0150;
        internal const ushort TxDelaysPageAddrHR = 0x0180;
        internal const ushort TxDelaysAddrHR = 0x01C0;
        private const int MAX_TX_DELAYS = 16;

        internal const ushort RxDPMOAddr = 0x8000;
        private const int MAX_DPMO = 8192;
        internal const ushort RxDPMOPageAddrHR = 0x8000;
        internal const ushort RxDPMOOneAddr = 0xA000;
        internal const ushort RxDPMOAddrHR = 0x9000;
        internal const ushort RxAptGainAddr = 0xC000;
        internal const ushort RxAptGainOneAddr = 0xC800;
        private const int MAX_RX_APT_GAIN = 1024;
        internal const ushort RxAptGainPageAddrHR = 0xA000;
        internal const ushort RxAptGainAddrHR = 0xB000;
        internal const ushort RxAptGainAddrQuadHR = 0xA000;

        private const ushort RxBpfCoefGrpAddr = 0x0200;
        private const byte RxBpfCoefGrp1 = 0;
        private const byte RxBpfCoefGrp2 = 1;
        private const byte RxBpfCoefGrp3 = 2;
        private const byte RxBpfCoefGrp4 = 3;
        internal const ushort RxBpfCoefSelAddr = 0x0200;
        internal const ushort RxBpfCoefSelOneAddr = 0x0210;

        private const ushort RxTgcd0StartAddr = 0x0300;
        private const ushort RxTgcd1StartAddr = 0x0301;
        private const ushort RxTgcd0StartOneAddr = 0x0304;
        private const ushort RxTgcd1StartOneAddr = 0x0305;
        private const ushort RxTgcdInc1Addr = 0x0308;
        private const ushort RxTgcdInc2Addr = 0x0309;
        private const ushort RxTgcdInc3Addr = 0x030A;
        private const ushort RxTgcdInc4Addr = 0x030B;
        private const ushort RxTgcdInc5Addr = 0x030C;
        private const ushort RxTgcdInc6Addr = 0x030D;
        private const ushort RxTgcdInc7Addr = 0x030E;
        private const ushort RxTgcdInc8Addr = 0x030F;
        private const ushort RxTgcdInc1AddrBH = 0x0310;
        private const ushort RxTgcdInc2AddrBH = 0x0311;
        private const ushort RxTgcdInc3AddrBH = 0x0312;
        private const ushort RxTgcdInc4AddrBH = 0x0313;
        private const ushort RxTgcdInc5AddrBH = 0x0314;
        private const ushort RxTgcdInc6AddrBH = 0x0315;
        private const ushort RxTgcdInc7AddrBH = 0x0316;
        private const ushort RxTgcdInc8AddrBH = 0x0317;
        private const ushort RxTgcdInc1OneAddr = 0x0318;
        private const ushort RxTgcdInc2OneAddr = 0x0319;
        private const ushort RxTgcdInc3OneAddr = 0x031A;
        private const ushort RxTgcdInc4OneAddr = 0x031B;
        private const ushort RxTgcdInc5OneAddr = 0x031C;
        private const ushort RxTgcdInc6OneAddr = 0x031D;
        private const ushort RxTgcdInc7OneAddr = 0x031E;
        private const ushort RxTgcdInc8OneAddr = 0x031F;
        internal const byte TgcStart = 0;
        internal const byte TgcSlope1 = 1;
        internal const byte TgcSlope2 = 2;
        internal const byte TgcSlope3 = 3;
        internal const byte TgcSlope4 = 4;
        internal const byte TgcSlope5 = 5;
        internal const byte TgcSlope6 = 6;
        internal const byte TgcSlope7 = 7;
        internal const byte TgcSlope8 = 8;

        private const ushort RxLog0CstAddr = 0x0400;
        private const ushort RxLog1CstAddr = 0x0401;
        private const ushort RxLog0CstOneAddr = 0x0404;
        private const ushort RxLog1CstOneAddr = 0x0405;
        private const ushort RxSamplerIncAddr = 0x0500;
        private const ushort RxSamplerIncOneAddr = 0x0504;

        private const ushort HvDsMod0EnAddr = 0x0600;
        private const ushort HvDsMod0DataAddr = 0x0601;
        private const ushort HvDsMod1EnAddr = 0x0602;
        private const ushort HvDsMod1DataAddr = 0x0603;
        private const byte StartHighVoltage = 1;
        private const byte StopHighVoltage = 0;
        private const byte DefaultHighVoltValue = 0;

        private const int MAX_RF = 4096;
        private const int MIN_RF = 1024;
        private const float PI = 3.1415927f;
        private const double RAD_DEG = 57.2957763671875;
        private const float M_TO_MM = 1000f;
        internal const int iTxFreqLow = 5000000;
        private const int iTxFreqHigh = 7500000;
        private const int iTxFreqVeryHigh = 15000000;

        private const byte GpReg0Addr = 0x00;
        private const byte GpReg1Addr = 0x01;
        private const byte GpReg2Addr = 0x02;
        private const byte GpReg5Addr = 0x05;
        private const byte GpReg7Addr = 0x07;
        private const byte GoReg15Addr = 0x15;
        private const byte GpReg21Addr = 0x21;
        private const byte TgcReg95 = 0x95;
        private const byte TgcReg96 = 0x96;
        private const byte TgcReg97 = 0x97;
        private const byte TgcReg98 = 0x98;
        private const byte TgcReg99 = 0x99;
        private const byte TgcReg9B = 0x9B;
        private const byte maskFilterBw = 0x0C;
        private const byte maskVca = 0x04;
        private const byte maskHighPass = 0x1F;
        private const byte maskTgc = 0xFF;
        private const byte maskStartGain = 0x3F;
        private const byte maskStdby = 0x04;
        private const byte bytGainMode = 0x10;
        internal const byte bytStdbyAFEOn = 0x04;
        internal const byte bytStdbyAFEOff = 0x00;

        private const byte GlobalReg0Addr = 0x00;
        private const byte ADCReg1Addr = 0x01;
        private const byte ADCReg2Addr = 0x02;
        private const byte ADCReg3Addr = 0x03;
        private const byte ADCReg4Addr = 0x04;
        private const byte ADCReg5Addr = 0x05;
        private const byte ADCReg6Addr = 0x06;
        private const byte ADCReg7Addr = 0x07;
        private const byte ADCReg8Addr = 0x08;
        private const byte ADCReg9Addr = 0x09;
        private const byte ADCRegaAddr = 0x0A;
        private const byte ADCRegbAddr = 0x0B;
        private const byte ADCRegcAddr = 0x0C;
        private const byte ADCRegdAddr = 0x0D;
        private const byte ADCRegeAddr = 0x0E;
        private const byte ADCRegfAddr = 0x0F;
        private const byte ADCReg10Addr = 0x10;
        private const byte ADCReg11Addr = 0x11;
        private const byte ADCReg12Addr = 0x12;
        private const byte ADCReg13Addr = 0x13;
        private const byte ADCReg14Addr = 0x14;
        private const byte ADCReg15Addr = 0x15;
        private const byte ADCReg16Addr = 0x16;
        private const byte ADCReg17Addr = 0x17;
        private const byte ADCReg18Addr = 0x18;
        private const byte ADCReg19Addr = 0x19;
        private const byte ADCReg1aAddr = 0x1A;
        private const byte ADCReg1bAddr = 0x1B;
        private const byte ADCReg1cAddr = 0x1C;
        private const byte ADCReg1dAddr = 0x1D;
        private const byte ADCReg1eAddr = 0x1E;
        private const byte ADCReg1fAddr = 0x1F;
        private const byte ADCReg20Addr = 0x20;
        private const byte ADCReg21Addr = 0x21;
        private const byte ADCReg22Addr = 0x22;
        private const byte ADCReg23Addr = 0x23;
        private const byte ADCReg24Addr = 0x24;
        private const byte ADCReg25Addr = 0x25;
        private const byte ADCReg26Addr = 0x26;
        private const byte ADCReg27Addr = 0x27;
        private const byte ADCReg28Addr = 0x28;
        private const byte ADCReg29Addr = 0x29;
        private const byte ADCReg2aAddr = 0x2A;
        private const byte ADCReg2bAddr = 0x2B;
        private const byte ADCReg2cAddr = 0x2C;
        private const byte ADCReg2dAddr = 0x2D;
        private const byte ADCReg2eAddr = 0x2E;
        private const byte ADCReg2fAddr = 0x2F;
        private const byte ADCReg30Addr = 0x30;
        private const byte ADCReg31Addr = 0x31;
        private const byte ADCReg32Addr = 0x32;
        private const byte ADCReg33Addr = 0x33;
        private const byte ADCReg34Addr = 0x34;
        private const byte ADCReg35Addr = 0x35;
        private const byte ADCReg36Addr = 0x36;
        private const byte ADCReg37Addr = 0x37;
        private const byte ADCReg38Addr = 0x38;
        private const byte ADCReg39Addr = 0x39;
        private const byte ADCReg3aAddr = 0x3A;
        private const byte ADCReg3bAddr = 0x3B;
        private const byte ADCReg3cAddr = 0x3C;
        private const byte ADCReg3dAddr = 0x3D;
        private const byte ADCReg3eAddr = 0x3E;
        private const byte ADCReg3fAddr = 0x3F;
        private const byte ADCReg40Addr = 0x40;
        private const byte ADCReg41Addr = 0x41;
        private const byte ADCReg42Addr = 0x42;
        private const byte ADCReg43Addr = 0x43;
        private const byte VCARegc5Addr = 0xC5;
        private const byte VCARegc6Addr = 0xC6;
        private const byte VCARegc7Addr = 0xC7;
        private const byte VCARegc8Addr = 0xC8;
        private const byte VCARegc9Addr = 0xC9;
        private const byte VCARegcaAddr = 0xCA;
        private const byte VCARegcbAddr = 0xCB;
        private const byte VCARegccAddr = 0xCC;
        private const byte VCARegcdAddr = 0xCD;
        private const byte VCARegceAddr = 0xCE;
        private const byte VCARegcfAddr = 0xCF;
        private const byte VCARegd0Addr = 0xD0;
        private const byte VCARegd1Addr = 0xD1;
        private const byte VCARegd2Addr = 0xD2;
        private const byte VCARegd3Addr = 0xD3;
        private const byte VCARegd4Addr = 0xD4;
        private const byte VCARegd5Addr = 0xD5;
        private const byte VCARegd6Addr = 0xD6;
        private const byte VCARegd7Addr = 0xD7;
        private const byte VCARegd8Addr = 0xD8;
        private const byte VCARegd9Addr = 0xD9;
        private const byte VCARegdaAddr = 0xDA;
        private const byte VCARegdbAddr = 0xDB;
        private const byte VCARegdcAddr = 0xDC;
        private const byte VCARegddAddr = 0xDD;
        private const byte VCARegdeAddr = 0xDE;
        private const byte VCARegdfAddr = 0xDF;
        private const byte VCARege0Addr = 0xE0;
        private const byte VCARege1Addr = 0xE1;
        private const byte VCARege2Addr = 0xE2;
        private const byte VCARege3Addr = 0xE3;
        private const byte VCARege4Addr = 0xE4;
        private const byte VCARege5Addr = 0xE5;
        private const byte VCARege6Addr = 0xE6;
        private const byte VCARege7Addr = 0xE7;
        private const byte VCARege8Addr = 0xE8;
        private const byte VCARege9Addr = 0xE9;
        private const byte VCARegeaAddr = 0xEA;
        private const byte VCARegebAddr = 0xEB;
        private const byte VCARegecAddr = 0xEC;
        private const byte VCARegedAddr = 0xED;
        private const byte VCARegeeAddr = 0xEE;
        private const byte VCARegefAddr = 0xEF;

        private const ushort RxTgcaStartAddr = 0x0700;
        private const ushort RxTgcaEndAddr = 0x0701;
        private const ushort RxTgcaIncAddr = 0x0702;
        private const ushort InitValueC5 = 0x4000;
        private const ushort maskGainLna = 0x0006;
        private const byte shiftGainLna = 1;
        private const ushort maskGainPga = 0x3000;
        private const byte shiftGainPga = 12;
        private const ushort maskFilterBwHR = 0x0E00;
        private const byte shiftFilter = 9;
        private const ushort maskInImp = 0x0038;
        private const byte shiftInImp = 3;
        private const ushort maskLowNoise = 0x01E1;
        private const ushort maskHighPassFilter = 0x001F;

        internal const ushort ILA_DEFAULT = 2;
        internal const ushort OneSideMedianLength_DEFAULT = 4;
        internal const ushort Wall_FilterSelectionSet_DEFAULT = 1;
        internal const ushort BP_FilterSelectionSet_DEFAULT = 0;
        internal const int BPGainSet_DEFAULT = 920;
        internal const uint SensSet_DEFAULT = 930000;
        internal const byte CFMGAIN_DEFAULTLIN = 7;
        internal const double RangeGainCompensationSet_DEFAULT = 0.0063f;
        internal const short VertOffsetSet_DEFAULT = 10;
        internal const ushort ILA_DEFAULT_CVX = 2;
        internal const ushort OneSideMedianLength_DEFAULT_CVX = 4;
        internal const ushort Wall_FilterSelectionSet_DEFAULT_CVX = 1;
        internal const ushort BP_FilterSelectionSet_DEFAULT_CVX = 5;
        internal const int BPGainSet_DEFAULT_CVX = 1000;
        internal const uint SensSet_DEFAULT_CVX = 8000000;
        internal const byte CFMGAIN_DEFAULTCVX = 9;
        internal const double RangeGainCompensationSet_DEFAULT_CVX = 0.0041f;
        internal const short VertOffsetSet_DEFAULT_CVX = 10;
        internal const int BPGainSet_PROBE6_CVX = 900;
        internal const uint SensSet_PROBE6_CVX = 1000000;
        internal const byte CFMGAIN_PROBE6_CVX = 5;
        internal const double RangeGainCompensationSet_PROBE6_CVX = 0.0052f;
        public const byte CFMGAIN_MAX = 10;
        #endregion

        #region "Constante and Fields"

        private static ProbesClass myProbe;
        private EventArgs eventHWButtonReleased;
        private EventArgs eventHWButtonPressed;

        internal static int iSeqPrf = HWControls.iSeqPrf0;
        /// <summary>
        /// Current frame rate
        /// </summary>
        internal static short shCurrentFrameRate = HWControls.DEFAULT_FRAME_RATE;

        // indicate if probe support RF and CFM
        internal static bool bRF_CFM_Support = false;
        // indicate if probe support Detect 2
        internal static bool bDetect2_Support = false;
        // ARC-HNIC
        internal static bool bFpgaSAHnic = false;
        internal static bool bDualFrameEnable = false;
        internal static bool bFpgaSARF3 = false;
        internal static bool bFpgaOemSpiData = false;
        internal static bool bFpgaSample = false;
        internal static bool bFpgaBrdHR = false;
        internal static bool bFpgaDbl127 = false;
        internal static bool bFpgaTrap = false;
        internal static bool bFpgaQuad = false;
        internal static bool bFpgaApt = false;

        internal static bool bOemSpiData = false;

        // Address of composite sequence register, used when firmware version fpga >= fltFpgaRF_CFM (2.01)
        private static ushort SeqPrfAddrNew = 6;
        private static ushort SeqPrfAddrHR = 5;
        private static ushort SeqPrfAddr = SeqPrfAddrNew;
        private static ushort SeqRxDelayAddrNew = 7;
        private static ushort SeqRxDelayAddrHR = 6;
        private static ushort SeqRxDelayAddr = SeqRxDelayAddrNew;
        private static ushort SeqLineAddrNew = 8;
        private static ushort SeqLineAddrHR = 7;
        private static ushort SeqLineAddr = SeqLineAddrNew;
        private static ushort SeqLineCenterAddr = 8;
        private static ushort SeqLineStartAddr = 9;
        private static ushort SeqCfmRxDelayAddr = 10;
        private static ushort SeqCfmMultilineAddr = 11;
        private static ushort SeqCfmPacketAddr = 12;
        private static ushort SeqCfmLineLowAddr = 13;
        private static ushort SeqCfmLineHighAddr = 14;
        private static ushort SeqCfmLineStartAddr = 15;

        internal static string strFPGAVersion = "";

        internal static int[] aiRealFrequencyHR;

        private static ushort TxFrequencyAddr = 0x0100;
        internal static int[] aiRealFrequency = new int[] 
                                       { 30000000, 15000000, 10000000, 7500000,
                                         6000000,  5000000,  4290000,  3750000,
                                         3330000,  3000000,  2730000,  2500000,
                                         2310000,  2140000,  2000000,  1880000 };

        private static int iRealFrequencyBH = 2500000;

        private static ushort TxBurstLengthAddr = 0x0101;

        private static ushort TxFreqHighAddr = 0x0104;

        // TGC
        private static ushort[] RxTgcIncAddr = new ushort[]
            {	0x0301, 0x0308, 0x0309, 0x030A, 0x030B, 0x030C, 0x030D, 0x030E, 0x030F		};
        private static ushort[] RxTgcIncAddrBH = new ushort[]
            {	0x0301, 0x0310, 0x0311, 0x0312, 0x0313, 0x0314, 0x0315, 0x0316, 0x0317		};
        private static ushort[] RxTgcIncOneAddr = new ushort[]
            {	0x0305, 0x0318, 0x0319, 0x031A, 0x031B, 0x031C, 0x031D, 0x031E, 0x031F		};

        internal static int[] aiPRF = new int[] { 1000, 2000, 3000, 4000, 5000, 6000, 7000 };

        internal static bool bLowCpu = false;
        internal static bool bHarmonicOnly = false;
        #endregion

        #region "Constante and Fields"
        private static int iSeqPrfCfm = 0;

        private static int iLineCFM = 32;

        internal static byte[] abytFilterBW = new byte[] { 0, 1, 2 };
        internal static byte[] abytVCALowNoise = new byte[] { 0, 1 };
        internal static byte[] abytHighPassFilter = new byte[] { 5, 7, 9, 11, 13, 15, 17, 19, 21 };
        internal static byte[] abytGainLNA = new byte[] { 2, 0, 1 };
        internal static byte[] abytGainPGA = new byte[] { 3, 1, 0, 2 };
        internal static byte[] abytFilterBW_HR = new byte[] { 0, 1, 2, 3 };
        internal static byte[] abytInImpedance = new byte[] { 0, 1, 3, 5, 7 };
        internal static ushort[] ausLowNoise = new ushort[] { 0, 481 };
        internal static byte[] abytHighPassFilter_HR = new byte[] { 5, 7, 9, 11, 13, 15, 17, 19, 21 };

        private static bool bHWbutIsEnabled = false;
        private static byte bytPrevHWbut = 1;

        private static Timer timerHWbutton = null;
        #endregion

        /// <summary>
        /// Class constructor
        /// </summary>
        public HWControls()
        {
            bOemSpiData = false;

            aiRealFrequencyHR = new int[MAX_ACTUALFREQ_HR];
            int iValue = 1;
            for (int i = 0; i < MAX_ACTUALFREQ_HR; i++)
            {
                //Calculate Real frequency
                aiRealFrequencyHR[i] = ((240000000) / (iValue + 1));
                iValue = iValue + 2;
            }
        }

        #region "Initialization"
        /// <summary>
        /// Initialize the probe characteristics.
        /// </summary>
        internal void InitProbe()
        {
            //Read probe ID
            Int16 iProbeID = GetProbeID();
            strFPGAVersion = ReadHWFPGAVersion();

            //Initialize default value
            myProbe = new ProbesClass(iProbeID, false);

            if (!bFpgaBrdHR)
            {
                ScanConverter.bPA = ScanConverter.bTrapezoid = false;
            }

            if (!ReadEEtoProbe(ref myProbe))
            {
                myProbe = new ProbesClass(iProbeID);
            }
            else
            {// Valid probe ID and database
                myProbe.InitializeHardware(myProbe.iMaxDepth, 1, 1);
                // Init Gain
                SetRxTgcGain(0);
                if (bFpgaSAHnic)
                {
                    SetRxSecondTgcGain(0);
                }
                // Init TGC
                InitializeTgcGains();

                if (!(bFpgaBrdHR))
                {
                    // 30cm: number of sample per mode
                    if (bFpgaSARF3 == true)
                    {
                        InitSamplesPerMode(1024, 3072, 2048);
                    }
                    else if (bFpgaSample == true)
                        InitSamplesPerMode(1024, 2048, 2048);
                }
            }

            //Init CFM parameters
            stCFMparams = new structCFMparameters((int)myProbe.eProbeArray, myProbe.iID);
            LoadCfmParameters();
        }
        #endregion

        #region "Properties"
        /// <summary>
        /// Low CPU mode: allows slower computer to display image at more than 15 Hz.
        /// </summary>
        public static bool LowCPU
        {
            get
            {
                return bLowCpu;
            }
            set
            {
                bLowCpu = value;

            }
        }
        /// <summary>
        /// Harmonic only mode: available with Arc-HNic firmware when the dual frame is disabled.
        /// </summary>
        public static bool Harmonic
        {
            get
            {
                return bHarmonicOnly;
            }
            set
            {
                if (bFpgaSAHnic == true && bDualFrameEnable == false)
                {
                    bHarmonicOnly = value;
                }
                else
                {
                    bHarmonicOnly = false;
                }
            }
        }

        internal static ProbesClass MyProbe
        {
            get
            {
                return myProbe;
            }
        }
        #endregion

        #region "UsbAccess call"
        /// <summary>
        /// Finding all the Fenvario devices that are connected to the computer and save their serial numbers in the parameter 'mycolProbesName'
        /// </summary>
        /// <param name="mycolProbesName">List of Fenvario devices connected to the computer</param>
        public void FindAllProbes(ref StringCollection mycolProbesName)
        {
            UsbAccessApi.FindAllProbes(ref mycolProbesName);
        }

        /// <summary>
        /// Finding all the Fenvario devices that are connected to the computer and save their serial numbers in the parameter 'mycolProbesName'
        /// Not connected devices will have their name between brackets in the parameter 'mycolProbesName'
        /// </summary>
        /// <param name="mycolProbesName">List of Fenvario devices connected to the computer</param>
        /// <param name="bCurrentConnected">Indicates if an Fenvario device was connected</param>
        public void FindAllProbes(ref StringCollection mycolProbesName, ref bool bCurrentConnected)
        {
            UsbAccessApi.FindAllProbes(ref mycolProbesName, ref bCurrentConnected);
        }

        /// <summary>
        /// Return a boolean indicating if one or many Fenvario devices are connected
        /// </summary>
        /// <returns>Boolean: True if one or many Fenvario devices are connected</returns>
        public bool FindFenvarioDevice()
        {
            return UsbAccessApi.FindFenvarioDevice();
        }

        /// <summary>
        /// Find the Fenvario device that is indicated by ProbeIndex, this value is the order found by method USBAccessDLL.FindAllProbes
        /// </summary>
        /// <param name="ProbeIndex">Index of Fenvario device to find in the list of Fenvario device found</param>
        public void FindMyProbe(int ProbeIndex)
        {
            UsbAccessApi.FindMyProbe(ProbeIndex);
            InitProbe();
        }

        #endregion

        #region "Probes class"
        /// <summary>
        /// Read EEPROM to build the collection of frequencies and focus depth of the probe.
        /// </summary>
        /// <param name="SaveProbe">Indicates if characteristics is read from EEPROM</param>
        /// <returns>Boolean indicating a sequence of characteristics of probe</returns>
        internal static bool ReadEEtoProbe(ref ProbesClass SaveProbe)
        {
            if (!bFpgaBrdHR)
            {
                return ProbesClass.ReadEEtoProbe(ref SaveProbe);
            }
            else
            {
                return ProbesClass.ReadEEtoProbe_HR_3(ref SaveProbe);
            }
        }
        #endregion

        #region "Frequency"
        /// <summary>
        /// Validate the depth is in range of iMaxDepth, if not return iMaxDepth
        /// </summary>
        /// <param name="iDepth">Depth in question</param>
        /// <returns>Valid depth</returns>
        public int ValidDepth(int iDepth)
        {
            if (myProbe != null)
            {
                if (iDepth > myProbe.iMaxDepth || iDepth <= 0)
                    iDepth = myProbe.iMaxDepth;
            }
            return iDepth;
        }

        /// <summary>
        /// Calculate the collection of frequencies possible with the probe in use
        /// </summary>
        /// <returns>Array of Frequency</returns>
        public int[] GetFrequency()
        {
            if (myProbe == null)
            {
                return new int[] { iTxFreqHigh, 6000000, iTxFreqLow };
            }
            else
            {
                return myProbe.aiTxFreq;
            }
        }

        /// <summary>
        /// Find the collection of focus depth within the physical characteristics of the probe
        /// </summary>
        /// <returns>Array of focus</returns>
        public int[] GetFocus()
        {
            if (myProbe == null)
            {
                return new int[] { 10, 20, 30 };
            }
            else
            {
                return myProbe.aiFocus;
            }
        }
        #endregion

        #region "Frame rate"
        /// <summary>
        /// Return the default frame rate for this probe.
        /// </summary>
        /// <returns>Frame rate</returns>
        public Int16 GetProbeFrameRate()
        {
            if (myProbe != null)
            {
                return shCurrentFrameRate;
            }
            return DEFAULT_FRAME_RATE;
        }
        #endregion

        #region "Array characteristics"
        /// <summary>
        /// Return the curvature of the radius for a convex array
        /// </summary>
        /// <returns>Curvature radius</returns>
        public float GetArrayRadius()
        {
            if (myProbe != null)
                return myProbe.fltPiezoRadius;
            else
                return float.NaN;
        }

        /// <summary>
        /// Angle of beam forming.
        /// </summary>
        /// <returns>Angle in degree</returns>
        public float GetArrayAngle()
        {
            if (myProbe != null)
                return myProbe.fltAngle;
            else
                return float.NaN;
        }

        /// <summary>
        /// Return the length of the linear array probe
        /// </summary>
        /// <returns>Width of the array</returns>
        public float GetArrayWidth()
        {
            if (myProbe != null)
                return myProbe.fltLinearWidth;
            else
                return float.NaN;
        }

        /// <summary>
        /// Get number of line per array for Y-2 in DPMO mode
        /// </summary>
        /// <returns>Number of line per array</returns>
        public uint GetLinesPerArray()
        {
            if (myProbe != null)
                return myProbe.uiLinesPerArray;
            else
                return 0;
        }
        #endregion

        #region "MaxSample"
        /// <summary>
        /// Set the number of samples for each mode
        /// </summary>
        /// <param name="Bsamples">Number of B mode samples</param>
        /// <param name="RFSamples">Number of RF mode samples</param>
        /// <param name="CFMSamples">Number of CFM mode samples</param>
        private bool InitSamplesPerMode(int Bsamples, int RFSamples, int CFMSamples)
        {
            byte[] abytDataStage = new byte[] { 0x03 };

            byte bytSamp = (byte)((Bsamples / 256) - 1);
            abytDataStage[0] = bytSamp;
            if (UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, 16, 0, (ushort)abytDataStage.Length))
            {
                ScanConverter.MaxBSamples = (bytSamp + 1) * 256;
            }

            bytSamp = (byte)((RFSamples / 256) - 1);
            abytDataStage[0] = bytSamp;
            if (UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, 17, 0, (ushort)abytDataStage.Length))
            {
                ScanConverter.MaxRFSamples = (bytSamp + 1) * 256;
            }

            bytSamp = (byte)((CFMSamples / 256) - 1);
            abytDataStage[0] = bytSamp;
            bool bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, 18, 0, (ushort)abytDataStage.Length);
            if (bRet)
            {
                ScanConverter.MaxRFCFMSamples = (bytSamp + 1) * 256;
            }
            return bRet;
        }

        /// <summary>
        /// return a list of values for RF acquisition only, where the sum is 1024.
        /// </summary>
        /// <returns>List of numbers of samples</returns>
        public List<int> GetValidNumberOfRFSamples()
        {
            List<int> listRes = new List<int>();
            if(bFpgaSample == true)
            {
                for (int i = 1; i < 5; i++)
                {
                    listRes.Add(i * 1024);
                }
            }
            return listRes;
        }

        /// <summary>
        /// Change the number of sample during RF mode, in order to adjust the Field Of View
        /// </summary>
        /// <param name="RFSamples">Number of samples in RF acquisition</param>
        public bool SetMaxRfSamples(int RFSamples)
        {
            byte[] abytDataStage = new byte[] { 0x03 };
            bool bRet = false;
            if (bFpgaSample == true && RFSamples <= MAX_RF && RFSamples >= 1024)
            {
                byte bytSamp = (byte)((RFSamples / 256) - 1);
                abytDataStage[0] = bytSamp;
                bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, 17, 0, (ushort)abytDataStage.Length);
                if (bRet)
                {
                    ScanConverter.MaxRFSamples = (bytSamp + 1) * 256;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Return the maximum of number of samples per line in RF and Doppler mode
        /// </summary>
        /// <returns>Number of sample</returns>
        public int GetMaxRfSamples()
        {
            if (myProbe != null)
            {
                return ScanConverter.MaxRFSamples;
            }
            return 0;
        }

        /// <summary>
        /// Return the maximum of number of samples per line in CFM mode
        /// </summary>
        /// <returns>Number of sample</returns>
        public int GetMaxCfmSamples()
        {
            if (myProbe != null)
            {
                if (myProbe.bytRxHighFrequency == TxLowFreq)
                    return 683;
                else
                    return 512;
            }
            return 0;
        }

        /// <summary>
        /// Return CFM gain that depends to the probe type Linear, Convex.
        /// </summary>
        /// <returns>CFM gain</returns>
        public byte GetDefaultCfmGain()
        {
            if (myProbe != null)
            {
                if (myProbe.eProbeArray == ProbeArray.LINEAR)
                {   // LINEAR
                    return 7;
                }
                else if(myProbe.eProbeArray == ProbeArray.CONVEX)
                {
                    if(myProbe.iID == HWControls.ID_CA_MC_8MHz)
                    {
                        return 5;
                    }
                    else
                    {
                        return 9;
                    }
                }
            }
            return 0;
        }
        #endregion



        /// <summary>
        /// Get the compund angle used in the probe
        /// </summary>
        public int CompoundAngle
        {
            get
            {
                return myProbe.iCompoundAngle;
            }
        }

        /// <summary>
        /// Return array of PRF possible in CFM mode
        /// </summary>
        /// <returns>Array of PRF</returns>
        public int[] GetPRF()
        {
            return HWControls.aiPRF;
        }

        #region "Read & write EEPROM"
        /// <summary>
        /// Read the given area in the EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data read</param>
        /// <param name="Addr">Address where read the data</param>
        /// <param name="Length">Length of data</param>
        /// <param name="Space">Space of data</param>
        /// <param name="Offset">Offset address</param>
        /// <returns>Boolean if Read of EEPROM passed</returns>
        private static bool DoReadEEprom(ref byte[] abytDataStage, ushort Addr, ushort Length, ushort Space, ushort Offset)
        {
            if (Addr + Length > Space)
                Length = (ushort)(Space - Addr);
            if (Length > abytDataStage.Length)
                Length = (ushort)abytDataStage.Length;
            return UsbAccessApi.DoControlReadTransfer(0xD7, ref abytDataStage, (ushort)(Offset + Addr), 0x0, Length);
        }


        /// <summary>
        /// Write the given area in the EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data to write</param>
        /// <param name="Addr">Address where write the data</param>
        /// <param name="Length">Length of data</param>
        /// <param name="Space">Space of data</param>
        /// <param name="Offset">Offset address</param>
        /// <returns>Boolean if EEPROM writing passed</returns>
        private static bool DoWriteEEprom(ref byte[] abytDataStage, ushort Addr, ushort Length, ushort Space, ushort Offset)
        {
            if (Addr + Length > Space)
                Length = (ushort)(Space - Addr);
            if (Length > abytDataStage.Length)
                Length = (ushort)abytDataStage.Length;
            return UsbAccessApi.DoControlWriteTransfer(0xD7, abytDataStage, (ushort)(Offset + Addr), 0x0, Length);
        }

        /// <summary>
        /// Read Boot space in EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data read</param>
        /// <param name="Addr">Address where read the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if Read of EEPROM passed</returns>
        internal static bool DoReadEEBoot(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoReadEEprom(ref abytDataStage, Addr, Length, EEBootSpace, EEBootOffset);
        }
        /// <summary>
        /// Write Boot space in EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data to write</param>
        /// <param name="Addr">Address where write the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if EEPROM writing passed</returns>
        internal static bool DoWriteEEBoot(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoWriteEEprom(ref abytDataStage, Addr, Length, EEBootSpace, EEBootOffset);
        }

        /// <summary>
        /// Get the Probe ID in the EEPROM. This ID is a two bytes word, LSB first.
        /// </summary>
        /// <returns>ID of probe</returns>
        public static Int16 GetProbeID()
        {
            byte[] abytDataStage = new byte[2];
            DoReadEEProbeId(ref abytDataStage, 0, 2);
            return (Int16)(abytDataStage[1] << 8 | abytDataStage[0]);
        }

        /// <summary>
        /// Validate ID of Probe
        /// </summary>
        /// <param name="shID">Probe ID</param>
        /// <returns>True if ID correct</returns>
        internal static bool ValidProbeID(Int16 shID)
        {
            if ((shID == HWControls.ID_A_7_5MHz) ||
                (shID == HWControls.ID_CA_5_0MHz) ||
                (shID == HWControls.ID_CA_OP_10MHz) ||
                (shID == HWControls.ID_A_OP_10MHz) ||
                (shID == HWControls.ID_A_OP_12MHz) ||
                (shID == HWControls.ID_CA_MC_8MHz) ||
                (shID == HWControls.ID_CA_MC_5MHz) ||
                (shID == HWControls.ID_A_7_5MHz_HR) ||
                (shID == HWControls.ID_A_OP_15MHz_HR) ||
                (shID == HWControls.ID_SCA_5_0MHz) ||
                (shID == HWControls.ID_A_15MHz_HR) ||
                (shID == HWControls.ID_SLA_7_5MHz))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Read Probe ID space in EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data read</param>
        /// <param name="Addr">Address where read the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if Read of EEPROM passed</returns>
        internal static bool DoReadEEProbeId(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoReadEEprom(ref abytDataStage, Addr, Length, EEProbeIdSpace, EEProbeIdOffset);
        }

        /// <summary>
        /// Write Probe ID space in EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data to write</param>
        /// <param name="Addr">Address where write the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if EEPROM writing passed</returns>
        internal static bool DoWriteEEProbeId(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoWriteEEprom(ref abytDataStage, Addr, Length, EEProbeIdSpace, EEProbeIdOffset);
        }

        /// <summary>
        /// Read Probe Serial Number space in EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data read</param>
        /// <param name="Addr">Address where read the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if Read of EEPROM passed</returns>
        internal static bool DoReadProbeSerialNumber(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoReadEEprom(ref abytDataStage, Addr, Length, EEProbeSerialNumberSpace, EEProbeSerialNumberOffset);
        }

        /// <summary>
        /// Write Probe Serial Number space in EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data to write</param>
        /// <param name="Addr">Address where write the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if EEPROM writing passed</returns>
        internal static bool DoWriteProbeSerialNumber(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoWriteEEprom(ref abytDataStage, Addr, Length, EEProbeSerialNumberSpace, EEProbeSerialNumberOffset);
        }

        /// <summary>
        /// Read the serial number inscribed in EEPROM
        /// </summary>
        /// <returns>Serial number</returns>
        public static string GetProbeSerialNumber()
        {
            ushort iLength = MaxAlphaNumId;
            byte[] abytDataStage = new byte[1] { (byte)iLength };
            DoReadProbeSerialNumber(ref abytDataStage, EEProbeSerialNumberSizeAddr, 1);

            if (abytDataStage[0] > MaxAlphaNumId)
            {
                iLength = MaxAlphaNumId;
            }
            else
                iLength = abytDataStage[0];

            if (iLength != 0)
            {
                abytDataStage = new byte[iLength];
                DoReadProbeSerialNumber(ref abytDataStage, EEProbeSerialNumberAddr, iLength);
                return System.Text.Encoding.ASCII.GetString(abytDataStage);
            }
            return string.Empty;
        }

        /// <summary>
        /// Inscribe the serial number in EEPROM
        /// </summary>
        /// <param name="str">Serial number to  inscribe</param>
        /// <returns>Boolean</returns>
        internal static bool SetProbeSerialNumber(string str)
        {
            bool bRetSize = false;
            bool bRetString = false;
            ushort iLength;

            if ((ushort)str.Length > MaxAlphaNumId)
            {
                iLength = MaxAlphaNumId;
            }
            else
                iLength = (ushort)str.Length;

            byte[] abytDataStage = new byte[1] { (byte)iLength };
            bRetSize = DoWriteProbeSerialNumber(ref abytDataStage, EEProbeSerialNumberSizeAddr, 1);

            abytDataStage = new byte[iLength];
            abytDataStage = System.Text.Encoding.ASCII.GetBytes(str);
            bRetString = DoWriteProbeSerialNumber(ref abytDataStage, EEProbeSerialNumberAddr, iLength);
            return bRetSize & bRetString;
        }

        /// <summary>
        /// Read OEM Id space in EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data read</param>
        /// <param name="Addr">Address where read the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if Read of EEPROM passed</returns>
        internal static bool DoReadEEOEMId(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoReadEEprom(ref abytDataStage, Addr, Length, EEOEMIdSpace, EEOEMIdOffset);
        }
        /// <summary>
        /// Write OEM Id space in EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data to write</param>
        /// <param name="Addr">Address where write the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if EEPROM writing passed</returns>
        internal static bool DoWriteEEOEMId(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoWriteEEprom(ref abytDataStage, Addr, Length, EEOEMIdSpace, EEOEMIdOffset);
        }

        /// <summary>
        /// Read the OEM Id inscribed in EEPROM
        /// </summary>
        /// <returns>OEM ID</returns>
        public static string GetOEMId()
        {
            ushort iLength = MaxAlphaNumId;
            byte[] abytDataStage = new byte[1] { (byte)iLength };
            DoReadEEOEMId(ref abytDataStage, EEOEMIdSizeAddr, 1);

            if (abytDataStage[0] > MaxAlphaNumId)
            {
                iLength = MaxAlphaNumId;
            }
            else
                iLength = abytDataStage[0];

            if (iLength != 0)
            {
                abytDataStage = new byte[iLength];
                DoReadEEOEMId(ref abytDataStage, EEOEMIdAddr, iLength);
                return System.Text.Encoding.ASCII.GetString(abytDataStage);
            }
            return string.Empty;
        }

        /// <summary>
        /// Inscribe the OEM ID in EEPROM
        /// </summary>
        /// <param name="str">OEM ID to inscribe</param>
        /// <returns>Boolean</returns>
        internal static bool SetOEMId(string str)
        {
            bool bRetSize = false;
            bool bRetString = false;
            ushort iLength;

            if ((ushort)str.Length > MaxAlphaNumId)
            {
                iLength = MaxAlphaNumId;
            }
            else
                iLength = (ushort)str.Length;

            byte[] abytDataStage = new byte[1] { (byte)iLength };
            bRetSize = DoWriteEEOEMId(ref abytDataStage, EEOEMIdSizeAddr, 1);

            abytDataStage = new byte[iLength];
            abytDataStage = System.Text.Encoding.ASCII.GetBytes(str);
            bRetString = DoWriteEEOEMId(ref abytDataStage, EEOEMIdAddr, iLength);
            return bRetSize & bRetString;
        }

        /// <summary>
        /// Read Filter Id space in EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data read</param>
        /// <param name="Addr">Address where read the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if Read of EEPROM passed</returns>
        internal static bool DoReadEEFilterId(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoReadEEprom(ref abytDataStage, Addr, Length, EEFilterIdSpace, EEFilterIdOffset);
        }
        /// <summary>
        /// Write Filter Id space in EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data to write</param>
        /// <param name="Addr">Address where write the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if EEPROM writing passed</returns>
        internal static bool DoWriteEEFilterId(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoWriteEEprom(ref abytDataStage, Addr, Length, EEFilterIdSpace, EEFilterIdOffset);
        }

        /// <summary>
        /// Read the Filter Id inscribed in EEPROM
        /// </summary>
        /// <returns>Filter ID</returns>
        public static string GetFilterId()
        {
            ushort iLength = MaxAlphaNumFilterId;
            byte[] abytDataStage = new byte[1] { (byte)iLength };
            DoReadEEFilterId(ref abytDataStage, EEFilterIdSizeAddr, 1);

            if (abytDataStage[0] > MaxAlphaNumFilterId)
            {
                iLength = MaxAlphaNumFilterId;
            }
            else
                iLength = abytDataStage[0];

            if (iLength != 0)
            {
                abytDataStage = new byte[iLength];
                DoReadEEFilterId(ref abytDataStage, EEFilterIdAddr, iLength);
                return System.Text.Encoding.ASCII.GetString(abytDataStage);
            }
            return string.Empty;
        }

        /// <summary>
        /// Inscribe the Filter ID in EEPROM
        /// </summary>
        /// <param name="str">Filter ID to inscribe</param>
        /// <returns>Boolean</returns>
        internal static bool SetFilterId(string str)
        {
            bool bRetSize = false;
            bool bRetString = false;
            ushort iLength;

            if ((ushort)str.Length > MaxAlphaNumFilterId)
            {
                iLength = MaxAlphaNumFilterId;
            }
            else
                iLength = (ushort)str.Length;

            byte[] abytDataStage = new byte[1] { (byte)iLength };
            bRetSize = DoWriteEEFilterId(ref abytDataStage, EEFilterIdSizeAddr, 1);

            abytDataStage = new byte[iLength];
            abytDataStage = System.Text.Encoding.ASCII.GetBytes(str);
            bRetString = DoWriteEEFilterId(ref abytDataStage, EEFilterIdAddr, iLength);
            return bRetSize & bRetString;
        }

        /// <summary>
        /// Read 3D Id space in EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data read</param>
        /// <param name="Addr">Address where read the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if Read of EEPROM passed</returns>
        internal static bool DoReadEE3DId(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoReadEEprom(ref abytDataStage, Addr, Length, EE3DIdSpace, EE3DIdOffset);
        }
        /// <summary>
        /// Write 3D Id space in EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data to write</param>
        /// <param name="Addr">Address where write the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if EEPROM writing passed</returns>
        internal static bool DoWriteEE3DId(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoWriteEEprom(ref abytDataStage, Addr, Length, EE3DIdSpace, EE3DIdOffset);
        }

        /// <summary>
        /// Read the 3D Id inscribed in EEPROM
        /// </summary>
        /// <returns>3D ID</returns>
        public static string Get3DId()
        {
            ushort iLength = MaxAlphaNum3DId;
            byte[] abytDataStage = new byte[1] { (byte)iLength };
            DoReadEE3DId(ref abytDataStage, EE3DIdSizeAddr, 1);

            if (abytDataStage[0] > MaxAlphaNum3DId)
            {
                iLength = MaxAlphaNum3DId;
            }
            else
                iLength = abytDataStage[0];

            if (iLength != 0)
            {
                abytDataStage = new byte[iLength];
                DoReadEE3DId(ref abytDataStage, EE3DIdAddr, iLength);
                return System.Text.Encoding.ASCII.GetString(abytDataStage);
            }
            return string.Empty;
        }

        /// <summary>
        /// Inscribe the 3D ID in EEPROM
        /// </summary>
        /// <param name="str">3D ID to inscribe</param>
        /// <returns>Boolean</returns>
        internal static bool Set3DId(string str)
        {
            bool bRetSize = false;
            bool bRetString = false;
            ushort iLength;

            if ((ushort)str.Length > MaxAlphaNum3DId)
            {
                iLength = MaxAlphaNum3DId;
            }
            else
                iLength = (ushort)str.Length;

            byte[] abytDataStage = new byte[1] { (byte)iLength };
            bRetSize = DoWriteEE3DId(ref abytDataStage, EE3DIdSizeAddr, 1);

            abytDataStage = new byte[iLength];
            abytDataStage = System.Text.Encoding.ASCII.GetBytes(str);
            bRetString = DoWriteEE3DId(ref abytDataStage, EE3DIdAddr, iLength);
            return bRetSize & bRetString;
        }

        /// <summary>
        /// Read data space in EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data read</param>
        /// <param name="Addr">Address where read the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if Read of EEPROM passed</returns>
        internal static bool DoReadEEPROBE(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoReadEEprom(ref abytDataStage, Addr, Length, EEProbeSpace, EEProbeOffset);
        }

        /// <summary>
        /// Write data space in EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data to write</param>
        /// <param name="Addr">Address where write the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if EEPROM writing passed</returns>
        internal static bool DoWriteEEPROBE(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoWriteEEprom(ref abytDataStage, Addr, Length, EEProbeSpace, EEProbeOffset);
        }

        /// <summary>
        /// Read CFM data space in EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data read</param>
        /// <param name="Addr">Address where read the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if Read of EEPROM passed</returns>
        internal static bool DoReadCfmEEPROBE(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoReadEEprom(ref abytDataStage, Addr, Length, EECfmSpace, EECfmOffset);
        }

        /// <summary>
        /// Write CFM data space in EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data to write</param>
        /// <param name="Addr">Address where write the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if EEPROM writing passed</returns>
        internal static bool DoWriteCfmEEPROBE(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoWriteEEprom(ref abytDataStage, Addr, Length, EECfmSpace, EECfmOffset);
        }

        /// <summary>
        /// Read OEM Area of EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data read</param>
        /// <param name="Addr">Address where read the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if Read of EEPROM passed</returns>
        public static bool DoReadOEMEEPROM(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoReadEEprom(ref abytDataStage, Addr, Length, EEOEMSpace, EEOEMOffset);
        }

        /// <summary>
        /// Write OEM Area of EEPROM
        /// </summary>
        /// <param name="abytDataStage">Data to write</param>
        /// <param name="Addr">Address where write the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if EEPROM writing passed</returns>
        public static bool DoWriteOEMEEPROM(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return DoWriteEEprom(ref abytDataStage, Addr, Length, EEOEMSpace, EEOEMOffset);
        }

        /// <summary>
        /// Reads from EEPROm via I2C Bus
        /// </summary>
        /// <param name="abytDataStage">Data read</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if Read of EEPROM passed</returns>
        public static bool DoReadI2COEMPeripheral(ref byte[] abytDataStage, ushort Length)
        {
            return UsbAccessApi.DoControlReadTransfer(0xDC, ref abytDataStage, (ushort)0, (ushort)0x0, Length);
        }

        /// <summary>
        /// Writes to EEPROM via I2C Bus
        /// </summary>
        /// <param name="abytDataStage">Data to write</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if EEPROM writing passed</returns>
        public static bool DoWriteI2COEMPeripheral(ref byte[] abytDataStage, ushort Length)
        {
            return UsbAccessApi.DoControlWriteTransfer(0xDC, abytDataStage, (ushort)0, (ushort)0x0, Length);
        }

        /// <summary>
        /// Read the given area in the FPGA
        /// </summary>
        /// <param name="abytDataStage">Data read</param>
        /// <param name="Addr">Address where read the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if Read of FPGA passed</returns>
        private static bool DoReadFromFPGA(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return UsbAccessApi.DoControlReadTransfer(HWControls.FPGAHW, ref abytDataStage, Addr, 0x0, Length);
        }


        /// <summary>
        /// Write the given area in the FPGA
        /// </summary>
        /// <param name="abytDataStage">Data to write</param>
        /// <param name="Addr">Address where write the data</param>
        /// <param name="Length">Length of data</param>
        /// <returns>Boolean if FPGA writing passed</returns>
        private static bool DoWriteToFPGA(ref byte[] abytDataStage, ushort Addr, ushort Length)
        {
            return UsbAccessApi.DoControlWriteTransfer(HWControls.FPGAHW, abytDataStage, Addr, 0x0, Length);
        }

        /// <summary>
        /// Return FPGA version
        /// </summary>
        /// <returns>FPGA version of the probe</returns>
        public static string ReadFPGAVersion()
        {
            return strFPGAVersion;
        }

        /// <summary>
        /// Read the firmware version of the FPGA in the probe
        /// </summary>
        /// <returns>FPGA version of the probe</returns>
        internal static string ReadHWFPGAVersion()
        {
            //Space of firmware is 32 bits

            //Read the first 8 bits in address 0
            byte[] abytStage0 = new byte[1];
            DoReadFromFPGA(ref abytStage0, VersionAddr0, (ushort)abytStage0.Length);
            //Read the next 8 bits in address 1
            byte[] abytStage1 = new byte[1];
            DoReadFromFPGA(ref abytStage1, VersionAddr1, (ushort)abytStage1.Length);
            //Read the last 8 bits in address 2
            byte[] abytStage2 = new byte[1];
            DoReadFromFPGA(ref abytStage2, VersionAddrPulsePol, (ushort)abytStage2.Length);

            //Parse bits received to build version
            byte bytPatch1 = (byte)(abytStage1[0] & 0x0F);
            byte bytPatch2 = (byte)((abytStage1[0] & 0xF0) >> 4);
            byte bytMin1 = (byte)(abytStage0[0] & 0x0F);
            byte bytMin2 = (byte)((abytStage0[0] & 0xF0) >> 4);
            byte bytMajor = (byte)(abytStage2[0] & 0x01);
            byte bytClock = (byte)((abytStage2[0] & 0x0E) >> 1);
            byte bytVersion = (byte)((abytStage2[0] & 0xF0) >> 4);
            //Pulser polarity
            string strPol = "P";
            if (bytMajor == 1)
                strPol = "N";
            //Build version
            string strPolarity = (bytVersion.ToString()) + "." + (bytMin2.ToString()) + (bytMin1.ToString()) + "." + (bytPatch2.ToString()) + (bytPatch1.ToString());
            strPolarity += ("." + bytClock.ToString() + "." + strPol);
            //Build version of FPGA : double value
            float fltVersion = System.Convert.ToSingle(bytVersion.ToString() + "." + bytMin2.ToString() + bytMin1.ToString() + bytPatch2.ToString() + bytPatch1.ToString(), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            if (fltVersion < fltFpgaRF_CFM)
            { //Firmware version FPGA < 2.01
                // Address of composite sequence register
                SeqPrfAddr = SeqPrfAddrOld;
                SeqRxDelayAddr = SeqRxDelayAddrOld;
                SeqLineAddr = SeqLineAddrOld;
                bRF_CFM_Support = false;
                bDetect2_Support = false;
                bFpgaSAHnic = false;
                bFpgaOemSpiData = false;
                bFpgaSample = false;
                bFpgaBrdHR = false;
                bFpgaSARF3 = false;
                bFpgaTrap = false;
                bFpgaDbl127 = false;
                bFpgaQuad = false;
                bFpgaApt = false;
            }
            else if (fltVersion < fltFpgaBrdHR)
            { //Firmware version FPGA 2.01 <= version FPGA < 3.00
                // Address of composite sequence register
                SeqPrfAddr = SeqPrfAddrNew;
                SeqRxDelayAddr = SeqRxDelayAddrNew;
                SeqLineAddr = SeqLineAddrNew;
                bRF_CFM_Support = true;
                bFpgaBrdHR = false;
                bFpgaTrap = false;
                bFpgaQuad = false;
                bFpgaApt = false;
                if (fltVersion < fltFpgaDetect2)
                    bDetect2_Support = false;
                else
                    bDetect2_Support = true;

                if (fltVersion >= fltFpgaSAHnic)
                {
                    bFpgaSAHnic = true;
                    if (bytClock == RF_3072)
                        bFpgaSARF3 = true;
                    else
                        bFpgaSARF3 = false;
                    if (fltVersion >= fltFpgaOemSpiData)
                    {
                        bFpgaOemSpiData = true;

                    }
                    else
                        bFpgaOemSpiData = false;
                    if (fltVersion >= fltFpgaSample)
                        bFpgaSample = true;
                    else
                        bFpgaSample = false;
                    if (fltVersion >= fltFpgaDbl127)
                        bFpgaDbl127 = true;
                    else
                        bFpgaDbl127 = false;
                }
                else
                {
                    bFpgaSAHnic = false;
                    bFpgaOemSpiData = false;
                    bFpgaSample = false;
                    bFpgaSARF3 = false;
                    bFpgaDbl127 = false;
                }
            }
            else
            { //Firmware version FPGA >= 3.00
                // Address of composite sequence register, updated when firmware version fpga >= fltFpgaBrdHR (3.00)
                SeqPrfAddr = SeqPrfAddrHR;
                SeqRxDelayAddr = SeqRxDelayAddrHR;
                SeqLineAddr = SeqLineAddrHR;

                bRF_CFM_Support = true;
                bDetect2_Support = true;
                //Not concerned by FR3.00
                bFpgaOemSpiData = false;
                bFpgaSample = false;
                bFpgaSAHnic = false;
                bFpgaBrdHR = true;
                bFpgaSARF3 = false;
                if (fltVersion >= fltFpgaDbl127HR)
                    bFpgaDbl127 = true;
                else
                    bFpgaDbl127 = false;
                if (fltVersion >= fltFpgaTrapHR)
                    bFpgaTrap = true;
                else
                    bFpgaTrap = false;
                if (fltVersion >= fltFpgaQuadHR)
                    bFpgaQuad = true;
                else
                    bFpgaQuad = false;
                if (fltVersion >= fltFpgaAptHR)
                    bFpgaApt = true;
                else
                    bFpgaApt = false;
            }

            //Return build version
            return strPolarity;
        }
        #endregion

        #region "Start & stop acquisition"
        /// <summary>
        /// Start image acquisition in B mode and all composite modes
        /// </summary>
        /// <returns>Boolean indicating if start has passed</returns>
        public static bool StartBmode()
        {
            return StartAcquisition(StartAcqBmode);
        }

        /// <summary>
        /// Start image acquisition in RF mode
        /// </summary>
        /// <returns>Boolean indicating if start has passed</returns>
        public static bool StartRFmode()
        {
            return StartAcquisition(StartAcqRFmode);
        }

        /// <summary>
        /// Start image acquisition in CFM mode
        /// </summary>
        /// <returns>Boolean indicating if start has passed</returns>
        public static bool StartCFMmode()
        {
            return StartAcquisition(StartAcqCFMmode);
        }

        /// <summary>
        /// Start the beamformer, choose the mode with the parameter Mode
        /// </summary>
        /// <param name="Mode">1=B-mode, 2=RF, 3=CFM, &gt;3=B-mode</param>
        /// <returns>Boolean indicating if start Acquisition has passed</returns>
        private static bool StartAcquisition(byte Mode)
        {
            byte[] abytDataStage = new byte[1] { (byte)(Mode & 0x3) };
            PowerDownAFE(false);
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqAcqModeAddr, 0x0, (ushort)abytDataStage.Length);
        }

        /// <summary>
        /// Stop the acquisition in FPGA
        /// </summary>
        /// <returns>Boolean indicating if stop has passed</returns>
        public static bool StopAcquisition()
        {
            byte[] abytDataStage = new byte[1];
            bool bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqAcqModeAddr, 0x0, (ushort)abytDataStage.Length);
            PowerDownAFE(true);
            return bRet;
        }

        /// <summary>
        /// Property indicates if the Arc-HNic support OEM SPI Data and this option is enable.
        /// </summary>
        public bool OemSpiData
        {
            get
            {
                return bOemSpiData;
            }
        }
        /// <summary>
        /// Enable OEM SPI Data in FPGA
        /// </summary>
        /// <returns>Boolean indicating if enable has passed</returns>
        public static bool EnableOemSpiData()
        {
            byte[] abytDataStage = new byte[] { OemSpiDataEnable };
            bool bRet = false;
            if (bFpgaOemSpiData == true)
            {
                bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqOemSpiDataEnAddr, 0x0, (ushort)abytDataStage.Length);
                if (bRet)
                {
                    bOemSpiData = true;
                }
                else
                {
                    bOemSpiData = false;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Disable OEM SPI Data in FPGA
        /// </summary>
        /// <returns>Boolean indicating if disable has passed</returns>
        public static bool DisableOemSpiData()
        {
            byte[] abytDataStage = new byte[1] { OemSpiDataDisable };
            bool bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqOemSpiDataEnAddr, 0x0, (ushort)abytDataStage.Length);
            if (bRet)
            {
                bOemSpiData = false;
            }
            return bRet;
        }
        #endregion

        #region "Compound"
        /// <summary>
        /// Enable the compound in B mode, if the probe is able to do it.
        /// </summary>
        /// <returns>Boolean indicating if enable passed</returns>
        public static bool EnableCompound()
        {
            byte[] abytDataStage = new byte[] { 0x01 };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqMultiFramesEnAddr, 0x0, (ushort)abytDataStage.Length);
        }

        /// <summary>
        /// Disable the compound in B mode
        /// </summary>
        /// <returns>Boolean indicating if disable passed</returns>
        public static bool DisableCompound()
        {
            byte[] abytDataStage = new byte[] { 0x00 };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqMultiFramesEnAddr, 0x0, (ushort)abytDataStage.Length);
        }

        /// <summary>
        /// Enable the 4 frames in B mode. Post process is 4 Frames + Trapezium.
        /// </summary>
        /// <returns>Boolean indicating if enable passed</returns>
        public static bool EnableTrapezoid()
        {
            byte[] abytDataStage = new byte[] { 0x02 };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqMultiFramesEnAddr, 0x0, (ushort)abytDataStage.Length);
        }

        /// <summary>
        /// Disable the 4 frames in B mode
        /// </summary>
        /// <returns>Boolean indicating if disable passed</returns>
        public static bool DisableTrapezoid()
        {
            byte[] abytDataStage = new byte[] { 0x00 };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqMultiFramesEnAddr, 0x0, (ushort)abytDataStage.Length);
        }
        #endregion

        #region "Dual frames"
        /// <summary>
        /// Enable the Dual frame in B mode, if the probe is able to do it : Arc-HNIC.
        /// </summary>
        /// <returns>Boolean indicating if enable passed</returns>
        public static bool EnableDualFrame()
        {
            byte[] abytDataStage = new byte[] { 0x01 };
            bool bRet = false;
            if ((bFpgaSAHnic == true) && (bHarmonicOnly == false))
            {
                bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqDualFrameEnAddr, 0x0, (ushort)abytDataStage.Length);
                bDualFrameEnable = bRet;
            }
            return bRet & bDualFrameEnable;
        }

        /// <summary>
        /// Disable the Dual frame in B mode. Arc-HNIC
        /// </summary>
        /// <returns>Boolean indicating if disable passed</returns>
        public static bool DisableDualFrame()
        {
            byte[] abytDataStage = new byte[] { 0x00 };
            bDualFrameEnable = false;
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqDualFrameEnAddr, 0x0, (ushort)abytDataStage.Length);
        }
        #endregion

        #region "Split array"
        /// <summary>
        /// Enable the detection during emission
        /// </summary>
        /// <returns>Boolean indicating if enable passed</returns>
        internal static bool EnableSplitArray()
        {
            byte[] abytDataStage = new byte[] { 0x01 };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqSplitArrayEnAddr, 0x0, (ushort)abytDataStage.Length);
        }
        internal static bool DisableSplitArray()
        {
            byte[] abytDataStage = new byte[] { 0x00 };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqSplitArrayEnAddr, 0x0, (ushort)abytDataStage.Length);
        }


        #endregion

        #region "PRF"

        /// <summary>
        /// Update the frame rate and the PRF
        /// </summary>
        /// <param name="idepth">Depth of image</param>
        /// <param name="LinesAcq">Number of lines</param>
        internal static void UpdateFrameRate(int idepth, uint LinesAcq)
        {
            if (ScanConverter.Doubler)
            {
                if (idepth < MyProbe.iLimitDepthFRDoubler)
                    shCurrentFrameRate = MyProbe.shHighFRDoubler;
                else
                    shCurrentFrameRate = MyProbe.shLowFRDoubler;
            }
            else if (ScanConverter.Quad)
            {
                if (idepth < MyProbe.iLimitDepthFRQuad)
                    shCurrentFrameRate = MyProbe.shHighFRQuad;
                else
                    shCurrentFrameRate = MyProbe.shLowFRQuad;
            }
            else
            {
                if (idepth < MyProbe.iLimitDepthFR)
                    shCurrentFrameRate = MyProbe.shHighFR;
                else
                    shCurrentFrameRate = MyProbe.shLowFR;
            }
            if (shCurrentFrameRate > MAX_FRAME_RATE)
                shCurrentFrameRate = MAX_FRAME_RATE;
            else if (shCurrentFrameRate <= 0)
                shCurrentFrameRate = HWControls.DEFAULT_FRAME_RATE;

            SetPRF((byte)(CalculateSeqPrf(shCurrentFrameRate, LinesAcq)));
        }

        /// <summary>
        /// Return the value of register SeqPrf needed to have the frame rate at its specified limit
        //  shCurrentFrameRate is in hertz
        /// </summary>
        /// <param name="ifr">Frame rate</param>
        /// <param name="lines">Number of lines</param>
        /// <returns></returns>
        internal static int CalculateSeqPrf(int ifr, uint lines)
        {
            int iSeqPrfTemp = 0;
            int iPrfTemp = 0;

            if (ScanConverter.Doubler)
            {
                iPrfTemp = (int)(ifr * 2 * (long)(lines));
            }
            else if (ScanConverter.Quad)
            {
                iPrfTemp = (int)(ifr * 4 * (long)(lines));
            }
            else
            {
                iPrfTemp = (int)(ifr * (long)(lines));//15 *(100+50) 30FPS
            }

            if (iPrfTemp != 0)
            {
                iSeqPrfTemp = ((60000000) / (256 * iPrfTemp)) - 1; //123
            }
            else
            {
                if (!ScanConverter.Doubler && !ScanConverter.Quad)
                {//CATP (no duobler)
                    iSeqPrfTemp = iSeqPrf0;
                }
                else
                {
                    iSeqPrfTemp = iSeqPrf1;
                }
            }
            return iSeqPrfTemp;
        }

        /// <summary>
        /// Update the frame rate and the PRF
        /// </summary>
        /// <param name="idepth">Depth of image</param>
        /// <param name="iprf">PRF</param>
        /// <param name="uiBlines">Number of lines</param>
        public static void UpdateCfmPrf(int idepth, int iprf, uint uiBlines)
        {
            //CFM vertical scaling factor = jump of 8 lines that converted to image rows because high pass filter is set at 7 values.
            const int iVertScalingFactorCfm = 352;

            // Allow 352 jump lines for CFM.
            //Collection Time = (blines + jumpLines)*1e-6 (pusec)
            shCurrentFrameRate = (short)((double)(iprf / (uiBlines + iVertScalingFactorCfm)));
            if (shCurrentFrameRate > MAX_FRAME_RATE)
                shCurrentFrameRate = MAX_FRAME_RATE;
            else if (shCurrentFrameRate <= 0)
                shCurrentFrameRate = HWControls.DEFAULT_FRAME_RATE;

            if (bLowCpu)
                shCurrentFrameRate = (short)(shCurrentFrameRate / 2);
            iSeqPrfCfm = ((60000000) / (256 * iprf)) - 1;

            SetPRF((byte)iSeqPrfCfm);

            if (!bFpgaBrdHR)
            {
                SendAnalogTGC(MyProbe.bytATGCStartIndex, MyProbe.bytATGCStopIndex,
                            MyProbe.bytATGCStartGain, MyProbe.bytATGCGainSlope, ((uint)(uiBlines + iVertScalingFactorCfm)), true);
            }
        }
        /// <summary>
        /// Enable the Doubler in Arc-CATP firmaware
        /// Enable the Doubler in Arc-HNic firmaware
        /// </summary>
        /// <returns>Boolean indicating if enable passed</returns>
        public static bool EnableDoubler()
        {
            byte bytQuad;
            if (bFpgaQuad == true)
            {
                bytQuad = DoublerEn;
            }
            else
            {
                bytQuad = DoublerEnable;
            }
            byte[] abytDataStage = new byte[] { bytQuad };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqDoublerEnAddr, 0x0, (ushort)abytDataStage.Length);
        }

        /// <summary>
        /// Disable the Doubler in Arc-CATP firmware
        /// Disable the Quad in Arc-HNic firmware
        /// </summary>
        /// <returns>Boolean indicating if disable passed</returns>
        public static bool DisableDoubler()
        {                
            byte bytQuad;
            if(bFpgaQuad == true)
            {
                bytQuad = SingleEn;
            }
            else
            {
                bytQuad = DoublerDisable;
            }
            byte[] abytDataStage = new byte[] { bytQuad };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqDoublerEnAddr, 0x0, (ushort)abytDataStage.Length);
        }


        /// <summary>
        /// Enable the Quad in Arc-HNic firmware
        /// </summary>
        /// <returns>Boolean indicating if enable passed</returns>
        public static bool EnableQuad()
        {
            byte bytQuad;
            if (bFpgaQuad == true)
            {
                bytQuad = QuadEn;
            }
            else
            {
                bytQuad = DoublerDisable;
            }
            byte[] abytDataStage = new byte[] { bytQuad };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqDoublerEnAddr, 0x0, (ushort)abytDataStage.Length);
        }

        /// <summary>
        /// Disable the Quad in Arc-HNic firmware
        /// </summary>
        /// <returns>Boolean indicating if disable passed</returns>
        public static bool DisableQuad()
        {
            byte bytQuad;
            if (bFpgaQuad == true)
            {
                bytQuad = SingleEn;
            }
            else
            {
                bytQuad = DoublerDisable;
            }
            byte[] abytDataStage = new byte[] { bytQuad };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqDoublerEnAddr, 0x0, (ushort)abytDataStage.Length);
        }


        /// <summary>
        /// Sending the composite PRF = lines/time) through the USB to the axial stage.
        /// </summary>
        /// <param name="prf">PRF to send</param>
        /// <returns>Boolean if SetPRF passed</returns>
        internal static bool SetPRF(byte prf)
        {
            byte[] abytDataStage = new byte[] { (byte)(prf & 0xFF) };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqPrfAddr, 0x0, (ushort)abytDataStage.Length);
        }
        #endregion

        #region "Delay Rx"
        /// <summary>
        /// Adjust the RX delay in B mode and composites modes into the FPGA
        /// </summary>
        /// <param name="bytRxDelay">Rx delay (in sample)</param>
        /// <returns>Boolean if AdjustRxDelay passed</returns>
        internal static bool AdjustRxDelay(byte bytRxDelay)
        {
            byte[] abytDataStage = new byte[] { (byte)(bytRxDelay & 0xFF) };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqRxDelayAddr, 0x0, (ushort)abytDataStage.Length);
        }
        #endregion

        #region "Lines"
        /// <summary>
        /// Adjust the number of line before sending the frame
        /// </summary>
        /// <param name="Nblines">Number of lines</param>
        /// <returns>Boolean if SetLines passed</returns>
        internal static bool SetLines(byte Nblines)
        {
            byte[] abytDataStage = new byte[] { (byte)(Nblines & 0xFF) };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqLineAddr, 0x0, (ushort)abytDataStage.Length);
        }

        /// <summary>
        /// Adjust the number of line before sending the frame
        /// </summary>
        /// <param name="Nblines">Number of lines</param>
        /// <returns>Boolean if SetLinesCenter passed</returns>
        internal static bool SetLinesCenter(byte Nblines)
        {
            byte[] abytDataStage = new byte[] { (byte)(Nblines & 0xFF) };
            bool bRet = false;
            if (bFpgaBrdHR)
            {
                bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqLineCenterAddr, 0x0, (ushort)abytDataStage.Length);
            }
            return bRet;
        }

        /// <summary>
        /// Adjust the line number to start image acquisition
        /// </summary>
        /// <param name="line">Line number</param>
        /// <returns>Boolean if SetLinesStart passed</returns>
        internal static bool SetLinesStart(byte line)
        {
            byte[] abytDataStage = new byte[] { (byte)(line & 0xFF) };
            bool bRet = false;
            if (bFpgaBrdHR)
            {
                bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqLineStartAddr, 0x0, (ushort)abytDataStage.Length);
            }
            return bRet;
        }
        #endregion

        #region "Parameters CFM"
        /// <summary>
        /// Adjust the time to wait between pulse emission and the start of reception in color mode
        /// </summary>
        /// <param name="bytRxDelay">Rx delay</param>
        /// <returns>Boolean if AdjustCfmRxDelay passed</returns>
        internal static bool AdjustCfmRxDelay(byte bytRxDelay)
        {
            byte[] abytDataStage = new byte[] { (byte)(bytRxDelay & 0xFF) };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqCfmRxDelayAddr, 0x0, (ushort)abytDataStage.Length);
        }

        //setlines cfm = 3 packet, must be 32 lines
        /// <summary>
        /// Ajust the line number to have more lines during the window, LSB
        /// </summary>
        /// <param name="line">Line number</param>
        /// <returns>Boolean if SetCfmMultiline passed</returns>
        internal static bool SetCfmMultiline(byte line)
        {
            byte[] abytDataStage = new byte[] { (byte)(line & 0x01) };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqCfmMultilineAddr, 0x0, (ushort)abytDataStage.Length);
        }

        /// <summary>
        /// Adjust the number of packets in one line
        /// </summary>
        /// <param name="packet">Number of packets</param>
        /// <returns>Boolean if SetCfmPacket passed</returns>
        internal static bool SetCfmPacket(byte packet)
        {
            byte[] abytDataStage = new byte[] { (byte)((packet - 1) & 0xF) };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqCfmPacketAddr, 0x0, (ushort)abytDataStage.Length);
        }

        /// <summary>
        /// Adjust the number of lines during the window
        /// </summary>
        /// <param name="line">Line number</param>
        /// <returns>Boolean if SetCfmLine passed</returns>
        /// <remarks>Max line = 0x1ff = 511</remarks>
        internal static bool SetCfmLine(Int32 line)
        {
            byte bytLow = (byte)((line - 1) & 0xFF);
            byte bytHigh = (byte)(((line - 1) & 0x100) >> 8);

            byte[] abytDataStage = new byte[] { (byte)(bytLow) };
            bool bRet = false;
            bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqCfmLineLowAddr, 0x0, (ushort)abytDataStage.Length);			
            if (bRet)
            {
                abytDataStage[0] = (byte)(bytHigh);
                bRet = false;
                bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqCfmLineHighAddr, 0x0, (ushort)abytDataStage.Length);
            }
            return bRet;
        }

        /// <summary>
        /// Adjust the number of lines before sending the frame
        /// </summary>
        /// <param name="lines">Number of lines</param>
        /// <returns>Boolean if SetCfmLineStart passed</returns>
        internal static bool SetCfmLineStart(byte lines)
        {
            byte[] abytDataStage = new byte[] { (byte)(lines & 0x7F) };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, SeqCfmLineStartAddr, 0x0, (ushort)abytDataStage.Length);
        }

        /// <summary>
        /// Send CFM box parameters to the FPGA
        /// </summary>
        /// <param name="ScanConv">Instance of ScanConverter</param>
        /// <param name="iDepth">Depth of image</param>
        /// <returns>Boolean checking that parameters are sent</returns>
        private static bool SetCfmBoxParameters(ScanConverter ScanConv, int iDepth)
        {
            bool bRet = false;
            int nStart = iLineCFM;

            int u = (int)(ScanConv.stArrayConverter.SizeBitmap.Width / 2 + 0.5);
            // add the y offset to be same as the B mode picture vertical position
            int v = 0;

            int jOffset = (int)(((double)(iDepth) + ScanConv.stArrayConverter.fltCvxRadius) / ScanConv.stArrayConverter.fltMmPerPixel + 0.5);
            float thetaRad = (float)(ScanConv.stArrayConverter.fltThetaPerLine * (nStart - 1));
            int iArc = (int)((double)u - (double)jOffset * Math.Sin(thetaRad) + 0.5);

            v = (int)((double)jOffset * Math.Cos(thetaRad) + 0.5 - ScanConv.stArrayConverter.fltY0);
            int iIndex = iArc * ScanConv.stArrayConverter.SizeImage.Width + v;

            if (nStart >= ScanConv.stArrayConverter.uiNbLinesAcq)
            {
                return bRet;
            }

            SetCfmLineStart((byte)(iLineCFM));
            int iSampleDelayCfm = ScanConv.stInterpolation[iIndex].iSample % 1024 / 4; //35 units = 35 samples

            if (ScanConv.stArrayConverter.bytRxHighFrequency == TxLowFreq)
            {
                //50% utilization
                iSampleDelayCfm = iSampleDelayCfm * 2;
            }
            else if (ScanConv.stArrayConverter.bytRxHighFrequency == TxVeryHighFreq)
            {
                //200% utilization
                iSampleDelayCfm = iSampleDelayCfm / 2;
            }

            bRet = AdjustCfmRxDelay((byte)(ScanConv.stArrayConverter.iRxDelay + iSampleDelayCfm)); //iRxDelay=25
            return bRet;
        }

        #endregion

        #region "Transmitter"

        /// <summary>
        /// Send the TX frequency to the emitter
        /// </summary>
        /// <param name="iFrequency">Emitter frequency value</param>
        /// <param name="iFrequencyOne">Emitter frequency value</param>
        /// <returns>Boolean if SetTxFrequency passed</returns>
        internal static bool SetTxFrequency(Int32 iFrequency, Int32 iFrequencyOne)
        {
            byte bytFrequency;
            byte bytFrequencyOne;
            //If version of FPGA is < 3.00 (ARC-CATP)
            if (!bFpgaBrdHR)
            {
                bytFrequency = bytActualFrequencyCalculation(iFrequency);
                bytFrequencyOne = bytActualFrequencyCalculation(iFrequencyOne);
            }
            else
            {
                bytFrequency = bytActualFrequencyCalculationHR(iFrequency);
                bytFrequencyOne = bytActualFrequencyCalculationHR(iFrequencyOne);
            }

            byte[] abytDataStage = new byte[1] { bytFrequency };
            bool bRet = false;
            //Send TX frequency
            bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, TxFrequencyAddr, 0x0, (ushort)abytDataStage.Length);
            if (bRet)
            {
                abytDataStage[0] = bytFrequencyOne;
                //Send TX frequency
                if (bFpgaSAHnic == true)
                {
                    bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, TxFrequencyOneAddrBH, 0x0, (ushort)abytDataStage.Length);
                }
                else
                {
                    bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, TxFrequencyOneAddr, 0x0, (ushort)abytDataStage.Length);
                }
            }
            return bRet;
        }

        /// <summary>
        /// Find the closet real frequency and put it in the associated register of the TX Action
        /// </summary>
        /// <param name="iFreq">Frequency to transmit</param>
        /// <returns>Closest frquency send</returns>
        private static byte bytActualFrequencyCalculation(Int32 iFreq)
        {
            byte n;
            byte bytFreq = 0;
            //Frequency search
            if (iFreq > aiRealFrequency[0])
            {
                //If bigger, pick the first/fastest one
                bytFreq = 0;
            }
            else if (iFreq <= aiRealFrequency[15])
            {
                //And the smallest/last one if too small
                bytFreq = 15;
            }
            else
            {
                for (n = 1; n < MAX_ACTUALFREQ; n++)
                {
                    //Look for the nearest frequency in range
                    if (iFreq >= aiRealFrequency[n] && iFreq < aiRealFrequency[n - 1])
                    {
                        bytFreq = n;
                        break;
                    }
                }
            }
            return bytFreq;
        }

        /// <summary>
        /// Find the closet real frequency and put it in the associated register of the TX Action (High Range)
        /// </summary>
        /// <param name="iFreq">Frequency to transmit</param>
        /// <returns>Closest frquency send</returns>
        private static byte bytActualFrequencyCalculationHR(Int32 iFreq)
        {
            byte n;
            byte bytFreq = 0;
            //Frequency search
            if (iFreq > aiRealFrequencyHR[0])
            {
                //If bigger, pick the first/fastest one
                bytFreq = 0;
            }
            else if (iFreq <= aiRealFrequencyHR[(MAX_ACTUALFREQ_HR - 1)])
            {
                //And the smallest/last one if too small
                bytFreq = (MAX_ACTUALFREQ_HR - 1);
            }
            else
            {
                for (n = 1; n < MAX_ACTUALFREQ_HR; n++)
                {
                    //Look for the nearest frequency in range
                    if (iFreq >= aiRealFrequencyHR[n] && iFreq < aiRealFrequencyHR[n - 1])
                    {
                        bytFreq = n;
                        break;
                    }
                }
            }
            return bytFreq;
        }

        /// <summary>
        /// Send focus and frequency values to the TX emitter
        /// </summary>
        /// <param name="bytFreq">TX Frequency</param>
        /// <param name="bytFocus">Focus depth</param>
        /// <param name="iSteering">Angle of beam forming (linear array only)</param>
        /// <returns>Boolean if SetFrequencyAndFocus passed</returns>
        public static bool SetFrequencyAndFocus(byte bytFreq, byte bytFocus, Int32 iSteering)
        {
            bool bRet = false;
            float fltFocus = (float)(myProbe.aiFocus[bytFocus]) * 0.001f;
            int iSelectedFreq = myProbe.aiTxFreq[bytFreq];
            int iAdjustFrequency;
            byte bytRxFreq = bytFreq;
            byte bytRxFreqOne = 0;
            if (bFpgaSAHnic == false || (bFpgaSAHnic == true && bDualFrameEnable == false))
            {
                bytRxFreqOne = bytRxFreq;
                if (myProbe.bytRxHighFrequency == TxLowFreq)
                {
                    iAdjustFrequency = iTxFreqLow;
                }
                else if (myProbe.bytRxHighFrequency == TxHighFreq)
                {
                    iAdjustFrequency = iTxFreqHigh;
                }
                else
                {
                    iAdjustFrequency = iTxFreqVeryHigh;
                }
                if ((bFpgaSAHnic == true) && (bHarmonicOnly))
                {
                    iSelectedFreq = iRealFrequencyBH;
                    bytRxFreq = 0;
                }
            }
            else
            {
                iAdjustFrequency = iRealFrequencyBH;
                bytRxFreqOne = 0;
            }
            //First set TX frequency
            bRet = SetTxFrequency(iSelectedFreq, iAdjustFrequency);

            if (bFpgaSAHnic == true)
            {
                if (bHarmonicOnly)
                {
                    bRet = SetPulserSelect(TxPulserSelectAddrBH, TxPulserCFMH);
                }
                else
                {
                    bRet = SetPulserSelect(TxPulserSelectAddrBH, TxPulserB);
                }
                if (bRet)
                {
                    bRet = SetPulserSelect(TxPulserSelectOneAddrBH, TxPulserCFMH);
                }
                if (bRet)
                {
                    if (bHarmonicOnly)
                    {
                        bRet = SetRxBpfSel(bytRxFreq, RxBpfCoefSelAddr);// select harmonic that depends to pulse frequency
                    }
                    else
                    {
                        bRet = SetRxBpfSel((byte)myProbe.aiIndexRxBPF[bytRxFreq], RxBpfCoefSelAddr);// select harmonic that depends to pulse frequency
                    }
                }
                if (bRet)
                {
                    bRet = SetRxBpfSel(bytRxFreqOne, RxBpfCoefSelOneAddr);// select harmonic that depends to pulse frequency
                }
            }
            else if (bRet)
            {
                bRet = SetRxBpfCoef((byte)myProbe.aiIndexRxBPF[bytRxFreq]);// select harmonic that depends to pulse frequency
            }
            //Set Focus
            if (bRet)
            {
                bRet = FocusingApertureClass.CalcRxFocusApertureGain(myProbe, bytRxFreq, bytRxFreqOne, bFpgaSAHnic);
            }
            //Calculate focusing 
            if (bRet)
            {
                bRet = FocusingApertureClass.CalcTxFocusDelay(myProbe, fltFocus, iSelectedFreq, iAdjustFrequency, (float)((double)iSteering * (PI / 180f)), bFpgaSAHnic);
            }
            if (bRet)
            {
                bRet = FocusingApertureClass.CalcRxFocusDelayOffset(myProbe, (float)((double)iSteering * (PI / 180f)), bFpgaSAHnic);
            }
            if (bRet)
            {
                if (bFpgaSAHnic == true && bHarmonicOnly)
                {
                    bRet = SetBurstLength((byte)myProbe.iTxCfmBurstLength);
                }
                else
                {
                    //Set TX pulses number (length of burst)
                    bRet = SetBurstLength((byte)myProbe.iTxBurstLength);
                }
            }
            if (bRet)
            {
                bRet = SetCfmBurstLength((byte)myProbe.iTxCfmBurstLength);
            }
            //return success
            return bRet;
        }

        /// <summary>
        /// Set the number of pulses in burst for the selected frequency
        /// </summary>
        /// <param name="bytLength">Lenght of burst</param>
        /// <returns>Boolean if SetBurstLength passed</returns>
        internal static bool SetBurstLength(byte bytLength)
        {
            byte[] abytDataStage = new byte[] { (byte)(bytLength & 0xF) };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, TxBurstLengthAddr, 0x0, (ushort)abytDataStage.Length);
        }

        internal static bool SetCfmBurstLength(byte bytLengthCfm)
        {
            byte[] abytDataStage = new byte[] { (byte)(bytLengthCfm & 0xF) };
            bool bRet = false;
            if (!bFpgaSAHnic)
            {
                bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, TxBurstLengthOneAddr, 0x0, (ushort)abytDataStage.Length);
            }
            else
            {
                bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, TxBurstLengthOneAddrBH, 0x0, (ushort)abytDataStage.Length);
            }
            return bRet;
        }

        /// <summary>
        /// Transmit one USB command to select the pulser
        /// </summary>
        /// <param name="usPulserAddr">Address of pulser selection</param>
        /// <param name="bytPulses">Pulser to select</param>
        /// <returns>Boolean if SetPulserSelect passed</returns>
        internal static bool SetPulserSelect(ushort usPulserAddr, byte bytPulses)
        {
            byte[] abytDataStage = new byte[] { (byte)(bytPulses & 0xF) };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, usPulserAddr, 0x0, (ushort)abytDataStage.Length);
        }
        #endregion

        #region "High Voltage"
        /// <summary>
        /// Start the emitter high voltage
        /// </summary>
        /// <returns>Boolean if EnableHighVoltage passed</returns>
        public static bool EnableHighVoltage()
        {
            byte[] abytDataStage = new byte[] { StartHighVoltage };
            bool bRet = false;

            //Always enable these values to drive Rx Burst and adjust CFM peak voltage
            //Though emitter high volt is optional
            bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, HvDsMod0EnAddr, 0x0, (ushort)abytDataStage.Length);
            if (bRet)
                bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, HvDsMod1EnAddr, 0x0, (ushort)abytDataStage.Length);

            return bRet;
        }

        /// <summary>
        /// Stop the emitter high voltage
        /// </summary>
        /// <returns>Boolean if DisableHighVoltage passed</returns>
        public static bool DisableHighVoltage()
        {
            byte[] abytDataStage = new byte[] { StopHighVoltage };
            bool bRet = false;
            bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, HvDsMod0EnAddr, 0x0, (ushort)abytDataStage.Length);
            if (bRet)
                bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, HvDsMod1EnAddr, 0x0, (ushort)abytDataStage.Length);

            return bRet;
        }

        /// <summary>
        /// Send voltage value to the emitter HIGH VOLTAGE
        /// </summary>
        /// <param name="bytHighVolt">High volt</param>
        /// <param name="bytHighVoltCfm">CFM high volt</param>
        /// <returns>Boolean if SetHighVoltage passed</returns>
        internal static bool SetHighVoltage(byte bytHighVolt, byte bytHighVoltCfm)
        {
            byte[] abytDataStage = new byte[] { (byte)(bytHighVolt & 0xFF) };
            bool bRet = false;

            //Send high volt
            bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, HvDsMod0DataAddr, 0x0, (ushort)abytDataStage.Length);
            if (bRet)
            {
                //Send CFM high volt
                abytDataStage[0] = (byte)(bytHighVoltCfm & 0xFF);

                bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, HvDsMod1DataAddr, 0x0, (ushort)abytDataStage.Length);
            }

            return bRet;
        }

        /// <summary>
        /// Send voltage value to the emitter HIGH VOLTAGE
        /// </summary>
        /// <param name="bytHighVolt">High volt</param>
        /// <param name="bytHighVoltCfm">CFM high volt</param>
        /// <returns>Boolean if SendHighVoltage passed</returns>
        public static bool SendHighVoltage(byte bytHighVolt, byte bytHighVoltCfm)
        {
            if (myProbe != null)
            {
                if (bytHighVolt > myProbe.iHighVoltage)
                    bytHighVolt = (byte)myProbe.iHighVoltage;
                if (bytHighVoltCfm > bytHighVolt)
                    bytHighVoltCfm = bytHighVolt;

                return SetHighVoltage((byte)((float)bytHighVolt * 255 / 100), (byte)((float)bytHighVoltCfm * 255 / 100));
            }
            return false;
        }

        /// <summary>
        /// High voltage of the probe in use: sent when it is opened, and the most SendHighVoltage sends
        /// </summary>
        /// <returns>High volt</returns>
        public int GetHighVoltage()
        {
            return myProbe != null ? myProbe.iHighVoltage : 0;
        }

        /// <summary>
        /// CFM high voltage sent when the probe in use is opened
        /// </summary>
        /// <returns>CFM high volt</returns>
        public int GetHighVoltageCfm()
        {
            return myProbe != null ? myProbe.iHighVoltageCfm : 0;
        }

        #endregion

        #region "Dynamic"

        /// <summary>
        /// Send the lower band (-38.4 dB to +32.17 dB) and Upper band (-96.33 dB to -38.47 dB)
        /// </summary>
        /// <param name="bytDyn0">-38.4 dB to +32.17 dB</param>
        /// <param name="bytDyn1">-96.33 dB to -38.47 dB</param>
        /// <param name="bframe1">Dual frame option only for Arc-HNic</param>
        /// <returns>Boolean if SetDynamic passed</returns>
        private static bool SetDynamic(byte bytDyn0, byte bytDyn1, bool bframe1)
        {
            bool bRetFirst = false;
            bool bRetSecond = false;
            byte[] abytDataStage = new byte[] { (byte)(bytDyn0 & 0xFF) };

            if (bframe1 == false)
            {
                bRetFirst = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, RxLog0CstAddr, 0x0, (ushort)abytDataStage.Length);
            }
            else
            {
                bRetFirst = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, RxLog0CstOneAddr, 0x0, (ushort)abytDataStage.Length);
            }

            abytDataStage[0] = (byte)(bytDyn1 & 0xFF);
            if (bframe1 == false)
            {
                bRetSecond = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, RxLog1CstAddr, 0x0, (ushort)abytDataStage.Length);
            }
            else
            {
                bRetSecond = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, RxLog1CstOneAddr, 0x0, (ushort)abytDataStage.Length);
            }

            return bRetFirst & bRetSecond;
        }

        /// <summary>
        /// Send the dynamic range in FPGA
        /// </summary>
        /// <param name="fltAtt">Attenuation of attennuator in dB</param>
        /// <param name="bytDynamic">Dynamic range in dB</param>
        /// <returns>Boolean if SendDynamic passed</returns>
        internal static bool SendDynamic(float fltAtt, byte bytDynamic)
        {            
            byte bytValue = 0;
            byte bytValue2 = 0;
            double y;
            y = 32767.0 / Math.Pow(10.0, (double)(bytDynamic) / 20.0);
            bytValue = (byte)Math.Round(2560.0 / bytDynamic); //2560 = 32 * 80Hz
            bytValue2 = (byte)Math.Round(1280.0 * Math.Log10(y + 1.0) / bytDynamic); //1280 = 16 * 80Hz
            return SetDynamic(bytValue, bytValue2, false);
        }
        /// <summary>
        /// Send the dynamic range in FPGA
        /// </summary>
        /// <param name="bytDynamic">Dynamic range in dB</param>
        /// <returns>Boolean if SendDynamic passed</returns>
        public static bool SendDynamic(byte bytDynamic)
        {
            byte bytValue = 0;
            byte bytValue2 = 0;
            double y;
            y = 32767.0 / Math.Pow(10.0, (double)(bytDynamic) / 20.0);
            bytValue = (byte)Math.Round(2560.0 / bytDynamic); //2560 = 32 * 80Hz
            bytValue2 = (byte)Math.Round(1280.0 * Math.Log10(y + 1.0) / bytDynamic); //1280 = 16 * 80Hz
            return SetDynamic(bytValue, bytValue2, false);
        }

        /// <summary>
        /// Send the 2nd frame dynamic range in FPGA (Arc-HNIC)
        /// </summary>
        /// <param name="bytDynamic">Dynamic range in dB</param>
        /// <returns>Boolean if bSendDynamicSecondFrame passed</returns>
        public static bool SendDynamicSecondFrame(byte bytDynamic)
        {            
            byte bytValue = 0;
            byte bytValue2 = 0;
            double y;
            y = 32767.0 / Math.Pow(10.0, (double)(bytDynamic) / 20.0);
            bytValue = (byte)Math.Round(2560.0 / bytDynamic); //2560 = 32 * 80Hz
            bytValue2 = (byte)Math.Round(1280.0 * Math.Log10(y + 1.0) / bytDynamic); //1280 = 16 * 80Hz
            return SetDynamic(bytValue, bytValue2, true);
        }
        #endregion

        #region "Rx"

        /// <summary>
        /// Send RX freqeuency in all modes B, RF, CFM
        /// </summary>
        /// <param name="bytRxFreq">Value of RX frequeny</param>
        /// <returns>Boolean if SetRxFrequency passed</returns>
        internal static bool SetRxFrequency(byte bytRxFreq)
        {
            //Matching Tx frequency of 0 (2.5MHz), 1 (5.0MHz), 3 (10.0MHz)
            //take the 0 and 1 as it is.
            byte[] abytDataStage = new byte[] { (byte)(bytRxFreq & 0x3) };
            bool bRet = false;

            if (!bFpgaSAHnic)
                bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, TxFreqHighAddr, 0x0, (ushort)abytDataStage.Length);
            else
            {
                bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, TxFreqHighAddrBH, 0x0, (ushort)abytDataStage.Length);//Rx Frequency
                if (bRet)
                {
                    //Rx frequency. Not used in both fimrware version
                    bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, TxFreqHighOneAddrBH, 0x0, (ushort)abytDataStage.Length);
                }
            }
            return bRet;
        }

        // --------------------------------------------------
        // Rx frequency depends to probe and must be changed when using CFM
        // --------------------------------------------------

        /// <summary>
        /// Send the Bpf coefficient group
        /// </summary>
        /// <param name="bytGroup">Coefficient group to select</param>
        /// <returns>Boolean if SetRxBpfCoef passed</returns>
        internal static bool SetRxBpfCoef(byte bytGroup)
        {
            byte[] abytDataStage = new byte[] { (byte)(bytGroup & 0x3) };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, RxBpfCoefSelAddr, 0x0, (ushort)abytDataStage.Length);
        }

        internal static bool SetRxBpfSel(byte bytGroup, ushort addr)
        {
            byte[] abytDataStage = new byte[16];
            byte bytVal = (byte)(bytGroup * 16);
            for (int i = 0; i < 16; i++)
            {
                abytDataStage[i] = (byte)(bytVal & 0xFF);
                bytVal++;
            }
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, addr, 0x0, (ushort)abytDataStage.Length);
        }

        //-------------------------------------------------------
        // TGC 
        //-------------------------------------------------------
        internal static bool SetRxTgcGain(sbyte bytGain)
        {
            byte[] abytDataStage = new byte[] { (byte)(bytGain & 0xFF) };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, RxTgcd0StartAddr, 0x0, (ushort)abytDataStage.Length);
        }

        internal static bool SetRxSecondTgcGain(sbyte bytGain)
        {
            byte[] abytDataStage = new byte[] { (byte)(bytGain & 0xFF) };
            return UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, RxTgcd0StartOneAddr, 0x0, (ushort)abytDataStage.Length);
        }

        /// <summary>
        /// Send the TGC gain in B, RF, CFM modes
        /// </summary>
        /// <param name="sbytGain">Value of TGC gain</param>
        /// <returns>Boolean if Send gain passed</returns>
        public static bool SendRxTgcGain(sbyte sbytGain)
        {
            return SetRxTgcGain(sbytGain);
        }

        /// <summary>
        /// Send the TGC gain in B, RF, CFM modes for the second frame
        /// </summary>
        /// <param name="sbytGain">Value of TGC gain</param>
        /// <returns>Boolean if Send gain passed</returns>
        public static bool SendRxTgcGainSecondFrame(sbyte sbytGain)
        {
            return SetRxSecondTgcGain(sbytGain);
        }

        /// <summary>
        /// Send the increment used to calculate the TGC gain in a function of the range index
        /// </summary>
        /// <param name="sbytSlope">Value of increment</param>
        /// <param name="bytNum">TGC step</param>
        /// <returns>Boolean if SendRxTgcInc passed</returns>
        public static bool SendRxTgcInc(sbyte sbytSlope, byte bytNum)
        {
            return SetRxTgcInc(sbytSlope, bytNum);
        }

        /// <summary>
        /// Send the increment used to calculate the TGC gain in a function of the range index
        /// </summary>
        /// <param name="sbytSlope">Value of increment</param>
        /// <param name="bytNum">TGC/LOG amplifier</param>
        /// <returns>Boolean if SetRxTgcInc passed</returns>
        internal static bool SetRxTgcInc(sbyte sbytSlope, byte bytNum)
        {
            byte[] abytDataStage = new byte[] { (byte)(((byte)sbytSlope) & 0xFF) };
            bool bRet = false;
            if (bytNum >= RxTgcIncAddr.Length)
            {
                bRet = false;
            }
            else if (!bFpgaSAHnic)
            {
                bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, RxTgcIncAddr[bytNum], 0x0, (ushort)abytDataStage.Length);
            }
            else
            {
                bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, RxTgcIncAddrBH[bytNum], 0x0, (ushort)(abytDataStage.Length));
                bRet &= UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, RxTgcIncOneAddr[bytNum], 0x0, (ushort)(abytDataStage.Length));
            }
            return bRet;
        }

        //-------------------------------------------------------
        // Intervall step in usec for TGC design
        //-------------------------------------------------------
        /// <summary>
        /// Send the increment step for TGC
        /// </summary>
        /// <param name="bytStep">Value of step</param>
        /// <returns>Boolean if SetRxIntStep passed</returns>
        internal static bool SetRxIntStep(byte bytStep)
        {
            byte[] abytDataStage = new byte[] { (byte)(bytStep & 0xFF) };
            bool bRet = false;
            // Sampling not used in CATP
            bRet = UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, RxSamplerIncAddr, 0x0, (ushort)abytDataStage.Length);
            // Sampling
            if (bFpgaSAHnic)
            {
                bRet &= UsbAccessApi.DoControlWriteTransfer(FPGAHW, abytDataStage, RxSamplerIncOneAddr, 0x0, (ushort)abytDataStage.Length);
            }
            return bRet;
        }

        /// <summary>
        /// Initialize the TGC in B mode associated to digital gain -100dB (TGC1 =-50dB and TGC2 =-50dB)
        /// </summary>
        private void InitializeTgcGains()
        {
            SetRxTgcInc(0, 0);
            SetRxTgcInc(0, 1);
            SetRxTgcInc(0, 2);
            SetRxTgcInc(0, 3);
            SetRxTgcInc(0, 4);
            SetRxTgcInc(0, 5);
            SetRxTgcInc(0, 6);
            SetRxTgcInc(0, 7);
            SetRxTgcInc(0, 8);
        }
        #endregion

        #region "AFE"

        /// <summary>
        /// Initialize the AFE with three parameters external of FPGA
        /// </summary>
        /// <param name="bytFilterBW">Filter Band Width</param>
        /// <param name="bytVcaLowNoise">Input noise</param>
        /// <param name="HighPassFilter">Roll-off frequency</param>
        /// <returns>Boolean if Initialize AFE passed</returns>
        internal static bool InitAFE(byte bytFilterBW, byte bytVcaLowNoise, byte HighPassFilter)
        {
            byte[] abytDataStage = new byte[3];
            bool bRet = false;

            abytDataStage[0] = 0x00;
            abytDataStage[1] = 0x00;
            abytDataStage[2] = 0x00;
            bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
            if (bRet)
            {
                abytDataStage[0] = (byte)((bytFilterBW << 2) & (0x0C));//Filter bandwitch
                abytDataStage[1] = (byte)((bytVcaLowNoise) << 2 & 0x04);//Input noise
                abytDataStage[2] = 0x07;//Standby control
                bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
            }
            else
                return bRet;
            if (bRet)
            {//Roll-Off frequency of the LPF
                abytDataStage[0] = (byte)((HighPassFilter) & (0x1f));
                abytDataStage[1] = 0x00;
                abytDataStage[2] = 0x15;
                bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
            }
            else
                return bRet;
            if (bRet)
            {
                abytDataStage[0] = (byte)((HighPassFilter) & (0x1f));
                abytDataStage[1] = 0x00;
                abytDataStage[2] = 0x21;
                bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
            }
            else
                return bRet;

            return bRet;
        }
        /// <summary>
        /// Stand by of AFE
        /// </summary>
        /// <param name="stby">Stby</param>
        /// <returns>Boolean if StandbyAFE passed</returns>
        internal static bool StandbyAFE(byte stby)
        {
            byte[] abytDataStage = new byte[3];
            // Standby control
            abytDataStage[0] = (byte)(0x00);
            abytDataStage[1] = (byte)((stby) & (0x04));
            abytDataStage[2] = 0x01;
            return UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
        }
        /// <summary>
        /// Power down AFE
        /// </summary>
        /// <param name="Down">Power down or Power up</param>
        /// <returns>Boolean if PowerDownAFE passed</returns>
        internal static bool PowerDownAFE(bool Down)
        {
            byte[] abytDataStage = new byte[3];
            bool bRet = false;
            //Analog TGC	
            if (!bFpgaBrdHR)
            {
                // Standby control
                if (Down)
                {
                    abytDataStage[0] = (byte)(0xFC);
                    abytDataStage[1] = (byte)(0x03);//Power down - VCA,AAF select,AFE(LNA/LPF/reference)Power down
                }
                else
                {
                    abytDataStage[0] = 0x00;
                    abytDataStage[1] = 0x00;
                }
                abytDataStage[2] = 0x01;//Standby control
                bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
            }
            //HR TGC
            else
            {
                if (Down)
                {
                    abytDataStage[0] = (byte)(0xF0);
                    abytDataStage[1] = (byte)(0xFF);
                    abytDataStage[2] = 0x18;// power down
                    bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
                    abytDataStage[2] = 0x24;// power down
                    bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
                    abytDataStage[2] = 0x30;// power down
                    bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
                    abytDataStage[2] = 0x3C;
                    bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
                    ushort iData = (ushort)((myProbe.bytInputImpedance << 3 & 0x38) | 0x0002);
                    abytDataStage[0] = (byte)(iData & 0xFF);//Input Impedace & Pre-amp power down
                    abytDataStage[1] = (byte)((iData & 0xFF00) >> 8);
                    abytDataStage[2] = 0xC6;
                    bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);

                }
                else
                {
                    abytDataStage[0] = (byte)(0x00);
                    abytDataStage[1] = (byte)(0x00);
                    abytDataStage[2] = 0x18;// power down
                    bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
                    abytDataStage[2] = 0x24;// power down
                    bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
                    abytDataStage[2] = 0x30;// power down
                    bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
                    abytDataStage[2] = 0x3C;
                    bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
                    abytDataStage[2] = 0xCF;
                    bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
                    ushort iData = (ushort)(myProbe.bytInputImpedance << 3 & 0x38);
                    abytDataStage[0] = (byte)(iData & 0xFF);//Input Impedace & Pre-amp power down
                    abytDataStage[1] = (byte)((iData & 0xFF00) >> 8);
                    abytDataStage[2] = 0xC6;
                    bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);

                }
            }
            return bRet;
        }
        #region "TGC analogique"
        /// <summary>
        /// Calculate the hold gain time in micro second with the parameter sent to the FPGA relative to TGC
        /// </summary>
        /// <param name="bytStartIndex"></param>
        /// <param name="bytStopIndex"></param>
        /// <param name="bytStartGain"></param>
        /// <param name="bytGainSlope"></param>
        /// <param name="LinesAcq">Lines number acquired</param>
        /// <param name="bCfm">bytGainMode</param>
        /// <returns>Boolean if Calculate hold gain time passed</returns>
        internal static byte CalculateHoldGainTime(byte bytStartIndex,
                                                    byte bytStopIndex,
                                                    byte bytStartGain,
                                                    byte bytGainSlope,
                                                    uint LinesAcq,
                                                    bool bCfm
                                                    )
        {
            Int32 iSeqPrfLocal;

            if (!bCfm)
            {
                iSeqPrfLocal = CalculateSeqPrf(shCurrentFrameRate, LinesAcq);
            }
            else
            {
                iSeqPrfLocal = iSeqPrfCfm;
            }
            //PRF
            double dPRF = (60000000) / (256 * (iSeqPrfLocal + 1));
            //Calculate sample totals
            double dTgcSteps = (bytStopIndex - bytStartIndex) + 1;
            double dTotalSamples = dTgcSteps * bytGainSlope * 16;
            double dTime1 = dTotalSamples / 60000000;
            double dHoldByte = (bytStopIndex - bytStartIndex) * 2;//Hold time between 2 TGC steps
            double dTime2 = dHoldByte / 60000000;
            double bytHoldByte = (((1 / dPRF) - 0.000005 - dTime1 - dTime2) / 33) * (60000000) / 2;
            if (bytHoldByte > 255)
                bytHoldByte = 255;

            //Return value to the caller
            return (byte)bytHoldByte;
        }

        /// <summary>
        /// Send TGC analog parameters to the FPGA
        /// </summary>
        /// <param name="bytStartIndex"></param>
        /// <param name="bytStopIndex"></param>
        /// <param name="bytStartGain"></param>
        /// <param name="bytGainSlope"></param>
        /// <param name="LinesAcq"></param>
        /// <param name="bCfm"></param>
        /// <returns>Boolean if SendAnalogTGC passed</returns>
        internal static bool SendAnalogTGC(byte bytStartIndex,
                                            byte bytStopIndex,
                                            byte bytStartGain,
                                            byte bytGainSlope,
                                            UInt32 LinesAcq,
                                            bool bCfm)
        {
            byte[] abytDataStage = new byte[3];
            bool bRet = false;
            //Create valid input parameters, we already know that bytStartIndex and bytStopIndex are valid

            //Analog TGC setting		
            abytDataStage[0] = 0x04;
            abytDataStage[1] = 0x00;
            abytDataStage[2] = 0x00;
            bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
            if (bRet)
            {
                abytDataStage[0] = (byte)(bytStartIndex & 0xFF);//Start index
                abytDataStage[1] = 0x00;
                abytDataStage[2] = 0x95;
                bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
            }
            else
                return bRet;
            if (bRet)
            {
                abytDataStage[0] = (byte)(bytStopIndex & 0xFF);//Stop index
                abytDataStage[1] = 0x00;
                abytDataStage[2] = 0x96;
                bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
            }
            else
                return bRet;
            if (bRet)
            {
                abytDataStage[0] = (byte)((bytStartGain) & (0x3f));//Start gain
                abytDataStage[1] = 0x00;
                abytDataStage[2] = 0x97;
                bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
            }
            else
                return bRet;
            if (bRet)
            {
                byte bytHoldByte = CalculateHoldGainTime(bytStartIndex, bytStopIndex, bytStartGain, bytGainSlope, LinesAcq, bCfm);
                abytDataStage[0] = (byte)(bytHoldByte & 0xFF);
                abytDataStage[1] = 0x00;
                abytDataStage[2] = 0x98;
                bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
            }
            else
                return bRet;
            if (bRet)
            {
                abytDataStage[0] = 0x10;
                abytDataStage[1] = 0x00;
                abytDataStage[2] = 0x99;
                bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
            }
            else
                return bRet;
            if (bRet)
            {
                abytDataStage[0] = (byte)(bytGainSlope & 0xFF);
                abytDataStage[1] = 0x00;
                abytDataStage[2] = 0x9B;
                bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
            }
            else
                return bRet;
            if (bRet)
            {
                abytDataStage[0] = 0x00;
                abytDataStage[1] = 0x00;
                abytDataStage[2] = 0x00;
                bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
            }
            else
                return bRet;
            return bRet;
        }
        #endregion

        /// <summary>
        /// Write in AFE register to configuration
        /// </summary>
        /// <param name="bytData0">AFE byte 0</param>
        /// <param name="bytData1">AFE byte 1</param>
        /// <param name="bytAddr">AFE address</param>
        /// <returns>Boolean if WriteAFE passed</returns>
        internal static bool WriteAFE_HR(byte bytData0, byte bytData1, byte bytAddr)
        {
            byte[] abytDataStage = new byte[3];
            abytDataStage[0] = bytData0;
            abytDataStage[1] = bytData1;
            abytDataStage[2] = bytAddr;
            return UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
        }

        /// <summary>
        /// Send the start gain for HR TGC
        /// </summary>
        /// <param name="bytStart">Start index</param>
        /// <returns>Boolean if StartGain passed</returns>
        private static bool SetTgcaStart(byte bytStart)
        {
            byte[] abytDataStage = new byte[] { (byte)(bytStart & 0xFF) };
            return UsbAccessApi.DoControlWriteTransfer(0xD8, abytDataStage, RxTgcaStartAddr, 0x0, 1);
        }

        /// <summary>
        /// Send the end gain for HR TGC
        /// </summary>
        /// <param name="bytEnd">End index</param>
        /// <returns>Boolean if EndGain passed</returns>
        private static bool SetTgcaEnd(byte bytEnd)
        {
            byte[] abytDataStage = new byte[] { (byte)(bytEnd & 0xFF) };
            return UsbAccessApi.DoControlWriteTransfer(0xD8, abytDataStage, RxTgcaEndAddr, 0x0, 1);
        }

        /// <summary>
        /// Send the Slope Gain for HR TGC
        /// </summary>
        /// <param name="bytInc">Slope index</param>
        /// <returns>Boolean if Slope passed</returns>
        private static bool SetTgcaInc(byte bytInc)
        {
            byte[] abytDataStage = new byte[] { (byte)(bytInc & 0xFF) };
            return UsbAccessApi.DoControlWriteTransfer(0xD8, abytDataStage, RxTgcaIncAddr, 0x0, 1);
        }

        /// <summary>
        /// Send parameter for HR TGC
        /// </summary>
        /// <param name="bytStart">Start index</param>
        /// <param name="bytEnd">End index</param>
        /// <param name="bytInc">Slope gain value</param>
        internal static void SetTgca(byte bytStart, byte bytEnd, byte bytInc)
        {
            SetTgcaStart(bytStart);
            SetTgcaEnd(bytEnd);
            SetTgcaInc(bytInc);
        }
        /// <summary>
        /// Initialize the AFE with five parameters external of FPGA : HR probe
        /// </summary>
        /// <param name="bytGainLNA">Gain of LNA</param>
        /// <param name="bytGainPGA">Gain of PGA</param>
        /// <param name="bytFilterBW">Filter Band Width</param>
        /// <param name="bytInputImpedance">Input impedance</param>
        /// <param name="usLowNoise">Input noise</param>
        /// <param name="bytHighPassFilter">Roll-off frequency</param>
        /// <returns>Boolean if Init AFE passed</returns>
        public static bool InitAFE_HR(byte bytGainLNA, byte bytGainPGA,
                                    byte bytFilterBW, byte bytInputImpedance,
                                    ushort usLowNoise, byte bytHighPassFilter)
        {
            bool bRet = false;
            byte[] abytDataStage = new byte[3];
            //Analog preamplifier gain,Filter band width, low noise,Enable _Adaptive Band Width
            ushort iData = (ushort)(0x4000 |
                                ((ushort)((bytGainLNA << 1) & (0x0006)) |
                                ((ushort)((bytGainPGA << 12) & (0x3000)) |
                                ((ushort)((bytFilterBW << 9) & (0x0e00)) |
                                (usLowNoise & (0x1E1))))));

            abytDataStage[0] = (byte)(iData & 0xFF);
            abytDataStage[1] = (byte)((iData & 0xFF00) >> 8);
            abytDataStage[2] = 0xC5;
            bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
            if (bRet)
            {//Input Impedace & Pre-amp power down
                ushort usData = (ushort)((bytInputImpedance << 3) & 0x0038);
                abytDataStage[0] = (byte)(usData & 0xFF);
                abytDataStage[1] = (byte)((usData & 0xFF00) >> 8);
                abytDataStage[2] = 0xC6;
                bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
            }
            else
                return bRet;
            if (bRet)
            {//LPF output & Undocumented
                ushort usData = (ushort)(bytHighPassFilter & 0x1f);
                abytDataStage[0] = (byte)(usData & 0xFF);
                abytDataStage[1] = (byte)((usData & 0xFF00) >> 8);
                abytDataStage[2] = 0x15;
                bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
                if (bRet)
                {//LPF output & Undocumented                
                    abytDataStage[2] = 0x21;
                    bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
                }
                else
                    return bRet;
                if (bRet)
                {//LPF output & Undocumented
                    abytDataStage[2] = 0x2D;
                    bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
                }
                else
                    return bRet;
                if (bRet)
                {//LPF output & Undocumented
                    abytDataStage[2] = 0x39;
                    bRet = UsbAccessApi.DoControlWriteTransfer(0xDB, abytDataStage, 0x0000, 0x0, (ushort)abytDataStage.Length);
                }
                else
                    return bRet;
            }
            else
                return bRet;

            return bRet;
        }
        #endregion

        #region "Hardware controls"

        // Call to timer method to scan for hardware button being pressed
        /// <summary>
        /// Enable watching the hardware key
        /// </summary>
        public void EnableHardButton()
        {
            if (bHWbutIsEnabled != true)
            {
                bytPrevHWbut = 1;
                timerHWbutton = new Timer();
                timerHWbutton.Tick += new EventHandler(WatchHardButton);
                timerHWbutton.Interval = 100;
                timerHWbutton.Enabled = true;
                timerHWbutton.Start();
                bHWbutIsEnabled = true;
            }
        }

        /// <summary>
        /// Disable watching the hardware key
        /// </summary>
        public void DisableHardButton()
        {
            bHWbutIsEnabled = false;
            if (timerHWbutton != null)
            {
                timerHWbutton.Tick -= new System.EventHandler(WatchHardButton);
                timerHWbutton.Stop();
                timerHWbutton.Dispose();
            }
        }

        /// <summary>
        /// Read hardware press button in FPGA
        /// </summary>
        /// <param name="abytDataStage">Value read</param>
        /// <returns>Boolean if Read hardware press button passed</returns>
        internal static bool DoReadHardwareButton(ref byte[] abytDataStage)
        {
            bool bRet = UsbAccessApi.DoControlReadTransfer(0xDA, ref abytDataStage, 0x0000, 0x0, 1);
            abytDataStage[0] = (byte)(abytDataStage[0] & 0x1);
            return bRet;
        }

        /// <summary>
        /// Read hardware press button in FPGA
        /// </summary>
        /// <returns>Byte read in FPGA, 1 (released) when the read fails (the probe is gone)</returns>
        public static byte ReadHardButton()
        {
            byte[] abytDataStage = new byte[1];
            if (!DoReadHardwareButton(ref abytDataStage))
                return 1;
            return abytDataStage[0];
        }

        /// <summary>
        /// Verify the switch in the transducer and send event signals depending the state
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Type of event arguments</param>
        private void WatchHardButton(object sender, EventArgs e)
        {
            byte[] abytDataStage = new byte[1];
            byte bytHWbut = DoReadHardwareButton(ref abytDataStage) ? abytDataStage[0] : (byte)1;
            if (bytPrevHWbut == 0 && bytHWbut == 1)
            {
                if (HWButtonTickReleased != null)
                {
                    bytPrevHWbut = bytHWbut;
                    HWButtonTickReleased(this, eventHWButtonReleased);
                }
            }
            if (bytPrevHWbut == 1 && bytHWbut == 0)
            {
                if (HWButtonTickPressed != null)
                {
                    bytPrevHWbut = bytHWbut;
                    HWButtonTickPressed(this, eventHWButtonPressed);
                }
            }
            bytPrevHWbut = bytHWbut;
        }
        #endregion

        #region "CFM parameters"
        /// <summary>
        /// Array of parameters
        /// </summary>
        internal static structCFMparameters stCFMparams = new structCFMparameters(0, 0);

        /// <summary>
        /// Set CFM parameters to reset from MainMenu when Run/Stop button is pressed
        /// </summary>
        /// <param name="inILASet">0~4</param>
        /// <param name="inoneSideMedianLengthSet">0~8</param>
        /// <param name="inWall_FilterSelectionSet">0~2</param>
        /// <param name="inBP_FilterSelectionSet">0~3 Linear, 4~5 Convex</param>
        /// <param name="inBPGainSet">-100~100</param>
        /// <param name="inSensSet">0~10000000</param>
        /// <param name="inGainSet">1~10</param>
        /// <param name="inrangeGainCompensationSet">-0.01~0.01</param>
        /// <param name="invertOffsetSet">-512~512</param>
        /// <returns>Boolean if Set parameters passed</returns>
        public bool SetCfmParameters(ref ushort inILASet,
                                    ref ushort inoneSideMedianLengthSet,
                                    ref ushort inWall_FilterSelectionSet,
                                    ref ushort inBP_FilterSelectionSet,
                                    ref int inBPGainSet,
                                    ref uint inSensSet,
                                    ref byte inGainSet,
                                    ref double inrangeGainCompensationSet,
                                    ref short invertOffsetSet)
        {

            bool bRet = ValidateCfmParameters(ref inILASet,
                                            ref inoneSideMedianLengthSet,
                                            ref inWall_FilterSelectionSet,
                                            ref inBP_FilterSelectionSet,
                                            ref inBPGainSet,
                                            ref inSensSet,
                                            ref inGainSet,
                                            ref inrangeGainCompensationSet,
                                            ref invertOffsetSet);

            stCFMparams.inILASet = inILASet;
            stCFMparams.inoneSideMedianLengthSet = inoneSideMedianLengthSet;
            stCFMparams.inWall_FilterSelectionSet = inWall_FilterSelectionSet;
            stCFMparams.inBP_FilterSelectionSet = inBP_FilterSelectionSet;
            stCFMparams.inBPGainSet = inBPGainSet;
            stCFMparams.inSensSet = inSensSet;
            stCFMparams.inGainSet = inGainSet;
            stCFMparams.inrangeGainCompensationSet = inrangeGainCompensationSet;
            stCFMparams.invertOffsetSet = invertOffsetSet;

            return bRet;
        }

        /// <summary>
        /// Sending CFM parameters from MainMenu
        /// </summary>
        /// <param name="inILASet">0~4</param>
        /// <param name="inoneSideMedianLengthSet">0~8</param>
        /// <param name="inWall_FilterSelectionSet">0~2</param>
        /// <param name="inBP_FilterSelectionSet">0~3 Linear, 4~5 Convex</param>
        /// <param name="inBPGainSet">-100~100</param>
        /// <param name="inSensSet">0~10000000</param>
        /// <param name="inGainSet">1~10</param>
        /// <param name="inrangeGainCompensationSet">-0.01~0.01</param>
        /// <param name="invertOffsetSet">-512~512</param>
        public void GetCfmParameters(ref ushort inILASet,
                                    ref ushort inoneSideMedianLengthSet,
                                    ref ushort inWall_FilterSelectionSet,
                                    ref ushort inBP_FilterSelectionSet,
                                    ref int inBPGainSet,
                                    ref uint inSensSet,
                                    ref byte inGainSet,
                                    ref double inrangeGainCompensationSet,
                                    ref short invertOffsetSet)
        {
            inILASet = stCFMparams.inILASet;
            inoneSideMedianLengthSet = stCFMparams.inoneSideMedianLengthSet;
            inWall_FilterSelectionSet = stCFMparams.inWall_FilterSelectionSet;
            inBP_FilterSelectionSet = stCFMparams.inBP_FilterSelectionSet;
            inBPGainSet = stCFMparams.inBPGainSet;
            inSensSet = stCFMparams.inSensSet;
            inGainSet = stCFMparams.inGainSet;
            inrangeGainCompensationSet = stCFMparams.inrangeGainCompensationSet;
            invertOffsetSet = stCFMparams.invertOffsetSet;
        }

        /// <summary>
        /// Reset CFM parameters sent from MainMenu
        /// </summary>
        /// <param name="inILASet">0~4</param>
        /// <param name="inoneSideMedianLengthSet">0~8</param>
        /// <param name="inWall_FilterSelectionSet">0~2</param>
        /// <param name="inBP_FilterSelectionSet">0~3 Linear, 4~5 Convex</param>
        /// <param name="inBPGainSet">-100~100</param>
        /// <param name="inSensSet">0~10000000</param>
        /// <param name="inGainSet">1~10</param>
        /// <param name="inrangeGainCompensationSet">-0.01~0.01</param>
        /// <param name="invertOffsetSet">-512~512</param>
        public void ResetCfmParameters(ref ushort inILASet,
                                        ref ushort inoneSideMedianLengthSet,
                                        ref ushort inWall_FilterSelectionSet,
                                        ref ushort inBP_FilterSelectionSet,
                                        ref int inBPGainSet,
                                        ref uint inSensSet,
                                        ref byte inGainSet,
                                        ref double inrangeGainCompensationSet,
                                        ref short invertOffsetSet)
        {
            stCFMparams = new structCFMparameters((int)myProbe.eProbeArray, myProbe.iID);

            inILASet = stCFMparams.inILASet;
            inoneSideMedianLengthSet = stCFMparams.inoneSideMedianLengthSet;
            inWall_FilterSelectionSet = stCFMparams.inWall_FilterSelectionSet;
            inBP_FilterSelectionSet = stCFMparams.inBP_FilterSelectionSet;
            inBPGainSet = stCFMparams.inBPGainSet;
            inSensSet = stCFMparams.inSensSet;
            inGainSet = stCFMparams.inGainSet;
            inrangeGainCompensationSet = stCFMparams.inrangeGainCompensationSet;
            invertOffsetSet = stCFMparams.invertOffsetSet;
        }

        /// <summary>
        /// Load CFM parameters
        /// </summary>
        /// <returns>Boolean if LoadCfmParameters passed</returns>
        public static bool LoadCfmParameters()
        {
            structCFMparameters stCfmReadParams = new structCFMparameters(0, 0);
            int nStructSize = Marshal.SizeOf(stCfmReadParams);
            byte[] byteArray = new byte[nStructSize];
            byte[] abytDataStage = new byte[4];
            //Doing checksum verification with two complementary DWORD after the end of the array
            DoReadCfmEEPROBE(ref abytDataStage, (ushort)nStructSize, (ushort)abytDataStage.Length);
            int iSourceChecksum = BitConverter.ToInt32(abytDataStage, 0);
            DoReadCfmEEPROBE(ref abytDataStage, (ushort)(nStructSize + 4), (ushort)abytDataStage.Length);
            int iSourceChecksumComplement = BitConverter.ToInt32(abytDataStage, 0);
            if (iSourceChecksum != ~iSourceChecksumComplement)
            {//Error checksum complement
                return false;
            }

            //If success, deserialize the byte array
            DoReadCfmEEPROBE(ref byteArray, 0, (ushort)(nStructSize));
            int lSustractionSum = 0;
            for (int i = 0; i < byteArray.Length; i++)
            {
                lSustractionSum += byteArray[i];
            }
            stCfmReadParams = ByteArrayToStruct(byteArray);

            if (lSustractionSum == iSourceChecksum)
            {
                //Check if the parameters are valid
                ValidateCfmParameters(ref stCfmReadParams.inILASet,
                                        ref stCfmReadParams.inoneSideMedianLengthSet,
                                        ref stCfmReadParams.inWall_FilterSelectionSet,
                                        ref stCfmReadParams.inBP_FilterSelectionSet,
                                        ref stCfmReadParams.inBPGainSet,
                                        ref stCfmReadParams.inSensSet,
                                        ref stCfmReadParams.inGainSet,
                                        ref stCfmReadParams.inrangeGainCompensationSet,
                                        ref stCfmReadParams.invertOffsetSet);

                //Set value in structure
                stCFMparams.inILASet = stCfmReadParams.inILASet;
                stCFMparams.inoneSideMedianLengthSet = stCfmReadParams.inoneSideMedianLengthSet;
                stCFMparams.inWall_FilterSelectionSet = stCfmReadParams.inWall_FilterSelectionSet;
                stCFMparams.inBP_FilterSelectionSet = stCfmReadParams.inBP_FilterSelectionSet;
                stCFMparams.inBPGainSet = stCfmReadParams.inBPGainSet;
                stCFMparams.inSensSet = stCfmReadParams.inSensSet;
                stCFMparams.inGainSet = stCfmReadParams.inGainSet;
                stCFMparams.inrangeGainCompensationSet = stCfmReadParams.inrangeGainCompensationSet;
                stCFMparams.invertOffsetSet = stCfmReadParams.invertOffsetSet;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Validate CFM parameters when loaded from the EEPROM
        /// </summary>
        /// <param name="inILASet">0~4</param>
        /// <param name="inoneSideMedianLengthSet">0~8</param>
        /// <param name="inWall_FilterSelectionSet">0~2</param>
        /// <param name="inBP_FilterSelectionSet">0~3 Linear, 4~5 Convex</param>
        /// <param name="inBPGainSet">-100~100</param>
        /// <param name="inSensSet">0~10000000</param>
        /// <param name="inGainSet">1~10</param>
        /// <param name="inrangeGainCompensationSet">-0.01~0.01</param>
        /// <param name="invertOffsetSet">-512~512</param>
        /// <returns>Boolean if CFM parameters are valid</returns>
        private static bool ValidateCfmParameters(ref ushort inILASet,
                                                    ref ushort inoneSideMedianLengthSet,
                                                    ref ushort inWall_FilterSelectionSet,
                                                    ref ushort inBP_FilterSelectionSet,
                                                    ref int inBPGainSet,
                                                    ref uint inSensSet,
                                                    ref byte inGainSet,
                                                    ref double inrangeGainCompensationSet,
                                                    ref short invertOffsetSet)
        {
            bool bRet = true;
            if (inILASet < 1 || inILASet > 4)
            { //Set default ILA according to probe array type
                if (myProbe.eProbeArray == ProbeArray.LINEAR)
                {
                    inILASet = ILA_DEFAULT;
                }
                else
                {
                    inILASet = ILA_DEFAULT_CVX;
                }
                bRet = false;
            }
            if (inoneSideMedianLengthSet < 0 || inoneSideMedianLengthSet > 8)
            { //Set default median length according to probe array type
                if (myProbe.eProbeArray == ProbeArray.LINEAR)
                {
                    inoneSideMedianLengthSet = OneSideMedianLength_DEFAULT;
                }
                else
                {
                    inoneSideMedianLengthSet = OneSideMedianLength_DEFAULT_CVX;
                }
                bRet = false;
            }
            if (inWall_FilterSelectionSet < 0 || inWall_FilterSelectionSet > 2)
            { //Set default wall filter according to probe array type
                if (myProbe.eProbeArray == ProbeArray.LINEAR)
                {
                    inWall_FilterSelectionSet = Wall_FilterSelectionSet_DEFAULT;
                }
                else
                {
                    inWall_FilterSelectionSet = Wall_FilterSelectionSet_DEFAULT_CVX;
                }
                bRet = false;
            }
            if (myProbe.bytRxHighFrequency == TxHighFreq ||
                myProbe.bytRxHighFrequency == TxVeryHighFreq)
            {
                if (inBP_FilterSelectionSet < (ushort)Enum_BP.BP_Default || 
                    inBP_FilterSelectionSet > (ushort)Enum_BP.BP_Linear_3)
                { 
                    inBP_FilterSelectionSet = BP_FilterSelectionSet_DEFAULT;
                    bRet = false;
                }
            }
            else
            {
                //Only convex
                if (inBP_FilterSelectionSet < (ushort)Enum_BP.BP_Convex_1 || 
                    inBP_FilterSelectionSet > (ushort)Enum_BP.BP_Convex_2)
                {
                    inBP_FilterSelectionSet = BP_FilterSelectionSet_DEFAULT_CVX;
                    bRet = false;
                }
            }
            if (inBPGainSet < 0 || inBPGainSet > BPGainSet_DEFAULT_CVX)
            { //Set default band-pass gain according to probe array type
                if (myProbe.eProbeArray == ProbeArray.LINEAR)
                {
                    inBPGainSet = BPGainSet_DEFAULT;
                }
                else
                {
                    if (myProbe.iID == ID_CA_MC_8MHz)
                    {
                        inBPGainSet = BPGainSet_PROBE6_CVX;
                    }
                    else
                    {
                        inBPGainSet = BPGainSet_DEFAULT_CVX;
                    }
                }
                bRet = false;
            }
            if (inSensSet < 1 || inSensSet > 10000000)
            { //Set default sensitivity according to probe array type
                if (myProbe.eProbeArray == ProbeArray.LINEAR)
                {
                    inSensSet = SensSet_DEFAULT;
                }
                else
                {
                    if(myProbe.iID == ID_CA_MC_8MHz)
                    {
                        inSensSet = SensSet_PROBE6_CVX;
                    }
                    else
                    {
                        inSensSet = SensSet_DEFAULT_CVX;
                    }
                }
                bRet = false;
            }
            if (inGainSet < 1 || inGainSet > 10)
            { //Set default gain according to probe array type
                if (myProbe.eProbeArray == ProbeArray.LINEAR)
                {
                    inGainSet = CFMGAIN_DEFAULTLIN;
                }
                else
                {
                    if(myProbe.iID == ID_CA_MC_8MHz)
                    {
                        inGainSet = CFMGAIN_PROBE6_CVX;
                    }
                    else
                    {
                        inGainSet = CFMGAIN_DEFAULTCVX;
                    }
                }
                bRet = false;
            }
            if (inrangeGainCompensationSet < -0.01 || inrangeGainCompensationSet > 0.01)
            { //Set default range gain compensation according to probe array type
                if (myProbe.eProbeArray == ProbeArray.LINEAR)
                {
                    inrangeGainCompensationSet = RangeGainCompensationSet_DEFAULT;
                }
                else
                {
                    if(myProbe.iID == ID_CA_MC_8MHz)
                    {
                        inrangeGainCompensationSet = RangeGainCompensationSet_PROBE6_CVX;
                    }
                    else
                    {
                        inrangeGainCompensationSet = RangeGainCompensationSet_DEFAULT_CVX;
                    }
                }
                bRet = false;
            }
            if (invertOffsetSet < -512 || invertOffsetSet > 512)
            { //Set default vertical offset according to probe array type
                if (myProbe.eProbeArray == ProbeArray.LINEAR)
                {
                    invertOffsetSet = VertOffsetSet_DEFAULT;
                }
                else
                {
                    invertOffsetSet = VertOffsetSet_DEFAULT_CVX;
                }
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Save CFM parameters
        /// </summary>
        public static void SaveCfmParameters()
        {
            byte[] byteArray = StructureToByteArray(stCFMparams);
            DoWriteCfmEEPROBE(ref byteArray, 0, (ushort)byteArray.Length);

            byte[] abytDataStage = new byte[4];

            //Doing checksum verification with two complementary DWORD after the end of the array
            int lSum = 0;
            for (int i = 0; i < byteArray.Length; i++)
            {
                lSum += byteArray[i];
            }
            abytDataStage = BitConverter.GetBytes(lSum);
            DoWriteCfmEEPROBE(ref abytDataStage, (ushort)byteArray.Length, (ushort)abytDataStage.Length);
            abytDataStage = BitConverter.GetBytes(~lSum);
            DoWriteCfmEEPROBE(ref abytDataStage, (ushort)(byteArray.Length + 4), (ushort)abytDataStage.Length);
        }

        /// <summary>
        /// Serialize structure to byte array
        /// </summary>
        /// <param name="stCfm">Structure to convert</param>
        /// <returns>Array of bytes</returns>
        private static byte[] StructureToByteArray(structCFMparameters stCfm)
        {
            int nStructSize = Marshal.SizeOf(stCfm);
            byte[] byteArray = new byte[nStructSize];
            IntPtr ptrStruct = Marshal.AllocHGlobal(nStructSize);
            Marshal.StructureToPtr(stCfm, ptrStruct, false);
            Marshal.Copy(ptrStruct, byteArray, 0, nStructSize);
            Marshal.FreeHGlobal(ptrStruct);
            return byteArray;
        }

        /// <summary>
        /// Deserialize byte array to structure
        /// </summary>
        /// <param name="byteArray">Array of bytes</param>
        /// <returns>Sructure</returns>
        private static structCFMparameters ByteArrayToStruct(byte[] byteArray)
        {
            structCFMparameters stCfm = new structCFMparameters(0, 0);
            int nStructSize = Marshal.SizeOf(stCfm);
            IntPtr objPtr = Marshal.AllocHGlobal(nStructSize);

            Marshal.Copy(byteArray, 0, objPtr, nStructSize);

            stCfm = (structCFMparameters)Marshal.PtrToStructure(objPtr, stCfm.GetType());
            Marshal.FreeHGlobal(objPtr);
            return stCfm;
        }

        /// <summary>
        /// Update the CFM gain
        /// </summary>
        /// <param name="bytGain">Value of gain</param>
        public void UpdateCfmGain(byte bytGain)
        {
            if (bytGain > CFMGAIN_MAX || bytGain < 1)
            {
                return;
            }
            stCFMparams.inGainSet = bytGain;
        }

        #endregion

    }
}
