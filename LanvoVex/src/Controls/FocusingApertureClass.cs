/*
 * Builds the receive apodization gains, receive focusing delay tables and transmit focusing delays
 * for one probe lens from its geometry (pitch, kerf, radius), and sends each table to the device
 * through UsbAccessApi.DoControlWriteTransfer. InitConstantforDelayAndApt must run first: it sets
 * the table lengths MAX_RX_FOCUS, MAX_RX_APERTURE and VALUE_PER_BPF, and the per-band depth steps
 * and offsets that the other methods read. CalcRxFocusApertureGain fills the static
 * abytApertureWidth, the count of switched-off elements per depth row. CalcRxFocusDelayOffset
 * reads that array to choose the window for its cubic fit, so the gain call has to come before the
 * delay call. CalculateBPFFrequency feeds a depth-dependent frequency into the gain calculation,
 * and PolynomialFit2 produces the delay coefficients. Flags in HWControls and ScanConverter choose
 * the element count (16, 32 or 64), the buffer layouts and the target addresses.
 */
using System;
using System.Linq;
using System.Management;
using LanvoVex.Imaging;
using LanvoVex.UsbAccess;

namespace LanvoVex.Controls
{
    /// <summary>
    /// Has no instance state; every table and constant is static, so each call overwrites what the
    /// previous call left, and the order of calls matters.
    /// </summary>
    internal class FocusingApertureClass
    {
        #region Definitions

        /// <summary>
        /// Appears nowhere in the methods here.
        /// </summary>
        private const int SIZE_FOCUS_COEF = 8;
        /// <summary>
        /// Fixed-point scale for the delay polynomial coefficients: each coefficient is multiplied
        /// by 8192 (0x2000) before it is truncated to a 16-bit value, giving 13 fractional bits.
        /// For example 0.25 becomes 2048 (0x0800) and -1.0 becomes -8192 (0xE000).
        /// </summary>
        private const int COEF_SHIFT = 0x2000;
        /// <summary>
        /// Static rather than const because InitConstantforDelayAndApt rewrites it to 256 or 128.
        /// It sets the row count of the aperture gain table and the length of the width and
        /// frequency arrays.
        /// </summary>
        private static int MAX_RX_APERTURE = 128;
        /// <summary>
        /// Number of depth rows in the receive delay table; InitConstantforDelayAndApt sets it to
        /// 256 when bFpgaBrdHR is set and to 512 otherwise.
        /// </summary>
        private static int MAX_RX_FOCUS = 512;
        /// <summary>
        /// Element count used for the tables written when bFpgaBrdHR is clear, and for every
        /// transmit delay loop, whatever the Quad or Doubler mode.
        /// </summary>
        private const int MAX_PIEZO_PER_LENS = 16;
        /// <summary>
        /// Used as MIDDLE_OF_LENS + 0.5 in the convex transmit path, which puts the lens centre at
        /// 7.5 element pitches from element 0, so element 0 sits at +7.5 and element 15 at -7.5.
        /// </summary>
        private const int MIDDLE_OF_LENS = 7;

        /// <summary>
        /// Sample depth per frequency band; it is the numerator of the depth step and offset
        /// formulas in InitConstantforDelayAndApt. The HF formulas use the literal 8192, which has
        /// the same value as MAX_SAMPLE_DEPTH_HF.
        /// </summary>
        private const int MAX_SAMPLE_DEPTH_VHF = 4096;
        private const int MAX_SAMPLE_DEPTH_HF = 8192;
        private const int MAX_SAMPLE_DEPTH_LF = 16384;

        /// <summary>
        /// Bounds of the receive apodization byte: 255 is full gain below probe.fltRxKamin, and 0
        /// means the element is switched off above probe.fltRxKamax.
        /// </summary>
        private const int MAX_RX_KA_GAIN = 255;
        private const int MIN_RX_KA_GAIN = 0;

        private const int MAX_RX_DELAY = 255;

        private const int MAX_TX_DELAY = 255;
        private const int MIN_TX_DELAY = 0;

        /// <summary>
        /// Element-centre positions in units of pitch, symmetric about zero, used as the x values
        /// of the delay polynomial fit. X16values[0] is -7.5 and X16values[15] is +7.5; the 32- and
        /// 64-entry tables follow the same pattern for Doubler and Quad modes.
        /// </summary>
        private static double[] X64values = new double[64] { -31.5,-30.5,-29.5,-28.5,-27.5,-26.5,-25.5,-24.5,-23.5,
            -22.5,-21.5,-20.5,-19.5,-18.5,-17.5,-16.5,-15.5,-14.5,-13.5,
            -12.5,-11.5,-10.5,-9.5,-8.5,-7.5,-6.5,-5.5,-4.5,-3.5,-2.5,-1.5,
            -0.5,0.5,1.5,2.5,3.5,4.5,5.5,6.5,7.5,8.5,9.5,10.5,
            11.5,12.5,13.5,14.5,15.5,16.5,17.5,18.5,19.5,20.5,21.5,22.5,23.5,24.5,
            25.5,26.5,27.5,28.5,29.5,30.5,31.5 };//0 to 63
        private static double[] X32values = new double[32] { -15.5,-14.5,-13.5,-12.5,-11.5, -10.5,-9.5,-8.5,-7.5,-6.5, 
            -5.5,-4.5,-3.5,-2.5,-1.5,-0.5,0.5,1.5,2.5,3.5,4.5,5.5,6.5,7.5,8.5,9.5,10.5,11.5,12.5,13.5,14.5,15.5 }; //0 to 31
        private static double[] X16values = new double[16] { -7.5,-6.5,-5.5,-4.5,-3.5,-2.5,-1.5,-0.5,0.5, 
            1.5,2.5,3.5,4.5,5.5,6.5,7.5 };
        private static double[] X8values = new double[8] { -3.5,-2.5,-1.5,-0.5,0.5,1.5,2.5,3.5 };
         
        static double[] Xvalues;
        static double[] Yvalues;

        /// <summary>
        /// Per aperture depth row, the number of elements whose value exceeded probe.fltRxKamax and
        /// were set to zero gain. It is rebuilt by CalcRxFocusApertureGain and read by
        /// CalcRxFocusDelayOffset at index k / 2 to choose the fit window.
        /// </summary>
        private static byte[] abytApertureWidth;
        private static byte[] abytApertureWidthOne;
        /// <summary>
        /// Per aperture depth row, the filter frequency used in the gain formula;
        /// CalcRxFocusApertureGain reallocates it to MAX_RX_APERTURE entries and
        /// CalculateBPFFrequency fills it.
        /// </summary>
        private static float[] afltBPFFrequency = new float[MAX_RX_APERTURE];
        private static float[] afltBPFFrequencyOne = new float[MAX_RX_APERTURE];


        /// <summary>
        /// Each band has a step and an offset so that the depth for table index k is k * STEP +
        /// CONST. The DELAY pair covers the receive delay rows and the APT pair covers the aperture
        /// gain rows.
        /// </summary>
        private static float RX_DELAY_STEP_VHF;
        private static float RX_DELAY_CONST_VHF;
        private static float RX_APT_STEP_VHF;
        private static float RX_APT_CONST_VHF;

        private static float RX_DELAY_STEP_HF;
        private static float RX_DELAY_CONST_HF;
        private static float RX_APT_STEP_HF;
        private static float RX_APT_CONST_HF;

        private static float RX_DELAY_STEP_LF;
        private static float RX_DELAY_CONST_LF;
        private static float RX_APT_STEP_LF;
        private static float RX_APT_CONST_LF;

        /// <summary>
        /// Number of geometric interpolation points between the high and low filter frequencies;
        /// each point is repeated VALUE_PER_BPF times, so 16 * 8 = 128 or 16 * 16 = 256 entries
        /// match MAX_RX_APERTURE.
        /// </summary>
        private const int MAX_RX_BPF_FILTER = 16;
        private static int VALUE_PER_BPF = 8;
        /// <summary>
        /// Indexed by probe.aiIndexRxBPF[freq], so that index must lie in 0..3. Entry 0 has equal
        /// high and low values, which gives a constant frequency over all depth rows.
        /// </summary>
        private static int[] aiHighRxBPF = { 10000000, 7750000, 8750000, 9750000 };
        private static int[] aiLowRxBPF = { 10000000, 5750000, 6750000, 7750000 };

        #endregion 

