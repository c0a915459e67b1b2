/*
 * Converts raw acquisition arrays into displayed images and draws the CFM box outline over them.
 * Each Build2D overload picks a renderer using two inputs: the compound flag in the scan converter
 * and the palette last chosen through SelectPalette. The result goes into a GDI+ Bitmap, a byte
 * buffer or a WPF BitmapSource. The palette, the line count stored by InitImageBuilding and the
 * building flag are static, so all instances share them, and a palette switch made through one
 * instance affects every other. The box helpers share one geometry: a 64-line window centred in
 * the acquired lines and placed at a requested depth. It is drawn as a slanted rectangle for
 * linear probes or as two arcs joined by radial sides for other arrays, either with GDI+, as WPF
 * shapes on a Canvas, or returned as coordinates.
 */
using LanvoVex.Controls;
using LanvoVex.Utilities;
using System;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanvoVex.Imaging
{
    public partial class ImageBuilding
    {
        /// <summary>
        /// Static, so the flag is shared by every ImageBuilding instance; the backing field is
        /// itself internal, so code in the assembly can also set bDoFiltering directly without
        /// going through the property.
        /// </summary>
        internal static Boolean DoFiltering
        {
            get { return bDoFiltering; }
            set { bDoFiltering = value; }
        }
        internal static Boolean bDoFiltering = false;

        /// <summary>
        /// Palette selector compared against paletteCurrent; B sends the Build2D overloads to the
        /// basic renderers, and any other value sends the CFM-aware overloads to their CFM
        /// renderers.
        /// </summary>
        internal enum PaletteType
        {
            B = 1,
            CFM = 2
        };

        /// <summary>
        /// Result of GetRectCfmBox in bitmap pixels: the top-left corner plus width and height, all
        /// zero when no box applies.
        /// </summary>
        public struct structRectCfmBox
        {
            public Single Xloc;
            public Single Yloc;
            public Single Width;
            public Single Height;
        };

        /// <summary>
        /// Size of the 7-bit CFM value range; InterSample adds or subtracts it to unwrap values
        /// that wrap past 127 back to 0.
        /// </summary>
        const int CFM_PRF = 128;
        /// <summary>
        /// Together with MASK_VALID_CFM and SHIFT_VALID_CFM this splits one CFM byte: (b &amp;
        /// 0x80) &gt;&gt; 7 gives a 0 or 1 flag and b &amp; 0x7F the 0..127 value, e.g. 0xC5 gives
        /// flag 1 and value 69.
        /// </summary>
        const int MASK_DATA_CFM = 0x7F; // Mask 7 LSB bits
        const int MASK_VALID_CFM = 0x80; // Mask 1 MSB bit
        const int SHIFT_VALID_CFM = 7;
        const float PI = (float)(Math.PI);
        /// <summary>
        /// Degrees per radian in single precision; DrawCFMBox multiplies angular spans by it
        /// because GDI+ DrawArc takes degrees.
        /// </summary>
        const double RAD_DEG = 57.2957763671875;


        /// <summary>
        /// Set by InitImageBuilding from its width argument; static, so the last initialisation
        /// made by any instance wins.
        /// </summary>
        private static UInt32 iNbAcqline = 0;
        /// <summary>
        /// Starts at B, matching the palette the constructor loads, so SelectPalette reloads only
        /// when the requested type differs from this value.
        /// </summary>
        private static PaletteType paletteCurrent = PaletteType.B;
        /// <summary>
        /// Static lock object and building flag shared by every instance; InitImageBuilding clears
        /// the flag.
        /// </summary>
        private static Object lockObject = new Object();
        private static Boolean bIsBuilding = false;

        /// <summary>
        /// Loads the basic palette, then initialises with zero width and palette B. On the first
        /// instance SelectPalette finds B already current and loads nothing more. An instance
        /// created after CFM was selected reloads the basic palette and switches paletteCurrent
        /// back to B for everyone.
        /// </summary>
        public ImageBuilding()
        {
            //create greyscale and CFM palettes
            ImageProcessing.SetPalette();
            InitImageBuilding(0, PaletteType.B);
        }
        /// <summary>
        /// Resets the shared state for a new acquisition: stores the line count, clears the
        /// building flag and applies the palette through SelectPalette, so an unchanged palette is
        /// not reloaded.
        /// </summary>
        internal void InitImageBuilding(UInt32 iMaxWidth, PaletteType enumPalette)
        {
            iNbAcqline = iMaxWidth;
            bIsBuilding = false;
            SelectPalette(enumPalette);
        }

        /// <summary>
        /// Calls into ImageProcessing only when the type changes, then records it; a value other
        /// than B or CFM loads no palette but is still recorded as current.
        /// </summary>
        internal void SelectPalette(PaletteType enumPalette)
        {
            if (enumPalette != paletteCurrent)
            {
                if (enumPalette == PaletteType.B)
                    ImageProcessing.SetPalette();
                else if (enumPalette == PaletteType.CFM)
                    ImageProcessing.SetPaletteCfm();
                paletteCurrent = enumPalette;
            }
        }

        /// <summary>
        /// Single-frame GDI+ path. A compound scan converter draws nothing here, and with the CFM
        /// palette selected nothing is drawn either, since this overload carries no CFM data.
        /// Otherwise bmpDest is passed by reference to Build2DBasic.
        /// </summary>
        public void Build2D(ref Bitmap bmpDest, Byte[,] abytRaw, ScanConverter ScanConv)
        {
            if (ScanConv.stArrayConverter.bCompound == true)
                return;
            if (paletteCurrent == PaletteType.B)
                Build2DBasic(ref bmpDest, abytRaw, ScanConv);
        }

 

        /// <summary>
        /// Current-plus-previous path. Compound mode always goes to Build2DCompound, whatever the
        /// palette. Without compound, only the B palette renders, from the current frame alone; the
        /// CFM palette leaves bmpDest untouched.
        /// </summary>
        public void Build2D(ref Bitmap bmpDest, Byte[,] abytRawCurrent, Byte[,] abytRawPrevious, ScanConverter ScanConv)
        {
            if (ScanConv.stArrayConverter.bCompound == false)
            {
                if (paletteCurrent == PaletteType.B)
                {
                    Build2DBasic(ref bmpDest, abytRawCurrent, ScanConv);
                    return;
                }
            }
            else
            {
                Build2DCompound(ref bmpDest, abytRawCurrent, abytRawPrevious, ScanConv);
                return;
            }
        }
 

        /// <summary>
        /// Current-plus-CFM path. Compound mode draws nothing. The B palette ignores abytRawCFM and
        /// renders the grey frame only; any other palette overlays the CFM array through
        /// Build2DB_CFM.
        /// </summary>
        public void Build2D(ref Bitmap bmpDest, Byte[,] abytRawCurrent, Byte[] abytRawCFM, ScanConverter ScanConv)
        {
            if (ScanConv.stArrayConverter.bCompound == true)
                return;
            if (paletteCurrent == PaletteType.B)
            {
                Build2DBasic(ref bmpDest, abytRawCurrent, ScanConv);
                return;
            }
            else
            {
                Build2DB_CFM(ref bmpDest, abytRawCurrent, abytRawCFM, ScanConv);
                return;
            }
        }

        /// <summary>
        /// Same dispatch as the single-frame Bitmap overload, but fills the byte buffer rv through
        /// Build2DBasicPixels.
        /// </summary>
        public void Build2D(ref byte[] rv, Byte[,] abytRaw, ScanConverter ScanConv)
        {
            if (ScanConv.stArrayConverter.bCompound == true)
                return;
            if (paletteCurrent == PaletteType.B)
                Build2DBasicPixels(ref rv, abytRaw, ScanConv);
        }



        /// <summary>
        /// Same dispatch as the two-frame Bitmap overload, writing into rv. Compound goes to
        /// Build2DCompoundPixels, non-compound with B goes to Build2DBasicPixels, and non-compound
        /// with CFM leaves rv as it was.
        /// </summary>
        public void Build2D(ref byte[] rv, Byte[,] abytRawCurrent, Byte[,] abytRawPrevious, ScanConverter ScanConv)
        {
            if (ScanConv.stArrayConverter.bCompound == false)
            {
                if (paletteCurrent == PaletteType.B)
                {
                    Build2DBasicPixels(ref rv, abytRawCurrent, ScanConv);
                    return;
                }
            }
            else
            {
                Build2DCompoundPixels(ref rv, abytRawCurrent, abytRawPrevious, ScanConv);
                return;
            }
        }

        /// <summary>
        /// Same dispatch as the CFM Bitmap overload, writing into rv with Build2DBasicPixels or
        /// Build2DB_CFMPixels.
        /// </summary>
        public void Build2D(ref byte[] rv, Byte[,] abytRawCurrent, Byte[] abytRawCFM, ScanConverter ScanConv)
        {
            if (ScanConv.stArrayConverter.bCompound == true)
                return;
            if (paletteCurrent == PaletteType.B)
            {
                Build2DBasicPixels(ref rv, abytRawCurrent, ScanConv);
                return;
            }
            else
            {
                Build2DB_CFMPixels(ref rv, abytRawCurrent, abytRawCFM, ScanConv);
                return;
            }
        }


        /// <summary>
        /// Interpolates between two 7-bit samples that wrap modulo 128, with ifp as the fraction in
        /// 1/1024 steps (the &gt;&gt; 10). When the samples differ by more than 64, the shorter way
        /// round the wrap is taken: for iS1 = 120, iS2 = 4, ifp = 512, iS2 becomes 132 and the
        /// result is (512 * 12 &gt;&gt; 10) + 120 = 126. With ifp = 1024 the result is 132, folded
        /// back to 4. Differences within plus or minus 64 use plain interpolation.
        /// </summary>
        private int InterSample(int iS1, int iS2, int ifp)
        {
            Int32 iRetval;

            if ((iS2 - iS1) < -64)
            {   //roll-over correction. assume result between 64 and 192
                iS2 = iS2 + CFM_PRF;
                iRetval = ((ifp * (iS2 - iS1)) >> 10) + iS1;
                if (iRetval > 127)
                    iRetval = iRetval - CFM_PRF;
            }
            else if ((iS2 - iS1) > 64)
            {
                // Mirror case: iS1 = 4, iS2 = 120, ifp = 512 gives iS2 = -8 and (512 * -12 >> 10)
                // + 4 = -2, folded to 126. The shift is arithmetic, so negative products round
                // toward minus infinity.
                iS2 = iS2 - CFM_PRF;
                iRetval = ((ifp * (iS2 - iS1)) >> 10) + iS1;
                if (iRetval < 0)
                    iRetval = iRetval + CFM_PRF;
            }
            else
                iRetval = ((ifp * (iS2 - iS1)) >> 10) + iS1;
            return iRetval;
        }


        /// <summary>
        /// Draws the box outline with a 2-pixel pen directly onto bmpDest; a null bitmap is
        /// ignored. Linear probes get four straight edges tilted by the steering angle. Other
        /// arrays get two concentric arcs joined by two radial side lines. The Graphics and Pen are
        /// disposed on every exit, the early return included.
        /// </summary>
        public void DrawCFMBox(ref Bitmap bmpDest, ScanConverter ScanConv, Int32 iDepthBox, System.Drawing.Color colBox)
        {
            if (bmpDest == null)
                return;

            // The Graphics wraps bmpDest, so each DrawLine and DrawArc below paints into the
            // caller's bitmap.
            using (Graphics objGraph = Graphics.FromImage(bmpDest))
            using (System.Drawing.Pen penBox = new System.Drawing.Pen(colBox, 2.0f))
            {

            UInt32 uiNbLinesAcq = ScanConv.stArrayConverter.uiNbLinesAcq;
            Boolean bLinear = (ScanConv.stArrayConverter.eProbeArray == ProbeArray.LINEAR);

            // Half the box width in acquisition lines; the full box spans 64 lines, matching
            // iWidthArc.
            Int32 iWidthBox = 32;
            Int32 iWidthArc = 64;
            Int32 iFirstToneLine = (Int32)((uiNbLinesAcq + 1u - 64u) >> 1);
            if (iFirstToneLine >= uiNbLinesAcq)
                return;
            // Centre column of the converted bitmap; right-hand points are mirrored about it as 2
            // * iXcenter - x.
            Int32 iXcenter = (Int32)(((ScanConv.stArrayConverter.SizeBitmap.Width) >> 1) + 0.5);
            float X0 = 0;
            float Y0 = 0;
            //calculate lower left and rigth corner points
            Int32 ievalDepth = (Int32)(((iDepthBox + ScanConv.stArrayConverter.fltCvxRadius) / ScanConv.stArrayConverter.fltMmPerPixel) + 0.5);
            float theta;
            // Linear probes tilt the box by the negated steering angle. Other arrays use the angle
            // of the window's first line: half of fltCvxAngle less fltThetaPerLine times
            // (iFirstToneLine - 1).
            if (bLinear == true)
                theta = (float)-ScanConv.stArrayConverter.fltSteering;
            else
                theta = (float)(ScanConv.stArrayConverter.fltCvxAngle / 2.0f - ScanConv.stArrayConverter.fltThetaPerLine * (iFirstToneLine - 1));
            double CosTheta = Math.Cos(theta);
            double SinTheta = Math.Sin(theta);
            // Linear: the top-left corner sits half the box width left of centre, i.e. 32 line
            // pitches converted to pixels. For example, 32 * 38 / (0.1 * 128) = 95 pixels for a
            // width of 38 over 128 lines; the top edge is at ievalDepth. Non-linear: the corner is
            // the polar point at radius ievalDepth and angle theta about the apex, shifted up by
            // fltY0.
            if (bLinear == true)
            {
                X0 = iXcenter - (iWidthBox * ScanConv.stArrayConverter.fltLinearWidth / (ScanConv.stArrayConverter.fltMmPerPixel * uiNbLinesAcq));
                Y0 = ievalDepth;
            }
            else
            {
                X0 = (float)(iXcenter - (ievalDepth * SinTheta) + 0.5);
                Y0 = (float)((ievalDepth * CosTheta) + 0.5 - ScanConv.stArrayConverter.fltY0);
            }

            //calculate depth of converted image (#pixels)
            Int32 iHeightCFMbox = (Int32)(ScanConv.CfmBoxHeight * 1000 / ScanConv.stArrayConverter.fltMmPerPixel + 0.5);
            // iHeightCFMbox is CfmBoxHeight times 1000 over fltMmPerPixel, rounded, e.g. 0.02 *
            // 1000 / 0.1 = 200 pixels. For a linear probe the left edge runs that far from the
            // top-left corner along the steering direction, and the right corner is X0 mirrored
            // about iXcenter. Four lines are drawn before returning.
            if (bLinear == true)
            {
                float fltXlowerLeft = (float)(X0 - (iHeightCFMbox * Math.Sin(theta)));
                float fltYlowerLeft = (float)(Y0 + (iHeightCFMbox * Math.Cos(theta)));
                float fltXlowerRight = (2 * iXcenter) - X0;
                float fltYlowerRight = fltXlowerLeft + (fltXlowerRight - X0);

                //draw CFM box
                //upper line
                objGraph.DrawLine(penBox, X0, Y0, fltXlowerRight, Y0);
                //left line
                objGraph.DrawLine(penBox, X0, Y0, fltXlowerLeft, fltYlowerLeft);
                //right line
                objGraph.DrawLine(penBox, fltXlowerRight, Y0, fltYlowerRight, fltYlowerLeft);
                //lower line
                objGraph.DrawLine(penBox, fltXlowerLeft, fltYlowerLeft, fltYlowerRight, fltYlowerLeft);
                // Returns before the arc code, which serves only non-linear arrays.
                return;
            }
            //calculate radii of depth/width of converted image (#pixels)
            double radiusInner = 0;
            // Radius of the inner arc: the distance from the apex (iXcenter, -fltY0) to the
            // top-left corner. This equals ievalDepth up to rounding, since that corner was placed
            // at that radius.
            radiusInner = Y0 + ScanConv.stArrayConverter.fltY0;
            radiusInner = Math.Sqrt(((X0 - iXcenter) * (X0 - iXcenter)) + (radiusInner * radiusInner));
            Int32 iRadiusInner = (Int32)(radiusInner + 0.5);
            Int32 iDiameterInner = iRadiusInner * 2;
            // DrawArc needs the bounding square of the circle: centred on the apex, top-left at
            // (iXcenter - r, -r - fltY0), side 2r.
            Int32 iULxinner = iXcenter - iRadiusInner;
            Int32 iULyinner = (Int32)(-iRadiusInner - ScanConv.stArrayConverter.fltY0 + 0.5);

            Rectangle rectCFM = new Rectangle(iULxinner, iULyinner, iDiameterInner, iDiameterInner);
            // draw angles of upper side of CFM box
            Int32 iHighlight = Capture.linesCFM;
            // Arc angles are in degrees, clockwise from the positive x axis with y pointing down,
            // so 90 is straight below the apex. The 64-line span is centred on 90, e.g. 64 * 0.01
            // rad * 57.3 = 36.7 degrees starting at 71.7. The sweep actually drawn is then
            // shortened by Capture.linesCFM lines, keeping the same start.
            Single sweepAngle = (float)(iWidthArc * ScanConv.stArrayConverter.fltThetaPerLine * RAD_DEG);
            Single startAngle = 90 - (sweepAngle / 2.0f);
            sweepAngle = (float)((iWidthArc - iHighlight) * ScanConv.stArrayConverter.fltThetaPerLine * RAD_DEG);
            objGraph.DrawArc(penBox, rectCFM, startAngle, sweepAngle);

            // Outer arc: same centre and angles, with the radius grown by the box height in
            // pixels.
            iRadiusInner = iRadiusInner + iHeightCFMbox;
            iULxinner = iXcenter - iRadiusInner;
            iULyinner = (Int32)(-iRadiusInner - ScanConv.stArrayConverter.fltY0 + 0.5);
            iDiameterInner = iRadiusInner * 2;
            rectCFM = new Rectangle(iULxinner, iULyinner, iDiameterInner, iDiameterInner);
            objGraph.DrawArc(penBox, rectCFM, startAngle, sweepAngle);

            //draw bottom angle of CFM box
            Int32 iFirstCFMhighlightLine = iFirstToneLine - iHighlight;
            // The left side line lies on the ray at fltThetaPerLine times (iFirstToneLine -
            // linesCFM) from vertical. It starts at radius ievalDepth and extends iHeightCFMbox
            // pixels further out along the same ray.
            Single fltThetaHighlight = (float)(ScanConv.stArrayConverter.fltThetaPerLine * iFirstCFMhighlightLine);
            Double fltCosTheta = Math.Cos(fltThetaHighlight);
            Double fltSinTheta = Math.Sin(fltThetaHighlight);
            //calculate left side of CFM box bottom
            float fltX0 = (float)(iXcenter - (ievalDepth * fltSinTheta) + 0.5);
            float fltY0 = (float)((ievalDepth * fltCosTheta) + 0.5 - ScanConv.stArrayConverter.fltY0);
            float fltXlr = (float)(fltX0 - (iHeightCFMbox * fltSinTheta));
            float fltYlr = (float)(fltY0 + (iHeightCFMbox * fltCosTheta));

            //draw CFM box side lines
            //left line
            objGraph.DrawLine(penBox, fltX0, fltY0, fltXlr, fltYlr);

            //right line
            float fltXr = (float)(X0 - (iHeightCFMbox * SinTheta));
            // Right side: the left-edge ray at angle theta is extended by the box height, and both
            // of its ends are mirrored about iXcenter; the y values are kept because the mirror is
            // horizontal.
            float fltYlrr = (float)(Y0 + (iHeightCFMbox * CosTheta));
            float fltXll = (2 * iXcenter) - X0;
            float fltXlrr = (2 * iXcenter) - fltXr;
            objGraph.DrawLine(penBox, fltXll, Y0, fltXlrr, fltYlrr);
            }
        }

        /// <summary>
        /// Single-frame WPF path with the same rules as the Bitmap version. Compound mode or the
        /// CFM palette leave bmpSrcDest untouched; otherwise Build2DBasicWpf receives it by
        /// reference.
        /// </summary>
        public void Build2D(ref System.Windows.Media.Imaging.BitmapSource bmpSrcDest, Byte[,] abytRaw, ScanConverter ScanConv)
        {
            if (ScanConv.stArrayConverter.bCompound == true)
                return;
            if (paletteCurrent == PaletteType.B)
                Build2DBasicWpf(ref bmpSrcDest, abytRaw, ScanConv);
        }


        /// <summary>
        /// Two-frame WPF path: compound goes to Build2DCompoundWpf regardless of palette;
        /// non-compound renders only with B.
        /// </summary>
        public void Build2D(ref System.Windows.Media.Imaging.BitmapSource bmpSrcDest, Byte[,] abytRawCurrent, Byte[,] abytRawPrevious, ScanConverter ScanConv)
        {
            if (ScanConv.stArrayConverter.bCompound == false)
            {
                if (paletteCurrent == PaletteType.B)
                {
                    Build2DBasicWpf(ref bmpSrcDest, abytRawCurrent, ScanConv);
                    return;
                }
            }
            else
            {
                Build2DCompoundWpf(ref bmpSrcDest, abytRawCurrent, abytRawPrevious, ScanConv);
                return;
            }
        }

        /// <summary>
        /// CFM WPF path: compound draws nothing, B renders the grey frame and ignores abytRawCFM,
        /// and any other palette uses Build2DB_CFMWpf.
        /// </summary>
        public void Build2D(ref System.Windows.Media.Imaging.BitmapSource bmpSrcDest, Byte[,] abytRawCurrent, Byte[] abytRawCFM, ScanConverter ScanConv)
        {
            if (ScanConv.stArrayConverter.bCompound == true)
                return;
            if (paletteCurrent == PaletteType.B)
            {
                Build2DBasicWpf(ref bmpSrcDest, abytRawCurrent, ScanConv);
                return;
            }
            else
            {
                Build2DB_CFMWpf(ref bmpSrcDest, abytRawCurrent, abytRawCFM, ScanConv);
                return;
            }
        }


        /// <summary>
        /// Builds the same box as DrawCFMBox from WPF Line and Path shapes appended to
        /// CanvasBox.Children. Nothing is removed from the canvas here, so each call adds another
        /// outline unless the caller clears the children first. Unlike the GDI+ version, corner
        /// points are clamped to the canvas Width and Height, and arcs are drawn with ArcTo between
        /// computed end points rather than from start and sweep angles.
        /// </summary>
        public void DrawCFMBoxWpf(ref Canvas CanvasBox, ScanConverter ScanConv, Int32 iDepthBox, SolidColorBrush colBox)
        {
            if (CanvasBox == null)
                return;

            UInt32 uiNbLinesAcq = ScanConv.stArrayConverter.uiNbLinesAcq;
            Boolean bLinear = (ScanConv.stArrayConverter.eProbeArray == ProbeArray.LINEAR);

            Int32 iWidthBox = 32;
            Int32 iFirstToneLine = (Int32)((uiNbLinesAcq + 1u - 64u) >> 1);
            if (iFirstToneLine >= uiNbLinesAcq)
                return;
            Int32 iXcenter = (Int32)(((ScanConv.stArrayConverter.SizeBitmap.Width) >> 1) + 0.5);
            float X0 = 0;
            float Y0 = 0;
            //calculate lower left and rigth corner points
            Int32 ievalDepth = (Int32)(((iDepthBox + ScanConv.stArrayConverter.fltCvxRadius) / ScanConv.stArrayConverter.fltMmPerPixel) + 0.5);
            float theta;
            if (bLinear == true)
                theta = (float)-ScanConv.stArrayConverter.fltSteering;
            else
                theta = (float)(ScanConv.stArrayConverter.fltCvxAngle / 2.0f - ScanConv.stArrayConverter.fltThetaPerLine * (iFirstToneLine - 1));
            double CosTheta = Math.Cos(theta);
            double SinTheta = Math.Sin(theta);
            if (bLinear == true)
            {
                X0 = iXcenter - (iWidthBox * ScanConv.stArrayConverter.fltLinearWidth / (ScanConv.stArrayConverter.fltMmPerPixel * uiNbLinesAcq));
                Y0 = ievalDepth;
            }
            else
            {
                X0 = (float)(iXcenter - (ievalDepth * SinTheta) + 0.5);
                Y0 = (float)((ievalDepth * CosTheta) + 0.5 - ScanConv.stArrayConverter.fltY0);
            }
            // Clamps the top-left corner into the canvas. A Canvas whose Width or Height was never
            // set reports NaN, and every comparison with NaN is false, so no clamping happens in
            // that case.
            if (X0 < 0)
                X0 = 0;
            if (X0 > CanvasBox.Width)
                X0 = (float)(CanvasBox.Width);
            if (Y0 < 0)
                Y0 = 0;
            if (Y0 > CanvasBox.Height)
                Y0 = (float)(CanvasBox.Height);
            System.Windows.Shapes.Line myLine;

            //calculate depth of converted image (#pixels)
            Int32 iHeightCFMbox = (Int32)(ScanConv.CfmBoxHeight * 1000 / ScanConv.stArrayConverter.fltMmPerPixel + 0.5);
            // Linear case: the same corners as DrawCFMBox, each clamped into the canvas before the
            // lines are created. These lines keep WPF's default stroke thickness of 1, while the
            // non-linear outline below sets 2.
            if (bLinear == true)
            {
                float fltXlowerLeft = (float)(X0 - (iHeightCFMbox * Math.Sin(theta)));
                float fltYlowerLeft = (float)(Y0 + (iHeightCFMbox * Math.Cos(theta)));
                float fltXlowerRight = (2 * iXcenter) - X0;
                float fltYlowerRight = fltXlowerLeft + (fltXlowerRight - X0);

                if (fltXlowerLeft < 0)
                    fltXlowerLeft = 0;
                if (fltXlowerLeft > CanvasBox.Width)
                    fltXlowerLeft = (float)(CanvasBox.Width);
                if (fltYlowerLeft < 0)
                    fltYlowerLeft = 0;
                if (fltYlowerLeft > CanvasBox.Height)
                    fltYlowerLeft = (float)(CanvasBox.Height);
                if (fltXlowerRight < 0)
                    fltXlowerRight = 0;
                if (fltXlowerRight > CanvasBox.Width)
                    fltXlowerRight = (float)(CanvasBox.Width);
                if (fltYlowerRight < 0)
                    fltYlowerRight = 0;
                if (fltYlowerRight > CanvasBox.Width)
                    fltYlowerRight = (float)(CanvasBox.Width);

                //draw CFM box
                myLine = new System.Windows.Shapes.Line();
                //upper line
                myLine.X1 = X0;
                myLine.Y1 = Y0;
                myLine.X2 = fltXlowerRight;
                myLine.Y2 = Y0;
                myLine.Stroke = colBox;
                CanvasBox.Children.Add(myLine);

                //left line
                myLine = new System.Windows.Shapes.Line();
                myLine.X1 = X0;
                myLine.Y1 = Y0;
                myLine.X2 = fltXlowerLeft;
                myLine.Y2 = fltYlowerLeft;
                myLine.Stroke = colBox;
                CanvasBox.Children.Add(myLine);

                //right line
                myLine = new System.Windows.Shapes.Line();
                myLine.X1 = fltXlowerRight;
                myLine.Y1 = Y0;
                myLine.X2 = fltYlowerRight;
                myLine.Y2 = fltYlowerLeft;
                myLine.Stroke = colBox;
                CanvasBox.Children.Add(myLine);

                //lower line
                myLine = new System.Windows.Shapes.Line();
                myLine.X1 = fltXlowerLeft;
                myLine.Y1 = fltYlowerLeft;
                myLine.X2 = fltYlowerRight;
                myLine.Y2 = fltYlowerLeft;
                myLine.Stroke = colBox;
                CanvasBox.Children.Add(myLine);
                return;
            }
            //calculate radii of depth/width of converted image (#pixels)
            double radiusInner = 0;
            // Inner radius from the apex to the top-left corner, as in DrawCFMBox.
            radiusInner = Y0 + ScanConv.stArrayConverter.fltY0;
            radiusInner = Math.Sqrt((X0 - iXcenter) * (X0 - iXcenter) + radiusInner * radiusInner);
            Int32 iRadiusInner = (Int32)(radiusInner + 0.5);

            //start drawing CFM box by drawing CFM box bottom at far field
            //upper and lower lines
            Int32 iHighlight = Capture.linesCFM;
            // Left side line on the ray at fltThetaPerLine times (iFirstToneLine - linesCFM),
            // running from radius ievalDepth outward by the box height. Its two ends also anchor
            // the inner and outer arcs below.
            Int32 iFirstCFMhighlightLine = iFirstToneLine - iHighlight;
            Single fltThetaHighlight = (Single)(ScanConv.stArrayConverter.fltThetaPerLine * iFirstCFMhighlightLine);
            Double fltCosTheta = Math.Cos(fltThetaHighlight);
            Double fltSinTheta = Math.Sin(fltThetaHighlight);
            //calculate lower left side of CFM box
            float fltX0 = (float)(iXcenter - (ievalDepth * fltSinTheta) + 0.5);
            float fltY0 = (float)((ievalDepth * fltCosTheta) + 0.5 - ScanConv.stArrayConverter.fltY0);
            float fltXlr = (float)(fltX0 - (iHeightCFMbox * fltSinTheta));
            float fltYlr = (float)(fltY0 + (iHeightCFMbox * fltCosTheta));

            //draw the line
            myLine = new System.Windows.Shapes.Line();
            myLine.X1 = fltX0;
            myLine.Y1 = fltY0;
            myLine.X2 = fltXlr;
            myLine.Y2 = fltYlr;
            myLine.Stroke = colBox;
            myLine.StrokeThickness = 2.0;
            CanvasBox.Children.Add(myLine);

            //calculate lower right side of CFM box
            float fltXr = (float)(X0 - (iHeightCFMbox * SinTheta));
            // Right side line: the ray at angle theta, extended by the box height and mirrored
            // about iXcenter. Its ends are where both arcs finish.
            float fltYlrr = (float)(Y0 + (iHeightCFMbox * CosTheta));
            float fltXll = 2 * iXcenter - X0;
            float fltXlrr = 2 * iXcenter - fltXr;
            //draw the line
            myLine = new System.Windows.Shapes.Line();
            myLine.X1 = fltXll;
            myLine.Y1 = Y0;
            myLine.X2 = fltXlrr;
            myLine.Y2 = fltYlrr;
            myLine.Stroke = colBox;
            myLine.StrokeThickness = 2.0;
            CanvasBox.Children.Add(myLine);

            //calculate radii of depth/width of converted image (#pixels)
            Int32 iDiameterInner = iRadiusInner * 2;
            // Only the arc radius is taken from this rectangle. rectCFM.Width / 2 is integer
            // division of an even diameter, so it equals iRadiusInner exactly, and the clamped
            // corner does not affect the arc.
            Int32 iXul = iXcenter - iRadiusInner;
            Int32 iYul = (Int32)(-iRadiusInner - ScanConv.stArrayConverter.fltY0 + 0.5);
            if (iXul < 0)
                iXul = 0;
            if (iXul > CanvasBox.Width)
                iXul = (Int32)(CanvasBox.Width);
            if (iYul < 0)
                iYul = 0;
            if (iYul > CanvasBox.Height)
                iYul = (Int32)(CanvasBox.Height);
            Rectangle rectCFM = new Rectangle(iXul, iYul, iDiameterInner, iDiameterInner);

            // Inner arc: an open, unfilled figure from the left side line's inner end to the
            // mirrored top-left corner. It is a circular arc of that radius, the small one
            // (isLargeArc false), swept counterclockwise and stroked.
            System.Windows.Media.StreamGeometry geo = new System.Windows.Media.StreamGeometry();
            System.Windows.Shapes.Path myPath;
            using (System.Windows.Media.StreamGeometryContext ctx = geo.Open())
            {
                ctx.BeginFigure(new System.Windows.Point(fltX0, fltY0), false, false);
                ctx.ArcTo(new System.Windows.Point(fltXll, Y0),
                          new System.Windows.Size(rectCFM.Width/2,rectCFM.Height/2),
                          0,
                          false,
                          System.Windows.Media.SweepDirection.Counterclockwise,
                          true,
                          false);
            }
            // elliptical line
            myPath = new System.Windows.Shapes.Path
            {
                Stroke = colBox,
                StrokeThickness = 2.0,
                Data = geo
            };
            CanvasBox.Children.Add(myPath);

            //second (outer) elliptical line
            iRadiusInner = iRadiusInner + iHeightCFMbox;
            // The outer arc radius is the inner radius plus the box height; as before, only the
            // rectangle's size reaches ArcTo.
            iXul = iXcenter - iRadiusInner;
            iYul = (Int32)(-iRadiusInner - ScanConv.stArrayConverter.fltY0 + 0.5);
            iDiameterInner = iRadiusInner * 2;
            if (iXul < 0)
                iXul = 0;
            if (iXul > CanvasBox.Width)
                iXul = (Int32)(CanvasBox.Width);
            if (iYul < 0)
                iYul = 0;
            if (iYul > CanvasBox.Height)
                iYul = (Int32)(CanvasBox.Height);
            rectCFM = new Rectangle(iXul, iYul, iDiameterInner, iDiameterInner);
           
            // The outer arc joins the outer ends of the two side lines, (fltXlr, fltYlr) to
            // (fltXlrr, fltYlrr), with the same sweep settings.
            System.Windows.Media.StreamGeometry geo2 = new System.Windows.Media.StreamGeometry();
            using (System.Windows.Media.StreamGeometryContext ctx2 = geo2.Open())
            {
                ctx2.BeginFigure(new System.Windows.Point(fltXlr, fltYlr), false, false);
                ctx2.ArcTo(new System.Windows.Point(fltXlrr, fltYlrr),
                          new System.Windows.Size(rectCFM.Width / 2, rectCFM.Height / 2),
                          0,
                          false,
                          System.Windows.Media.SweepDirection.Counterclockwise,
                          true,
                          false);
            }
            // elliptical line
            myPath = new System.Windows.Shapes.Path
            {
                Stroke = colBox,
                StrokeThickness = 2.0,
                Data = geo2
            };
            CanvasBox.Children.Add(myPath);
        }

        /// <summary>
        /// Returns the linear-probe box as a rectangle in bitmap pixels. Xloc and Yloc are the
        /// clamped top-left corner, Width is twice its distance from iXcenter, and Height is the
        /// vertical extent iHeightCFMbox * cos(theta). For example, a corner 95 pixels left of
        /// centre gives Width 190, and 200 pixels at 10 degrees steering gives about 197.
        /// Non-linear arrays and acquisitions with fewer than 63 lines get an all-zero rectangle.
        /// </summary>
        public structRectCfmBox GetRectCfmBox(ScanConverter ScanConv , Int32 iDepthBox)
        {
            structRectCfmBox strRectCfmBox = new structRectCfmBox();

            strRectCfmBox.Xloc = 0;
            strRectCfmBox.Yloc = 0;
            strRectCfmBox.Width = 0;
            strRectCfmBox.Height = 0;

            Boolean bLinear = (ScanConv.stArrayConverter.eProbeArray == ProbeArray.LINEAR);
            // Non-linear arrays return the zero rectangle prepared above.
            if (bLinear == false)
                return strRectCfmBox;

            UInt32 uiNbLinesAcq = ScanConv.stArrayConverter.uiNbLinesAcq;

            Int32 iFirstToneLine = (Int32)((uiNbLinesAcq + 1u - 64u) >> 1);
            Int32 iWidthBox = 32;
            if (iFirstToneLine >= uiNbLinesAcq)
                return strRectCfmBox;
            Int32 iXcenter = (Int32)(((ScanConv.stArrayConverter.SizeBitmap.Width) >> 1) + 0.5);
            float X0 = 0;
            float Y0 = 0;
            //calculate lower left and rigth corner points
            Int32 ievalDepth = (Int32)(((iDepthBox + ScanConv.stArrayConverter.fltCvxRadius) / ScanConv.stArrayConverter.fltMmPerPixel) + 0.5);
            float theta;
            if (bLinear == true)
                theta = (float)-ScanConv.stArrayConverter.fltSteering;
            else
                theta = (float)(ScanConv.stArrayConverter.fltCvxAngle / 2.0f - ScanConv.stArrayConverter.fltThetaPerLine * (iFirstToneLine - 1));
            double CosTheta = Math.Cos(theta);
            double SinTheta = Math.Sin(theta);
            if (bLinear == true)
            {
                X0 = iXcenter - (iWidthBox * ScanConv.stArrayConverter.fltLinearWidth / (ScanConv.stArrayConverter.fltMmPerPixel * uiNbLinesAcq));
                Y0 = ievalDepth;
            }
            else
            {
                X0 = (float)(iXcenter - (ievalDepth * SinTheta) + 0.5);
                Y0 = (float)((ievalDepth * CosTheta) + 0.5 - ScanConv.stArrayConverter.fltY0);
            }
            // Clamps against SizeBitmap rather than a canvas, so the corner stays inside the
            // converted image.
            if (X0 < 0)
                X0 = 0;
            if (X0 > ScanConv.stArrayConverter.SizeBitmap.Width)
                X0 = (float)(ScanConv.stArrayConverter.SizeBitmap.Width);
            if (Y0 < 0)
                Y0 = 0;
            if (Y0 > ScanConv.stArrayConverter.SizeBitmap.Height)
                Y0 = (float)(ScanConv.stArrayConverter.SizeBitmap.Height);

            //calculate depth of converted image (#pixels)
            Int32 iHeightCFMbox = (Int32)(ScanConv.CfmBoxHeight * 1000 / ScanConv.stArrayConverter.fltMmPerPixel + 0.5);
            if (bLinear == true)
            {
                float fltXlowerLeft = (float)(X0 - (iHeightCFMbox * Math.Sin(theta)));
                float fltYlowerLeft = (float)(Y0 + (iHeightCFMbox * Math.Cos(theta)));
                float fltXlowerRight = (2 * iXcenter) - X0;
                float fltYlowerRight = fltXlowerLeft + (fltXlowerRight - X0);

                if (fltXlowerLeft < 0)
                    fltXlowerLeft = 0;
                if (fltXlowerLeft > ScanConv.stArrayConverter.SizeBitmap.Width)
                    fltXlowerLeft = (float)(ScanConv.stArrayConverter.SizeBitmap.Width);
                if (fltYlowerLeft < 0)
                    fltYlowerLeft = 0;
                if (fltYlowerLeft > ScanConv.stArrayConverter.SizeBitmap.Height)
                    fltYlowerLeft = (float)(ScanConv.stArrayConverter.SizeBitmap.Height);
                if (fltXlowerRight < 0)
                    fltXlowerRight = 0;
                if (fltXlowerRight > ScanConv.stArrayConverter.SizeBitmap.Width)
                    fltXlowerRight = (float)(ScanConv.stArrayConverter.SizeBitmap.Width);
                if (fltYlowerRight < 0)
                    fltYlowerRight = 0;
                if (fltYlowerRight > ScanConv.stArrayConverter.SizeBitmap.Width)
                    fltYlowerRight = (float)(ScanConv.stArrayConverter.SizeBitmap.Width);
                strRectCfmBox.Xloc = X0;
                strRectCfmBox.Yloc = Y0;
                strRectCfmBox.Width = 2 * (iXcenter - X0);
                strRectCfmBox.Height = (float)(iHeightCFMbox * Math.Cos(theta));

            }

            return strRectCfmBox;
        }


        /// <summary>
        /// Returns the linear-probe box corners as WPF points: [0] top-left, [1] top-right mirrored
        /// about iXcenter, and [2] lower-left along the steering direction. For non-linear arrays
        /// or too few lines, the array is returned as created; since Point is a struct, all four
        /// entries are then (0, 0).
        /// </summary>
        private System.Windows.Point[] GetCfmBoxPoints(ScanConverter ScanConv, Int32 iDepthBox)
        {
            System.Windows.Point[] pntPts = new System.Windows.Point[4];

            Boolean bLinear = (ScanConv.stArrayConverter.eProbeArray == ProbeArray.LINEAR);
            if (bLinear == false)
                return pntPts;

            UInt32 uiNbLinesAcq = ScanConv.stArrayConverter.uiNbLinesAcq;

            Int32 iFirstToneLine = (Int32)((uiNbLinesAcq + 1u - 64u) >> 1);
            Int32 iWidthBox = 32;
            if (iFirstToneLine >= uiNbLinesAcq)
                return pntPts;
            Int32 iXcenter = (Int32)(((ScanConv.stArrayConverter.SizeBitmap.Width) >> 1) + 0.5);
            float X0 = 0;
            float Y0 = 0;
            //calculate lower left and rigth corner points
            Int32 ievalDepth = (Int32)(((iDepthBox + ScanConv.stArrayConverter.fltCvxRadius) / ScanConv.stArrayConverter.fltMmPerPixel) + 0.5);
            float theta;
            if (bLinear == true)
                theta = (float)-ScanConv.stArrayConverter.fltSteering;
            else
                theta = (float)(ScanConv.stArrayConverter.fltCvxAngle / 2.0f - ScanConv.stArrayConverter.fltThetaPerLine * (iFirstToneLine - 1));
            double CosTheta = Math.Cos(theta);
            double SinTheta = Math.Sin(theta);
            if (bLinear == true)
            {
                X0 = iXcenter - (iWidthBox * ScanConv.stArrayConverter.fltLinearWidth / (ScanConv.stArrayConverter.fltMmPerPixel * uiNbLinesAcq));
                Y0 = ievalDepth;
            }
            else
            {
                X0 = (float)(iXcenter - (ievalDepth * SinTheta) + 0.5);
                Y0 = (float)((ievalDepth * CosTheta) + 0.5 - ScanConv.stArrayConverter.fltY0);
            }
            if (X0 < 0)
                X0 = 0;
            if (X0 > ScanConv.stArrayConverter.SizeBitmap.Width)
                X0 = (float)(ScanConv.stArrayConverter.SizeBitmap.Width);
            if (Y0 < 0)
                Y0 = 0;
            if (Y0 > ScanConv.stArrayConverter.SizeBitmap.Height)
                Y0 = (float)(ScanConv.stArrayConverter.SizeBitmap.Height);

            //calculate depth of converted image (#pixels)
            Int32 iHeightCFMbox = (Int32)(ScanConv.CfmBoxHeight * 1000 / ScanConv.stArrayConverter.fltMmPerPixel + 0.5);
            if (bLinear == true)
            {
                float fltXlowerLeft = (float)(X0 - (iHeightCFMbox * Math.Sin(theta)));
                float fltYlowerLeft = (float)(Y0 + (iHeightCFMbox * Math.Cos(theta)));
                float fltXlowerRight = (2 * iXcenter) - X0;
                float fltYlowerRight = fltXlowerLeft + (fltXlowerRight - X0);

                if (fltXlowerLeft < 0)
                    fltXlowerLeft = 0;
                if (fltXlowerLeft > ScanConv.stArrayConverter.SizeBitmap.Width)
                    fltXlowerLeft = (float)(ScanConv.stArrayConverter.SizeBitmap.Width);
                if (fltYlowerLeft < 0)
                    fltYlowerLeft = 0;
                if (fltYlowerLeft > ScanConv.stArrayConverter.SizeBitmap.Height)
                    fltYlowerLeft = (float)(ScanConv.stArrayConverter.SizeBitmap.Height);
                if (fltXlowerRight < 0)
                    fltXlowerRight = 0;
                if (fltXlowerRight > ScanConv.stArrayConverter.SizeBitmap.Width)
                    fltXlowerRight = (float)(ScanConv.stArrayConverter.SizeBitmap.Width);
                if (fltYlowerRight < 0)
                    fltYlowerRight = 0;
                if (fltYlowerRight > ScanConv.stArrayConverter.SizeBitmap.Width)
                    fltYlowerRight = (float)(ScanConv.stArrayConverter.SizeBitmap.Width);
                // Same corner order as the linear lines in DrawCFMBoxWpf: the top edge runs from
                // [0] to [1] and the left edge from [0] to [2].
                pntPts[0].X = X0;
                pntPts[0].Y = Y0;
                pntPts[1].X = fltXlowerRight;
                pntPts[1].Y = Y0;
                pntPts[2].X = fltXlowerLeft;
                pntPts[2].Y = fltYlowerLeft;
                pntPts[3].X = fltYlowerRight;
                pntPts[3].Y = fltYlowerLeft;

            }

            return pntPts;
        }
    }
}
