/*
 * Defines three probe-parameter structs and a probe-shape enum. StructSaveProbeHR_ori,
 * StructSaveProbeHR_2 and StructSaveProbeHR_3 declare the same fields in the same order, and each
 * newer struct only appends fields at the end: _2 adds bytPACenterLines and _3 adds the Quad
 * high/low pair. Each constructor copies its int argument into iID and sets every other field to
 * zero, except iCompoundAngle, which it sets to 5, and bytPACenterLines, which it sets to 1 where
 * present. ProbeArray pins LINEAR and CONVEX to the ints 0 and 1.
 */
namespace LanvoVex.Controls
{
    /// <summary>
    /// Widest of the three layouts. It holds every field of StructSaveProbeHR_2 in the same order,
    /// then appends shHighFRQuad and shLowFRQuad, so code that reads the shared leading fields
    /// works the same on all three structs.
    /// </summary>
    internal struct StructSaveProbeHR_3
    {
        internal int iID;
        internal float fltAngle;
        internal float fltPiezoRadius;
        internal float fltKerf;
        internal float fltPiezoPitch;
        /// <summary>
        /// fltRxKamax, fltRxKamin, iRxAptLimit and fltTxKa are declared public, but inside an
        /// internal struct their reach is still limited to the assembly, the same as the internal
        /// fields around them.
        /// </summary>
        public float fltRxKamax;    //-- RX_APT_LIMIT (M4/A4) and RX_APT_LIMIT_CONVEX (M5/B5)
        public float fltRxKamin;
        public int iRxAptLimit;     //-- this value is for backward compatibility
        public float fltTxKa;

        /// <summary>
        /// These are three separate scalars, not an array, so the struct holds no reference.
        /// Copying an instance copies all three values instead of sharing one array between copies.
        /// </summary>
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
        internal int iHighVoltage;          // limit 80V  //--> add 36 pulser/Header
        internal int iHighVoltageCfm;       // limit 30V  //--> add 38 pulser/Header
        /// <summary>
        /// The three TGC values are bytes, so each one is limited to 0–255; a larger int assigned
        /// through an unchecked cast wraps around.
        /// </summary>
        internal byte bytTgcAInc;
        internal byte bytTgcAStart;
        internal byte bytTgcAEnd;
        internal byte bytFilterBW;               //-> 341
        internal ushort usLowNoise;              //-> 342
        internal byte bytHighPassFilter;         //-> 344
        internal byte bytGainLNA;                //-> 345
        internal byte bytGainPGA;                //-> 346
        internal byte bytInputImpedance;         //-> 347
        internal int iCompoundAngle;      //-> 324-327 add 2015/12/17  low angle(5deg) define for single and multiple array. Compound angle=5m
        internal int iLimitDepthFR;       //--> version 6  //-> 328 Storing probe FR Control parameters