        #region Internal Methods
        /// <summary>
        /// Must run before the Calc methods, because they allocate and loop by MAX_RX_FOCUS and
        /// MAX_RX_APERTURE and read the step and offset values set here. Those values depend on
        /// ScanConverter.SpeedOfSound at the time of the call, so a later change of speed needs
        /// another call.
        /// </summary>
        internal static void InitConstantforDelayAndApt()
        {
            // Boards with bFpgaBrdHR set use half as many focus rows (256 instead of 512), so each
            // row covers twice the depth.
            if (HWControls.bFpgaBrdHR)
                MAX_RX_FOCUS = 256;
            else
                MAX_RX_FOCUS = 512;
            
            // With bFpgaApt set the aperture table doubles to 256 rows and each interpolated
            // filter frequency fills 16 rows instead of 8. This keeps 16 * VALUE_PER_BPF equal to
            // MAX_RX_APERTURE.
            if (HWControls.bFpgaApt)
            {
                MAX_RX_APERTURE = 256;
                VALUE_PER_BPF = 16;
            }
            else
            {
                MAX_RX_APERTURE = 128;
                VALUE_PER_BPF = 8;
            }

            // The step is the band's sample depth split into MAX_RX_FOCUS rows, scaled by
            // SpeedOfSound / 120000000. The offset puts each row at the middle of its block of
            // samples. With SpeedOfSound taken as 1540 and 512 rows, each row spans 8 samples, the
            // step is 8 * 1540 / 120000000 ≈ 0.0001027 and the offset is 3.5 * 1540 / 120000000 ≈
            // 0.0000449.
            RX_DELAY_STEP_VHF = MAX_SAMPLE_DEPTH_VHF * ScanConverter.SpeedOfSound / MAX_RX_FOCUS / 120000000f;
            RX_DELAY_CONST_VHF = (MAX_SAMPLE_DEPTH_VHF / (float)MAX_RX_FOCUS - 1) / 2 * (ScanConverter.SpeedOfSound / 120000000f);
            // Same construction as the delay pair, but split into MAX_RX_APERTURE rows. With 128
            // rows, each aperture row covers 32 VHF samples and its offset is 15.5 sample steps.
            RX_APT_STEP_VHF = MAX_SAMPLE_DEPTH_VHF * ScanConverter.SpeedOfSound / MAX_RX_APERTURE / 120000000f;
            RX_APT_CONST_VHF = (MAX_SAMPLE_DEPTH_VHF / (float)MAX_RX_APERTURE - 1) / 2 * (ScanConverter.SpeedOfSound / 120000000f);

            RX_DELAY_STEP_HF = 8192 * ScanConverter.SpeedOfSound / MAX_RX_FOCUS / 120000000f;
            RX_DELAY_CONST_HF = (8192f / MAX_RX_FOCUS - 1) / 2 * (ScanConverter.SpeedOfSound / 120000000f);
            RX_APT_STEP_HF = 8192 * ScanConverter.SpeedOfSound / MAX_RX_APERTURE / 120000000f;
            RX_APT_CONST_HF = (8192f / MAX_RX_APERTURE - 1) / 2 * (ScanConverter.SpeedOfSound / 120000000f);

            // The LF band uses the largest sample depth, so its rows are four times deeper than
            // the VHF rows for the same row count.
            RX_DELAY_STEP_LF = MAX_SAMPLE_DEPTH_LF * ScanConverter.SpeedOfSound / MAX_RX_FOCUS / 120000000f;
            RX_DELAY_CONST_LF = (MAX_SAMPLE_DEPTH_LF / (float)MAX_RX_FOCUS - 1) / 2 * (ScanConverter.SpeedOfSound / 120000000f);
            RX_APT_STEP_LF = MAX_SAMPLE_DEPTH_LF * ScanConverter.SpeedOfSound / MAX_RX_APERTURE / 120000000f;
            RX_APT_CONST_LF = (MAX_SAMPLE_DEPTH_LF / (float)MAX_RX_APERTURE - 1) / 2 * (ScanConverter.SpeedOfSound / 120000000f);

        }



