/*
 * Turns probe acquisition settings into per-pixel lookup tables and per-line geometry, so that
 * echo data can be drawn on a bitmap. HardInitScanConverter does this for the live probe and
 * IdleInitScanConverter for a probe chosen by ID. Each fills stArrayConverter through
 * InitScanConverter and checks the bitmap size. It then runs a geometry step (Arc, or
 * TrapezoidGeometry for trapezoid and phased-array modes), which sets mm per pixel, sample counts
 * and line end points, and the matching ScanConverterTable2D* builder reads those values. Mode
 * flags, speed of sound, per-line arrays and true depth are static and shared by all instances, so
 * the geometry-then-table order must hold and the last call wins. The live path also sends line
 * counts, line start, sampling step, frame rate and CFM settings to HWControls.
 */
using System;
using System.Drawing;

using LanvoVex.Controls;

namespace LanvoVex.Imaging
{
    /// <summary>
    /// Summary description for ScanConverter.
    /// </summary>
    public class ScanConverter
    {
        #region Constants
        /// <summary>
        /// Default bitmap size; VerifyScanConverterSize puts iHeightScanConv and iWidthScanConv
        /// back to these values whenever a requested size fails its check.
        /// </summary>
        private const int HEIGHT_SCAN = 512;
        private const int WIDTH_SCAN = 512;
        /// <summary>
        /// MAX_SAMPLES caps iNbSamplesPerLines: Arc clamps it to MAX_SAMPLES − 1 (1023) and
        /// TrapezoidGeometry to MAX_SAMPLES − 3 (1021). Either way every B-mode sample index stays
        /// below CONV_WEIGTH, so it fits below the line part of a packed table entry.
        /// </summary>
        public const int MAX_SAMPLES = 1024;
        /// <summary>
        /// MAX_RFSAMPLES sizes fltHeightCFMBox in Initialize. Minus one, it is also the sample
        /// count CopyArrayConverter gives the CFM converter before ScanConverterTable2DCFM narrows
        /// it.
        /// </summary>
        public const int MAX_RFSAMPLES = 2048;
        internal const int MAX_RFSAMPLES_3072 = 3072;
        internal const int MAX_CFMVECTORS = 32;
        internal const int MAX_CFMPACKETSIZE = 11;    //8 samples + 3 Power (16 bit) + Velocity (15bit) + Correlation (8bit)
        /// <summary>
        /// Works out to 32 × 11 = 352.
        /// </summary>
        public const int MAX_CFM_LINES = MAX_CFMVECTORS*MAX_CFMPACKETSIZE;
        /// <summary>
        /// Height of the CFM box in metres, set by Initialize to 2048 × 1540 / 60,000,000 ≈ 0.05257
        /// m at the default speed of sound. CfmBoxHeight and ScanConverterTable2DCFM double it when
        /// bytRxHighFrequency is 0 and halve it when it is 2.
        /// </summary>
        internal static float fltHeightCFMBox;
        internal const int MAX_CFMDATALOW = 683; //Depth >= 5cm
        internal const int MAX_CFMDATAHIGH = 512; //Depth < 5cm
        internal const int CFM_LINE_ADJ = 0;
        internal const int RatioB_CFM = 1;
        /// <summary>
        /// Number of lines the CFM tables span. The hardware CFM line start is set to (uiNbLinesAcq
        /// − 63) / 2, which places these lines in the middle of the B-mode lines.
        /// </summary>
        public const int MAX_CFMLINE = 63;

        /// <summary>
        /// Subtracted from probe.uiLinesPerArray for doubler acquisitions, or for trapezoid on a
        /// Dbl127 board. It is also the 16 in the rx-delay distance factor SpeedOfSound × 16 /
        /// ACQ_ALT_FREQ and in the divisor of the CFM delay adjustment.
        /// </summary>
        internal const int DOUBLER_CST = 16;
        /// <summary>
        /// Line start sent to the hardware for trapezoid mode on boards reporting bFpgaDbl127 or
        /// bFpgaTrap.
        /// </summary>
        internal const int DOUBLER_CST_TRAP = 9;
        /// <summary>
        /// TRAP_ANGLE and PA_ANGLE are the angular step between side lines, in degrees. With 31
        /// side lines per side the fan spans 31 × 0.5 = 15.5 degrees, about 0.2705 rad.
        /// </summary>
        internal const double TRAP_ANGLE = 0.5;
        /// <summary>
        /// Number of steered lines on each side of the centre block in trapezoid and phased-array
        /// mode. The 62 added to uiNbLinesAcq in InitScanConverter equals two of these blocks.
        /// </summary>
        internal const int SIDE_LINE = 31;

        /// <summary>
        /// Bases for the phased-array line start: HardInitScanConverter subtracts (uiNbLinesCenter
        /// − 1) / 2 from one of them. With 33 centre lines that gives 64 − 16 = 48 on Dbl127 or
        /// trapezoid boards. Otherwise it gives 55 − 16 = 39 with the doubler, or 63 − 16 = 47
        /// without.
        /// </summary>
        private const byte PA_NORMAL_START = 63;
        private const byte PA_DOUBLER_START = 55;
        private const byte PA_FULL_DOUBLER = 64;
        internal const double PA_ANGLE = 0.5;

        /// <summary>
        /// Bounds on width × height checked by VerifyScanConverterSize; because the tests are
        /// strict, a product of exactly 100 or exactly 800000 is accepted.
        /// </summary>
        private const int MIN_SCANCONV_SIZE = 100;
        private const int MAX_SCANCONV_SIZE = 800000; //0.92 MB Bitmap + 1 MB overhead = Less than 2 MB
        #endregion const

        #region Private Internal Fields
        internal const int MAX_COMPOUND_ANGLE = 10;
        /// <summary>
        /// SpeedOfSound starts from this value; every depth, sample-size and delay formula here
        /// reads the static SpeedOfSound field rather than this constant.
        /// </summary>
        internal const int SPEED_OF_SOUND = 1540;   //in m/s
        /// <summary>
        /// ACQ_FREQ feeds the sampling-step (BrAD), true-depth and CFM delay formulas.
        /// ACQ_ALT_FREQ, twice as large, feeds the depth per sample and the rx delay distance.
        /// </summary>
        internal const int ACQ_FREQ = 60000000;
        internal const int ACQ_ALT_FREQ = 120000000;

        /// <summary>
        /// CONV_VALUE (8192) scales the per-line pixel step stored in iIntStep. CONV_WEIGTH (1024)
        /// is both the line stride of a packed B-mode table entry and the scale of every fractional
        /// weight, so a weight of 512 means halfway between two samples or two lines.
        /// </summary>
        internal const int CONV_VALUE = 8192;
        internal const int CONV_WEIGTH = 1024;
        internal const int SHIFT_WEIGTH = 10;       //shift to the right to divide by 1024

        internal const float MM_TO_M = 0.001f;      //Multiplication factor mm to meters
        internal const float M_TO_MM = 1000.0f;      //Multiplication factor factor m to mm
        #endregion

        #region Private Variables
        /// <summary>
        /// size of the bitmap of the scan conversion
        /// </summary>
        private static int iHeightScanConv = HEIGHT_SCAN;
        /// <summary>
        /// Current scan-conversion size exposed by HeightScan and WidthScan. Only the failure paths
        /// of VerifyScanConverterSize write these fields, and they always reset them to 512 × 512.
        /// </summary>
        private static int iWidthScanConv = WIDTH_SCAN;

        internal static int MaxBSamples = MAX_SAMPLES;
        internal static int MaxRFSamples = MAX_RFSAMPLES;
        internal static int MaxRFCFMSamples = MAX_RFSAMPLES;

        #region Local Use
        /// <summary>
        /// Per-line geometry shared by Arc, TrapezoidGeometry, GetBLine and DrawMModeLine. For each
        /// acquired line, iX0/iY0 is its first pixel and iX1/iY1 its last, and iIntStep is the
        /// samples-per-pixel step scaled by 8192. Each geometry call replaces these arrays with new
        /// ones of length uiNbLinesAcq, and they are null until the first call. iInitStep is only
        /// filled for convex lines.
        /// </summary>
        internal static int[] iX0 = null;
        internal static int[] iY0 = null;
        private static int[] iX1 = null;
        private static int[] iY1 = null;
        internal static int[] iIntStep = null;
        internal static int[] iInitStep = null;

        internal static byte[,] x1;
        internal static byte[,] fp;

        /// <summary>
        /// Arc and TrapezoidGeometry reset this to 0, then set it to one past the first line found
        /// with iX0 ≤ 0. iEndLinePosition mirrors it from the other end as uiNbLinesAcq − 1 −
        /// start.
        /// </summary>
        static int iStartLinePosition = 0;
        static int iEndLinePosition;
        #endregion

        /// <summary>
        /// Mode flags are static, so every ScanConverter instance and the static Doubler, Quad,
        /// Trapezoid and PhasedArray properties read and write the same values; Initialize clears
        /// them all.
        /// </summary>
        internal static bool bCompound = false;
        internal static bool bDoubler = false;
        internal static bool bQuad = false;
        internal static bool bTrapezoid = false;
        internal static bool bPA = false;
        internal static bool bHalfnHalf = false;

        /// <summary>
        /// When true, InitScanConverter keeps the uiNbLinesAcq already placed in stArrayConverter
        /// and only derives uiNbLinesCenter from it. The public init methods set or clear this flag
        /// before each call.
        /// </summary>
        static bool bNbLinesAcqDefined = false;

        internal static int SpeedOfSound = SPEED_OF_SOUND;
        /// <summary>
        /// Depth in metres actually covered at the chosen sampling step, written by Arc and
        /// TrapezoidGeometry and read through TrueDepth. A 60 mm request at normal frequency gives
        /// 73 × 16 × 5.133e-5 ≈ 0.0600 m.
        /// </summary>
        internal static double dblTrueDepth = 0;
        #endregion

        #region Enum

        /// <summary>
        /// Returned by the init methods; values start at 1.
        /// </summary>
        public enum ScanConverterError : int
        {
            SUCCESS = 1,                //Scan converter successfully initialized
            PROBE_NOT_INITIALIZED = 2,  //The probe was not initialized
            UNKNOWN_PROBE = 3,          //Probe unknown
            UNDER_LIMITS = 4,           //Bitmap Depth * Width < = 100
            OVER_LIMITS = 5,            //Bitmap Depth * Width > = 800000       // 0.9MB Bitmap + 1MB Overhead
            WRONG_FORMAT = 6,           //Parameter is bad
            ERROR = 7                   //Unknown error
        }

        #endregion

        #region Structure
        /// <summary>
        /// structure of the array converter
        /// </summary>
        internal structArrayConverter stArrayConverter;

        /// <summary>
        /// structure of the interpolation
        /// </summary>
        internal structInterpolation[] stInterpolation;
        /// <summary>
        /// Second table, used by linear compound mode for the opposite steering angle. The other
        /// builders take it by ref but do not assign it.
        /// </summary>
        internal structInterpolation[] stInterpolationXBeam;
        internal structInterpolation[] stInterpolationXRight;

        /// <summary>
        /// structure of the interpolation for CFM
        /// </summary>
        internal structInterpolation[] stInterpolationCFM;

        /// <summary>
        /// Copy of stArrayConverter carrying the CFM depth and CFM sample count. It is filled by
        /// CopyArrayConverter and ScanConverterTable2DCFM only when CFM data is acquired, and
        /// otherwise keeps its previous contents.
        /// </summary>
        internal structArrayConverter stArrayConverterCFM;
        #endregion

        #region Constructor
        /// <summary>
        /// Resets the converter: a fresh stArrayConverter, one-element placeholder tables, all
        /// static mode flags off, and the CFM box height recomputed from the current SpeedOfSound.
        /// </summary>
        internal void Initialize()
        {
            stArrayConverter = new structArrayConverter(0);
            stInterpolation = new structInterpolation[1];
            stInterpolationXBeam = new structInterpolation[1];

            bCompound = false;
            bDoubler = false;
            bQuad = false;
            bTrapezoid = false;
            bPA = false;
            bHalfnHalf = false;
            // 2048 samples × 1540 m/s / 60 MHz ≈ 0.05257 m. Because the field is static, this
            // value is shared with every instance and with the static table builders.
            fltHeightCFMBox = MAX_RFSAMPLES * SpeedOfSound / 60000000.0f;
        }