        /// <summary>
        /// The FR limits come in high/low short pairs, each paired with an int depth limit for the
        /// base and Doubler sets. The Quad pair added below has no depth limit of its own.
        /// </summary>
        internal short shHighFR;        //-> 332   
        internal short shLowFR;         //-> 334
        internal int iLimitDepthFRDoubler;  //-> 336  
        internal short shHighFRDoubler;     //-> 340 
        internal short shLowFRDoubler;      //-> 342 
        internal byte bytPACenterLines;     //-> 348 version 48 M5 reserved 6
        /// <summary>
        /// Present only in this struct. Code that copies from StructSaveProbeHR_2 or _ori into this
        /// one has no source for these two values, so they keep whatever the target instance
        /// already held.
        /// </summary>
        internal short shHighFRQuad;        //-> 349  
        internal short shLowFRQuad;        //-> 351 
        #region Constructors
        /// <summary>
        /// The init argument is used only for iID. Every field is assigned explicitly because,
        /// before C# 11, a struct constructor must assign all fields before it returns. A field
        /// added to the struct therefore needs a matching line here.
        /// </summary>
        internal StructSaveProbeHR_3(int init)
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
            // This value appears only through this constructor. default(StructSaveProbeHR_3), new
            // StructSaveProbeHR_3() and array elements all leave iCompoundAngle at 0, so the
            // result depends on how an instance was created.
            iCompoundAngle = 5;//low angle(5deg) define for single and multiple array. Compound angle=5m
            iLimitDepthFR = 0;
            shHighFR = 0;
            shLowFR = 0;
            iLimitDepthFRDoubler = 0;
            shHighFRDoubler = 0;
            shLowFRDoubler = 0;
            // This is the only other field set to a non-zero value here. For example, an instance
            // built with StructSaveProbeHR_3(7) holds iID 7, iCompoundAngle 5 and bytPACenterLines
            // 1, while an instance from default holds 0 in all three.
            bytPACenterLines = 1;
            shHighFRQuad = 0;
            shLowFRQuad = 0;
        }
        #endregion
    }
    /// <summary>
    /// Same field list as StructSaveProbeHR_3 up to and including bytPACenterLines, with no Quad
    /// fields after it.
    /// </summary>
    internal struct StructSaveProbeHR_2
    {
        internal int iID;
        internal float fltAngle;
        internal float fltPiezoRadius;
        internal float fltKerf;
        internal float fltPiezoPitch;
        public float fltRxKamax;    //-- RX_APT_LIMIT (M4/A4) and RX_APT_LIMIT_CONVEX (M5/B5)
        public float fltRxKamin;
        public int iRxAptLimit;     //-- this value is for backward compatibility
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
        internal int iHighVoltage;          // limit 80V  //--> add 36 pulser/Header
        internal int iHighVoltageCfm;       // limit 30V  //--> add 38 pulser/Header
        internal byte bytTgcAInc;
        internal byte bytTgcAStart;
        internal byte bytTgcAEnd;
        internal byte bytFilterBW;               //-> 341
        internal ushort usLowNoise;              //-> 342
        internal byte bytHighPassFilter;         //-> 344
        internal byte bytGainLNA;                //-> 345
        internal byte bytGainPGA;                //-> 346
        internal byte bytInputImpedance;         //-> 347
        internal int iCompoundAngle;      //-> 324-327 add 2015/12/17  low angle(5deg) define for single and multiple array. Compound angle=5m
        internal int iLimitDepthFR;       //--> version 6  //-> 328 Storing probe FR Control parameters

        internal short shHighFR;        //-> 332   
        internal short shLowFR;         //-> 334
        internal int iLimitDepthFRDoubler;  //-> 336  
        internal short shHighFRDoubler;     //-> 340 
        internal short shLowFRDoubler;      //-> 342 
        internal byte bytPACenterLines;     //-> 348 version 48 M5 reserved 6

        #region Constructors
        /// <summary>
        /// Same defaults as the StructSaveProbeHR_3 constructor: iID from init, iCompoundAngle 5,
        /// bytPACenterLines 1 and zero everywhere else. The two constructors must be kept in step
        /// so that shared fields start with equal values.
        /// </summary>
        internal StructSaveProbeHR_2(int init)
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
            iCompoundAngle = 5;//low angle(5deg) define for single and multiple array. Compound angle=5m
            iLimitDepthFR = 0;
            shHighFR = 0;
            shLowFR = 0;
            iLimitDepthFRDoubler = 0;
            shHighFRDoubler = 0;
            shLowFRDoubler = 0;
            bytPACenterLines = 1;

        }
        #endregion
    }

    /// <summary>
    /// Shortest layout. It ends at shLowFRDoubler and has neither bytPACenterLines nor the Quad
    /// pair, so its fields are the common prefix of the other two structs.
    /// </summary>
    internal struct StructSaveProbeHR_ori
    {
        internal int iID;
        internal float fltAngle;
        internal float fltPiezoRadius;
        internal float fltKerf;
        internal float fltPiezoPitch;
        public float fltRxKamax;    //-- RX_APT_LIMIT (M4/A4) and RX_APT_LIMIT_CONVEX (M5/B5)
        public float fltRxKamin;
        public int iRxAptLimit;     //-- this value is for backward compatibility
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
        internal int iHighVoltage;          // limit 80V  //--> add 36 pulser/Header
        internal int iHighVoltageCfm;       // limit 30V  //--> add 38 pulser/Header
        internal byte bytTgcAInc;
        internal byte bytTgcAStart;
        internal byte bytTgcAEnd;
        internal byte bytFilterBW;               //-> 341
        internal ushort usLowNoise;              //-> 342
        internal byte bytHighPassFilter;         //-> 344
        internal byte bytGainLNA;                //-> 345
        internal byte bytGainPGA;                //-> 346
        internal byte bytInputImpedance;         //-> 347
        internal int iCompoundAngle;      //-> 324-327 add 2015/12/17  low angle(5deg) define for single and multiple array. Compound angle=5m
        internal int iLimitDepthFR;       //--> version 6  //-> 328 Storing probe FR Control parameters
        internal short shHighFR;        //-> 332   
        internal short shLowFR;         //-> 334
        internal int iLimitDepthFRDoubler;  //-> 336  
        internal short shHighFRDoubler;     //-> 340 
        internal short shLowFRDoubler;      //-> 342 

        #region Constructors
        /// <summary>
        /// Assigns the same defaults as the other constructors for the fields it has.
        /// iCompoundAngle is again the only field set to a non-zero constant.
        /// </summary>
        internal StructSaveProbeHR_ori(int init)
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
            iCompoundAngle = 5;//low angle(5deg) define for single and multiple array. Compound angle=5m
            iLimitDepthFR = 0;
            shHighFR = 0;
            shLowFR = 0;
            iLimitDepthFRDoubler = 0;
            shHighFRDoubler = 0;
            shLowFRDoubler = 0;

        }
        #endregion
    }

    /// <summary>
    /// The values are explicit, so a stored int 0 or 1 casts back to LINEAR or CONVEX. Any other
    /// int still casts without error but gives an unnamed ProbeArray value, and code that switches
    /// on it needs a fallback case.
    /// </summary>
    internal enum ProbeArray : int
    {
        LINEAR = 0,
        CONVEX = 1,
    }
}