        /// <summary>
        /// For every aperture depth row, works out how much each element's two edges differ in path
        /// length to the on-axis depth point, scaled by 2 * frequency / SpeedOfSound. That value is
        /// mapped linearly to a gain from 255 down to 0, and elements past probe.fltRxKamax are
        /// counted into abytApertureWidth. Shallow rows are then overwritten with the first row
        /// whose active half-aperture reaches probe.iRxAptLimit. The table is written to the
        /// device, and the result of the last transfer made is returned.
        /// </summary>
        internal static bool CalcRxFocusApertureGain(ProbesClass probe,
            byte freq,byte freq1,bool b2frames)
        {
            #region Variables
            float[] fltLeftElementSize = new float[MAX_PIEZO_PER_LENS];
            float[] fltRightElementSize = new float[MAX_PIEZO_PER_LENS];
            float fltLeftAngleOfElement = 0;
            float fltRightAngleOfElement = 0;
            float[] fltLeftXintervals = new float[MAX_PIEZO_PER_LENS];
            float[] fltRightXintervals = new float[MAX_PIEZO_PER_LENS];
            float fltLength = 0;
            float fltA1 = 0;
            float fltLength1 = 0;
            float fltA2 = 0;
            byte[] abytRxApertureGain = new byte[MAX_RX_APERTURE * MAX_PIEZO_PER_LENS];
            byte[] abytRxApertureGainOne = new byte[MAX_RX_APERTURE * MAX_PIEZO_PER_LENS];
            #endregion
            
            // Reallocation zeroes the counters, which matters because the row loop only increments
            // them.
            abytApertureWidth = new byte[MAX_RX_APERTURE];
            abytApertureWidthOne = new byte[MAX_RX_APERTURE];

            afltBPFFrequency = new float[MAX_RX_APERTURE];
            afltBPFFrequencyOne = new float[MAX_RX_APERTURE];
            
            float fltRadius = probe.fltPiezoRadius * 0.001f;//to convert mm to meter 

            //Put the RX APT formulae constants.
            float fltAptStep;
            float fltAptConst;
            byte bytHighFreq = probe.bytRxHighFrequency; 
            // bytRxHighFrequency selects the depth formula: 2 uses the VHF pair, 1 the HF pair,
            // and any other value the LF pair. The same byte is passed to CalculateBPFFrequency,
            // which doubles the frequencies for 2 and halves them for 0.
            if(bytHighFreq==2) //VHF
            {
                fltAptStep = RX_APT_STEP_VHF;
                fltAptConst = RX_APT_CONST_VHF;
            }else if(bytHighFreq==1)//HF
            {
                fltAptStep = RX_APT_STEP_HF;
                fltAptConst = RX_APT_CONST_HF;
            }else //LF
            {
                fltAptStep = RX_APT_STEP_LF;
                fltAptConst = RX_APT_CONST_LF;
            }

            int iValuesCount;

            #region Imaging speed doubling or quadrupling
            // Quad is tested first, so with both Quad and Doubler set the lens is treated as 64
            // elements.
            if (ScanConverter.Quad)
                iValuesCount = 64;
            else if (ScanConverter.Doubler)
                iValuesCount = 32;
            else
                iValuesCount = 16;
            #endregion

            // Replaces the 16-entry arrays declared above with ones sized to the element count of
            // the active mode.
            fltLeftElementSize = new float[iValuesCount];
            fltRightElementSize = new float[iValuesCount];
            fltLeftXintervals = new float[iValuesCount];
            fltRightXintervals = new float[iValuesCount];

            #region Imaging speed doubling or quadrupling

            // Each depth row is iValuesCount real gains plus zero padding; the row is 64 bytes
            // when bFpgaQuad is set and 32 bytes otherwise. For example, 256 rows * 16 * 4 gives
            // 16384 bytes. When bFpgaBrdHR is clear, each row is 16 bytes and the second frame
            // gets its own buffer.
            if (HWControls.bFpgaBrdHR)
            {
                if (HWControls.bFpgaQuad)
                    abytRxApertureGain = new byte[MAX_RX_APERTURE * MAX_PIEZO_PER_LENS * 4];
                else
                    abytRxApertureGain = new byte[MAX_RX_APERTURE * MAX_PIEZO_PER_LENS * 2];
            }
            else
            {
                abytRxApertureGain = new byte[MAX_RX_APERTURE * MAX_PIEZO_PER_LENS];
                abytRxApertureGainOne = new byte[MAX_RX_APERTURE * MAX_PIEZO_PER_LENS];
            }

            #endregion

            int iElement;
            // Computes the distance from the lens centre to the near and far edges of each element
            // in the first half. With 16 elements, element 0 spans from 7 * pitch + kerf / 2 to 8
            // * pitch - kerf / 2, and element 7 spans from kerf / 2 to pitch - kerf / 2. Each
            // element is therefore pitch - kerf wide.
            if (probe.eProbeArray == ProbeArray.LINEAR)//linear
            {
                //Here left and right is with respect to centre point in the lens
                for (iElement = 0; iElement < (iValuesCount / 2); iElement++)
                {
                    fltLeftElementSize[iElement] = (iValuesCount / 2 - iElement - 1) * probe.fltPiezoPitch + probe.fltKerf / 2;
                    fltRightElementSize[iElement] = (iValuesCount / 2 - iElement) * probe.fltPiezoPitch - probe.fltKerf / 2;

                }
                //Mirror the left half into the right half
                if (!ScanConverter.Doubler || HWControls.bFpgaBrdHR)
                {
                    // Fills the second half in reverse order (element 8 takes element 7's values
                    // and element 15 takes element 0's), since the distances are unsigned and the
                    // lens is symmetric. This loop is skipped for Doubler mode without bFpgaBrdHR;
                    // that case later keeps only the first half of each row.
                    for (int i = 0; i < iValuesCount / 2; i++)
                    {
                        fltLeftElementSize[iElement] = fltLeftElementSize[iValuesCount / 2 - i - 1];
                        fltRightElementSize[iElement] = fltRightElementSize[iValuesCount / 2 - i - 1];
                        iElement++;
                    }
                }
            }
            else//convex
            {
                for (iElement = 0; iElement < (iValuesCount / 2); iElement++)
                {
                    // Angle of the element centre from the lens axis, found as arc length over
                    // radius. For 16 elements, element 0 is at 7.5 * pitch / radius. Pitch and
                    // radius must be in the same unit, which is why the radius was converted from
                    // millimetres.
                    float fltTotalAngle = ((iValuesCount - 1) / 2f - iElement) * probe.fltPiezoPitch / fltRadius;

                    // The edges lie half the active width, (pitch - kerf) / 2, to either side of
                    // the centre angle.
                    fltLeftAngleOfElement = fltTotalAngle - (probe.fltPiezoPitch - probe.fltKerf) / (2f * fltRadius);
                    fltRightAngleOfElement = fltTotalAngle + (probe.fltPiezoPitch - probe.fltKerf) / (2f * fltRadius);

                    // On a curved lens an edge sits radius * sin(angle) off the axis and radius *
                    // (1 - cos(angle)) behind the tangent plane at the centre. The path lengths
                    // below add that setback to the depth.
                    fltLeftElementSize[iElement] = fltRadius * (float)Math.Sin((double)fltLeftAngleOfElement);
                    fltRightElementSize[iElement] = fltRadius * (float)Math.Sin((double)fltRightAngleOfElement);

                    fltLeftXintervals[iElement] = fltRadius * (1 - (float)Math.Cos((double)fltLeftAngleOfElement));
                    fltRightXintervals[iElement] = fltRadius * (1 - (float)Math.Cos((double)fltRightAngleOfElement));
                }

                if (!ScanConverter.Doubler || HWControls.bFpgaBrdHR)
                {
                    for (int i = 0; i < iValuesCount / 2; i++)
                    {
                        fltLeftElementSize[iElement] = fltLeftElementSize[iValuesCount / 2 - i - 1];
                        fltRightElementSize[iElement] = fltRightElementSize[iValuesCount / 2 - i - 1];
                        fltLeftXintervals[iElement] = fltLeftXintervals[iValuesCount / 2 - i - 1];
                        fltRightXintervals[iElement] = fltRightXintervals[iValuesCount / 2 - i - 1];
                        iElement++;
                    }
                }
            }

            // Fills the per-row frequencies for the first frame's filter index; the second frame's
            // array is filled only when b2frames is set, and otherwise stays all zeros from the
            // reallocation above.
            CalculateBPFFrequency((byte)probe.aiIndexRxBPF[freq],
                bytHighFreq,
                ref afltBPFFrequency);

            if (b2frames)
            {
                CalculateBPFFrequency((byte)probe.aiIndexRxBPF[freq1],
                    bytHighFreq,
                    ref afltBPFFrequencyOne);
            }

            // Running write position into abytRxApertureGain across all rows, including any zero
            // padding, so the row stride equals the Max_APT_Gain_Num computed later.
            int Index = 0;

            // In Doubler mode without bFpgaBrdHR only the unmirrored first half was built, so each
            // row holds 16 gains for half of the 32-element lens.
            if (ScanConverter.Doubler && !HWControls.bFpgaBrdHR)
                iValuesCount = iValuesCount / 2;

            for (int i = 0; i < MAX_RX_APERTURE; i++)
            {
                //fltX is X position of the elements 
                float fltX = i * fltAptStep + fltAptConst;
                // The gain line is 255 * (fltRxKamax - A) / (fltRxKamax - fltRxKamin): 255 at
                // Kamin and 0 at Kamax. With Kamin 0.2, Kamax 1.0 and A 0.6 it gives 127.5,
                // rounded to 128. The two limits must differ for the slope to be finite.
                float ftemp = 255 / (probe.fltRxKamin - probe.fltRxKamax);
                float ftemp1 = 255 * probe.fltRxKamax / (probe.fltRxKamax - probe.fltRxKamin);

                for (int j = 0; j < iValuesCount; j++)
                {
                    #region Imaging speed doubling or quadrupling
                    if (probe.eProbeArray == ProbeArray.LINEAR)
                    {
                        // Distances from the on-axis depth point to the element's near and far
                        // edges; their difference grows as the element sits further off-axis at a
                        // shallow depth.
                        fltLength = (float)(Math.Sqrt(fltX * fltX + fltLeftElementSize[j] * fltLeftElementSize[j]));
                        fltLength1 = (float)(Math.Sqrt(fltX * fltX + fltRightElementSize[j] * fltRightElementSize[j]));
                    }
                    else
                    {
                        fltLength = (float)(Math.Sqrt((fltX + fltLeftXintervals[j]) * (fltX + fltLeftXintervals[j]) +
                                        fltLeftElementSize[j] * fltLeftElementSize[j]));
                        fltLength1 = (float)(Math.Sqrt((fltX + fltRightXintervals[j]) * (fltX + fltRightXintervals[j]) +
                                        fltRightElementSize[j] * fltRightElementSize[j]));
                        
                    }
                    #endregion

                    // Uses the frequency of the current row i, so one element can be active at
                    // depth and switched off near the surface. fltA2 is always computed, but it is
                    // only used when b2frames is set.
                    fltA1 = (float)(fltLength1 - fltLength) * 2f * afltBPFFrequency[i] / ScanConverter.SpeedOfSound;
                    fltA2 = (float)(fltLength1 - fltLength) * 2f * afltBPFFrequencyOne[i] / ScanConverter.SpeedOfSound;

                    // Below Kamin the element gets full gain; above Kamax it gets zero and is
                    // counted into the row's width. The width count covers only the real elements
                    // of the row, never the padding.
                    if (fltA1 < probe.fltRxKamin)
                    {
                        abytRxApertureGain[Index] = MAX_RX_KA_GAIN;
                    }
                    else if (fltA1 > probe.fltRxKamax)
                    {
                        abytApertureWidth[i]++;
                        abytRxApertureGain[Index] = MIN_RX_KA_GAIN;
                        //0 means that this received focus is not necessary for Tx
                    }
                    else
                    {
                        // Adding 0.5 before the byte cast rounds the non-negative gain to the
                        // nearest integer.
                        abytRxApertureGain[Index] =
                            (byte)(0.5 + (ftemp * fltA1 + ftemp1));
                    }

                    if (b2frames)
                    {
                        if (fltA2 < probe.fltRxKamin)
                        {
                            abytRxApertureGainOne[Index] = MAX_RX_KA_GAIN;
                        }
                        else if (fltA2 > probe.fltRxKamax)
                        {
                            abytApertureWidthOne[i]++;
                            abytRxApertureGainOne[Index] = MIN_RX_KA_GAIN;
                            //0 means that this received focus is not necessary for Tx
                        }
                        else
                        {
                            abytRxApertureGainOne[Index] =
                                (byte)(0.5 + (ftemp * fltA2 + ftemp1));
                        }
                    }
                    Index++;
                }

                // When bFpgaBrdHR is set, pads each row with zeros up to the fixed stride: with
                // bFpgaQuad, 32 zeros in Doubler mode, 48 in single mode and none in Quad mode (64
                // bytes in every case); without bFpgaQuad, 16 zeros only outside Doubler mode (32
                // bytes).
                if (HWControls.bFpgaBrdHR)
                {
                    if (HWControls.bFpgaQuad)
                    {
                        int Next_iValuesCount = iValuesCount; 
                        if (!ScanConverter.Quad)
                        {
                            //This procedure ensures that the 2nd acq line will have zero apodization in the center.
                            if (ScanConverter.Doubler)
                                Next_iValuesCount = iValuesCount;
                            else
                                Next_iValuesCount = (iValuesCount * 3);

                            for (int j = 0; j < Next_iValuesCount; j++)
                            {
                                abytRxApertureGain[Index] = 0;
                                Index++;
                            }
                        }
                    }
                    else
                    {
                        if (!ScanConverter.Doubler)
                        {
                            for (int j = 0; j < iValuesCount; j++)
                            {
                                abytRxApertureGain[Index] = 0;
                                Index++;
                            }
                        }
                    }
                }
            }

            // Finds the first row iMin whose active half-aperture, (iValuesCount - width) / 2,
            // reaches probe.iRxAptLimit. For example, with 16 elements, 12 switched off and a
            // limit of 3, row 0 gives 2, so the search moves on. At least one row must reach the
            // limit, or iMin walks past the end of abytApertureWidth and the indexing throws.
            int iMin = 0;
            int k2 = 0, k3 = 0;

            do
            {
                k2 = iValuesCount - abytApertureWidth[iMin];

                #region Imaging speed doubling or quadrupling
                k3 = (k2 / 2);

                // Here a row stores only half of the lens, so its whole active count is compared
                // with the limit.
                if (ScanConverter.Doubler && !HWControls.bFpgaBrdHR)
                {
                    k3 = k2;
                }
                #endregion 

                if (k3 < probe.iRxAptLimit)
                    iMin++;
                else
                    break;
            }
            while (true);

            //  =========== conditions local variables for Double,Quad and others =============
            int Max_APT_Gain_Num=iValuesCount;
            // Row stride in bytes, matching the padding above: iValuesCount without bFpgaBrdHR,
            // and 64 or 32 bytes with it. For example, bFpgaQuad in single mode gives 16 * 4 = 64.
            if (HWControls.bFpgaBrdHR)
            {
                if (HWControls.bFpgaQuad)
                {
                    if (ScanConverter.Doubler)
                        Max_APT_Gain_Num = iValuesCount * 2;
                    else if (!ScanConverter.Quad)
                        Max_APT_Gain_Num = iValuesCount * 4;
                }
                else
                {
                    if (!ScanConverter.Doubler)
                        Max_APT_Gain_Num = iValuesCount * 2;
                }
            }

            //Now generate the Aperture trailing edge
            #region Aperture trailing edge
            for (int i = 0; i < iMin; i++)
            {
                // Each row before iMin becomes a copy of row iMin, both gains and width, so
                // shallow depths use the first aperture that meets the limit. The delay fit then
                // sees the same window for those rows. With iMin 3, rows 0 to 2 become copies of
                // row 3.
                Index = iMin * Max_APT_Gain_Num;
                abytApertureWidth[i] = abytApertureWidth[iMin];

                for (int j = 0; j < Max_APT_Gain_Num; j++)
                    abytRxApertureGain[i * Max_APT_Gain_Num + j] = abytRxApertureGain[Index++];
            }
 
            // The second frame's search starts at the first frame's iMin rather than at row 0, so
            // its copied region is never shorter. Without bFpgaBrdHR, which is the only case that
            // sends this table, Max_APT_Gain_Num equals iValuesCount.
            if (b2frames)
            {
                do
                {
                    int k4 = Max_APT_Gain_Num - abytApertureWidthOne[iMin];
                    int k5 = (k4 / 2);
                    if (ScanConverter.Doubler && !HWControls.bFpgaBrdHR)
                    {
                        k5 = k4;
                    }
                    if (k5 < probe.iRxAptLimit)
                        iMin++;
                    else
                        break;
                }
                while (true);

                for (int i = 0; i < iMin; i++)
                {
                    Index = iMin * Max_APT_Gain_Num;
                    abytApertureWidthOne[i] = abytApertureWidthOne[iMin];

                    for (int j = 0; j < Max_APT_Gain_Num; j++)
                        abytRxApertureGainOne[i * Max_APT_Gain_Num + j] = abytRxApertureGainOne[Index++];
                }
            }
            #endregion

            bool bReceived = false;
            #region AFF Using USB Modulo packets
            // The layout and target address depend on bFpgaApt, bFpgaQuad and bFpgaBrdHR; only the
            // path without bFpgaBrdHR sends the second frame's gains.
            if (HWControls.bFpgaBrdHR)
            {
                if(HWControls.bFpgaApt)
                {
                    #region New APT Format
                    // Packs two gains into one byte using only their top four bits: the even
                    // entry's high nibble goes into the low nibble and the odd entry's high nibble
                    // stays high. For example, 0xC8 and 0x3F give 0x0C | 0x30 = 0x3C. The table
                    // shrinks to half its length.
                    byte[] Temp_PreProcessed_APT_Arr = new byte[abytRxApertureGain.Length / 2];
                    int idx = 0;

                    for (int i = 0; i < (abytRxApertureGain.Length); i += 2)
                    {
                        int j1 = (abytRxApertureGain[i] >> 4); 
                        int j2 = ((abytRxApertureGain[i + 1] & (0xF0)) | (j1 & 0x0F));
                        Temp_PreProcessed_APT_Arr[idx] = (byte)j2;
                        idx++;
                    }
 
                    // The packed table is sent in two equal halves, the second at 0xA000 plus the
                    // half length. Arr is reused as the staging buffer, and each transfer sends
                    // only its first TransferSz bytes. With 256 rows of 64 gains, that is 8192
                    // packed bytes in two 4096-byte writes.
                    byte[] Arr = new byte[Temp_PreProcessed_APT_Arr.Length];
                    ushort TransferSz = (ushort)(Temp_PreProcessed_APT_Arr.Length / 2);
                    Buffer.BlockCopy(Temp_PreProcessed_APT_Arr, 0, Arr, 0, TransferSz);
                    bReceived = UsbAccessApi.DoControlWriteTransfer(0xD8, Arr, 0xA000, 0, (ushort)(TransferSz));
                    Buffer.BlockCopy(Temp_PreProcessed_APT_Arr, TransferSz, Arr, 0, TransferSz);
                    bReceived = UsbAccessApi.DoControlWriteTransfer(0xD8, Arr, (ushort)(0xA000 + TransferSz), 0, (ushort)(TransferSz));
                    #endregion
                }
                else
                {
                    if (HWControls.bFpgaQuad)
                    {
                        // Raw gain bytes in two equal halves at 0xA000 and 0xA000 plus the half
                        // length, using the same staging pattern as the packed case.
                        byte[] Arr = new byte[abytRxApertureGain.Length];
                        ushort TransferSz = (ushort)(abytRxApertureGain.Length / 2);
                        Buffer.BlockCopy(abytRxApertureGain, 0, Arr, 0, TransferSz);
                        bReceived = UsbAccessApi.DoControlWriteTransfer(0xD8, Arr, 0xA000, 0, TransferSz);
                        Buffer.BlockCopy(abytRxApertureGain, TransferSz, Arr, 0, TransferSz);
                        bReceived = UsbAccessApi.DoControlWriteTransfer(0xD8, Arr, (ushort)(0xA000 + TransferSz), 0, TransferSz);
                    }
                    else
                    {
                        bReceived = UsbAccessApi.DoControlWriteTransfer(0xD8, abytRxApertureGain, 0xB000, 0, (ushort)abytRxApertureGain.Length);
                    }
                }
            }
            else
            {
                // With 128 rows of 16 gains, the 2048-byte (0x800) first-frame table ends exactly
                // where the second frame's address 0xC800 begins.
                bReceived = UsbAccessApi.DoControlWriteTransfer(0xD8, abytRxApertureGain, 0xC000, 0, (ushort)abytRxApertureGain.Length);
                if (b2frames)
                {
                    bReceived = UsbAccessApi.DoControlWriteTransfer(0xD8, abytRxApertureGainOne, 0xC800, 0, (ushort)abytRxApertureGainOne.Length);
                }
            }
            #endregion
            // Holds only the status of the last transfer made; the result of an earlier write is
            // overwritten by the next one.
            return bReceived;
        }