        /// <summary>
        /// ScanConverter constructor
        /// </summary>
        public ScanConverter()
        {
            Initialize();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Turning compound on is refused, and the flag forced false, for convex probes. It is also
        /// refused when the doubler is already on and the board lacks bFpgaBrdHR. The setter
        /// belongs to an instance but stores the shared static flag.
        /// </summary>
        public bool Compound
        {
            set
            {
                // The probe type comes from the last InitScanConverter call, so this check follows
                // the most recently initialised probe.
                if (stArrayConverter.eProbeArray == ProbeArray.CONVEX)
                {
                    bCompound = false;
                    return;
                }
                else
                {
                    if (bDoubler)
                    {
                        if ((value) && !HWControls.bFpgaBrdHR)
                        {
                            bCompound = false;
                            return;
                        }
                    }
                    bCompound = value;
                }
            }

            get
            {
                return bCompound;
            }
        }

        /// <summary>
        /// Mirror of the Compound rule: with compound already on, the doubler can only be switched
        /// on when HWControls.bFpgaBrdHR is true. Any other request is stored as given.
        /// </summary>
        public static bool Doubler
        {
            set
            {
                if (ScanConverter.bCompound)
                {
                    if ((value) && !HWControls.bFpgaBrdHR)
                    {
                        bDoubler = false;
                        return;
                    }
                }
                bDoubler = value;
            }

            get
            {
                return bDoubler;
            }
        }

        /// <summary>
        /// Quad can only be set when HWControls.bFpgaQuad is true; otherwise any assignment, true
        /// included, leaves it false.
        /// </summary>
        public static bool Quad
        {
            set
            {
                if (!HWControls.bFpgaQuad)
                {
                    bQuad = false;
                    return;
                }
                bQuad = value;
            }
            get
            {
                return bQuad;
            }
        }

        /// <summary>
        /// Trapezoid and PhasedArray both need the HR board and compound off. The check reads
        /// bCompound at the moment of assignment, so switching compound on afterwards does not
        /// clear these flags here.
        /// </summary>
        public static bool Trapezoid
        {
            set
            {
                if ((!HWControls.bFpgaBrdHR) || (bCompound))
                {
                    bTrapezoid = false;
                    return;
                }
                bTrapezoid = value;
            }
            get
            {
                return bTrapezoid;
            }
        }

        public static bool PhasedArray
        {
            set
            {
                if ((!HWControls.bFpgaBrdHR) || (bCompound))
                {
                    bPA = false;
                    return;
                }
                bPA = value;
            }
            get
            {
                return bPA;
            }
        }

        /// <summary>
        /// Instance wrapper over the static bHalfnHalf. InitScanConverter overwrites it from
        /// probe.bSliptArray on every call, so an assigned value lasts only until the next init.
        /// </summary>
        internal bool HalfnHalf
        {
            set
            {
                    ScanConverter.bHalfnHalf = value;
            }
            get
            {
                return bHalfnHalf;
            }
        }

        /// <summary>
        /// Read-only; it reports HWControls.bFpgaSAHnic directly and keeps no state here.
        /// </summary>
        public static bool DualFrame
        {
            get
            {
                return HWControls.bFpgaSAHnic;
            }
        }

        /// <summary>
        /// In metres, as set by the most recent Arc or TrapezoidGeometry call.
        /// </summary>
        public double TrueDepth
        {
            get
            {
                return dblTrueDepth;
            }
        }

        /// <summary>
        /// CFM box height in metres for the receive frequency of the last init. It is about 0.1051
        /// m when bytRxHighFrequency is 0, 0.02628 m when it is 2, and 0.05257 m for any other
        /// value.
        /// </summary>
        public float CfmBoxHeight
        {
            get
            {
                float value = ScanConverter.fltHeightCFMBox;

                if (stArrayConverter.bytRxHighFrequency == 0)
                    value *= 2;
                else if (stArrayConverter.bytRxHighFrequency == 2)
                    value /= 2;

                return value;
            }
        }

        /// <summary>
        /// Gets the number of lines
        /// </summary>
        /// <returns>number of lines</returns>
        public uint GetAcquisitionLines()
        {
            // Line count fixed by the last InitScanConverter call; in trapezoid and phased-array
            // modes it includes the 62 side lines.
            return stArrayConverter.uiNbLinesAcq;
        }

        /// <summary>
        /// Gets the number of B-mode samples of a line that the image shows (to the depth)
        /// </summary>
        /// <returns>number of samples</returns>
        public int GetSamplesPerLine()
        {
            return stArrayConverter.iNbSamplesPerLines;
        }

        #endregion

        #region InitScanConverter

        /// <summary>
		/// Initializes all structures for the scan conversion
		/// </summary>
		/// <param name="ImgBuild">Image Building object</param>
		/// <param name="probe">the probeClass Object</param>
		/// <param name="iDepth">the depth in mm</param>
		/// <param name="iWidthScan">width of the image</param>
		/// <param name="iHeightScan">height of the image</param>
        /// <param name="fltSteering">the steering angle in radian</param>
		/// <param name="bytHighFreq">if the frequency is low (0=low, 1=normal, 2=high)</param>
		/// <param name="bIdleDoubler">Compute Table for Clean Doubler Image</param>
        /// <param name="bCfm">is CFM acquired</param>
        internal void InitScanConverter(ProbesClass probe, int iDepth, int iWidthScan, int iHeightScan, float fltSteering, byte bytHighFreq, ref ImageBuilding ImgBuild, bool bIdleDoubler, bool bCfm)
        {
            // Saves the live static doubler, trapezoid and phased-array flags and swaps in the
            // idle doubler plus the trapezoid and phased-array modes held in stArrayConverter. It
            // then runs the shared init and restores the saved flags, so building idle tables
            // leaves these three live modes as they were.
            bool eDbl = ScanConverter.bDoubler;
            bool eTrap = ScanConverter.bTrapezoid;
            bool ePA = ScanConverter.bPA;

            ScanConverter.bDoubler = bIdleDoubler;

            // The public IdleInitScanConverter overloads store the requested trapezoid and
            // phased-array modes in stArrayConverter before calling, which is why they are read
            // from there.
            ScanConverter.bTrapezoid = stArrayConverter.bTrapezoid;
            ScanConverter.bPA = stArrayConverter.bPA;

            InitScanConverter(probe, iDepth, iWidthScan, iHeightScan, fltSteering, bytHighFreq, ref ImgBuild, bCfm);

            ScanConverter.bDoubler = eDbl;
            ScanConverter.bTrapezoid = eTrap;
            ScanConverter.bPA = ePA;
        }

        /// <summary>
        /// Fills stArrayConverter from the probe and the request: bitmap size, depth, frequency,
        /// line counts, probe geometry and steering. It also initialises ImgBuild with the acquired
        /// line count and palette. It computes no pixel mapping; Arc or TrapezoidGeometry and a
        /// table builder must run after it.
        /// </summary>
        private void InitScanConverter(ProbesClass probe, int iDepth, int iWidthScan, int iHeightScan, float fltSteering, byte bytHighFreq, ref ImageBuilding ImgBuild, bool bCfm)
        {
            stArrayConverter.SizeBitmap = new Size(iWidthScan, iHeightScan);
            stArrayConverter.iDepth = iDepth;
            stArrayConverter.bLeftRight = false;
            stArrayConverter.bUpDown = false;
            stArrayConverter.bytRxHighFrequency = bytHighFreq;

            stArrayConverter.eProbeArray = probe.eProbeArray;
            // Example: a 128-line array in doubler mode on a board without bFpgaDbl127 acquires
            // 128 − 16 = 112 lines, and the same array without doubler acquires 128. Phased-array
            // mode replaces the count with probe.bytPACenterLines. Trapezoid or phased-array mode
            // then adds 62 side lines, e.g. 33 + 62 = 95.
            if (!bNbLinesAcqDefined)
            {
                if (((ScanConverter.bDoubler && (!HWControls.bFpgaDbl127)) || (ScanConverter.bTrapezoid && HWControls.bFpgaDbl127)))
                    stArrayConverter.uiNbLinesAcq = probe.uiLinesPerArray - (uint)DOUBLER_CST;
                else
                    stArrayConverter.uiNbLinesAcq = (uint)probe.uiLinesPerArray;

                if (bPA)
                    stArrayConverter.uiNbLinesAcq = probe.bytPACenterLines;

                // Centre count before side lines are added; it equals uiNbLinesAcq except in
                // trapezoid and phased-array modes.
                stArrayConverter.uiNbLinesCenter = stArrayConverter.uiNbLinesAcq;

                if (bTrapezoid || bPA)
                    stArrayConverter.uiNbLinesAcq += 62;
            }
            else
            {
                // The caller supplied the total count, so the centre count is recovered by
                // removing the 62 side lines, e.g. 95 − 62 = 33.
                stArrayConverter.uiNbLinesCenter = stArrayConverter.uiNbLinesAcq;
                if (bTrapezoid || bPA)
                    stArrayConverter.uiNbLinesCenter -= 62;
            }

            ImageBuilding.PaletteType bPaletteType = bCfm ? ImageBuilding.PaletteType.CFM : ImageBuilding.PaletteType.B;
            ImgBuild.InitImageBuilding(stArrayConverter.uiNbLinesAcq, bPaletteType);

            stArrayConverter.iRxDelay = probe.iRxDelay;

            // Convex probes cannot steer, compound, or use trapezoid or phased-array mode. Those
            // settings are zeroed in the structure, and the static bCompound, bTrapezoid and bPA
            // are forced false as well, which persists after this call.
            if (probe.eProbeArray == ProbeArray.CONVEX)
            {
                stArrayConverter.fltLinearWidth = 0;
                stArrayConverter.fltSteering = 0;
                stArrayConverter.dblCosSteering = 0;
                stArrayConverter.dblSinSteering = 0;
                stArrayConverter.bCompound = bCompound = false;
                stArrayConverter.fltCompoundAngle = 0;
                stArrayConverter.bTrapezoid = bTrapezoid = false;
                stArrayConverter.bPA = bPA = false;

                stArrayConverter.fltCvxRadius = probe.fltPiezoRadius;
                // The angle per line is taken over the full array, while fltCvxAngle covers only
                // the acquired lines. For a 1.0 rad, 128-line array acquiring 112 lines, 1.0 / 127
                // ≈ 0.007874 rad per line and the sector is 0.007874 × 111 ≈ 0.874 rad.
                stArrayConverter.fltThetaPerLine = (probe.fltAngle / ((float)probe.uiLinesPerArray - 1));
                stArrayConverter.fltCvxAngle = stArrayConverter.fltThetaPerLine * ((float)stArrayConverter.uiNbLinesAcq - 1);
                stArrayConverter.dblCosCvxAngle = System.Math.Cos(probe.fltAngle);
                stArrayConverter.dblSinCvxAngle = System.Math.Sin(probe.fltAngle);
            }
            else
            {

                // Width of the centre block only, with the 62 side lines excluded. 95 acquired
                // lines at a 0.0003 pitch give (95 − 1 − 62) × 0.3 = 9.6 mm. With a single centre
                // line the product would be zero, so one pitch is used instead.
                if (bTrapezoid || bPA)
                {
                    if ((stArrayConverter.uiNbLinesAcq - 1 - 62) != 0)
                        stArrayConverter.fltLinearWidth = ((stArrayConverter.uiNbLinesAcq - 1 - 62)) * probe.fltPiezoPitch * M_TO_MM;
                    else
                        stArrayConverter.fltLinearWidth = probe.fltPiezoPitch * M_TO_MM;
                }
                else
                {
                    // The linear width spans from the first line centre to the last: 128 lines at
                    // a 0.0003 pitch give 127 × 0.3 = 38.1 mm.
                    stArrayConverter.fltLinearWidth = ((float)stArrayConverter.uiNbLinesAcq - 1) * probe.fltPiezoPitch * M_TO_MM;
                }

                stArrayConverter.fltSteering = fltSteering;
                stArrayConverter.dblCosSteering = System.Math.Cos(fltSteering);
                stArrayConverter.dblSinSteering = System.Math.Sin(fltSteering);
                stArrayConverter.bCompound = bCompound;
                // The compound angle is converted from degrees to radians; 10 degrees gives about
                // 0.1745 rad.
                stArrayConverter.fltCompoundAngle = (float)(probe.iCompoundAngle * ((float)System.Math.PI / 180));
                stArrayConverter.bTrapezoid = bTrapezoid;
                stArrayConverter.bPA = bPA;
                stArrayConverter.fltCvxRadius = 0;
                stArrayConverter.fltCvxAngle = 0;
                stArrayConverter.dblCosCvxAngle = 0;
                stArrayConverter.dblSinCvxAngle = 0;
            }

            // Split-array probes use half the array for each image. Compound is forced off in the
            // structure, the angle per line is taken over uiLinesPerArray / 2 − 1 steps, and the
            // sector angle covers half the acquired lines.
            bHalfnHalf = probe.bSliptArray;
            stArrayConverter.bHalfnHalf = this.HalfnHalf;

            if (stArrayConverter.bHalfnHalf)
            {
                stArrayConverter.bCompound = false;

                // For a 1.0 rad, 128-element split array: 1.0 / 63 ≈ 0.01587 rad per line, and
                // with 128 acquired lines the sector is 0.01587 × 127 / 2 ≈ 1.008 rad.
                stArrayConverter.fltThetaPerLine = (probe.fltAngle / ((float)(probe.uiLinesPerArray / 2 - 1)));
                stArrayConverter.fltCvxAngle = stArrayConverter.fltThetaPerLine * ((float)stArrayConverter.uiNbLinesAcq - 1) / 2;
            }
        }

        /// <summary>
        /// Hardwares the init scan converter.
        /// </summary>
        /// <param name="iDepth">Depth.</param>
        /// <param name="iWidthScan">Width scan.</param>
        /// <param name="iHeightScan">Height scan.</param>
        /// <param name="iSteering">Steering.</param>
        /// <param name="iDepthCfm">Depth cfm.</param>
        /// <param name="Capt">Capture.</param>
        /// <param name="ImgBuild">Image Builder.</param>
        public ScanConverterError HardInitScanConverter(int iDepth, int iWidthScan, int iHeightScan, int iSteering, int iDepthCfm, ref Capture Capt, ref ImageBuilding ImgBuild)
        {
            // Live initialisation for HWControls.MyProbe. It runs the shared init and checks the
            // bitmap size. Only when the check passes and the depth is positive does it program
            // lines, line start, frame rate and TGC, build geometry and tables, and initialise the
            // capture. A failed check or a depth of zero or less returns with no hardware call,
            // though stArrayConverter and ImgBuild are already updated. A non-positive depth still
            // returns SUCCESS.
            ScanConverterError ret;

            if (HWControls.MyProbe != null)
            {
                if (HWControls.ValidProbeID(HWControls.GetProbeID()))
                {
                    // Steering arrives in degrees and is converted to radians, so −10 becomes
                    // about −0.1745.
                    float fltSteering = (float)(iSteering * ((float)System.Math.PI / 180));
                    bool bCfm = Capt.bCFMData;

                    // Cleared so that the live path always recomputes the line counts from the
                    // probe.
                    bNbLinesAcqDefined = false;
                    InitScanConverter(HWControls.MyProbe, iDepth, iWidthScan, iHeightScan, fltSteering, HWControls.MyProbe.bytRxHighFrequency, ref ImgBuild, bCfm);

                    ret = VerifyScanConverterSize(iWidthScan, iHeightScan);

                    if ((ret == ScanConverterError.SUCCESS) && (iDepth > 0))
                    {
                        // The hardware receives the last line index, so 112 acquired lines are
                        // sent as 111. The byte casts keep only the low 8 bits.
                        HWControls.SetLines((byte)(stArrayConverter.uiNbLinesAcq - 1));
                        HWControls.SetLinesCenter((byte)(stArrayConverter.uiNbLinesCenter - 1));

                        // With bFpgaDbl127 or bFpgaTrap, the line start is 64 minus half the
                        // centre span for phased array, 9 for trapezoid, and 1 otherwise. On other
                        // boards it is 55 (doubler) or 63 minus half the centre span for phased
                        // array, and 0 otherwise.
                        if ((HWControls.bFpgaDbl127) || (HWControls.bFpgaTrap))
                        {
                            if (bPA)
                            {
                                byte LinesStart = (byte)((stArrayConverter.uiNbLinesCenter - 1) / 2);
                                HWControls.SetLinesStart((byte)(PA_FULL_DOUBLER - LinesStart));
                            }
                            else if (bTrapezoid)
                                HWControls.SetLinesStart(DOUBLER_CST_TRAP);
                            else
                                HWControls.SetLinesStart(1);
                        }
                        else
                        {
                            if (bPA)
                            {
                                byte LinesStart = (byte)((stArrayConverter.uiNbLinesCenter - 1) / 2);
                                if (bDoubler)
                                    HWControls.SetLinesStart((byte)(PA_DOUBLER_START - LinesStart));
                                else
                                    HWControls.SetLinesStart((byte)(PA_NORMAL_START - LinesStart));
                            }
                            else
                                HWControls.SetLinesStart(0);
                        }

                        // Frame rate and analog TGC are only sent when CFM is not acquired. The
                        // TGC is built from the probe's stored indices, start gain and slope, and
                        // is sent only on boards without bFpgaBrdHR.
                        if (!bCfm)
                        {
                            HWControls.UpdateFrameRate(iDepth, stArrayConverter.uiNbLinesAcq);

                            if (!HWControls.bFpgaBrdHR)
                                HWControls.SendAnalogTGC(HWControls.MyProbe.bytATGCStartIndex,
                                HWControls.MyProbe.bytATGCStopIndex, HWControls.MyProbe.bytATGCStartGain,
                                HWControls.MyProbe.bytATGCGainSlope, stArrayConverter.uiNbLinesAcq, false);
                        }

                        // Geometry must run before the table, because TrapezoidGeometry and Arc
                        // set the fltMmPerPixel, fltY0, fltHeightDepthPixel and iNbSamplesPerLines
                        // that the table builders read. Passing true lets them send the sampling
                        // step to the hardware.
                        if ((bTrapezoid) || (bPA))
                        {
                            TrapezoidGeometry(ref stArrayConverter, true);
                            ScanConverterTable2DTrap(ref stArrayConverter, ref stInterpolation, ref stInterpolationXBeam);
                        }
                        else
                        {
                            if (HalfnHalf)
                            {

                                Arc(ref stArrayConverter, true);
                                ScanConverterTable2DHalfnHalf(ref stArrayConverter, ref stInterpolation, ref stInterpolationXBeam);
                            }
                            else
                            {

                                Arc(ref stArrayConverter, true);
                                ScanConverterTable2D(ref stArrayConverter, ref stInterpolation, ref stInterpolationXBeam);
                            }

                            // CFM tables are only built outside trapezoid and phased-array modes.
                            // The CFM converter starts as a copy of the B-mode one, so it reuses
                            // the pixel scale just computed, then takes the CFM depth as the box
                            // top.
                            if (bCfm)
                            {
                                CopyArrayConverter(stArrayConverter, ref stArrayConverterCFM);
                                stArrayConverterCFM.iDepth = iDepthCfm;
                                ScanConverterTable2DCFM(ref stArrayConverterCFM, ref stInterpolationCFM);
                            }
                        }
                        // After a CFM build, stArrayConverterCFM.iNbSamplesPerLines is 682 or 511.
                        // When this call built no CFM table, it holds whatever the CFM converter
                        // last had.
                        Capt.InitCapture(stArrayConverter.uiNbLinesAcq, ScanConverter.bCompound, stArrayConverterCFM.iNbSamplesPerLines, HWControls.MyProbe.bytRxHighFrequency);
                    }
                }
                else
                    ret = ScanConverterError.UNKNOWN_PROBE;
            }
            else
                ret = ScanConverterError.ERROR;

            return ret;
        }

        /// <summary>
        /// Idles the init scan converter.
        /// </summary>
        /// <param name="iDepth">Depth.</param>
        /// <param name="iWidthScan">Width scan.</param>
        /// <param name="iHeightScan">Height scan.</param>
        /// <param name="shIdleId">Sh idle identifier.</param>
        /// <param name="iIdleSteering">Idle steering.</param>
        /// <param name="iDepthCfm">Depth cfm.</param>
        /// <param name="bIdleDoubler">if set to <c>true</c> [b idle doubler].</param>
        /// <param name="bIdleCompound">if set to <c>true</c> [b idle compound].</param>
        /// <param name="iIdleCompoundAngle">Idle compound angle.</param>
        /// <param name="bIdleCfm">if set to <c>true</c> [b idle CFM].</param>
        /// <param name="ImgBuild">Image Builder.</param>
        public ScanConverterError IdleInitScanConverter(int iDepth, int iWidthScan, int iHeightScan, short shIdleId, int iIdleSteering, int iDepthCfm, bool bIdleDoubler, bool bIdleCompound, int iIdleCompoundAngle, bool bIdleCfm, ref ImageBuilding ImgBuild)
        {
            // Builds tables for a probe given by ID without programming line counts, line start,
            // sampling step, frame rate or TGC. Only the CFM table builder still sends its line
            // start and delay to HWControls. Trapezoid and phased-array choices are read from
            // stArrayConverter after the shared init, which clears them for convex probes.
            if (HWControls.ValidProbeID(shIdleId))
            {
                ProbesClass IdleProbe = new ProbesClass((int)shIdleId, false);

                float fltIdleSteering = (float)(iIdleSteering * ((float)System.Math.PI / 180));
                float fltIdleCompoundAngle = (float)(iIdleCompoundAngle * ((float)System.Math.PI / 180));
                bool bCfm = bIdleCfm;

                InitScanConverter(IdleProbe, iDepth, iWidthScan, iHeightScan, fltIdleSteering, IdleProbe.bytRxHighFrequency, ref ImgBuild, bIdleDoubler, bCfm);

                // Compound mode and angle are set after the shared init, so they override what it
                // derived from the probe.
                stArrayConverter.bCompound = bIdleCompound;
                stArrayConverter.fltCompoundAngle = fltIdleCompoundAngle;
                // Reset so that a later call recomputes line counts from the probe unless the
                // caller presets them again.
                bNbLinesAcqDefined = false;

                ScanConverterError ret = VerifyScanConverterSize(iWidthScan, iHeightScan);

                // Passing false to the geometry step keeps the sampling step off the hardware.
                if ((IdleProbe != null) && (ret == ScanConverterError.SUCCESS) && (iDepth > 0))
                {
                    if ((stArrayConverter.bPA) || (stArrayConverter.bTrapezoid))
                    {
                        TrapezoidGeometry(ref stArrayConverter, false);
                        ScanConverterTable2DTrap(ref stArrayConverter, ref stInterpolation, ref stInterpolationXBeam);
                    }
                    else
                    {
                        if (bHalfnHalf)
                        {

                            Arc(ref stArrayConverter, false);
                            ScanConverterTable2DHalfnHalf(ref stArrayConverter, ref stInterpolation, ref stInterpolationXBeam);
                        }
                        else
                        {
                            Arc(ref stArrayConverter, false);
                            ScanConverterTable2D(ref stArrayConverter, ref stInterpolation, ref stInterpolationXBeam);
                        }

                        if (bCfm)
                        {
                            CopyArrayConverter(stArrayConverter, ref stArrayConverterCFM);
                            stArrayConverterCFM.iDepth = iDepthCfm;
                            ScanConverterTable2DCFM(ref stArrayConverterCFM, ref stInterpolationCFM);
                        }
                    }
                    return ret;
                }
                else
                    return ret;
            }
            else
                return ScanConverterError.UNKNOWN_PROBE;
        }

        /// <summary>
        /// Adds an idle trapezoid choice. It is stored in stArrayConverter, where the main overload
        /// reads it, and the line counts are left to be derived from the probe.
        /// </summary>
        public ScanConverterError IdleInitScanConverter(int iDepth, int iWidthScan, int iHeightScan, short shIdleId, int iIdleSteering, int iDepthCfm, bool bIdleDoubler, bool bIdleCompound, int iIdleCompoundAngle, bool bIdleTrapezoid, bool bIdleCfm, ref ImageBuilding ImgBuild)
        {
            stArrayConverter.bTrapezoid = bIdleTrapezoid;
            bNbLinesAcqDefined = false;
            return IdleInitScanConverter(iDepth, iWidthScan, iHeightScan, shIdleId, iIdleSteering, iDepthCfm, bIdleDoubler, bIdleCompound, iIdleCompoundAngle, bIdleCfm, ref ImgBuild);
        }

        /// <summary>
        /// Lets the caller fix the total acquired line count, side lines included, together with
        /// phased-array mode. bNbLinesAcqDefined makes the shared init keep uiIdleAcqLines and
        /// derive the centre count, so 95 gives 33 in trapezoid or phased-array mode. The doubler
        /// argument is passed on as the idle doubler.
        /// </summary>
        public ScanConverterError IdleInitScanConverter(int iDepth, int iWidthScan, int iHeightScan, short shIdleId, int iIdleSteering, int iDepthCfm, bool bIdleDoublerQuad, bool bIdleCompound, int iIdleCompoundAngle, bool bIdleTrapezoid, bool bIdlePhasedArray, uint uiIdleAcqLines, bool bIdleCfm, ref ImageBuilding ImgBuild)
        {
            stArrayConverter.bTrapezoid = bIdleTrapezoid;
            stArrayConverter.bPA = bIdlePhasedArray;
            stArrayConverter.uiNbLinesAcq = uiIdleAcqLines;
            bNbLinesAcqDefined = true;

            return IdleInitScanConverter(iDepth, iWidthScan, iHeightScan, shIdleId, iIdleSteering, iDepthCfm, bIdleDoublerQuad, bIdleCompound, iIdleCompoundAngle, bIdleCfm, ref ImgBuild);
        }
        #endregion

        #region Private InitScanConverter methods
        /// <summary>
        /// Verify the size of the scanconversion
        /// </summary>
        /// <param name="iWidth">width of the scan conversion</param>
        /// <param name="iHeight">height of the scan conversion</param>
        /// <returns></returns>
        private ScanConverterError VerifyScanConverterSize(int iWidth, int iHeight)
        {
            // Only the pixel count is checked, not each side. 1000 × 800 = 800000 passes, while
            // 1024 × 782 = 800768 returns OVER_LIMITS. 9 × 11 = 99 returns UNDER_LIMITS, and so
            // does any negative product.
            int iNb = iWidth * iHeight;
            if (iNb > ScanConverter.MAX_SCANCONV_SIZE)
            {
                ScanConverter.iHeightScanConv = ScanConverter.HEIGHT_SCAN;
                ScanConverter.iWidthScanConv = ScanConverter.WIDTH_SCAN;
                return ScanConverterError.OVER_LIMITS;
            }

            if (iNb < ScanConverter.MIN_SCANCONV_SIZE)
            {
                ScanConverter.iHeightScanConv = ScanConverter.HEIGHT_SCAN;
                ScanConverter.iWidthScanConv = ScanConverter.WIDTH_SCAN;
                return ScanConverterError.UNDER_LIMITS;
            }
            return ScanConverterError.SUCCESS;
        }

        /// <summary>
        /// Copies the geometry and scale fields into the CFM converter but sets the sample count to
        /// 2047. uiNbLinesCenter and the trapezoid, phased-array and split-array flags are not
        /// copied, and ScanConverterTable2DCFM later overwrites the sample count.
        /// </summary>
        private void CopyArrayConverter(structArrayConverter stConvSrc, ref structArrayConverter stConvDest)
        {
            stConvDest.SizeBitmap = stConvSrc.SizeBitmap;
            stConvDest.SizeImage = stConvSrc.SizeImage;
            stConvDest.ptFirstPixel = stConvSrc.ptFirstPixel;
            stConvDest.ptFirstSample = stConvSrc.ptFirstSample;

            stConvDest.uiNbLinesAcq = stConvSrc.uiNbLinesAcq;
            stConvDest.iNbSamplesPerLines = MAX_RFSAMPLES - 1;      //Samples available for forming CFM Vectors
            stConvDest.iDepth = stConvSrc.iDepth;
            stConvDest.fltHeightDepthPixel = stConvSrc.fltHeightDepthPixel;
            stConvDest.fltMmPerPixel = stConvSrc.fltMmPerPixel;

            stConvDest.fltLinesPerPixel = stConvSrc.fltLinesPerPixel;
            stConvDest.fltSamplesPerPixel = stConvSrc.fltSamplesPerPixel;
            stConvDest.fltThetaPerLine = stConvSrc.fltThetaPerLine;
            stConvDest.fltY0 = stConvSrc.fltY0;
            stConvDest.iZeroOfYScale = stConvSrc.iZeroOfYScale;

            stConvDest.bytRxHighFrequency = stConvSrc.bytRxHighFrequency;
            stConvDest.bLeftRight = stConvSrc.bLeftRight;
            stConvDest.bUpDown = stConvSrc.bUpDown;
            stConvDest.fltCompoundAngle = stConvSrc.fltCompoundAngle;
            stConvDest.eProbeArray = stConvSrc.eProbeArray;
            stConvDest.iRxDelay = stConvSrc.iRxDelay;
            stConvDest.fltLinearWidth = stConvSrc.fltLinearWidth;
            stConvDest.fltSteering = stConvSrc.fltSteering;
            stConvDest.dblCosSteering = stConvSrc.dblCosSteering;
            stConvDest.dblSinSteering = stConvSrc.dblSinSteering;
            stConvDest.bCompound = stConvSrc.bCompound;
            stConvDest.fltCvxRadius = stConvSrc.fltCvxRadius;
            stConvDest.fltCvxAngle = stConvSrc.fltCvxAngle;
            stConvDest.dblCosCvxAngle = stConvSrc.dblCosCvxAngle;
            stConvDest.dblSinCvxAngle = stConvSrc.dblSinCvxAngle;
        }


        #endregion

        #region Properties
        /// <summary>
        /// Gets height of the scan conversion
        /// </summary>
        public static int HeightScan
        {
            get
            {
                return iHeightScanConv;
            }
        }

        /// <summary>
        /// Gets width of the scan conversion
        /// </summary>
        public static int WidthScan
        {
            get
            {
                return iWidthScanConv;
            }
        }

        /// <summary>
        /// Gets the number of mm per pixel
        /// </summary>
        public float MmPerPixel
        {
            get
            {
                // Set by the last Arc or TrapezoidGeometry call.
                return stArrayConverter.fltMmPerPixel;
            }
        }

        /// <summary>
        /// Gets number of pixels between top of the image and beginning of the sample scan (suitable when steering)
        /// </summary>
        public int ZeroOfYScale
        {
            get
            {
                // Rows between the bitmap top and the first sample. The linear and trapezoid table
                // builders reset this to 0. For convex probes it stays at Arc's (R0 − β) / mm per
                // pixel.
                return stArrayConverter.iZeroOfYScale;
            }
        }
        #endregion

        #region ScanConverterTable
        /// <summary>
        /// Builds the per-pixel lookup for linear (steered or compound) and convex probes. stInter
        /// holds one entry per pixel of the SizeImage rectangle at ptFirstPixel, in row order. Each
        /// entry stores line × 1024 + sample plus line and sample fractions scaled by 1024. Pixels
        /// without data get uiNbLinesAcq × 1024 with zero weights. The method needs fltMmPerPixel,
        /// fltY0, fltHeightDepthPixel and iNbSamplesPerLines from Arc.
        /// </summary>
        internal static void ScanConverterTable2D(ref structArrayConverter stConv, ref structInterpolation[] stInter, ref structInterpolation[] stInterXBeam)
        {
            int iFracVerDist;
            bool bError;

            if (stConv.eProbeArray == ProbeArray.LINEAR)
            {
                if (!stConv.bCompound)
                {
                    // The acquired width is centred in the bitmap. With width 512, 38.1 mm and
                    // 0.1171875 mm per pixel: iCenter = 256, and the half width is 38.1 / 0.234375
                    // + 0.5, cast to 163. The lines therefore span columns 93 to 419.
                    int iCenter = (int)((stConv.SizeBitmap.Width / 2) + 0.5);
                    int iLWidth = (int)((stConv.fltLinearWidth / (2 * stConv.fltMmPerPixel)) + 0.5);
                    int iLeft = iCenter - iLWidth;
					int iRight = iCenter + iLWidth;

                    // dblU is the sideways drift of a steered line over the full bitmap height;
                    // left (negative) steering widens the image on the left and right steering on
                    // the right. At −0.1745 rad and height 512, dblU ≈ −90.3, so iFactor = 93 +
                    // (int)(−89.8) = 4 and the image spans columns 4 to 419.
                    double dblU = stConv.SizeBitmap.Height * System.Math.Tan((double)stConv.fltSteering);
                    int iFactor;
                    if (stConv.fltSteering <= 0)
                        iFactor = iLeft + (int)(dblU + 0.5);
                    else
                        iFactor = iRight + (int)(dblU + 0.5);

                    // ptFirstSample keeps the unclamped left edge, because line positions are
                    // measured from it even when the image edge is clipped to the bitmap.
                    stConv.ptFirstSample = new Point(iLeft, 0);

					if(iLeft < 0)
						iLeft = 0;
					if(iRight > stConv.SizeBitmap.Width)
						iRight = stConv.SizeBitmap.Width;
					if(iFactor > stConv.SizeBitmap.Width)
						iFactor = stConv.SizeBitmap.Width;
					if(iFactor < 0)
						iFactor = 0;


					if(stConv.fltSteering <= 0)
					{
						stConv.ptFirstPixel = new Point(iFactor, 0);
						stConv.SizeImage.Height = stConv.SizeBitmap.Height;
						stConv.SizeImage.Width = iRight - iFactor;
					}
					else
					{
						stConv.ptFirstPixel = new Point(iLeft, 0);
						stConv.SizeImage.Height = stConv.SizeBitmap.Height;
						stConv.SizeImage.Width = iFactor - iLeft;
					}

                    // fltLinesPerPixel turns a horizontal pixel offset into a fractional line: 128
                    // × 0.1171875 / 38.1 ≈ 0.394. fltSamplesPerPixel turns a distance along the
                    // beam into samples: 1023 × 0.1171875 / 60 ≈ 1.998 for a 60 mm depth.
                    stInter = new structInterpolation[stConv.SizeImage.Width * stConv.SizeImage.Height];
                    stConv.fltLinesPerPixel = (float)stConv.uiNbLinesAcq * stConv.fltMmPerPixel / stConv.fltLinearWidth;
                    stConv.fltSamplesPerPixel = (float)((float)stConv.iNbSamplesPerLines * stConv.fltMmPerPixel / (float)stConv.iDepth);
                    stConv.iZeroOfYScale = 0;
					int iStartY = stConv.ptFirstPixel.Y;
					int iEndY = iStartY + stConv.SizeImage.Height;
					if(iEndY > stConv.SizeBitmap.Height)
						iEndY = stConv.SizeBitmap.Height - 1;
					
					int iStartX = stConv.ptFirstPixel.X;
					int iEndX = iStartX + stConv.SizeImage.Width;
					if(iEndX > stConv.SizeBitmap.Width)
						iEndX = stConv.SizeBitmap.Width;

					double dblSample = 0;
					double dblLine = 0;
					int iCount = 0;
					bool bValSample = false;
					// Reciprocal of cos(steering). A pixel iY rows down lies iY / cos θ pixels
					// along the steered beam, which has drifted sideways by that distance times
					// sin θ. dblSample removes that drift before the column is converted to a
					// line.
					double dblCosSteering = 1.0 / stConv.dblCosSteering;
					int iX=0, iY;

					for(iY=iStartY; iY<iEndY; iY++)
					{
						double dblTmp = (double)((iY - stConv.ptFirstSample.Y) * dblCosSteering);
						dblSample = (dblTmp * stConv.dblSinSteering);
						double dblTmp2 = (double)dblTmp * stConv.fltSamplesPerPixel;
                        int iISample = (int)dblTmp2;
                        // Sample index and fraction are shared by the whole row, because distance
                        // along the beam depends only on the row. For example, dblTmp2 = 500.25
                        // gives sample 500 with iFracVerDist = 256.
                        iFracVerDist = (int)((double)(dblTmp2 - iISample) * CONV_WEIGTH);
						bValSample = false;
						// A row before the first sample or past the last marks every pixel in it
						// as empty.
						if ((dblTmp2 < 0)||(iISample>stConv.iNbSamplesPerLines))
							bValSample = true;

						for(iX=iStartX; iX<iEndX; iX++)
						{   
                            dblLine = iX - stConv.ptFirstSample.X - dblSample;								
                            dblLine *= stConv.fltLinesPerPixel;
                            int iILine = (int)dblLine;
							if((bValSample) || (dblLine < 0) || (iILine >= (int)stConv.uiNbLinesAcq-1))
							{
								stInter[iCount].iSample = (int)stConv.uiNbLinesAcq * CONV_WEIGTH;
								stInter[iCount].iFracVerDist = 0;
								stInter[iCount].iFracHorDist = 0;
							}
							else
							{
								stInter[iCount].iSample = (iILine * CONV_WEIGTH) + iISample;
								stInter[iCount].iFracVerDist = iFracVerDist;
								stInter[iCount].iFracHorDist = (int)((double)(dblLine - iILine) * CONV_WEIGTH);
							}
							iCount++;
						}
					}
				}
				else
				{
					// Compound mode steers by ±fltCompoundAngle around the same footprint, so the
					// image is widened by dblU on both sides. Two tables of equal size are built:
					// stInter for the positive angle and stInterXBeam for the negative one.
					float fltCompoundAngle = stConv.fltCompoundAngle;
					double dblCosAngle = System.Math.Cos((double)fltCompoundAngle);
					double dblSinAngle = System.Math.Sin((double)fltCompoundAngle);
					int iCenter = (int)((stConv.SizeBitmap.Width / 2) + 0.5);
					int iLWidth = (int)((stConv.fltLinearWidth / (2 * stConv.fltMmPerPixel)) + 0.5);
					int iLeft = iCenter - iLWidth;
					int iRight = iCenter + iLWidth;

					double dblU = stConv.SizeBitmap.Height * System.Math.Tan((double)fltCompoundAngle);

					// 10 degrees at height 512 gives dblU ≈ 90.3, so the image runs from column 93
					// − 90 = 3 to 419 + 90 = 509.
					int iFactorLeft = iLeft - (int)(dblU + 0.5);
					int iFactorRight = iRight + (int)(dblU + 0.5);

					stConv.ptFirstSample = new Point(iLeft, 0);
					if(iLeft < 0)
						iLeft = 0;
					if(iRight > stConv.SizeBitmap.Width)
						iRight = stConv.SizeBitmap.Width;
					if(iFactorLeft > stConv.SizeBitmap.Width)
						iFactorLeft = stConv.SizeBitmap.Width;
					if(iFactorLeft < 0)
						iFactorLeft = 0;
					if(iFactorRight > stConv.SizeBitmap.Width)
						iFactorRight = stConv.SizeBitmap.Width;
					if(iFactorRight < 0)
						iFactorRight = 0;

					stConv.ptFirstPixel = new Point(iFactorLeft, 0);
					stConv.SizeImage.Height = stConv.SizeBitmap.Height;
					stConv.SizeImage.Width = iFactorRight - iFactorLeft;

					stInter = new structInterpolation[stConv.SizeImage.Width * stConv.SizeImage.Height];
					stInterXBeam = new structInterpolation[stConv.SizeImage.Width * stConv.SizeImage.Height];

					stConv.fltLinesPerPixel = (float)stConv.uiNbLinesAcq * stConv.fltMmPerPixel / stConv.fltLinearWidth;
					stConv.fltSamplesPerPixel = (float)((float)stConv.iNbSamplesPerLines * stConv.fltMmPerPixel / (float)stConv.iDepth);
					stConv.iZeroOfYScale = 0;
					int iY0Left;
					int iY1Left;
					int iX0Left;
					int iX1Left;
					double dblSampleLeft = 0;
					double dblLineLeft = 0;
					int iCountLeft = 0;
					bool bValSample = false;
					double dblCosSteering = 1.0 / dblCosAngle;
					iY0Left = stConv.ptFirstPixel.Y;
					iY1Left = iY0Left + stConv.SizeImage.Height;
					if(iY1Left > stConv.SizeBitmap.Height)
						iY1Left = stConv.SizeBitmap.Height - 1;
					iX0Left = stConv.ptFirstPixel.X;
					iX1Left = iX0Left + stConv.SizeImage.Width;
					if(iX1Left > stConv.SizeBitmap.Width)
						iX1Left = stConv.SizeBitmap.Width;
					int i;
					int j;
					for(i=iY0Left; i<iY1Left; i++)
					{
						double dblTmp = (double)((i - stConv.ptFirstSample.Y) * dblCosSteering);
						dblSampleLeft = (dblTmp * dblSinAngle);
                        double dblTmp2 = (double)dblTmp * stConv.fltSamplesPerPixel;
                        int iISample = (int)dblTmp2;
                        iFracVerDist = (int)((double)(dblTmp2 - iISample) * CONV_WEIGTH);
						bValSample = false;
						if ((dblTmp2 < 0)||(iISample>stConv.iNbSamplesPerLines))
							bValSample = true;

						for(j=iX0Left; j<iX1Left; j++)
						{
							dblLineLeft = j - stConv.ptFirstSample.X - dblSampleLeft;
							dblLineLeft *= stConv.fltLinesPerPixel;
                            int iILine = (int)dblLineLeft;
                            if ((bValSample) || (dblLineLeft < 0) || (iILine >= (int)stConv.uiNbLinesAcq - 1))
							{
								stInter[iCountLeft].iSample = (int)stConv.uiNbLinesAcq * CONV_WEIGTH;
								stInter[iCountLeft].iFracVerDist = 0;
								stInter[iCountLeft].iFracHorDist = 0;
							}
							else
							{
								stInter[iCountLeft].iSample = (iILine * CONV_WEIGTH) + iISample;
								stInter[iCountLeft].iFracVerDist = iFracVerDist;
								stInter[iCountLeft].iFracHorDist = (int)((double)(dblLineLeft - iILine) * CONV_WEIGTH);
							}
							iCountLeft++;
						}
					}
					// The second pass repeats the first with the lateral drift negated. It writes
					// stInterXBeam from the same origin and size, so both tables index pixels
					// identically.
					int iCountLeftXBeam = 0;
					dblSampleLeft = 0;
					dblLineLeft = 0;
					bValSample = false;
					dblCosSteering = 1.0 / dblCosAngle;
					iCountLeft = 0;
					iY0Left = stConv.ptFirstPixel.Y;
					iY1Left = iY0Left + stConv.SizeImage.Height;
					if(iY1Left > stConv.SizeBitmap.Height)
						iY1Left = stConv.SizeBitmap.Height - 1;
					iX0Left = stConv.ptFirstPixel.X;
					iX1Left = iX0Left + stConv.SizeImage.Width;
					if(iX1Left > stConv.SizeBitmap.Width)
						iX1Left = stConv.SizeBitmap.Width;
					for(i=iY0Left; i<iY1Left; i++)
					{
						double dblTmp = (double)((i - stConv.ptFirstSample.Y) * dblCosSteering);
						dblSampleLeft = -1.0 * (dblTmp * dblSinAngle);
                        double dblTmp2 = (double)dblTmp * stConv.fltSamplesPerPixel;
                        int iISample = (int)dblTmp2;
                        iFracVerDist = (int)((double)(dblTmp2 - iISample) * CONV_WEIGTH);
						bValSample = false;
						if ((dblTmp2 < 0) || (iISample > stConv.iNbSamplesPerLines))
							bValSample = true;

						for(j=iX0Left; j<iX1Left; j++)
						{
							dblLineLeft = j - stConv.ptFirstSample.X - dblSampleLeft;
							dblLineLeft *= stConv.fltLinesPerPixel;
                            int iILine = (int)dblLineLeft;
							if((bValSample)||(dblLineLeft<0)||(dblLineLeft >= stConv.uiNbLinesAcq - 1))
							{
								stInterXBeam[iCountLeftXBeam].iSample = (int)stConv.uiNbLinesAcq * CONV_WEIGTH;
								stInterXBeam[iCountLeftXBeam].iFracVerDist = 0;
								stInterXBeam[iCountLeftXBeam].iFracHorDist = 0;
							}
							else
							{
								stInterXBeam[iCountLeftXBeam].iSample = (iILine * CONV_WEIGTH) + iISample;
								stInterXBeam[iCountLeftXBeam].iFracVerDist = iFracVerDist;
								stInterXBeam[iCountLeftXBeam].iFracHorDist = (int)((double)(dblLineLeft - iILine) * CONV_WEIGTH);
							}
							iCountLeftXBeam++;
						}
					}
				}
				return;
			}

			// Convex path: the sector is centred in the bitmap, and its width is the chord at the
			// deepest radius. fltHeightDepthPixel 600 with half angle 0.437 rad gives 600 × sin
			// 0.437 + 0.5, cast to 254 pixels each side of centre.
			int iCenter2 = (int)((stConv.SizeBitmap.Width / 2) + 0.5);
			float fltStart = stConv.fltCvxAngle / 2.0f;
            int iHalfPixelWidth = (int)(stConv.fltHeightDepthPixel * System.Math.Sin((double)fltStart) + 0.5);
            int iLeft2 = iCenter2 - iHalfPixelWidth;
			// A left edge outside the bitmap falls back to column 0, and the right edge is clipped
			// to the bitmap width.
			if((iLeft2 < 0) || (iLeft2 > stConv.SizeBitmap.Width))
				iLeft2 = 0;

            int iRight2 = iCenter2 + iHalfPixelWidth;
			if(iRight2 > stConv.SizeBitmap.Width)
				iRight2 = stConv.SizeBitmap.Width;


			stConv.ptFirstPixel = new Point(iLeft2, 0);
			stConv.SizeImage.Width = iRight2 - iLeft2;
			stConv.SizeImage.Height = stConv.SizeBitmap.Height;
			stInter = new structInterpolation[stConv.SizeImage.Width * stConv.SizeImage.Height];
			stConv.fltSamplesPerPixel = (float)((float)stConv.iNbSamplesPerLines * stConv.fltMmPerPixel / (float)stConv.iDepth);

			int iY0, iX0;
			int iY1 = stConv.ptFirstPixel.Y;
			int iEndY2 = iY1 + stConv.SizeImage.Height;
			if(iEndY2 > stConv.SizeBitmap.Height)
				iEndY2 = stConv.SizeBitmap.Height - 1;
			int iCount2 = 0;
			int iBegin = iLeft2;
			int iEnd = iRight2;
			double dblRadius = 0;
			double dblLine2 = 0;
			double dblAngle = 0;
			// Each pixel is placed relative to the arc centre, which lies fltY0 rows above the
			// bitmap top. The atan2 of the horizontal offset over that vertical distance gives the
			// pixel's angle from the centre line.
			for(iY0=iY1; iY0<iEndY2;	iY0++)
			{
				for(iX0=iBegin; iX0<iEnd;	iX0++)
				{
					double a = -1 * fltStart;
					double b = fltStart;
					dblAngle = (double)System.Math.Atan2((double)(iX0 - iCenter2) , (double)(iY0 + stConv.fltY0));
					if ((dblAngle > a) && (dblAngle < b))
					{
						dblRadius = (double)(iY0 + stConv.fltY0);
						dblRadius = (double)System.Math.Sqrt((iX0 - iCenter2) * (iX0 - iCenter2) + dblRadius * dblRadius);
						dblRadius -= stConv.fltCvxRadius / stConv.fltMmPerPixel;
						dblRadius *= stConv.fltSamplesPerPixel;
						int iISample = (int)dblRadius;
						iFracVerDist = (int)((double)(dblRadius - iISample) * CONV_WEIGTH);
						bError = false;
						if ((dblRadius < 0 ) || (iISample > stConv.iNbSamplesPerLines))
							bError = true;
						dblLine2 = (fltStart + dblAngle) / stConv.fltThetaPerLine;
                        int iILine = (int)dblLine2;
						if ((bError) || (dblLine2 < 0) || (iILine >=(int)stConv.uiNbLinesAcq-1))
						{
							stInter[iCount2].iSample = (int)stConv.uiNbLinesAcq * CONV_WEIGTH;
							stInter[iCount2].iFracVerDist = 0;
							stInter[iCount2].iFracHorDist = 0;
						}
						else
						{
							stInter[iCount2].iSample = (iILine * CONV_WEIGTH) + iISample;
							stInter[iCount2].iFracVerDist = iFracVerDist;
							stInter[iCount2].iFracHorDist = (int)((double)(dblLine2 - iILine) * CONV_WEIGTH);
						}
                }
                    else
                    {
                        // Pixels outside the sector get the empty address as well.
                        stInter[iCount2].iSample = (int)stConv.uiNbLinesAcq * CONV_WEIGTH;
                        stInter[iCount2].iFracVerDist = 0;
                        stInter[iCount2].iFracHorDist = 0;
                    }
					iCount2++;
                }
            }
			return;
		}

        /// <summary>
        /// Builds the colour-flow table for a box of 63 lines in the middle of the B-mode field,
        /// starting at stConv.iDepth, using the pixel scale copied from the B-mode converter. CFM
        /// addresses use the per-line CFM sample count (683 or 512) as line stride instead of 1024.
        /// There are two empty addresses: 64 × stride for a sample out of range and 63 × stride for
        /// a line out of range. It ends by sending the CFM line start and adjusted receive delay to
        /// HWControls.
        /// </summary>
        internal static void ScanConverterTable2DCFM(ref structArrayConverter stConv, ref structInterpolation[] stInter)
        {
            int iNbLines = MAX_CFMLINE;
            int iFracVerDist;

            int iNbSamples = MAX_CFMDATALOW;
            int iCenter = (int)((stConv.SizeBitmap.Width / 2) + 0.5);


            if (stConv.eProbeArray == ProbeArray.LINEAR)
            {
				// Frequency 0 uses 683 samples per line and any other value 512;
				// iNbSamplesPerLines is the last valid index.
				if(stConv.bytRxHighFrequency == 0)
				{
					stConv.iNbSamplesPerLines = MAX_CFMDATALOW - 1;
					iNbSamples = MAX_CFMDATALOW;
				}
				else
				{
					stConv.iNbSamplesPerLines = MAX_CFMDATAHIGH - 1;
					iNbSamples = MAX_CFMDATAHIGH;
                }

                // The box top in pixel rows is the CFM depth over mm per pixel, so 20 mm at
                // 0.1171875 gives 170.7. The box is 63 / uiNbLinesAcq of the B-mode width: 38.1 ×
                // 63 / 128 ≈ 18.75 mm, or 80 pixels each side of centre.
                float fltNbSamplesBegin = (float)stConv.iDepth / stConv.fltMmPerPixel;
                float fltCBoxWidth = (float)stConv.fltLinearWidth * iNbLines / stConv.uiNbLinesAcq;
                int iLWidth = (int)((fltCBoxWidth / (2 * stConv.fltMmPerPixel)) + 0.5);

                // Box height in mm, scaled the same way as CfmBoxHeight: about 52.57 mm, doubled
                // for frequency 0 and halved for 2. In pixels that is 52.57 / 0.1171875 ≈ 448.6.
                float fltHeightCFMBox2 = fltHeightCFMBox * M_TO_MM;
				if(stConv.bytRxHighFrequency == 0)
					fltHeightCFMBox2 *= 2;
				else if(stConv.bytRxHighFrequency == 2)
					fltHeightCFMBox2 /= 2;


                float fltSamplesCFMBox = fltHeightCFMBox2 / stConv.fltMmPerPixel;
                // Steering shifts the box sideways over its own height, the same way the B-mode
                // linear table uses the full bitmap height.
                double dblU = (double)fltSamplesCFMBox * System.Math.Tan((double)stConv.fltSteering);
				int iLeft = iCenter - iLWidth;
				int iRight = iCenter + iLWidth;
				int iOffset;
                if (stConv.fltSteering <= 0)
                    iOffset = iLeft + (int)(dblU + 0.5);
                else
                    iOffset = iRight + (int)(dblU + 0.5);

                stConv.ptFirstSample = new Point(iLeft, (int)fltNbSamplesBegin);

				if(iLeft < 0)
					iLeft = 0;
				if(iRight > stConv.SizeBitmap.Width)
					iRight = stConv.SizeBitmap.Width;
				if(iOffset > stConv.SizeBitmap.Width)
					iOffset = stConv.SizeBitmap.Width;
				if(iOffset < 0)
					iOffset = 0;

                int vStartY = (int)fltNbSamplesBegin;
                // The box height in rows is its length along the beam times cos(steering), clipped
                // at the bitmap bottom. A negative height or width is set to 0, which leaves the
                // table empty.
                int iTotalHeight = vStartY + (int)(fltSamplesCFMBox * stConv.dblCosSteering);
				if(iTotalHeight > stConv.SizeBitmap.Height)
					iTotalHeight = stConv.SizeBitmap.Height;

				stConv.SizeImage.Height = iTotalHeight - vStartY;

				if(stConv.fltSteering <= 0)
				{
					stConv.ptFirstPixel = new Point(iOffset, vStartY);
					stConv.SizeImage.Width = iRight - iOffset;
				}
				else
				{
					stConv.ptFirstPixel = new Point(iLeft, vStartY);
					stConv.SizeImage.Width = iOffset - iLeft;
				}
				if(stConv.SizeImage.Height < 0)
					stConv.SizeImage.Height = 0;

				if(stConv.SizeImage.Width < 0)
					stConv.SizeImage.Width = 0;

				stInter = new structInterpolation[stConv.SizeImage.Width * stConv.SizeImage.Height];

				// Lines per pixel uses the 63 CFM lines over the box width, and samples per pixel
				// the CFM sample count over the box height in pixels, e.g. 511 / 448.6 ≈ 1.139.
				stConv.fltLinesPerPixel = (float)iNbLines * stConv.fltMmPerPixel / fltCBoxWidth;
				stConv.fltSamplesPerPixel = (float)((float)stConv.iNbSamplesPerLines / (float)fltSamplesCFMBox);
				stConv.iZeroOfYScale = 0;
				int iStartY = stConv.ptFirstPixel.Y;
				int iY, iX;
				int iEndY = iStartY + stConv.SizeImage.Height;
				if(iEndY > stConv.SizeBitmap.Height)
					iEndY = stConv.SizeBitmap.Height - 1;

				int iStartX = stConv.ptFirstPixel.X;
				int iEndX = iStartX + stConv.SizeImage.Width;
				if(iEndX > stConv.SizeBitmap.Width)
					iEndX = stConv.SizeBitmap.Width;

				double dblSample = 0;
				double dblLine = 0;
				int iCount = 0;
				bool bValSample = false;
				double dblCosSteering = 1.0 / stConv.dblCosSteering;

				for (iY = iStartY; iY < iEndY; iY++)
				{
					// ptFirstSample.Y is the box top, so rows are measured from there; rows above
					// it give negative distances and are marked empty.
					double dblTmp = (double)((iY - stConv.ptFirstSample.Y) * dblCosSteering);
					dblSample = (dblTmp * stConv.dblSinSteering);
                    double dblTmp2 = (double)dblTmp * stConv.fltSamplesPerPixel;
                    int iISample = (int)dblTmp2;
                    iFracVerDist = (int)((double)(dblTmp2 - iISample) * CONV_WEIGTH);
					bValSample = false;
					if ((dblTmp2 < 0)||(iISample > stConv.iNbSamplesPerLines))
						bValSample = true;

					for(iX=iStartX; iX<iEndX; iX++)
						{
						dblLine = iX - stConv.ptFirstSample.X - dblSample;
						dblLine *= stConv.fltLinesPerPixel;
						int iILine = (int)dblLine;

                        if (bValSample)
                        {
                            stInter[iCount].iSample = (iNbLines + 1) * iNbSamples;
                            stInter[iCount].iFracVerDist = 0;
                            stInter[iCount].iFracHorDist = 0;
                        }
                        else if ((dblLine < 0) || (iILine > iNbLines))
                        {
                            stInter[iCount].iSample = iNbLines * iNbSamples;
                            stInter[iCount].iFracVerDist = 0;
                            stInter[iCount].iFracHorDist = 0;
                        }
                        else
                        {
                            stInter[iCount].iSample = iILine * iNbSamples + iISample;
                            stInter[iCount].iFracVerDist = iFracVerDist;
                            stInter[iCount].iFracHorDist = (int)((double)(dblLine - iILine) * CONV_WEIGTH);
                        }
						iCount++;
					}
				}
			}
			else
			{
                // Convex CFM: frequency 0 doubles the box and uses 683 samples, 1 keeps it with
                // 512, and any other value halves it with 512.
                float fltHeightCFMBox2 = fltHeightCFMBox * M_TO_MM;

				if(stConv.bytRxHighFrequency == 0)
				{
					fltHeightCFMBox2 *= 2;
					stConv.iNbSamplesPerLines = MAX_CFMDATALOW - 1;
					iNbSamples = MAX_CFMDATALOW;
				}
				else if(stConv.bytRxHighFrequency == 1)
				{
					stConv.iNbSamplesPerLines = MAX_CFMDATAHIGH - 1;
					iNbSamples = MAX_CFMDATAHIGH;
    			}
				else
				{
					fltHeightCFMBox2 /= 2;
					stConv.iNbSamplesPerLines = MAX_CFMDATAHIGH - 1;
					iNbSamples = MAX_CFMDATAHIGH;
				}

                // Radii are in pixels from the arc centre: fltX is the inner box radius (probe
                // radius plus box start) and fltY the outer one. fltU is half the 63-line box
                // angle, e.g. 63 × 0.007874 / 2 ≈ 0.248 rad.
                float fltNbSamplesBegin = (float)stConv.iDepth / stConv.fltMmPerPixel;
                float fltSamplesCFMBox = fltHeightCFMBox2 / stConv.fltMmPerPixel;
                float fltTmp = (float)stConv.fltCvxRadius / stConv.fltMmPerPixel;
                float fltY = fltNbSamplesBegin + fltSamplesCFMBox + fltTmp;
                float fltX = fltNbSamplesBegin + fltTmp;
                float fltU = (float)(iNbLines * stConv.fltThetaPerLine) / 2.0f;
                // The box width comes from the outer radius. Its rows run from the inner arc at
                // the box edges (fltX × cos fltU) down to the outer arc on the centre line, both
                // shifted up by fltY0 into bitmap rows. Only the bottom is clipped to the bitmap.
                int iHalfPixelWidth = (int)(fltY * System.Math.Sin((double)fltU) + 0.5);
                int iLeft = iCenter - iHalfPixelWidth;

				if((iLeft < 0) || (iLeft > stConv.SizeBitmap.Width))
					iLeft = 0;
				
                int iRight = iCenter + iHalfPixelWidth;
				if(iRight > stConv.SizeBitmap.Width)
					iRight = stConv.SizeBitmap.Width;

                int iBegY = (int)(fltX * System.Math.Cos((double)fltU) + 0.5 - stConv.fltY0);
                int iEndY = (int)(fltY - stConv.fltY0);
                if (iEndY > stConv.SizeBitmap.Height)
                    iEndY = stConv.SizeBitmap.Height;


				stConv.ptFirstPixel = new Point(iLeft,iBegY);
				
				stConv.SizeImage.Width = iRight - iLeft;
				stConv.SizeImage.Height = iEndY - iBegY;
				stInter = new structInterpolation[stConv.SizeImage.Width * stConv.SizeImage.Height];

                stConv.fltSamplesPerPixel = (float)((float)stConv.iNbSamplesPerLines / (float)fltSamplesCFMBox);
				int iStartY = stConv.ptFirstPixel.Y;
				int iY, iX;
				int iEndY2 = iStartY + stConv.SizeImage.Height;
				if(iEndY2 > stConv.SizeBitmap.Height)
					iEndY2 = stConv.SizeBitmap.Height- 1 ;

				int iStartX = stConv.ptFirstPixel.X;
				int iEndX = iStartX + stConv.SizeImage.Width;
				if(iEndX > stConv.SizeBitmap.Width)
					iEndX = stConv.SizeBitmap.Width;

				double dblRadius = 0;
				double dblLine = 0;
				double dblAngle = 0;
				int iCount = 0;
				for(iY=iStartY; iY<iEndY2;	iY++)
				{
					for (iX=iStartX; iX<iEndX;iX++)
					{
						float fltMin = -fltU;
						float fltMax = fltU;
						// Same polar test as the B-mode convex table, but the radius is measured
						// from the box's inner edge and the line from the box's left angle.
						dblAngle = (double)System.Math.Atan2((double)(iX - iCenter) , (double)(iY + stConv.fltY0));

						if ((dblAngle > fltMin) && (dblAngle < fltMax))
						{
							dblRadius = (double)(iY + stConv.fltY0);
							dblRadius = (double)System.Math.Sqrt((iX - iCenter) * (iX - iCenter) + dblRadius * dblRadius);
							dblRadius -= fltTmp + fltNbSamplesBegin;
							dblRadius *= stConv.fltSamplesPerPixel;
							int iISample = (int)dblRadius;
							iFracVerDist = (int)((double)(dblRadius - iISample) * CONV_WEIGTH);

						    dblLine = (fltU + dblAngle) / (stConv.fltThetaPerLine * 1.0f);
							int iILine = (int)dblLine;

						    // Inside the box angle, a sample out of range gives 64 × stride and a
						    // line out of range gives 63 × stride. Pixels outside the box angle
						    // also get 64 × stride.
						    if (((dblRadius < 0 ) || (iISample > stConv.iNbSamplesPerLines)))
						    {
						        stInter[iCount].iSample = (iNbLines + 1) * iNbSamples;
						        stInter[iCount].iFracVerDist = 0;
						        stInter[iCount].iFracHorDist = 0;
						    }
						    else if ((dblLine < 0) || (iILine >iNbLines)) 
						    {
						        stInter[iCount].iSample = iNbLines * iNbSamples;
						        stInter[iCount].iFracVerDist = 0;
						        stInter[iCount].iFracHorDist = 0;
						    }
						    else
						    {
						        stInter[iCount].iSample = iILine * iNbSamples + iISample;
						        stInter[iCount].iFracVerDist = iFracVerDist;
						        stInter[iCount].iFracHorDist = (int)((double)(dblLine - iILine) * CONV_WEIGTH);
						    }
						}
                        else
                        {
						    stInter[iCount].iSample = (iNbLines + 1) * iNbSamples;
						    stInter[iCount].iFracVerDist = 0;
						    stInter[iCount].iFracHorDist = 0;
                        }
						iCount++;
					}
				}
			}
				
			// The CFM line start puts the 63 lines in the middle of the acquisition: 128 lines
			// give (128 − 63) / 2 = 32. The delay adjustment is depth × 0.001 × 2 × 60e6 / (1540 ×
			// 16), so 20 mm gives about 97.4. That value is truncated to 97 and added to iRxDelay
			// before the byte cast.
			LanvoVex.Controls.HWControls.SetCfmLineStart((byte)((stConv.uiNbLinesAcq - MAX_CFMLINE) / 2));
			int iDepth_Adj = (int)(stConv.iDepth * MM_TO_M * 2 * ACQ_FREQ / (ScanConverter.SpeedOfSound * DOUBLER_CST));
            LanvoVex.Controls.HWControls.AdjustCfmRxDelay((byte)(stConv.iRxDelay + iDepth_Adj));
        }

		/// <summary>
		/// Builds the table for split-array probes, showing the two halves of the acquisition side
		/// by side. The bitmap is split into two panes of (width − 12) / 2 columns with a 12-column
		/// gap. The first uiNbLinesAcq / 2 lines fill the left pane, and lines from (uiNbLinesAcq +
		/// 1) / 2 onward fill the right. Each left-pane pixel is also written iGap + iFinalLeft
		/// entries further on, with its line shifted by iOffsetR. SizeImage.Width ends as the full
		/// row stride.
		/// </summary>
		internal static void ScanConverterTable2DHalfnHalf(ref structArrayConverter stConv, ref structInterpolation[] stInter, ref structInterpolation[] stInterXBeam)
		{
			int iGap = 12;
			int iDistX = (int)(stConv.uiNbLinesAcq / 2);
			int iOffsetR = (int)((stConv.uiNbLinesAcq + 1) / 2);

			int iCenter, iLeft, iFinalLeft;

			int iLWidth;

			int iFracVerDist;
			bool bError;

			if ((int)stConv.eProbeArray == (int)ProbeArray.LINEAR)
			{
				// With width 512, iFinalLeft = 250 and the pane centre is column 125. The right
				// copy of a pixel lands 12 + 250 = 262 columns to the right, and each pane holds
				// half the linear width.
				iFinalLeft = (stConv.SizeBitmap.Width - iGap) / 2;
				iCenter = (int)((iFinalLeft / 2) + 0.5);
				iLWidth = (int)((stConv.fltLinearWidth / (2*2 * stConv.fltMmPerPixel)) + 0.5);

				int iL = iCenter - iLWidth;
				int iR = iCenter + iLWidth;
				double dblU = stConv.SizeBitmap.Height * System.Math.Tan((double)stConv.fltSteering);
				int iValue;
				if (stConv.fltSteering <= 0)
					iValue = iL + (int)(dblU + 0.5);
				else
					iValue = iR + (int)(dblU + 0.5);

				stConv.ptFirstSample = new Point(iL, 0);

				if (iL < 0)
					iL = 0;
				if (iR > iFinalLeft)
					iR = iFinalLeft;
				if (iValue > iFinalLeft)
					iValue = iFinalLeft;
				if (iValue < 0)
					iValue = 0;


				if (stConv.fltSteering <= 0)
				{
					stConv.ptFirstPixel = new Point(iValue, 0);
					stConv.SizeImage.Height = stConv.SizeBitmap.Height;
					stConv.SizeImage.Width = iR - iValue;
				}
				else
				{
					stConv.ptFirstPixel = new Point(iL, 0);
					stConv.SizeImage.Height = stConv.SizeBitmap.Height;
					stConv.SizeImage.Width = iValue - iL;
				}

				int iImageWidth = stConv.SizeImage.Width;

				stInter = new structInterpolation[(iFinalLeft + iImageWidth + iGap) * stConv.SizeImage.Height];

				// The line scale uses half the lines over half the width, e.g. 64 lines over 19.05
				// mm.
				stConv.fltLinesPerPixel = (float)iDistX * stConv.fltMmPerPixel / (stConv.fltLinearWidth / 2.0f);
				stConv.fltSamplesPerPixel = (float)((float)stConv.iNbSamplesPerLines * stConv.fltMmPerPixel / (float)stConv.iDepth);
				stConv.iZeroOfYScale = 0;
				int iStartY = stConv.ptFirstPixel.Y;
				int iEndY = iStartY + stConv.SizeImage.Height;
				if (iEndY > stConv.SizeBitmap.Height)
					iEndY = stConv.SizeBitmap.Height - 1;

				int iStartX = stConv.ptFirstPixel.X;
				int iEndX = iStartX + stConv.SizeImage.Width;
				if (iEndX > iFinalLeft)
					iEndX = iFinalLeft;

				double dblSample = 0;
				double dblLine = 0;
				int iCount = 0;
				bool bValSample = false;
				double dblCosSteering = 1.0 / stConv.dblCosSteering;
				int iY, iX;
				for (iY = iStartY; iY < iEndY; iY++)
				{
					double dblTmp = (double)((iY - stConv.ptFirstSample.Y) * dblCosSteering);

					dblSample = (dblTmp * stConv.dblSinSteering);
                    double dblTmp2 = (double)dblTmp * stConv.fltSamplesPerPixel;
                    int iISample = (int)dblTmp2;
                    iFracVerDist = (int)((double)(dblTmp2 - iISample) * CONV_WEIGTH);
					bValSample = false;
					if ((dblTmp2 < 0)||(iISample>stConv.iNbSamplesPerLines))
						bValSample = true;

					for (iX = iStartX; iX < iEndX; iX++)
					{
						dblLine = iX - stConv.ptFirstSample.X - dblSample;
						dblLine *= stConv.fltLinesPerPixel;
                        int iILine = (int)dblLine;
						// The empty address is (iDistX + iOffsetR) × 1024, which for 128 lines is
						// 131072, the same value as uiNbLinesAcq × 1024 in the other tables. Line
						// n in the left pane maps to line n + 64 in the right.
						if ((bValSample) || (dblLine < 0) || (iILine >= (int)iDistX - 1))
						{
							stInter[iCount].iSample = (int)(iDistX + iOffsetR) * CONV_WEIGTH;
							stInter[iCount].iFracVerDist = 0;
							stInter[iCount].iFracHorDist = 0;
							stInter[iCount + iGap + iFinalLeft].iSample = (int)(iDistX + iOffsetR) * CONV_WEIGTH;
							stInter[iCount + iGap + iFinalLeft].iFracVerDist = 0;
							stInter[iCount + iGap + iFinalLeft].iFracHorDist = 0;
						}
						else
						{
							stInter[iCount].iSample = (iILine * CONV_WEIGTH) + iISample;
							stInter[iCount].iFracVerDist = iFracVerDist;
							stInter[iCount].iFracHorDist = (int)((double)(dblLine - iILine) * CONV_WEIGTH);
							stInter[iCount + iGap + iFinalLeft].iSample = ((iILine + iOffsetR) * CONV_WEIGTH) + iISample;
							stInter[iCount + iGap + iFinalLeft].iFracVerDist = iFracVerDist;
							stInter[iCount + iGap + iFinalLeft].iFracHorDist = stInter[iCount].iFracHorDist;
						}
						iCount++;
					}
					// After the left pane, entries are filled empty up to where the right copy
					// starts. The count then skips the right copy already written, so each row is
					// left image, padding, right image, with a stride of iImageWidth + 12 +
					// iFinalLeft.
					while (iX < iStartX + iGap + iFinalLeft)
					{
						stInter[iCount].iSample = (int)(iDistX + iOffsetR) * CONV_WEIGTH;
						stInter[iCount].iFracVerDist = 0;
						stInter[iCount].iFracHorDist = 0;
						iX++;
						iCount++;
					}
					iCount += iImageWidth;
				}
				stConv.SizeImage.Width = iImageWidth + iGap + iFinalLeft;
				return;
			}


			// The convex split-array path uses the same layout: the sector is centred in the left
			// pane and each pixel is copied into the right pane.
			iFinalLeft = (stConv.SizeBitmap.Width - iGap) / 2;

			iCenter = (int)((iFinalLeft / 2) + 0.5);
			float fltAngleStart = stConv.fltCvxAngle / 2.0f;
            int iHalfPixelWidth = (int)(stConv.fltHeightDepthPixel * System.Math.Sin((double)fltAngleStart) + 0.5);
            iLeft = iCenter - iHalfPixelWidth;
			if ((iLeft < 0) || (iLeft > iFinalLeft))
				iLeft = 0;

			int iRight = iCenter + iHalfPixelWidth;
			if (iRight > iFinalLeft)
				iRight = iFinalLeft;


			stConv.ptFirstPixel = new Point(iLeft, 0);
			// Here iLWidth is the sector width in pixels; it sets both the row stride and the
			// final width.
			iLWidth = iRight - iLeft;
			stConv.SizeImage.Height = stConv.SizeBitmap.Height;
			stInter = new structInterpolation[(iLWidth + iGap + iFinalLeft) * stConv.SizeImage.Height];
			stConv.fltSamplesPerPixel = (float)((float)stConv.iNbSamplesPerLines * stConv.fltMmPerPixel / (float)stConv.iDepth);
			int iY0, iX0;
			int iY1 = stConv.ptFirstPixel.Y;
			int iEndY2 = iY1 + stConv.SizeImage.Height;
			if (iEndY2 > stConv.SizeBitmap.Height)
				iEndY2 = stConv.SizeBitmap.Height - 1;
			int iCount2 = 0;
			int iBegin = iLeft;
			int iEnd = iRight;
			double dblRadius = 0;
			double dblLine2 = 0;
			double dblAngle = 0;
			for (iY0 = iY1; iY0 < iEndY2; iY0++)
			{
				for (iX0 = iBegin; iX0 < iEnd; iX0++)
				{
					float a = -1 * fltAngleStart;
					float b = fltAngleStart;
					dblAngle = (double)System.Math.Atan2((double)(iX0 - iCenter), (double)(iY0 + stConv.fltY0));
					if ((dblAngle > a) && (dblAngle < b))
					{
						dblRadius = (double)(iY0 + stConv.fltY0);
						dblRadius = (double)System.Math.Sqrt((iX0 - iCenter) * (iX0 - iCenter) + dblRadius * dblRadius);
						dblRadius -= stConv.fltCvxRadius / stConv.fltMmPerPixel;
						dblRadius *= stConv.fltSamplesPerPixel;
                        int iISample = (int)dblRadius;
                        iFracVerDist = (int)((double)(dblRadius - iISample) * CONV_WEIGTH);
						bError = false;

						if ((dblRadius < 0) || (iISample > stConv.iNbSamplesPerLines))
							bError = true;
						dblLine2 = (fltAngleStart + dblAngle) / stConv.fltThetaPerLine;
                        int iILine = (int)dblLine2;
						if ((bError) || (dblLine2 < 0) || (iILine >= (int)iDistX - 1))
						{
							stInter[iCount2].iSample = (int)(iDistX + iOffsetR) * CONV_WEIGTH;
							stInter[iCount2].iFracVerDist = 0;
							stInter[iCount2].iFracHorDist = 0;
							stInter[iCount2 + iGap + iFinalLeft].iSample = (int)(iDistX + iOffsetR) * CONV_WEIGTH;
							stInter[iCount2 + iGap + iFinalLeft].iFracVerDist = 0;
							stInter[iCount2 + iGap + iFinalLeft].iFracHorDist = 0;
						}
						else
						{
							stInter[iCount2].iSample = (iILine * CONV_WEIGTH) + iISample;
							stInter[iCount2].iFracVerDist = iFracVerDist;
							stInter[iCount2].iFracHorDist = (int)((double)(dblLine2 - iILine) * CONV_WEIGTH);
							stInter[iCount2 + iGap + iFinalLeft].iSample = ((iILine + iOffsetR) * CONV_WEIGTH) + iISample;
							stInter[iCount2 + iGap + iFinalLeft].iFracVerDist = iFracVerDist;
							stInter[iCount2 + iGap + iFinalLeft].iFracHorDist = stInter[iCount2].iFracHorDist;


						}
					}
					else
					{
						stInter[iCount2].iSample = (int)(iDistX + iOffsetR) * CONV_WEIGTH;
						stInter[iCount2].iFracVerDist = 0;
						stInter[iCount2].iFracHorDist = 0;
						stInter[iCount2 + iGap + iFinalLeft].iSample = (int)(iDistX + iOffsetR) * CONV_WEIGTH;
						stInter[iCount2 + iGap + iFinalLeft].iFracVerDist = 0;
						stInter[iCount2 + iGap + iFinalLeft].iFracHorDist = 0;
					}
					iCount2++;
				}
				while (iX0 < iBegin + iGap + iFinalLeft)
				{
					stInter[iCount2].iSample = (int)(iDistX + iOffsetR) * CONV_WEIGTH;
					stInter[iCount2].iFracVerDist = 0;
					stInter[iCount2].iFracHorDist = 0;
					iX0++;
					iCount2++;
				}
				iCount2 += iLWidth;

			}
			stConv.SizeImage.Width = iLWidth + iGap + iFinalLeft;
			return;
        }

		#endregion ScanConverterTable

        #region Arc methods
        /// <summary>
        /// Creates a circular arc for external and direct scan conversion procedure
        /// </summary>
        /// <param name="stArray">curvilinear structure</param>
        /// <param name="bHW">is the hardware updated</param>
        internal static void Arc(ref structArrayConverter stArray, bool bHW)
        {
            // Computes scale and per-line geometry for linear and convex probes. It sets mm per
            // pixel so the depth fits the bitmap height, the sampling step and true depth, each
            // line's start and end pixel and scaled step, and the sample count per line. The table
            // builders then read fltMmPerPixel, fltY0, fltHeightDepthPixel and iNbSamplesPerLines
            // from the structure.
            int i = (int)stArray.uiNbLinesAcq;

            iX0 = new int[(int)stArray.uiNbLinesAcq];
            iY0 = new int[(int)stArray.uiNbLinesAcq];
            iX1 = new int[(int)stArray.uiNbLinesAcq];
            iY1 = new int[(int)stArray.uiNbLinesAcq];
            iIntStep = new int[(int)stArray.uiNbLinesAcq];
            iInitStep = new int[(int)stArray.uiNbLinesAcq];

            float fltAngle = 0;
            float fltR0 = 0;

            int p = stArray.iDepth;
            int iRSScanWidth = stArray.SizeBitmap.Width;
            int iRSScanHeight = stArray.SizeBitmap.Height;

            double dblMmPerPixel;
            double dblOrdinateCenter;
            double dblF;

            int iMod;
            int[] iL = new int[(int)stArray.uiNbLinesAcq];

            iStartLinePosition = 0;
            iEndLinePosition = (int)stArray.uiNbLinesAcq - 1;
            // (width − 1) / 2 is integer division, so a 512-wide bitmap gives column 255.
            // dblOrdinateCenter holds the same value and serves as the half-width limit when
            // clipping convex lines.
            dblOrdinateCenter = (iRSScanWidth - 1) / 2;
            double dblAbscissCenter = (iRSScanWidth - 1) / 2;
            iMod = iRSScanHeight;

            // Calculate dblMmPerPixel for Curvilinear and Linear
            double dblB;
            double dblR;
            double dblAlpha;
            double dblBeta;
            double dblZetta;
            double dblBr;
            double dblNum1;
            double dblDen1;
            byte bytBrAd;

            // For convex probes, β = R0 cos(half sector) is the depth of the sector edges below
            // the arc centre, so the height covers from there down to R0 + depth. R0 = 40, sector
            // 0.874 rad and depth 60 give (60 + 40 − 36.24) / 512 ≈ 0.1245 mm per pixel.
            if (stArray.eProbeArray == ProbeArray.CONVEX)
            {
                fltAngle = stArray.fltCvxAngle;
                fltR0 = stArray.fltCvxRadius;
                dblAlpha = fltAngle / 2;
                dblBeta = fltR0 * System.Math.Cos(dblAlpha);
                dblB = (p + fltR0 - dblBeta) / iMod;
                dblMmPerPixel = dblB;
            }
            else
            {
                dblAlpha = 0;
                dblBeta = 0;
                // For linear probes the depth is measured along the steered line, so mm per pixel
                // is depth / (height × cos steering). 60 mm over 512 unsteered rows gives
                // 0.1171875.
                dblMmPerPixel = (double)p / (double)(iMod * System.Math.Cos((double)stArray.fltSteering));
                fltR0 = stArray.fltLinearWidth;
                fltAngle = stArray.fltSteering;
            }

            double dblFPGADiv;
            byte bytBrF;
            //Calculate BrAD
            dblZetta = (SpeedOfSound * 2) / (float)ACQ_FREQ;
            // dblZetta = 2 × 1540 / 60e6 ≈ 5.133e-5, so dblBr is the depth in metres over 16 ×
            // dblZetta, about 1.2175 per mm. 60 mm gives 73.05; frequency 2 doubles this and 0
            // halves it. The rounded step is never below 64, so 30 mm at normal frequency (36.5)
            // becomes 64.
            dblBr = (double)(p * MM_TO_M / (dblZetta * 16));
            if (stArray.bytRxHighFrequency == 2)
            {
                dblBr *= 2;
            }
            else if (stArray.bytRxHighFrequency == 0)
            {
                dblBr /= 2;
            }


            bytBrF = (byte)(dblBr + 0.5);

            if (bytBrF < 64)
                bytBrF = 64;

            // True depth is the rounded step converted back to metres, with the frequency scaling
            // undone, so rounding and the 64 floor show up here. Step 73 gives about 0.05996 m and
            // step 64 about 0.0526 m.
            dblTrueDepth = bytBrF * dblZetta * 16;
            if (stArray.bytRxHighFrequency == 2)
            {
                dblTrueDepth /= 2;
            }
            else if (stArray.bytRxHighFrequency == 0)
            {
                dblTrueDepth *= 2;
            }


            // Only the live path, with bHW true, sends the step to the hardware.
            if (bHW)
                HWControls.SetRxIntStep(bytBrF);

            // Depth per sample at the chosen step, in metres: 1540 × 73 / (120e6 × 16) ≈ 5.855e-5
            // at normal frequency.
            dblZetta = (SpeedOfSound * bytBrF) / (ACQ_ALT_FREQ * 16.0f);
            if (stArray.bytRxHighFrequency == 2)
            {
                dblZetta /= 2;
            }
            else if (stArray.bytRxHighFrequency == 0)
            {
                dblZetta *= 2;
            }

            // Samples per pixel scaled by 8192: 0.1171875 mm over 5.855e-5 m is about 2.001,
            // giving a pixel step of about 16396.
            dblNum1 = dblMmPerPixel * MM_TO_M;
            dblDen1 = dblNum1 / dblZetta;
            dblFPGADiv = dblDen1 * CONV_VALUE;

            int i0 = (int)stArray.uiNbLinesAcq;

            double dblInc = (double)(p / dblMmPerPixel);
            double dblIncW = (double)(fltR0 / dblMmPerPixel);

            // Convex lines are placed in mirrored pairs from the centre index (n − 1) / 2, the
            // pair at step x lying x × fltAngle / n radians from vertical. iX0/iY0 is where a line
            // meets the probe face at radius R0, and iX1/iY1 where it reaches R0 + depth. All
            // positions are bitmap pixels, with the arc centre at row −β / mm per pixel.
            if (stArray.eProbeArray != ProbeArray.LINEAR)
            {
                int iLinesFovCenter;
                double x0, y0, cos_T, sin_T, tan_T, dblY, dblStep;
                double dblY0 = -dblBeta / dblMmPerPixel;
                int iB = (int)((i0 - 1) / 2);
                iLinesFovCenter = iB;
                int iHi0 = (int)(i0 / 2);

                double dblInterleaveAngle = fltAngle / i0;

                for (int x = 0; x <= iHi0; x++)
                {
                    cos_T = System.Math.Cos(x * dblInterleaveAngle * -1);
                    sin_T = System.Math.Sin(x * dblInterleaveAngle * -1);
                    x0 = dblIncW * sin_T;
                    y0 = dblIncW * cos_T;

                    dblF = (dblInc + dblIncW) * sin_T;
                    dblR = (dblInc + dblIncW) * cos_T;
                    dblStep = dblFPGADiv / cos_T;
                    dblY = System.Math.Abs(dblF);
                    // When a line's end falls outside the bitmap width, it is pulled back along
                    // the line to the side edge. The radius is shortened by the overshoot over tan
                    // θ, and the end column is set to the edge.
                    if (dblY > dblOrdinateCenter)
                    {
                        tan_T = System.Math.Abs(sin_T / cos_T);
                        dblR -= (dblY - dblOrdinateCenter) / tan_T;
                        dblF = -dblOrdinateCenter;
                    }

                    iX0[iB] = (int)(dblAbscissCenter - x0 + 0.5);
                    if ((dblY0 + y0) < 0.0)
                        y0 = -dblY0;
                    iY0[iB] = (int)(dblY0 + y0 + 0.5);
                    iX1[iB] = (int)(dblAbscissCenter - dblF + 0.5);
                    iY1[iB] = (int)(dblY0 + dblR + 0.5);
                    iL[iB] = 0;
                    iIntStep[iB] = (int)(dblStep + 0.5);
                    // iInitStep is the gap from the line's start row to the next whole row, times
                    // the step. A start at row 12.3 with step 16400 gives (13 − 12.3) × 16400 =
                    // 11480.
                    iInitStep[iB] = (int)(((double)(System.Math.Ceiling(dblY0 + y0)) - dblY0 - y0) * dblStep);

                    if (iLinesFovCenter >= 0)
                    {
                        iX0[iLinesFovCenter] = (int)(dblAbscissCenter + x0 + 0.5);
                        iY0[iLinesFovCenter] = (int)(dblY0 + y0 + 0.5);
                        iX1[iLinesFovCenter] = (int)(dblAbscissCenter + dblF + 0.5);
                        iY1[iLinesFovCenter] = (int)(dblY0 + dblR + 0.5);
                        iL[iLinesFovCenter] = 0;
                        iIntStep[iLinesFovCenter] = iIntStep[iB];
                        iInitStep[iLinesFovCenter] = iInitStep[iB];
                    }
                    iB++;
                    iLinesFovCenter--;
                }

                // Convex rows start where the sector edges meet the face, at (R0 − β) / mm per
                // pixel, so (40 − 36.24) / 0.1245 gives about 30 rows. fltHeightDepthPixel is the
                // outer radius R0 + depth in pixels.
                stArray.iZeroOfYScale = (int)((double)((fltR0 - dblBeta) / dblMmPerPixel) + 0.5);
                stArray.fltHeightDepthPixel = (float)(dblInc + dblIncW);
            }
            else
            {
                // Linear lines are evenly spaced over the linear width, dblLj pixels apart; 38.1 /
                // 0.1171875 / 127 ≈ 2.56. Each runs the full height and is shifted at the bottom
                // by height × sin(steering).
                double dblLj = (double)(fltR0 / dblMmPerPixel) / ((double)i - 1);
                int iLBeg = (int)((i - 1) / 2);
                int iLEnd = iLBeg;
                int i1 = (int)(i / 2);
                float fltOff = (float)(iRSScanHeight * System.Math.Sin((double)fltAngle));

                for (int x = 0; x <= i1; x++)
                {
                    iX0[iLBeg] = (int)((double)dblAbscissCenter + dblLj * (double)x + 0.5);
                    iY0[iLBeg] = 0;
                    iX1[iLBeg] = iX0[iLBeg] + (int)(fltOff + 0.5);
                    iY1[iLBeg] = iRSScanHeight;
                    iL[iLBeg] = 0;
                    iIntStep[iLBeg] = (int)(dblFPGADiv + 0.5);

                    // With an even line count the right side has one more line than the left: the
                    // last step has no left line (as in the convex branch).
                    if (iLEnd >= 0)
                    {
                        iX0[iLEnd] = (int)((double)dblAbscissCenter - dblLj * (double)x + 0.5);
                        iY0[iLEnd] = iY0[iLBeg];
                        iX1[iLEnd] = iX0[iLEnd] + (int)(fltOff + 0.5);
                        iY1[iLEnd] = iY1[iLBeg];
                        iL[iLEnd] = 0;
                        iIntStep[iLEnd] = iIntStep[iLBeg];
                        // The first left-going line whose start is at or left of column 0 sets
                        // iStartLinePosition to the index just inward of it.
                        if (iX0[iLEnd] <= 0 && iStartLinePosition == 0)
                            iStartLinePosition = iLEnd + 1;
                    }
                    iLBeg++;
                    iLEnd--;
                }

                stArray.iZeroOfYScale = 0;
                stArray.fltHeightDepthPixel = (float)dblInc;
            }
            iEndLinePosition = (int)stArray.uiNbLinesAcq - 1 - iStartLinePosition;
            // fltY0 is β in pixels: for convex probes the arc centre lies this many rows above the
            // bitmap top, and for linear probes it is 0.
            stArray.fltY0 = (float)(dblBeta / dblMmPerPixel);
            stArray.fltMmPerPixel = (float)dblMmPerPixel;

            // The sample count uses the unrounded step, which cancels the depth and frequency
            // terms and leaves about 1024, clamped to 1023. Only when the step falls under 64 does
            // the floor value apply: 30 mm at normal frequency gives 0.03 / 5.133e-5 ≈ 584
            // samples.
            dblZetta = (double)(SpeedOfSound * dblBr) / (ACQ_ALT_FREQ * 16.0);
            bytBrAd = (byte)(dblBr + 0.5);
            if (bytBrAd < 64)
                dblZetta = (SpeedOfSound * 64) / (ACQ_ALT_FREQ * 16.0);

			if(stArray.bytRxHighFrequency == 2)
			{
				dblZetta /= 2;
			}
			else if(stArray.bytRxHighFrequency == 0)
			{
				dblZetta *= 2;
			}

            stArray.iNbSamplesPerLines = (int)(p * MM_TO_M / dblZetta);
            if (stArray.iNbSamplesPerLines > MAX_SAMPLES - 1)
                stArray.iNbSamplesPerLines = MAX_SAMPLES - 1;
        }
        #endregion

        #region Trapezoid methods
        /// <summary>
        /// Builds the interpolation table for the trapezoid and phased array scan conversion
        /// </summary>
        /// <param name="stConv">array converter structure</param>
        internal static void ScanConverterTable2DTrap(ref structArrayConverter stConv, ref structInterpolation[] stInter, ref structInterpolation[] stInterXBeam)
        {
            // Builds the trapezoid or phased-array table in three column bands per row. The left
            // fan holds 31 steered lines pivoting at the left edge of the centre block, the centre
            // block holds uiNbLinesCenter vertical lines, and the right fan pivots at the block's
            // right edge. Table line indices run 0–30 for the left fan, from 31 for the centre
            // block and from 31 + centre count for the right fan. It reads the values
            // TrapezoidGeometry sets.
            double AngleOfFirstBeam = TRAP_ANGLE;

            if (stConv.bPA)
            {
				AngleOfFirstBeam = PA_ANGLE;
			}

			int SIDELINE = SIDE_LINE;
			int iFracVerDist;
			bool bError;

            int p = (int)(stConv.uiNbLinesCenter);

            int iCenter = (int)((stConv.SizeBitmap.Width / 2) + 0.5);
            // dblAngle is the fan's full angle, 31 × 0.5° ≈ 0.2705 rad. dblSamplesPerPixel holds
            // fltHeightDepthPixel × sin(dblAngle), the fan's horizontal reach at the outer radius,
            // which is added to the centre half width to find the outer image edges.
            double dblHalfSideLength = stConv.fltLinearWidth / (2 * stConv.fltMmPerPixel);
            double dblAngle = AngleOfFirstBeam * SIDELINE * System.Math.PI / 180;
            double dblSamplesPerPixel = stConv.fltHeightDepthPixel * System.Math.Sin(dblAngle);
            double dblSpeedOfSoundQuad = (double)(SpeedOfSound * DOUBLER_CST) / ACQ_ALT_FREQ;
            // The rx delay becomes a distance in pixels: iRxDelay × 1540 × 16 / 120e6 m, times
            // 1000, over mm per pixel. A delay of 10 at 0.12 mm per pixel gives 10 × 0.2053 / 0.12
            // ≈ 17.1 pixels, which is subtracted from every radius before it becomes a sample.
            double dblPixelRxDelay = (double)(stConv.iRxDelay * dblSpeedOfSoundQuad * 1000/ (double)stConv.fltMmPerPixel);
            double dblLength = dblHalfSideLength + dblSamplesPerPixel;

            // Edges below column 0 move to column 1, and right edges are kept below the bitmap
            // width.
            int iLeft = (int)(iCenter - dblLength + 0.5);
            if (iLeft < 0)
                iLeft = 1;
            stConv.ptFirstPixel = new Point(iLeft, 0);

            int iRight = (int)(iCenter + dblLength + 0.5);
            if (iRight >= stConv.SizeBitmap.Width)
                iRight = stConv.SizeBitmap.Width - 1;
            int iLeft1 = (int)(iCenter - dblHalfSideLength + 0.5);
            stConv.ptFirstSample = new Point(iLeft1, (int)(stConv.fltY0 + 0.5));

            if (iLeft1 <= 0)
                iLeft1 = 1;
            int iRight1 = (int)(iCenter + dblHalfSideLength + 0.5);
            if (iRight1 >= stConv.SizeBitmap.Width)
                iRight1 = stConv.SizeBitmap.Width - 1;

            stConv.SizeImage.Width = iRight - iLeft;
            stConv.SizeImage.Height = stConv.SizeBitmap.Height;
            stInter = new structInterpolation[stConv.SizeImage.Width * stConv.SizeImage.Height];
            // iWidth is the table length; every band loop stops writing once iCount2 reaches it.
            int iWidth = stConv.SizeImage.Width * stConv.SizeImage.Height;


            stConv.fltLinesPerPixel = p * stConv.fltMmPerPixel / stConv.fltLinearWidth;
            stConv.fltSamplesPerPixel = (float)((float)stConv.iNbSamplesPerLines * stConv.fltMmPerPixel / (float)stConv.iDepth);
            stConv.iZeroOfYScale = 0;
            int iStartY = stConv.ptFirstPixel.Y;
            int iEndY = iStartY + stConv.SizeImage.Height;
            if (iEndY > stConv.SizeBitmap.Height)
                iEndY = stConv.SizeBitmap.Height;

            int iBegin = iLeft;
            int iEnd = iLeft1;
            int iEndC = iRight1;

            int iBeginR = iRight1;
            int iEndR = iRight;
            int iXTotLimitBegin = SIDELINE + p;
            int iXtotLimitEnd = (int)stConv.uiNbLinesAcq;
            float fltAngle = (float)(AngleOfFirstBeam * System.Math.PI / 180);
			int iCount2=0;
			int iY0, i0;
            double dblRadius, dblLine, dblPixelAngle;
            int iLine;
            int iLineIndex;
            int iSample;

            for (iY0 = iStartY; iY0 < iEndY; iY0++)
            {

                double a = -1 * dblAngle;
                double b = 0;

                for (i0 = iBegin; i0 < iEnd; i0++)
                {
                    if (iCount2 >= iWidth)
                        break;
                    dblPixelAngle = (double)System.Math.Atan2((double)(i0 - iEnd) , (double)iY0 + (double)stConv.fltY0);

                    if ((dblPixelAngle >= a) && (dblPixelAngle < b))
                    {
                        dblRadius = (double)(iY0 + stConv.fltY0);
                        dblRadius = (double)System.Math.Sqrt((i0 - iEnd) * (i0 - iEnd) + dblRadius * dblRadius);
                        dblRadius -= dblPixelRxDelay;
                        dblRadius *= stConv.fltSamplesPerPixel;
                        iSample = (int)dblRadius;
                        iFracVerDist = (int)((double)(dblRadius - iSample) * CONV_WEIGTH);
                        bError = false;
                        if ((dblRadius < 0) || (iSample > stConv.iNbSamplesPerLines))
                            bError = true;
                        dblLine = (dblAngle + dblPixelAngle) / fltAngle;
                        iLine = (int)dblLine;
                        if ((bError) || (iLine < 0) || (iLine >= SIDELINE))
                        {
                            stInter[iCount2].iSample = (int)stConv.uiNbLinesAcq * CONV_WEIGTH;
                            stInter[iCount2].iFracVerDist = 0;
                            stInter[iCount2].iFracHorDist = 0;
                        }
                        else
                        {
                            stInter[iCount2].iSample = (iLine * CONV_WEIGTH) + iSample;
                            stInter[iCount2].iFracVerDist = iFracVerDist;
                            stInter[iCount2].iFracHorDist = (int)((double)(dblLine - iLine) * CONV_WEIGTH);
                        }
                    }
                    else
                    {
                        stInter[iCount2].iSample = (int)stConv.uiNbLinesAcq * CONV_WEIGTH;
                        stInter[iCount2].iFracVerDist = 0;
                        stInter[iCount2].iFracHorDist = 0;
                    }
                    iCount2++;
                }
                // Centre lines are vertical, so the sample depends only on the row and is computed
                // once per row: row plus fltY0, minus the delay in pixels, times samples per
                // pixel.
                dblRadius = (double)iY0 + (double)stConv.fltY0 - dblPixelRxDelay;
                dblRadius *= stConv.fltSamplesPerPixel;
                iSample = (int)dblRadius;
                iFracVerDist = (int)((double)(dblRadius - iSample) * CONV_WEIGTH);
                bError = false;
                if ((dblRadius < 0) || (iSample > stConv.iNbSamplesPerLines))
                    bError = true;
                for (; i0 <= iEndC; i0++)
                {
                    if ((iCount2 >= iWidth) || (i0 >= iEndR))
                        break;
                    // Centre columns map to lines starting from ptFirstSample.X at
                    // fltLinesPerPixel, and are stored 31 lines up, after the left fan.
                    dblLine = (i0 - stConv.ptFirstSample.X);
                    dblLine *= stConv.fltLinesPerPixel;
                    iLine = (int)dblLine;
                    iLineIndex = iLine + SIDELINE;

                    if ((bError) || (iLineIndex < SIDELINE) || (iLine >= iXTotLimitBegin))
                    {
                        stInter[iCount2].iSample = (int)stConv.uiNbLinesAcq * CONV_WEIGTH;
                        stInter[iCount2].iFracVerDist = 0;
                        stInter[iCount2].iFracHorDist = 0;
                    }
                    else
                    {
                        stInter[iCount2].iSample = (iLineIndex * CONV_WEIGTH) + iSample;
                        stInter[iCount2].iFracVerDist = iFracVerDist;
                        stInter[iCount2].iFracHorDist = (int)((double)(dblLine - iLine) * CONV_WEIGTH);
                    }

                    iCount2++;
                }

                // Right fan: the angle is measured about column iBeginR and runs from just above 0
                // up to and including dblAngle. Its lines are stored after the centre block, at
                // index line + 31 + centre count.
                a = 0;
                b = dblAngle;
                for (; i0 < iEndR; i0++)
                {
                    if (iCount2 >= iWidth)
                        break;
                    dblPixelAngle = (double)System.Math.Atan2((double)(i0 - iBeginR) , (double)(iY0 + stConv.fltY0));
                    if ((dblPixelAngle > a) && (dblPixelAngle <= b))
                    {
                        dblRadius = (double)(iY0 + stConv.fltY0);
                        dblRadius = (double)System.Math.Sqrt((i0 - iBeginR) * (i0 - iBeginR) + dblRadius * dblRadius);
                        dblRadius -= dblPixelRxDelay;
                        dblRadius *= stConv.fltSamplesPerPixel;
                        iSample = (int)dblRadius;
                        iFracVerDist = (int)((double)(dblRadius - iSample) * CONV_WEIGTH);
                        bError = false;
                        if ((dblRadius < 0) || (iSample > stConv.iNbSamplesPerLines))
                            bError = true;
                        dblLine = (dblPixelAngle) / fltAngle;
                        iLine = (int)dblLine;
                        iLineIndex = (int)(dblLine + iXTotLimitBegin);
                        if ((bError) || (iLineIndex < iXTotLimitBegin) || (iLineIndex >= iXtotLimitEnd - 1))
                        {
                            stInter[iCount2].iSample = (int)stConv.uiNbLinesAcq * CONV_WEIGTH;
                            stInter[iCount2].iFracVerDist = 0;
                            stInter[iCount2].iFracHorDist = 0;
                        }
                        else
                        {
                            stInter[iCount2].iSample = iSample + (iLineIndex*CONV_WEIGTH);
                            stInter[iCount2].iFracVerDist = iFracVerDist;
                            stInter[iCount2].iFracHorDist = (int)((double)(dblLine - iLine) * CONV_WEIGTH);
                        }
                    }
                    else
                    {
                        stInter[iCount2].iSample = (int)stConv.uiNbLinesAcq * CONV_WEIGTH;
                        stInter[iCount2].iFracVerDist = 0;
                        stInter[iCount2].iFracHorDist = 0;
                    }

                    iCount2++;
                }
            }
        }

        /// <summary>
        /// Computes the line geometry for the trapezoid and phased array scan conversion
        /// </summary>
        /// <param name="stArray">array converter structure</param>
        /// <param name="bHW">is the hardware updated</param>
        internal static void TrapezoidGeometry(ref structArrayConverter stArray, bool bHW)
        {
			// Computes scale and per-line geometry for trapezoid and phased-array acquisitions. It
			// sets mm per pixel so that depth plus the fan pivot fits the bitmap height, and
			// derives sampling step and true depth as Arc does. It then places the vertical centre
			// lines and the side lines, fanned in 0.5-degree steps from just outside the block.
			// The results feed ScanConverterTable2DTrap.
			double dblBeamAngle = TRAP_ANGLE;

            if (stArray.bPA)
            {
				dblBeamAngle = PA_ANGLE;
			}

			int i = (int)stArray.uiNbLinesAcq;
            int iLines = i;
            iX0 = new int[iLines];
            iY0 = new int[iLines];
            iX1 = new int[iLines];
            iY1 = new int[iLines];
            iIntStep = new int[iLines];
            iInitStep = new int[iLines];

            float iR0 = 0;
            
            int p = stArray.iDepth;
            int iRSScanWidth = stArray.SizeBitmap.Width;
            int iRSScanHeight = stArray.SizeBitmap.Height;

            double dblB;
            double dblR;
            double dblBeta;
            double dblZetta;
            double dblBr;
            byte bytBrAd;

            double dblOrdinateCenter;
            double dblF;
            int iMod;
            int[] iL = new int[(int)stArray.uiNbLinesAcq];

            iStartLinePosition = 0;
            iEndLinePosition = (int)stArray.uiNbLinesAcq - 1;
            dblOrdinateCenter = (iRSScanWidth - 1) / 2;
            double dblAbscissCenter = (iRSScanWidth - 1) / 2;
            iMod = iRSScanHeight;

            // Calculate dblMmPerPixel for Curvilinear and Linear
            dblBeta = SIDE_LINE * dblBeamAngle * System.Math.PI / 180;
            // The fans pivot on an arc whose radius is the rx delay as a distance, iRxDelay ×
            // 0.2053 mm; β is that radius times cos 15.5°, so the height covers depth + radius −
            // β. For delay 10, 60 mm and 512 rows: radius 2.053, β ≈ 1.979, giving about (60 +
            // 0.074) / 512 ≈ 0.1173 mm per pixel.
            double dblDelay = (double)(SpeedOfSound * DOUBLER_CST) / ACQ_ALT_FREQ;
            double dblRxDelay = stArray.iRxDelay * dblDelay * 1000.0;
            dblBeta = dblRxDelay * System.Math.Cos(dblBeta);
            dblB = ((double)p + dblRxDelay - dblBeta) / iMod;
            double dblMmPerPixel = dblB;
            double dblInc = (double)(p / dblMmPerPixel);
            double dblIncW = (double)(dblRxDelay / dblMmPerPixel);
            double dblY0 = (dblRxDelay - dblBeta) / dblMmPerPixel;

            double dblFPGADiv;
            byte bytBrF;
            double dblNum1;
            double dblDen1;
            int iLinesFovCenter;
            double x0, y0, tan_T, dblY;
            int iB, x, iHi0;

            //Calculate BrAD
            dblZetta = (SpeedOfSound * 2) / (float)ACQ_FREQ;
            // Step, 64 floor, hardware send and true depth follow the same rules as in Arc.
            dblBr = (double)(p * MM_TO_M / (dblZetta * 16));
            if (stArray.bytRxHighFrequency == 2)
            {
                dblBr *= 2;
            }
            else if (stArray.bytRxHighFrequency == 0)
            {
                dblBr /= 2;
            }
            bytBrF = (byte)(dblBr + 0.5f);
            if (bytBrF < 64)
                bytBrF = 64;

            if (bHW)
                HWControls.SetRxIntStep(bytBrF);

            dblTrueDepth = bytBrF * dblZetta * 16;

            if (stArray.bytRxHighFrequency == 2)
            {
                dblTrueDepth /= 2;
            }
            else if (stArray.bytRxHighFrequency == 0)
            {
                dblTrueDepth *= 2;
            }

            dblZetta = (SpeedOfSound * bytBrF) / (ACQ_ALT_FREQ * 16.0f);

            if (stArray.bytRxHighFrequency == 2)
            {
                dblZetta /= 2;
            }
            else if (stArray.bytRxHighFrequency == 0)
            {
                dblZetta *= 2;
            }

            dblNum1 = (double)(dblMmPerPixel * MM_TO_M);
            dblDen1 = (double)(dblNum1 / dblZetta);
            dblFPGADiv = dblDen1 * CONV_VALUE;

            // Centre lines are spaced evenly over the block width: 9.6 mm at 0.1173 mm per pixel
            // over 32 gaps is about 2.56 pixels. A single centre line leaves the spacing at 0.
            int iPixelLinearWidth = (int)(stArray.fltLinearWidth / dblMmPerPixel);
            int iLinesFovCenter2 = (int)stArray.uiNbLinesCenter;
            double dblInterleaveLong = 0;
            if(iLinesFovCenter2 != 1)
                dblInterleaveLong = (double)(stArray.fltLinearWidth / dblMmPerPixel) / (double)(iLinesFovCenter2-1);
            // Centre lines are written outward from (n − 1) / 2 for centre count / 2 + 1 steps.
            // The remaining steps, up to n / 2, place side lines in pairs.
            iB = (int)((i - 1) / 2);
            iLinesFovCenter = iB;
            iHi0 = (int)(i / 2);
            int iHsi0 = (int)stArray.uiNbLinesCenter/2;

            // iR0 is 0, so fltOff is 0 and centre lines run straight down from row dblY0 to the
            // bitmap bottom.
            float fltOff = (float)(iRSScanHeight * System.Math.Sin((double)iR0));



            for (x = 0; x <= iHsi0; x++)
            {
                iX0[iB] = (int)(dblAbscissCenter + dblInterleaveLong * x + 0.5);
                iY0[iB] = (int)dblY0;
                iX1[iB] = iX0[iB] + (int)(fltOff + 0.5);
                iY1[iB] = iRSScanHeight;
                iL[iB] = 0;
                iIntStep[iB] = (int)(dblFPGADiv + 0.5);

                iX0[iLinesFovCenter] = (int)(dblAbscissCenter - dblInterleaveLong * x + 0.5);
                iY0[iLinesFovCenter] = iY0[iB];
                iX1[iLinesFovCenter] = iX0[iLinesFovCenter] + (int)(fltOff + 0.5);
                iY1[iLinesFovCenter] = iY1[iB];
                iL[iLinesFovCenter] = 0;

                iIntStep[iLinesFovCenter] = iIntStep[iB];
                if ((iX0[iLinesFovCenter] <= 0) && (iStartLinePosition == 0))
                    iStartLinePosition = iLinesFovCenter + 1;


                iB++;
                iLinesFovCenter--;
            }
            // iClassic is one spacing beyond the last right-hand centre line and serves as the
            // base column for the side lines.
            int iClassic = (int)(dblAbscissCenter + dblInterleaveLong * x + 0.5);
            int iClassicLeft = (int)(dblAbscissCenter - dblInterleaveLong * x + 0.5);
            int i3 = 1;

            for (; x <= iHi0; x++)
            {
                double sin_t, cos_t;
                double dblYOffset = -dblBeta / dblMmPerPixel;
                // The i3-th side line on each side is steered i3 × 0.5 degrees. It starts on the
                // delay-radius arc and ends at that radius plus depth, clipped to the bitmap side
                // the same way as in Arc.
                double dblInterleaveAngle = i3 * (dblBeamAngle * System.Math.PI / 180);
                sin_t = System.Math.Sin(dblInterleaveAngle);
                cos_t = System.Math.Cos(dblInterleaveAngle);

                x0 = dblIncW * sin_t;
                y0 = dblIncW * cos_t;

                dblF = (dblInc + dblIncW) * sin_t;
                dblR = (dblInc + dblIncW) * cos_t;
                dblY = System.Math.Abs(dblF);
                if (dblY > dblOrdinateCenter)
                {
                    tan_T = System.Math.Abs(sin_t / cos_t);
                    dblR -= (dblY - dblOrdinateCenter) / tan_T;
                    dblF = dblOrdinateCenter;
                }

                iX0[iB] = (int)(iClassic + x0 + 0.5);
                if ((dblYOffset + y0) < 0.0)
                    y0 = -dblYOffset;
                iY0[iB] = (int)(dblYOffset + y0 + 0.5);

                iX1[iB] = (int)(iClassic + dblF + 0.5);
                iY1[iB] = (int)(dblYOffset + dblR + 0.5);

                if (iLinesFovCenter >= 0)
                {
                    // Left side lines are placed from the column mirroring iClassic about the
                    // centre, opposite the right ones.
                    iX0[iLinesFovCenter] = (int)(iClassicLeft - x0 - 0.5);
					iY0[iLinesFovCenter] = (int)(dblYOffset + y0 + 0.5);
                    iX1[iLinesFovCenter] = (int)(iClassicLeft - dblF - 0.5);
                    iY1[iLinesFovCenter] = (int)(dblYOffset + dblR + 0.5);
                }

                iB++;
                iLinesFovCenter--;
                i3++;
            }

            // Here iZeroOfYScale is the rise of the pivot arc; ScanConverterTable2DTrap later sets
            // it to 0.
            stArray.iZeroOfYScale = (int)((double)((dblRxDelay - dblBeta) / dblMmPerPixel) + 0.5);
            iEndLinePosition = (int)stArray.uiNbLinesAcq - 1 - iStartLinePosition;
            stArray.fltY0 = (float)(dblBeta / dblMmPerPixel);
            stArray.fltMmPerPixel = (float)dblMmPerPixel;
            stArray.fltHeightDepthPixel = (float)(dblInc + dblIncW);
            dblZetta = (double)(SpeedOfSound * dblBr) / (ACQ_ALT_FREQ * 16.0);
            bytBrAd = (byte)(dblBr + 0.5);
            if (bytBrAd < 64)
                dblZetta = (SpeedOfSound * 64) / (ACQ_ALT_FREQ * 16.0);


			if(stArray.bytRxHighFrequency == 2)
			{
				dblZetta /= 2;
			}
			else if(stArray.bytRxHighFrequency == 0)
			{
				dblZetta *= 2;
			}

            // Same sample-count rule as Arc, giving about 1024 unless the 64 floor applies, but
            // clamped lower, at 1021.
            stArray.iNbSamplesPerLines = (int)(p * MM_TO_M / dblZetta);
            if (stArray.iNbSamplesPerLines > MAX_SAMPLES - 3)
                stArray.iNbSamplesPerLines = MAX_SAMPLES - 3;
        }
        #endregion
         #region Getters
		/// <summary>
		/// Returns one line's start and end pixel from the arrays filled by the last Arc or
		/// TrapezoidGeometry call. An index outside 0 to uiNbLinesAcq − 1 throws
		/// IndexOutOfRangeException, and calling before any geometry step fails on the null arrays.
		/// </summary>
		internal static void GetBLine(int iLinePosition, ref int iX00, ref int iY00, ref int iX10, ref int iY10)
		{

			iX00 = iX0[iLinePosition];
			iY00 = iY0[iLinePosition];
			iX10 = iX1[iLinePosition];
			iY10 = iY1[iLinePosition];
		}

		/// <summary>
		/// Draws the chosen acquisition line on bmpDest as a straight segment from its start pixel
		/// to its end pixel, using GetBLine; a null bitmap is ignored.
		/// </summary>
		internal static void DrawMModeLine(ref Bitmap bmpDest, int iLinePosition, Color color)
		{
			if (bmpDest == null)
				return;

			using (Graphics myGraphics = Graphics.FromImage(bmpDest))
			using (Pen myPen = new Pen(color))
			{

			// These locals shadow the static arrays of the same names and only receive one line's
			// end points.
			int iX0=0;
			int iY0=0;
			int iX1=0;
			int iY1=0;

			GetBLine(iLinePosition, ref iX0, ref iY0, ref iX1, ref iY1);

			myGraphics.DrawLine(myPen, iX0, iY0, iX1, iY1);

			}
		}

		#endregion
    }
}
