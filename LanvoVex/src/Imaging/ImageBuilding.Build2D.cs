/*
 * Turns a raw B-mode frame (optionally with the previous compound frame or a colour-flow buffer)
 * into an image through the scan-converter tables. BuildIndexes does the work: it produces one
 * palette index per bitmap pixel, zero-filled and row-major, and every Build2D variant only
 * chooses which optional inputs to pass. ToBitmap then paints a GDI+ 32bpp ARGB bitmap, or
 * ToPixels fills a BGRA byte array that ToBitmapSource wraps for WPF. Colours come from
 * ImageProcessing.aiPalette at conversion time, so CFM images need SetPaletteCfm, whose lower half
 * matches the halved B-mode indexes.
 */
using LanvoVex.Utilities;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace LanvoVex.Imaging
{
    public partial class ImageBuilding
    {
        // Pixel indexes through the scan-converter tables: every pixel of the bitmap gets an index into the
        // current palette (ImageProcessing). Pixels outside a table or marked empty are 0.

        private void Build2DBasic(ref Bitmap bmpDest, Byte[,] abytRaw, ScanConverter ScanConv)
        {
            byte[] abytIndex = BuildIndexes(abytRaw, null, null, ScanConv);
            ToBitmap(ref bmpDest, abytIndex, ScanConv);
        }

        /// <summary>
        /// BuildIndexes chooses which table each of the two frames uses from bit 0 of
        /// abytRawCurrent's first byte.
        /// </summary>
        private void Build2DCompound(ref Bitmap bmpDest, Byte[,] abytRawCurrent, Byte[,] abytRawPrevious, ScanConverter ScanConv)
        {
            byte[] abytIndex = BuildIndexes(abytRawCurrent, abytRawPrevious, null, ScanConv);
            ToBitmap(ref bmpDest, abytIndex, ScanConv);
        }

        private void Build2DB_CFM(ref Bitmap bmpDest, Byte[,] abytRaw, Byte[] abytRawCFM, ScanConverter ScanConv)
        {
            byte[] abytIndex = BuildIndexes(abytRaw, null, abytRawCFM, ScanConv);
            ToBitmap(ref bmpDest, abytIndex, ScanConv);
        }

        private void Build2DBasicPixels(ref byte[] rv, Byte[,] abytRaw, ScanConverter ScanConv)
        {
            ToPixels(ref rv, BuildIndexes(abytRaw, null, null, ScanConv));
        }

        private void Build2DCompoundPixels(ref byte[] rv, Byte[,] abytRawCurrent, Byte[,] abytRawPrevious, ScanConverter ScanConv)
        {
            ToPixels(ref rv, BuildIndexes(abytRawCurrent, abytRawPrevious, null, ScanConv));
        }

        private void Build2DB_CFMPixels(ref byte[] rv, Byte[,] abytRaw, Byte[] abytRawCFM, ScanConverter ScanConv)
        {
            ToPixels(ref rv, BuildIndexes(abytRaw, null, abytRawCFM, ScanConv));
        }

        private void Build2DBasicWpf(ref System.Windows.Media.Imaging.BitmapSource bmpSrcDest, Byte[,] abytRaw, ScanConverter ScanConv)
        {
            // Passing null makes ToPixels allocate a buffer of width × height × 4 bytes.
            byte[] rv = null;
            Build2DBasicPixels(ref rv, abytRaw, ScanConv);
            bmpSrcDest = ToBitmapSource(rv, ScanConv);
        }

        private void Build2DCompoundWpf(ref System.Windows.Media.Imaging.BitmapSource bmpSrcDest, Byte[,] abytRawCurrent, Byte[,] abytRawPrevious, ScanConverter ScanConv)
        {
            byte[] rv = null;
            Build2DCompoundPixels(ref rv, abytRawCurrent, abytRawPrevious, ScanConv);
            bmpSrcDest = ToBitmapSource(rv, ScanConv);
        }

        private void Build2DB_CFMWpf(ref System.Windows.Media.Imaging.BitmapSource bmpSrcDest, Byte[,] abytRaw, Byte[] abytRawCFM, ScanConverter ScanConv)
        {
            byte[] rv = null;
            Build2DB_CFMPixels(ref rv, abytRaw, abytRawCFM, ScanConv);
            bmpSrcDest = ToBitmapSource(rv, ScanConv);
        }

        /// <summary>
        /// One palette index per bitmap pixel, row-major. B-mode samples are interpolated between the two samples and
        /// the two lines of a table entry. With abytRawPrevious (compound), each frame goes through the table of its
        /// steering (bit 0 of the frame flag: even = stInterpolation, odd = stInterpolationXBeam) and the two are
        /// averaged. With abytRawCFM, B-mode is halved into indexes 0-127 and valid flow values (0x80 | velocity)
        /// drawn over it through the CFM table.
        /// </summary>
        private byte[] BuildIndexes(Byte[,] abytRaw, Byte[,] abytRawPrevious, Byte[] abytRawCFM, ScanConverter ScanConv)
        {
            structArrayConverter stConv = ScanConv.stArrayConverter;
            int iWidth = stConv.SizeBitmap.Width;
            int iHeight = stConv.SizeBitmap.Height;
            // New arrays are zero-filled, so any pixel no table entry reaches keeps index 0.
            byte[] abytIndex = new byte[iWidth * iHeight];
            int iLines = (int)stConv.uiNbLinesAcq;
            // Clamping to both the acquired line count and the array's own size keeps SampleB
            // inside both limits.
            int iRawLines = Math.Min(iLines, abytRaw.GetLength(0)), iRawSamples = abytRaw.GetLength(1);
            int iPrevLines = 0, iPrevSamples = 0;
            if (abytRawPrevious != null)
            {
                iPrevLines = Math.Min(iLines, abytRawPrevious.GetLength(0));
                iPrevSamples = abytRawPrevious.GetLength(1);
            }
            structInterpolation[] stCurrent = ScanConv.stInterpolation;
            structInterpolation[] stPrevious = ScanConv.stInterpolationXBeam;
            if (abytRawPrevious != null && (abytRaw[0, 0] & 0x1) == 1)
            {
                stCurrent = ScanConv.stInterpolationXBeam;
                stPrevious = ScanConv.stInterpolation;
            }

            for (int y = 0; y < stConv.SizeImage.Height; y++)
            {
                int iY = stConv.ptFirstPixel.Y + y;
                // ptFirstPixel places the image inside the bitmap, and rows falling outside the
                // bitmap are skipped.
                if (iY < 0 || iY >= iHeight)
                    continue;
                for (int x = 0; x < stConv.SizeImage.Width; x++)
                {
                    int iX = stConv.ptFirstPixel.X + x;
                    // Tables are row-major over SizeImage, not SizeBitmap. For example, with an
                    // image width of 400, x = 5 and y = 2 give entry 805.
                    int iEntry = y * stConv.SizeImage.Width + x;
                    if (iX < 0 || iX >= iWidth || iEntry >= stCurrent.Length)
                        continue;
                    int iValue = SampleB(abytRaw, stCurrent[iEntry], iRawLines, iRawSamples);
                    if (abytRawPrevious != null && iEntry < stPrevious.Length)
                    {
                        int iValue2 = SampleB(abytRawPrevious, stPrevious[iEntry], iPrevLines, iPrevSamples);
                        // An empty current entry takes the previous frame's value, and two valid
                        // values are averaged. For example, 100 and 151 give 251 >> 1 = 125.
                        if (iValue < 0)
                            iValue = iValue2;
                        else if (iValue2 >= 0)
                            iValue = (iValue + iValue2) >> 1;
                    }
                    // If both frames are empty (-1), the pixel becomes index 0.
                    if (iValue < 0)
                        iValue = 0;
                    // In CFM mode, B-mode is halved (for example, 201 becomes 100) so it stays in
                    // 0-127 and never sets the flow bit.
                    abytIndex[iY * iWidth + iX] = (byte)((abytRawCFM != null) ? (iValue >> 1) : iValue);
                }
            }

            if (abytRawCFM != null && ScanConv.stInterpolationCFM != null)
            {
                structArrayConverter stConvCFM = ScanConv.stArrayConverterCFM;
                // The CFM buffer holds MAX_CFMLINE lines of iStride bytes each, and a CFM table
                // entry's iSample is a flat index into it, unlike the packed line/sample of B-mode
                // tables.
                int iStride = stConvCFM.iNbSamplesPerLines + 1;
                int iSizeCFM = ScanConverter.MAX_CFMLINE * iStride;
                for (int y = 0; y < stConvCFM.SizeImage.Height; y++)
                {
                    int iY = stConvCFM.ptFirstPixel.Y + y;
                    if (iY < 0 || iY >= iHeight)
                        continue;
                    for (int x = 0; x < stConvCFM.SizeImage.Width; x++)
                    {
                        int iX = stConvCFM.ptFirstPixel.X + x;
                        int iEntry = y * stConvCFM.SizeImage.Width + x;
                        if (iX < 0 || iX >= iWidth || iEntry >= ScanConv.stInterpolationCFM.Length)
                            continue;
                        structInterpolation st = ScanConv.stInterpolationCFM[iEntry];
                        // Entries outside the buffer leave the B-mode pixel underneath.
                        if (st.iSample < 0 || st.iSample >= iSizeCFM || st.iSample >= abytRawCFM.Length)
                            continue;
                        int iC00 = abytRawCFM[st.iSample];
                        // Samples without the valid bit are not flow, so the B-mode pixel stays
                        // visible there.
                        if ((iC00 & MASK_VALID_CFM) == 0)
                            continue;
                        // This is the position within the line. A right-hand neighbour only exists
                        // when this is not the line's last byte, while the next line is bounded
                        // only by iSizeCFM.
                        int iSample = st.iSample % iStride;
                        // Missing or non-flow neighbours fall back to a valid value, so gaps in
                        // the flow don't pull the velocity toward zero. The bottom-right neighbour
                        // falls back to iC10, which may itself already be iC00.
                        int iC01 = CfmNeighbour(abytRawCFM, st.iSample + 1, iSample + 1 < iStride, iSizeCFM, iC00);
                        int iC10 = CfmNeighbour(abytRawCFM, st.iSample + iStride, true, iSizeCFM, iC00);
                        int iC11 = CfmNeighbour(abytRawCFM, st.iSample + iStride + 1, iSample + 1 < iStride, iSizeCFM, iC10);
                        // As in SampleB, the vertical fraction blends along the samples and the
                        // horizontal fraction blends between the two lines.
                        int iTop = InterSample(iC00 & MASK_DATA_CFM, iC01 & MASK_DATA_CFM, st.iFracVerDist);
                        int iBottom = InterSample(iC10 & MASK_DATA_CFM, iC11 & MASK_DATA_CFM, st.iFracVerDist);
                        // The result is masked to the data bits before the valid bit is set, so
                        // the pixel lands in the flow half of the palette.
                        int iVelocity = InterSample(iTop, iBottom, st.iFracHorDist) & MASK_DATA_CFM;
                        abytIndex[iY * iWidth + iX] = (byte)(MASK_VALID_CFM | iVelocity);
                    }
                }
            }
            return abytIndex;
        }

        /// <summary>
        /// Interpolated B-mode value of a table entry, or -1 for an empty entry.
        /// </summary>
        private static int SampleB(Byte[,] abytRaw, structInterpolation st, int iRawLines, int iRawSamples)
        {
            // The high bits hold the line and the low bits the sample. A negative value marks an
            // empty entry, which gives -1.
            int iLine = st.iSample >> ScanConverter.SHIFT_WEIGTH;
            int iSample = st.iSample & (ScanConverter.CONV_WEIGTH - 1);
            if (st.iSample < 0 || iLine >= iRawLines || iSample >= iRawSamples)
                return -1;
            // At the last line or sample the neighbour is the sample itself, so interpolation
            // along that axis returns it unchanged.
            int iNextLine = (iLine + 1 < iRawLines) ? iLine + 1 : iLine;
            int iNextSample = (iSample + 1 < iRawSamples) ? iSample + 1 : iSample;
            int iV00 = abytRaw[iLine, iSample];
            int iV01 = abytRaw[iLine, iNextSample];
            int iV10 = abytRaw[iNextLine, iSample];
            int iV11 = abytRaw[iNextLine, iNextSample];
            // Fractions are fixed-point in units of 1 / (1 << SHIFT_WEIGTH). For example, with a
            // fraction of half that unit, 100 and 200 give 150.
            int iTop = iV00 + (((iV01 - iV00) * st.iFracVerDist) >> ScanConverter.SHIFT_WEIGTH);
            int iBottom = iV10 + (((iV11 - iV10) * st.iFracVerDist) >> ScanConverter.SHIFT_WEIGTH);
            return iTop + (((iBottom - iTop) * st.iFracHorDist) >> ScanConverter.SHIFT_WEIGTH);
        }

        /// <summary>
        /// A CFM neighbour used for interpolation: itself when it is valid flow, otherwise iDefault.
        /// </summary>
        private static int CfmNeighbour(Byte[] abytRawCFM, int iIndex, bool bInLine, int iSizeCFM, int iDefault)
        {
            if (!bInLine || iIndex >= iSizeCFM || iIndex >= abytRawCFM.Length)
                return iDefault;
            int iValue = abytRawCFM[iIndex];
            return ((iValue & MASK_VALID_CFM) != 0) ? iValue : iDefault;
        }

        private static void ToBitmap(ref Bitmap bmpDest, byte[] abytIndex, ScanConverter ScanConv)
        {
            int iWidth = ScanConv.stArrayConverter.SizeBitmap.Width;
            int iHeight = ScanConv.stArrayConverter.SizeBitmap.Height;
            // The caller's bitmap is reused only when its size and pixel format already match;
            // otherwise the ref receives a new one.
            if (bmpDest == null || bmpDest.Width != iWidth || bmpDest.Height != iHeight || bmpDest.PixelFormat != PixelFormat.Format32bppArgb)
            {
                bmpDest = new Bitmap(iWidth, iHeight, PixelFormat.Format32bppArgb);
            }
            int[] aiPalette = ImageProcessing.aiPalette;
            // Rows are built in a managed buffer and copied one at a time at Scan0 + y × Stride,
            // which respects any row padding.
            int[] aiRow = new int[iWidth];
            BitmapData bmpData = bmpDest.LockBits(new Rectangle(0, 0, iWidth, iHeight), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < iHeight; y++)
                {
                    for (int x = 0; x < iWidth; x++)
                        aiRow[x] = aiPalette[abytIndex[y * iWidth + x]];
                    System.Runtime.InteropServices.Marshal.Copy(aiRow, 0, new IntPtr(bmpData.Scan0.ToInt64() + (long)y * bmpData.Stride), iWidth);
                }
            }
            finally
            {
                // Unlocking in finally means an exception during the copy does not leave the
                // bitmap locked.
                bmpDest.UnlockBits(bmpData);
            }
        }

        /// <summary>
        /// 32-bit BGRA pixels (4 bytes per pixel, rows of width × 4 bytes).
        /// </summary>
        private static void ToPixels(ref byte[] rv, byte[] abytIndex)
        {
            // An existing buffer is reused only when it already has 4 bytes per index.
            if (rv == null || rv.Length != abytIndex.Length * 4)
                rv = new byte[abytIndex.Length * 4];
            int[] aiPalette = ImageProcessing.aiPalette;
            for (int i = 0; i < abytIndex.Length; i++)
            {
                int iColor = aiPalette[abytIndex[i]];
                // The ARGB int is split low byte first, giving B, G, R, A. For example, 0xFF804020
                // becomes 0x20, 0x40, 0x80, 0xFF, the order Bgra32 expects.
                rv[4 * i] = (byte)iColor;
                rv[4 * i + 1] = (byte)(iColor >> 8);
                rv[4 * i + 2] = (byte)(iColor >> 16);
                rv[4 * i + 3] = (byte)(iColor >> 24);
            }
        }

        private static System.Windows.Media.Imaging.BitmapSource ToBitmapSource(byte[] rv, ScanConverter ScanConv)
        {
            int iWidth = ScanConv.stArrayConverter.SizeBitmap.Width;
            int iHeight = ScanConv.stArrayConverter.SizeBitmap.Height;
            // The bitmap is created at 96 dpi with no palette and a stride of exactly width × 4,
            // matching the buffer ToPixels produces.
            return System.Windows.Media.Imaging.BitmapSource.Create(iWidth, iHeight, 96, 96,
                System.Windows.Media.PixelFormats.Bgra32, null, rv, iWidth * 4);
        }
    }
}