        /// <summary>
        /// Produces 16 frequencies spaced geometrically from iHigh down to iLow, then repeats each
        /// one VALUE_PER_BPF times into afltBPFFreq, so low row indices (shallow) get the high end.
        /// afltBPFFreq must hold at least 16 * VALUE_PER_BPF entries, which the MAX_RX_APERTURE
        /// allocation provides after InitConstantforDelayAndApt.
        /// </summary>
        private static void CalculateBPFFrequency(byte bytIndexBpf,
            byte bytHighFreq, ref float[] afltBPFFreq)
        {
            int iHigh = aiHighRxBPF[bytIndexBpf];
            int iLow = aiLowRxBPF[bytIndexBpf];

            //This procedure will do the interpolation according to
            //the BPF high and low parameters.
            if (bytHighFreq == 2)// VHF
            {
                iHigh *= 2;
                iLow *= 2;
            }
            else if (bytHighFreq == 0)
            {
                iHigh /= 2;
                iLow /= 2;
            }

            float[] afltFrequencyInterpolationValuesForBPF = new float[MAX_RX_BPF_FILTER];

            int iCounter = MAX_RX_BPF_FILTER - 1;

            // iLow is stored in the last slot and each later value goes one slot lower, so slot 0
            // ends up at iHigh.
            afltFrequencyInterpolationValuesForBPF[iCounter--] = iLow;

            float fltAlpha = iLow;

            #region Calculate frequency at every promille point
            for (int i = 1; i < MAX_RX_BPF_FILTER; i++)
            {
                // The exponent is 1/15 in single precision, so fifteen multiplications by (iHigh /
                // iLow)^(1/15) take fltAlpha from iLow to iHigh, within rounding. For index 1
                // (7750000 over 5750000) the ratio per step is about 1.0201. For index 0 it is
                // exactly 1.
                double dValue = Math.Pow((float)iHigh / (float)iLow, 0.06666667014360428);
                fltAlpha *= (float)dValue;

                afltFrequencyInterpolationValuesForBPF[iCounter--] = fltAlpha;
            }
            #endregion

            //Now apply this interpolation on RxArray elements.
            int j = 0;
            int k = 0;
            // Point j fills entries j * VALUE_PER_BPF up to (j + 1) * VALUE_PER_BPF - 1; with 8
            // per point, entries 0 to 7 take point 0 and entries 120 to 127 take point 15.
            while (j < MAX_RX_BPF_FILTER)
            {
                while (k < (j + 1) * VALUE_PER_BPF)
                {
                    afltBPFFreq[k] = afltFrequencyInterpolationValuesForBPF[j];
                    k++;
                }
                j++;
            }
        }

        /// <summary>
        /// Least-squares fit of a degree-nbdegree polynomial through the first nbsamples (dx, dy)
        /// pairs, solved from the normal equations. p[i] receives the coefficient of x^i. The
        /// method returns true in every case. At least nbdegree + 1 distinct x values are needed,
        /// or a zero pivot turns the coefficients into infinities or NaN.
        /// </summary>
        private static bool PolynomialFit2(int nbsamples, int nbdegree,
            ref double[] dx, ref double[] dy, ref double[] p)
        {
            int i, j, k, m;
            // Power sums sum(x^i) for i from 0 to 2 * nbdegree; a cubic needs 7 of them, because
            // matrix entry (i, j) of the 4 x 4 system is sum(x^(i + j)).
            double[] dRowSumArr = new double[2 * nbdegree + 1];

            for (i = 0; i < (2 * nbdegree + 1); i++)
            {
                dRowSumArr[i] = 0;
                for (j = 0; j < nbsamples; j++)
                {
                    dRowSumArr[i] = dRowSumArr[i] + Math.Pow(dx[j], i); ;
                }
            }
            double[][] a = new double[nbdegree + 1][];
            for (i = 0; i <= nbdegree; ++i)
            {
                a[i] = new double[nbdegree + 2];
                for (j = 0; j <= nbdegree; ++j)
                {
                    a[i][j] = dRowSumArr[i + j];
                }
            }

            // The right-hand side sum(x^i * y) goes into the extra last column, making a 4 x 5
            // augmented matrix for a cubic.
            double[] dColSumArr = new double[nbdegree + 1];
            for (i = 0; i < (nbdegree + 1); i++)
            {
                dColSumArr[i] = 0;
                for (j = 0; j < nbsamples; j++)
                {
                    dColSumArr[i] = dColSumArr[i] + Math.Pow(dx[j], i) * dy[j];
                }
            }
            for (i = 0; i <= nbdegree; ++i)
            {
                a[i][nbdegree + 1] = dColSumArr[i];
            }
            m = nbdegree + 1;
            // Before elimination, each row i is swapped with any later row whose value in column i
            // is larger (a signed comparison), so a[i][i] ends as the largest of column i among
            // rows i and below at that moment.
            for (i = 0; i < m; i++)
            {
                k = i + 1;
                for (k = i + 1; k < m; k++)
                {
                    if (a[i][i] < a[k][i])
                    {
                        for (j = 0; j <= m; j++)
                        {
                            double temp = a[i][j];
                            a[i][j] = a[k][j];
                            a[k][j] = temp;
                        }
                    }
                }
            }
            // Forward elimination subtracts multiples of row i from the rows below, which clears
            // column i beneath the diagonal.
            for (i = 0; i < (m - 1); i++)
            {
                k = (i + 1);
                for (k = i + 1; k < m; k++)
                {
                    double t = a[k][i] / a[i][i];
                    for (j = 0; j <= m; j++)
                    {
                        a[k][j] = a[k][j] - t * a[i][j];
                    }
                }
            }
            // Back substitution from the last row upward. Terms for j greater than i use
            // coefficients already solved, and terms for j less than i multiply matrix entries
            // that elimination has brought to zero.
            for (i = m - 1; i >= 0; --i)
            {
                p[i] = a[i][m];
                for (j = 0; j < m; j++)
                {
                    if (j != i)
                    {
                        p[i] = p[i] - a[i][j] * p[j];
                    }
                }
                p[i] = p[i] / a[i][i];
            }
            return true;
        }

        /// <summary>
        /// For each receive focus row, computes each element's extra path to the focal point
        /// relative to the centre path and turns it into delay counts. With bFpgaBrdHR set, or for
        /// Trapezoid or bPA linear scans, those counts are fitted with a cubic over the active
        /// elements and stored as 8 bytes per row. Otherwise 16 rounded delay bytes per row are
        /// stored with a +64 offset. Trapezoid and bPA linear scans repeat the work for 32 steering
        /// angles.
        /// </summary>
        internal static bool CalcRxFocusDelayOffset(ProbesClass probe,
            float fltSteering, bool b2frames)
        {
            #region Local Variables

            // A cubic gives 4 coefficients; p is reused for every row, and PolynomialFit2
            // overwrites it each time.
            int iPolynomialDegree = 3;
            double[] p = new double[iPolynomialDegree + 1];
            bool r = false;

            byte[] abytRxDelayDataArray; //This is for writing the CPLD
            // With bFpgaBrdHR set each row holds 4 coefficients of 2 bytes (256 * 8 = 2048 bytes);
            // without it each row holds 16 delay bytes (512 * 16 = 8192 bytes).
            if (HWControls.bFpgaBrdHR)
            {
                abytRxDelayDataArray = new byte[MAX_RX_FOCUS * 8];
            }
            else
            {
                abytRxDelayDataArray = new byte[MAX_RX_FOCUS * MAX_PIEZO_PER_LENS];
            }

            float fltXVal;
            float fltDelayStep;
            float fltDelayConst;
            float fltSteeringAngle = 0;

            switch (probe.bytRxHighFrequency)
            {
                case 2:
                    fltDelayStep = RX_DELAY_STEP_VHF;
                    fltDelayConst = RX_DELAY_CONST_VHF;
                    break;
                case 1:
                    fltDelayStep = RX_DELAY_STEP_HF;
                    fltDelayConst = RX_DELAY_CONST_HF;
                    break;
                default:
                    fltDelayStep = RX_DELAY_STEP_LF;
                    fltDelayConst = RX_DELAY_CONST_LF;
                    break;
            }

            float fltRadius = probe.fltPiezoRadius * 0.001f;

            #endregion

            int iValuesCount;

            #region Imaging speed doubling or quadrupling
            if (ScanConverter.Quad)
                iValuesCount = 64;
            else if (ScanConverter.Doubler)
                iValuesCount = 32;
            else
                iValuesCount = 16;
            #endregion

            double[] dVal = new double[iValuesCount];
            float[] fltLeftElementSize = new float[iValuesCount];

            #region Linear

            //We simply calculate the delay offset from side to 
            //side and then put the offset according to it. 
            if (probe.eProbeArray == ProbeArray.LINEAR)//linear
            {
                // The first branch handles a single steering angle. Compound scans take
                // probe.iCompoundAngle in degrees, converted with pi/180. Doubler mode without
                // bFpgaBrdHR forces 0. Otherwise the caller's angle in radians is used.
                if (!ScanConverter.Trapezoid && !ScanConverter.bPA)
                {
                    if (ScanConverter.bCompound)
                    {
                        fltSteeringAngle = (float)(probe.iCompoundAngle * 0.01745329238474369);
                    }
                    else if (ScanConverter.Doubler && !HWControls.bFpgaBrdHR)
                    {
                        fltSteeringAngle = 0;
                    }
                    else
                    {
                        fltSteeringAngle = fltSteering;
                    }

                    for (int j = 0; j < iValuesCount; j++)
                    {
                        // Element-centre offsets from the lens middle: with 16 elements, element 0
                        // is at +7.5 * pitch and element 15 at -7.5 * pitch.
                        fltLeftElementSize[j] = ((iValuesCount - 1) / 2f - j) * probe.fltPiezoPitch;
                    }
                    int iByteIndex = 0;

                    for (int k = 0; k < MAX_RX_FOCUS; k++)
                    {
                        // Depth of row k, using the band's step and offset from
                        // InitConstantforDelayAndApt.
                        fltXVal = k * fltDelayStep + fltDelayConst;
                        // A steered focal point at depth fltXVal sits fltXVal * tan(angle) to the
                        // side. fltDistLeftCenter is its distance from the lens centre and is the
                        // reference that every element's delay is measured against.
                        float fltBeamDeflectionDist = (float)(fltXVal * Math.Tan(fltSteeringAngle));
                        float fltDistLeftCenter = (float)Math.Sqrt(fltXVal * fltXVal +
                                    fltBeamDeflectionDist * fltBeamDeflectionDist);
                        int iArrayCounter = 0;

                        #region Imaging speed doubling or quadrupling
                        if (HWControls.bFpgaBrdHR)
                        {
                            for (int j = 0; j < iValuesCount; j++)
                            {
                                // Extra path from each element to the focal point, converted into
                                // counts by 120000000 / SpeedOfSound. Values that would round
                                // above 255 are held at 255. Negative values are kept, since the
                                // fit works in floating point.
                                float ftemp = (float)Math.Sqrt(fltXVal * fltXVal + (fltLeftElementSize[j] + fltBeamDeflectionDist) *
                                        (fltLeftElementSize[j] + fltBeamDeflectionDist));

                                float flt1 = ftemp - fltDistLeftCenter;
                                flt1 *= 120000000 / ScanConverter.SpeedOfSound;

                                if ((flt1 + 0.5) > 255.00)
                                    dVal[iArrayCounter] = 255.00;
                                else
                                    dVal[iArrayCounter] = flt1;

                                iArrayCounter++;
                            }

                            //Polynomial fit over the active aperture
                            int iPolyFitVal = abytApertureWidth[k / 2];
                            int nbsamples = (iValuesCount - iPolyFitVal);
                            int iStart = iPolyFitVal / 2;
                            int NN = iValuesCount - iPolyFitVal / 2;
                            double[] dXFit = new double[nbsamples];
                            double[] dYFit = new double[nbsamples];
                            int iFitIndex = 0;
                            for (int j = iStart; j < NN; j++)
                            {
                                // The x values come from the position table matching the element
                                // count, so the fit runs in pitch units centred on zero.
                                if (ScanConverter.Quad)
                                    dXFit[iFitIndex] = X64values[j];
                                else if (ScanConverter.Doubler)
                                    dXFit[iFitIndex] = X32values[j];
                                else
                                    dXFit[iFitIndex] = X16values[j];

                                dYFit[iFitIndex] = dVal[j];
                                iFitIndex++;
                            }

                            PolynomialFit2(nbsamples, iPolynomialDegree,
                                                    ref dXFit, ref dYFit, ref p);

                            //Save the 4 coefficients as 16-bit values into the byte array.
                            for (int j = iPolynomialDegree; j >= 0; j--)
                            {
                                float Coeff = (float)p[j] * COEF_SHIFT;

                                if (Coeff > 32767)
                                    Coeff = 32767;
                                else if (Coeff < -32768)
                                    Coeff = -32768;
                                short sVal = (short)Coeff;

                                abytRxDelayDataArray[iByteIndex++] = (byte)(sVal & 0xFF);
                                abytRxDelayDataArray[iByteIndex++] = (byte)((sVal & 0xFF00) >> 8);
                            }
                        }
                        else
                        {
                            // Only the first 16 offsets are used. With 32 or 64 elements these are
                            // the elements on the positive side of the lens.
                            for (int j = 0; j < MAX_PIEZO_PER_LENS; j++)
                            {
                                float ftemp = (float)Math.Sqrt(fltXVal * fltXVal + (fltLeftElementSize[j] + fltBeamDeflectionDist) *
                                        (fltLeftElementSize[j] + fltBeamDeflectionDist));

                                float flt1 = ftemp - fltDistLeftCenter;
                                // This path uses 60000000 / SpeedOfSound per unit of path, half
                                // the other path's scale, and adds 64. A zero extra path therefore
                                // stores 64, and only the upper end is clamped.
                                flt1 *= 60000000 / ScanConverter.SpeedOfSound;
                                flt1 += 64;

                                if ((flt1 + 0.5) > 255.00)
                                    abytRxDelayDataArray[iByteIndex] = 255;
                                else
                                    abytRxDelayDataArray[iByteIndex] = (byte)(flt1 + 0.5);

                                iByteIndex++;
                            }
                        }
                        #endregion
                    }
                }
                else
                {
                    // Trapezoid and bPA scans build one fitted table for each of 32 steering
                    // angles, from 0 to 15.5 degrees in 0.5-degree steps. Each table goes to
                    // 0x9000 after its angle index is written to 0x8000, and the loop stops at the
                    // first failed table write.
                    double dblBox = 0.5;

                    if (ScanConverter.bPA)
                    {
                        dblBox = 0.5;
                    }

                    for (byte bytIndex = 0; bytIndex <= 31; bytIndex++)
                    {
                        // Steering angle in radians for this index; for example, index 10 gives 5
                        // degrees, about 0.0873 rad.
                        fltSteeringAngle = (float)(dblBox * bytIndex * 0.01745329238474369);

                        for (int j = 0; j < iValuesCount; j++)
                        {
                            fltLeftElementSize[j] = ((iValuesCount - 1) / 2f - j) * probe.fltPiezoPitch;
                        }
                        int iByteIndex = 0;

                        for (int k = 0; k < MAX_RX_FOCUS; k++)
                        {
                            fltXVal = k * fltDelayStep + fltDelayConst;
                            float fltBeamDeflectionDist = (float)(fltXVal * Math.Tan(fltSteeringAngle));
                            float fltDistLeftCenter = (float)Math.Sqrt(fltXVal * fltXVal +
                                        fltBeamDeflectionDist * fltBeamDeflectionDist);
                            int iArrayCounter = 0;

                            for (int j = 0; j < iValuesCount; j++)
                            {
                                float ftemp = (float)Math.Sqrt(fltXVal * fltXVal + (fltLeftElementSize[j] + fltBeamDeflectionDist) *
                                        (fltLeftElementSize[j] + fltBeamDeflectionDist));

                                float flt1 = ftemp - fltDistLeftCenter;
                                flt1 *= 120000000 / ScanConverter.SpeedOfSound;

                                if ((flt1 + 0.5) > 255.00)
                                    dVal[iArrayCounter] = 255.00;
                                else
                                    dVal[iArrayCounter] = flt1;

                                iArrayCounter++;
                            }

                            //Polynomial fit over the active aperture
                            int iPolyFitVal = abytApertureWidth[k / 2];
                            int nbsamples = (iValuesCount - iPolyFitVal);
                            int iStart = iPolyFitVal / 2;
                            int NN = iValuesCount - iPolyFitVal / 2;
                            double[] dXFit = new double[nbsamples];
                            double[] dYFit = new double[nbsamples];
                            int iFitIndex = 0;
                            for (int j = iStart; j < NN; j++)
                            {
                                if (ScanConverter.Quad)
                                    dXFit[iFitIndex] = X64values[j];
                                else if (ScanConverter.Doubler)
                                    dXFit[iFitIndex] = X32values[j];
                                else
                                    dXFit[iFitIndex] = X16values[j];

                                dYFit[iFitIndex] = dVal[j];
                                iFitIndex++;
                            }

                            PolynomialFit2(nbsamples, iPolynomialDegree,
                                                    ref dXFit, ref dYFit, ref p);

                            //Save the 4 coefficients as 16-bit values into the byte array.
                            for (int j = iPolynomialDegree; j >= 0; j--)
                            {
                                float Coeff = (float)p[j] * COEF_SHIFT;

                                if (Coeff > 32767)
                                    Coeff = 32767;
                                else if (Coeff < -32768)
                                    Coeff = -32768;
                                short sVal = (short)Coeff;

                                abytRxDelayDataArray[iByteIndex++] = (byte)(sVal & 0xFF);
                                abytRxDelayDataArray[iByteIndex++] = (byte)((sVal & 0xFF00) >> 8);
                            }
                        }

                        // The angle index is sent before its table, so the table write goes with
                        // that index.
                        byte[] abytDelayData = new byte[] { bytIndex };

                        r = UsbAccessApi.DoControlWriteTransfer(0xD8, abytDelayData, 0x8000,
                                0, (ushort)abytDelayData.Length); //set DEVICE

                        // The length is MAX_RX_FOCUS * 8 whether or not bFpgaBrdHR is set, because
                        // this branch always stores fitted coefficients.
                        r = UsbAccessApi.DoControlWriteTransfer(0xD8, abytRxDelayDataArray, 0x9000,
                                0, (ushort)(MAX_RX_FOCUS * 8));
                        if (!r)
                            break;
                    }
                }
            }
            #endregion

            #region Convex

            else
            {
                // Angle of each element centre on the curved lens, (centre position - j) * pitch /
                // radius; for 16 elements, element 0 is at 7.5 * pitch / radius.
                float[] fltW = new float[iValuesCount];
                float fltLeftYintervals = 0;
                float fltLeftXintervals = 0;
                float fltYInterval = 0;
                float fltXInterval = 0;

                for (int j = 0; j < iValuesCount; j++)
                {
                    fltW[j] = ((iValuesCount - 1f) / 2f - j) * probe.fltPiezoPitch / fltRadius;
                }

                int iByteIndex = 0;

                for (int k = 0; k < MAX_RX_FOCUS; k++)
                {
                    fltXVal = k * fltDelayStep + fltDelayConst;
                    int iArrayCounter = 0;

                    if (HWControls.bFpgaBrdHR)
                    {
                        for (int j = 0; j < iValuesCount; j++)
                        {
                            // Each element sits radius * sin(angle) off the axis and radius * (1 -
                            // cos(angle)) behind the centre. Its extra path is its distance to the
                            // on-axis point at depth fltXVal, minus fltXVal.
                            fltLeftYintervals = fltRadius * (float)Math.Sin((double)fltW[j]);
                            fltLeftXintervals = fltRadius * (1 - (float)Math.Cos((double)fltW[j]));

                            float ftemp = (float)Math.Sqrt((fltXVal + fltLeftXintervals) * (fltXVal + fltLeftXintervals) +
                                fltLeftYintervals * fltLeftYintervals);

                            float flt1 = ftemp - fltXVal;
                            flt1 *= 120000000 / ScanConverter.SpeedOfSound;

                            if ((flt1 + 0.5) > 255.00)
                                dVal[iArrayCounter] = 255.00;
                            else
                                dVal[iArrayCounter] = flt1;

                            iArrayCounter++;
                        }

                        //Polynomial fit over the active aperture
                        int iPolyFitVal = abytApertureWidth[k / 2];
                        int nbsample = iValuesCount - iPolyFitVal;
                        int iCountIdx = iPolyFitVal / 2;
                        int NN = iValuesCount - iPolyFitVal / 2;
                        double[] dXFit = new double[nbsample];
                        double[] dYFit = new double[nbsample];
                        int iFitIndex = 0;
                        for (int j = iCountIdx; j < NN; j++)
                        {
                            if (ScanConverter.Quad)
                                dXFit[iFitIndex] = X64values[j];
                            else if (ScanConverter.Doubler)
                                dXFit[iFitIndex] = X32values[j];
                            else
                                dXFit[iFitIndex] = X16values[j];

                            dYFit[iFitIndex] = dVal[j];
                            iFitIndex++;
                        }

                        PolynomialFit2(nbsample, iPolynomialDegree,
                                                ref dXFit, ref dYFit, ref p);

                        //Save the 4 coefficients as 16-bit values into the byte array.
                        for (int j = iPolynomialDegree; j >= 0; j--)
                        {
                            float Coeff = (float)p[j] * COEF_SHIFT;

                            if (Coeff > 32767)
                                Coeff = 32767;
                            else if (Coeff < -32768)
                                Coeff = -32768;
                            short sVal = (short)Coeff;

                            abytRxDelayDataArray[iByteIndex++] = (byte)(sVal & 0xFF);
                            abytRxDelayDataArray[iByteIndex++] = (byte)((sVal & 0xFF00) >> 8);
                        }
                    }
                    else
                    {
                        // Without bFpgaBrdHR, 16 raw delay bytes are stored per row, with the same
                        // 60000000 / SpeedOfSound scale and +64 offset as the linear path.
                        for (int j = 0; j < MAX_PIEZO_PER_LENS; j++)
                        {
                            fltLeftYintervals = fltRadius * (float)Math.Sin((double)fltW[j]);
                            fltLeftXintervals = fltRadius * (1 - (float)Math.Cos((double)fltW[j]));

                            float ftemp = (float)Math.Sqrt((fltXVal + fltLeftXintervals) * (fltXVal + fltLeftXintervals) +
                                fltLeftYintervals * fltLeftYintervals);

                            float flt1;
                            // With b2frames, the reference point is placed at distance fltXVal
                            // along the direction fltSteering, and the path from the element to
                            // that point, minus fltXVal, gives the extra delay.
                            if (b2frames)
                            {
                                fltYInterval = fltXVal * (float)Math.Sin(fltSteering);
                                fltXInterval = fltXVal * (float)Math.Cos(fltSteering);

                                flt1 = (float)Math.Sqrt((fltLeftYintervals + fltYInterval) *
                                        (fltLeftYintervals + fltYInterval) +
                                    (fltXInterval + fltLeftXintervals) *
                                        (fltXInterval + fltLeftXintervals)) - fltXVal;
                            }
                            else
                            {
                                flt1 = ftemp - fltXVal;
                            }

                            flt1 *= 60000000 / ScanConverter.SpeedOfSound;
                            flt1 += 64;

                            if ((flt1 + 0.5) > 255.00)
                                abytRxDelayDataArray[iByteIndex] = 255;
                            else
                                abytRxDelayDataArray[iByteIndex] = (byte)(flt1 + 0.5);

                            iByteIndex++;
                        }
                    }
                }
            }
            #endregion

            // With bFpgaBrdHR set and a single-angle scan, the table is sent as angle index 0
            // followed by the coefficient table, the same sequence as the first pass of the
            // multi-angle loop.
            if (HWControls.bFpgaBrdHR)
            {
                if (!ScanConverter.Trapezoid && !ScanConverter.bPA)
                {
                    byte bytValueToWrite = 0;
                    byte[] abytByte = new byte[] { bytValueToWrite };

                    r = UsbAccessApi.DoControlWriteTransfer(0xD8, abytByte, 0x8000,
                                        0, (ushort)abytByte.Length); //set DEVICE

                    r = UsbAccessApi.DoControlWriteTransfer(0xD8, abytRxDelayDataArray, 0x9000,
                                        0, (ushort)(MAX_RX_FOCUS * 8));
                }
            }
            else
            {
                // The 512 * 16 byte table is split into two halves of 4096 bytes, written at
                // 0x8000 and 0x8000 plus the half length. With b2frames the same bytes are also
                // written at 0xA000, so both frames get one delay table.
                byte[] abyTxData = new byte[MAX_RX_FOCUS * 16 / 2]; 
                ushort txSize = (ushort)(MAX_RX_FOCUS * 16 / 2);
                Buffer.BlockCopy(abytRxDelayDataArray, 0, abyTxData, 0, txSize);

                r = UsbAccessApi.DoControlWriteTransfer(0xD8, abyTxData,
                                    0x8000, 0, txSize);
                if (b2frames)
                {
                    r = UsbAccessApi.DoControlWriteTransfer(0xD8, abyTxData,
                                        0xA000, 0, txSize);
                }

                Buffer.BlockCopy(abytRxDelayDataArray, txSize, abyTxData, 0, txSize);

                r = UsbAccessApi.DoControlWriteTransfer(0xD8, abyTxData,
                                    (ushort)(0x8000 + txSize), 0, txSize);
                if (b2frames)
                {
                    r = UsbAccessApi.DoControlWriteTransfer(0xD8, abyTxData,
                                        (ushort)(0xA000 + txSize), 0, txSize);
                }
            }

            // Holds only the status of the last transfer made.
            return r;
        }

        /// <summary>
        /// Computes 16 transmit delay bytes for a focus at depth fltFocus. An element whose
        /// edge-to-edge path difference, times 2 * frequency / SpeedOfSound, exceeds probe.fltTxKa
        /// gets 255. Every other element gets its path shortfall against the centre path in counts,
        /// plus 192, clamped to 0..255. The tables are written to the device, and the result of the
        /// last transfer made is returned.
        /// </summary>
        internal static bool CalcTxFocusDelay(ProbesClass probe,
                      float fltFocus, int iFreq0, int iFreq1, float fltSteering, bool b2frames)
        {
            // Counts per unit of path divided by SpeedOfSound. bFpgaBrdHR boards use 120000000,
            // twice the default, so the same geometry gives twice as many counts.
            int iPerFactor = 60000000;
            float fltLeftElementSize = 0;
            float fltRightElementSize = 0;
            float fltW, fltX;
            // The transmit lens is always 16 elements here, whatever the Quad or Doubler mode.
            int iValuesCount = 16;
            byte[] abytTxDelay;
            byte[] abytTxDelayOne;
            if (HWControls.bFpgaBrdHR)
            {
                // With bFpgaBrdHR set the buffer is 32 bytes, but only the first 16 are filled;
                // the rest stay zero and are still sent.
                abytTxDelay = new byte[32];
                abytTxDelayOne = new byte[32];
            }
            else
            {
                abytTxDelay = new byte[16];
                abytTxDelayOne = new byte[16];
            }
         

            if (HWControls.bFpgaBrdHR)
            {
                iPerFactor = 120000000;
            }

            float fltFreqPerTransition;
            float fltFreqPerTransition1;
            int iIndex;
            bool bReceived = false;
            byte bytIndex = 0;

            if (probe.eProbeArray == ProbeArray.LINEAR)//linear
            {
                if (!ScanConverter.Trapezoid && !ScanConverter.bPA)
                {
                    float fltSteeringAngle;
                    if (ScanConverter.bCompound)
                    {
                        fltSteeringAngle = (float)(probe.iCompoundAngle * 0.01745329238474369);
                    }
                    else if (ScanConverter.Doubler && !HWControls.bFpgaBrdHR)
                    {
                        fltSteeringAngle = 0;
                    }
                    else
                    {
                        fltSteeringAngle = fltSteering;
                    }

                    // fltW is the sideways shift of the steered focus, and fltX is its distance
                    // from the lens centre, which is the reference path every element is compared
                    // with.
                    fltW = fltFocus * (float)Math.Tan(fltSteeringAngle);
                    fltX = (float)Math.Sqrt(fltFocus * fltFocus + fltW * fltW);

                    for (iIndex = 0; iIndex < MAX_PIEZO_PER_LENS; iIndex++)
                    {
                        // Edge distances of element iIndex, as in the receive gain code: element 0
                        // spans 7 * pitch + kerf / 2 to 8 * pitch - kerf / 2.
                        fltLeftElementSize = (iValuesCount / 2 - iIndex - 1) * probe.fltPiezoPitch
                            + probe.fltKerf / 2;
                        fltRightElementSize = (iValuesCount / 2 - iIndex) * probe.fltPiezoPitch
                            - probe.fltKerf / 2;

                        float ftemp2 = (float)Math.Sqrt
                            (fltFocus * fltFocus + fltLeftElementSize * fltLeftElementSize);

                        float ftemp1 = (float)Math.Sqrt
                                (fltFocus * fltFocus + fltRightElementSize * fltRightElementSize);

                        // The same edge test as the receive gain, using the transmit frequency;
                        // iFreq1 is used only for the second frame's table.
                        fltFreqPerTransition = Math.Abs(ftemp1 - ftemp2) * 2f * iFreq0 / ScanConverter.SpeedOfSound;
                        fltFreqPerTransition1 = Math.Abs(ftemp1 - ftemp2) * 2f * iFreq1 / ScanConverter.SpeedOfSound;

                        if (fltFreqPerTransition > probe.fltTxKa)
                        {
                            abytTxDelay[iIndex] = 255;
                        }
                        else
                        {
                            // Recomputes the element-centre offset, (7.5 - iIndex) * pitch, for
                            // the delay itself.
                            fltLeftElementSize = ((iValuesCount - 1) / 2f - iIndex) * probe.fltPiezoPitch;
                            ftemp2 = (float)Math.Sqrt(fltFocus * fltFocus + (fltLeftElementSize + fltW) *
                                    (fltLeftElementSize + fltW));
                            // Outer elements have longer paths, so their values fall below 192.
                            // With SpeedOfSound taken as 1540, a 0.3 mm pitch, a 20 mm focus and
                            // no steering, element 0 (2.25 mm off-axis) gives about 192 - 4.9,
                            // stored as 187. Element 7 stays at 192.
                            float flt1 = (fltX - ftemp2) * (iPerFactor / ScanConverter.SpeedOfSound) + 192;

                            if ((flt1 + 0.5) > 255.00)
                                abytTxDelay[iIndex] = 255;
                            else if ((flt1 + 0.5) < 0.00)
                                abytTxDelay[iIndex] = 0;
                            else
                                abytTxDelay[iIndex] = (byte)(flt1 + 0.5);
                        }

                        if (b2frames)
                        {
                            if (fltFreqPerTransition1 > probe.fltTxKa)
                            {
                                abytTxDelayOne[iIndex] = 255;
                            }
                            else
                            {
                                fltLeftElementSize = ((iValuesCount - 1) / 2f - iIndex) * probe.fltPiezoPitch;
                                ftemp2 = (float)Math.Sqrt(fltFocus * fltFocus + (fltLeftElementSize + fltW) *
                                        (fltLeftElementSize + fltW));
                                float flt1 = (fltX - ftemp2) * (iPerFactor / ScanConverter.SpeedOfSound) + 192;

                                if ((flt1 + 0.5) > 255.00)
                                    abytTxDelayOne[iIndex] = 255;
                                else if ((flt1 + 0.5) < 0.00)
                                    abytTxDelayOne[iIndex] = 0;
                                else
                                    abytTxDelayOne[iIndex] = (byte)(flt1 + 0.5);
                            }
                        }
                    }

                }
                else
                {
                    // Trapezoid and bPA scans compute one 16-element table for each of 32 steering
                    // angles, from 0 to 15.5 degrees in 0.5-degree steps, using only iFreq0. Each
                    // table is written to 0x1C0 after its angle index is written to 0x180, and the
                    // loop stops on a failed table write.
                    double dblBox = 0.5;

                    if (ScanConverter.bPA)
                    {
                        dblBox = 0.5;
                    }

                    bytIndex = 0;

                    for (bytIndex = 0; bytIndex <= 31; bytIndex++)
                    {
                        // The caller's fltSteering is overwritten here, so its incoming value has
                        // no effect on this path.
                        fltSteering = (float)(dblBox * bytIndex * 0.01745329238474369);
                        fltW = fltFocus * (float)Math.Tan(fltSteering);
                        fltX = (float)Math.Sqrt(fltFocus * fltFocus + fltW * fltW);

                        for (int iCounter = 0; iCounter < 16; iCounter++)
                        {
                            fltLeftElementSize = (iValuesCount / 2 - iCounter - 1) * probe.fltPiezoPitch
                                + probe.fltKerf / 2;
                            fltRightElementSize = (iValuesCount / 2 - iCounter) * probe.fltPiezoPitch
                                - probe.fltKerf / 2;

                            float ftemp2 = (float)Math.Sqrt(fltFocus * fltFocus +
                                        fltLeftElementSize * fltLeftElementSize);

                            float ftemp1 = (float)Math.Sqrt
                                    (fltFocus * fltFocus + fltRightElementSize * fltRightElementSize);

                            fltFreqPerTransition = Math.Abs(ftemp1 - ftemp2) * 2f * iFreq0 / ScanConverter.SpeedOfSound;

                            if (fltFreqPerTransition > probe.fltTxKa)
                            {
                                abytTxDelay[iCounter] = 255;
                            }
                            else
                            {
                                fltLeftElementSize = ((iValuesCount - 1) / 2f - iCounter) * probe.fltPiezoPitch;
                                ftemp2 = (float)Math.Sqrt(fltFocus * fltFocus + (fltLeftElementSize + fltW) *
                                        (fltLeftElementSize + fltW));
                                float flt1 = (fltX - ftemp2) * (iPerFactor / ScanConverter.SpeedOfSound) + 192;

                                if ((flt1 + 0.5) > 255.00)
                                    abytTxDelay[iCounter] = 255;
                                else if ((flt1 + 0.5) < 0.00)
                                    abytTxDelay[iCounter] = 0;
                                else
                                    abytTxDelay[iCounter] = (byte)(flt1 + 0.5);
                            }
                        }

                        byte[] abytDelayData = new byte[1];
                        abytDelayData[0] = bytIndex;

                        bReceived = UsbAccessApi.DoControlWriteTransfer(0xD8, abytDelayData, 0x180,
                                                0, (ushort)abytDelayData.Length);
                        bReceived = UsbAccessApi.DoControlWriteTransfer(0xD8, abytTxDelay, 0x1C0,
                                                0, (ushort)abytTxDelay.Length);
                        if (!bReceived)
                            break;
                    }
                }
            }
            else
            {
                #region Convex Probe
                float fltLeftAngleOfElement = 0;
                float fltRightAngleOfElement = 0;
                float fltLeftXintervals = 0;
                float fltRightXintervals = 0;
                float fltLeftYintervals = 0;
                float ftemp2 = 0;
                float fltYInterval = 0;
                float fltXInterval = 0;
                float fltRadius = probe.fltPiezoRadius * 0.001f;

                for (iIndex = 0; iIndex < MAX_PIEZO_PER_LENS; iIndex++)
                {
                    // Element-centre angle (7.5 - iIndex) * pitch / radius, with the edges half
                    // the active width (pitch - kerf) to either side, as in the convex receive
                    // gain code.
                    fltW = ((MIDDLE_OF_LENS + 0.5f - iIndex) * probe.fltPiezoPitch / fltRadius);
                    fltLeftAngleOfElement = fltW - (probe.fltPiezoPitch - probe.fltKerf) / (2 * fltRadius);
                    fltRightAngleOfElement = fltW + (probe.fltPiezoPitch - probe.fltKerf) / (2 * fltRadius);

                    fltLeftElementSize = fltRadius * (float)Math.Sin((double)fltLeftAngleOfElement);
                    fltRightElementSize = fltRadius * (float)Math.Sin((double)fltRightAngleOfElement);
                    fltLeftXintervals = fltRadius * (1 - (float)Math.Cos((double)fltLeftAngleOfElement));
                    fltRightXintervals = fltRadius * (1 - (float)Math.Cos((double)fltRightAngleOfElement));

                    // Paths from the two edges to the on-axis point at depth fltFocus, including
                    // each edge's setback radius * (1 - cos(angle)) behind the centre.
                    float ftemp1 = (float)Math.Sqrt((fltFocus + fltRightXintervals) * (fltFocus + fltRightXintervals) +
                                 fltRightElementSize * fltRightElementSize);

                    ftemp2 = (float)Math.Sqrt((fltFocus + fltLeftXintervals) * (fltFocus + fltLeftXintervals) +
                                fltLeftElementSize * fltLeftElementSize);

                    fltFreqPerTransition = Math.Abs(ftemp1 - ftemp2) * 2f * iFreq0 / ScanConverter.SpeedOfSound;
                    fltFreqPerTransition1 = Math.Abs(ftemp1 - ftemp2) * 2f * iFreq1 / ScanConverter.SpeedOfSound;

                    if (fltFreqPerTransition > probe.fltTxKa)
                    {
                        abytTxDelay[iIndex] = 255;
                    }
                    else
                    {
                        // The element centre lies off-axis and set back, so its path is at least
                        // fltFocus. fltFocus minus that path is therefore zero or negative in the
                        // unsteered case, giving values at or below 192.
                        fltLeftYintervals = fltRadius * (float)Math.Sin((double)fltW);
                        fltLeftXintervals = fltRadius * (1 - (float)Math.Cos((double)fltW));
                        ftemp2 = (float)Math.Sqrt((fltFocus + fltLeftXintervals) *
                                    (fltFocus + fltLeftXintervals) + fltLeftYintervals * fltLeftYintervals);
                        float flt1;
                        // With b2frames the focus is placed at distance fltFocus along
                        // fltSteering, and the element's path to it sets the delay. Only
                        // abytTxDelay is filled on the convex path.
                        if (b2frames)
                        {
                            fltYInterval = fltFocus * (float)Math.Sin(fltSteering);
                            fltYInterval += fltLeftYintervals;
                            fltXInterval = fltFocus * (float)Math.Cos(fltSteering);
                            fltXInterval += fltLeftXintervals;

                            ftemp2 = (float)Math.Sqrt(fltYInterval * fltYInterval
                                    + fltXInterval * fltXInterval);

                            flt1 = fltFocus - ftemp2;
                            flt1 *= iPerFactor / ScanConverter.SpeedOfSound;
                            flt1 += 192;
                        }
                        else
                            flt1 = (fltFocus - ftemp2) * (iPerFactor / ScanConverter.SpeedOfSound) + 192;

                        if ((flt1 + 0.5) > 255)
                            abytTxDelay[iIndex] = 255;
                        else if ((flt1 + 0.5) < 0)
                            abytTxDelay[iIndex] = 0;
                        else
                            abytTxDelay[iIndex] = (byte)(flt1 + 0.5);
                    }
                }
                #endregion
            }

            // Without bFpgaBrdHR, 16 bytes go to 0x140, and with b2frames a second table goes to
            // 0x150. The second table is abytTxDelayOne only for single-angle linear scans, since
            // no other path fills it.
            if (!HWControls.bFpgaBrdHR)
            {
                bReceived = UsbAccessApi.DoControlWriteTransfer(0xD8, abytTxDelay,
                    0x140, 0, (ushort)(iValuesCount));
                if (b2frames)
                {
                    bReceived = UsbAccessApi.DoControlWriteTransfer(0xD8,
                        (probe.eProbeArray == ProbeArray.LINEAR && !ScanConverter.Trapezoid && !ScanConverter.bPA) ? abytTxDelayOne : abytTxDelay,
                        0x150, 0, (ushort)(iValuesCount));
                }
            }
            else if (!ScanConverter.Trapezoid && !ScanConverter.bPA)
            {
                // With bFpgaBrdHR set and a single-angle scan, angle index 0 is written first and
                // then the 32-byte table, the same order the multi-angle loop uses.
                byte[] abytByte = new byte[1];
                abytByte[0] = 0;

                bReceived = UsbAccessApi.DoControlWriteTransfer(0xD8, abytByte, 0x180,
                                        0, (ushort)abytByte.Length);

                bReceived = UsbAccessApi.DoControlWriteTransfer(0xD8, abytTxDelay, 0x1C0,
                                        0, (ushort)abytTxDelay.Length);
            }

            // Holds the status of the last transfer made, or false if no write took place.
            return bReceived;
        }
        #endregion
    }
}
