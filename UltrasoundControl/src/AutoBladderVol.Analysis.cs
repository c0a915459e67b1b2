using System;
using System.Drawing;
using System.IO;

using UtilsLibrary;

// The automatic bladder volume: the analysis of a frame (the bladder is the dark, echo-free region around the
// middle of the image), its display and the saving of the results.
internal partial class AutoBladderVol
{
    private unsafe float StandardDeviation(int* data, int size)
    {
        float mean = 0f;
        for (int i = 0; i < size; i++)
        {
            mean += data[i];
        }
        mean /= size;
        float sum = 0f;
        for (int i = 0; i < size; i++)
        {
            sum += (data[i] - mean) * (data[i] - mean);
        }
        return (float)Math.Sqrt(sum / size);
    }

    private Point GetPointFromPOINT(tagPOINT pt)
    {
        return new Point(pt.x, pt.y);
    }

    public void InitializeAutoBladderBitmap(Bitmap bmp, int iXOffset, int iYOffset)
    {
        bmpOverlayBitmap = bmp;
        iBitmapOffsetX = iXOffset;
        iBitmapOffsetY = iYOffset;
    }

    public void SetCorrectedVBPoint(tagPOINT pt)
    {
        ptVBCorrectedPoint = GetPointFromPOINT(pt);
    }

    private unsafe int Smooth(byte* vector, int length, int first, int index)
    {
        int total = 0, count = 0;
        for (int k = Math.Max(first, index - 3); k <= Math.Min(length - 1, index + 3); k++)
        {
            total += vector[k];
            count++;
        }
        return total / count;
    }

    // The dark run of a line that holds 'center' (smoothed over 7 samples, darker than half the line's mean);
    // its ends are then placed on the wall with FindThresholdPoint. Gives false when 'center' is not dark.
    private unsafe bool FindDarkRun(byte* vector, int length, int first, int center, out int start, out int end)
    {
        int sum = 0;
        for (int i = first; i < length; i++)
        {
            sum += vector[i];
        }
        int dark = sum / (2 * Math.Max(1, length - first));
        start = center;
        end = center;
        if (Smooth(vector, length, first, center) >= dark)
        {
            return false;
        }
        while (start > first && Smooth(vector, length, first, start - 1) < dark)
        {
            start--;
        }
        while (end < length - 1 && Smooth(vector, length, first, end + 1) < dark)
        {
            end++;
        }
        int half = Math.Max(2, (end - start) / 2);
        int middle = (start + end) / 2;
        int upper = Math.Max(first, start - half);
        int lower = Math.Min(length - 1, end + half);
        if (Math.Abs(middle - upper) > 1)
        {
            start = FindThresholdPoint(vector, length, middle, upper);
        }
        if (Math.Abs(lower - middle) > 1)
        {
            end = FindThresholdPoint(vector, length, middle, lower);
        }
        return true;
    }

    // The bladder's centre on the middle column: the middle of the longest dark run below the probe face
    private unsafe int FindBladderCenter(byte* vector, int length, int first)
    {
        int best = -1, bestLength = 0;
        for (int i = first; i < length; )
        {
            if (FindDarkRun(vector, length, first, i, out int start, out int end) && end - start > bestLength)
            {
                bestLength = end - start;
                best = (start + end) / 2;
                i = end + 1;
            }
            else
            {
                i += 4;
            }
        }
        return best;
    }

    // The volume (ml) of the bladder in the frame: its width (d1) and height (d2) through its centre, the third
    // diameter taken equal to the width, V = pi/6 * d1 * d2 * d3. 'quality' is 0 (no bladder) .. 3 (symmetric).
    private unsafe float AnalyzeBladderData(Bitmap bmp, float zeroOffset, float bmpscale, int* quality)
    {
        int width = bmp.Width;
        int height = bmp.Height;
        int first = Math.Max(1, (int)(zeroOffset + 0.5f));
        byte* vvector = (byte*)Module1.NewBuffer((uint)height);
        byte* hvector = (byte*)Module1.NewBuffer((uint)width);
        float volume = 0f;
        *quality = 0;
        try
        {
            // the centre column, then the row through the dark region, then the column through its middle
            int xCenter = width / 2;
            GetAveragedVerticalVector(bmp, height, xCenter, vvector);
            int yCenter = FindBladderCenter(vvector, height, first);
            if (yCenter < 0)
            {
                return 0f;
            }
            GetHorizontalVector(bmp, width, yCenter, hvector);
            if (!FindDarkRun(hvector, width, 0, xCenter, out int left, out int right))
            {
                return 0f;
            }
            xCenter = (left + right) / 2;
            GetAveragedVerticalVector(bmp, height, xCenter, vvector);
            if (!FindDarkRun(vvector, height, first, yCenter, out int top, out int bottom))
            {
                return 0f;
            }
            yCenter = (top + bottom) / 2;
            GetHorizontalVector(bmp, width, yCenter, hvector);
            FindDarkRun(hvector, width, 0, xCenter, out left, out right);

            tagPOINT ptLeft, ptRight, ptTop, ptBottom;
            ptLeft.x = left; ptLeft.y = yCenter;
            ptRight.x = right; ptRight.y = yCenter;
            ptTop.x = xCenter; ptTop.y = top;
            ptBottom.x = xCenter; ptBottom.y = bottom;
            if (Module1.GetVBCorrected())
            {
                CorrectVBDataPoints(bmpscale, &ptLeft, &ptRight, &ptTop, &ptBottom);
            }

            *quality = GetQualityFactor(ptBottom.y - ptTop.y, xCenter - ptLeft.x, ptRight.x - xCenter);

            // mm per bitmap pixel: the bitmap is shown 'bmpscale' times larger than it is
            float mmPerPixel = Module1.GetMMPerPixelScale() * bmpscale;
            fDistance1 = (ptRight.x - ptLeft.x) * mmPerPixel;
            fDistance2 = (ptBottom.y - ptTop.y) * mmPerPixel;
            float distance3 = fDistance1;
            volume = (float)(Math.PI / 6.0 * fDistance1 * fDistance2 * distance3 / 1000.0);
            fVolume = volume;
            Module1.iBladderDistance1 = (int)(fDistance1 + 0.5f);
            Module1.iBladderDistance2 = (int)(fDistance2 + 0.5f);
            Module1.iBladderDistance3 = (int)(distance3 + 0.5f);

            // the outline's diameters on the display
            ptCorrH1 = new Point((int)(ptLeft.x * bmpscale) + iBitmapOffsetX, (int)(ptLeft.y * bmpscale) + iBitmapOffsetY);
            ptCorrH2 = new Point((int)(ptRight.x * bmpscale) + iBitmapOffsetX, (int)(ptRight.y * bmpscale) + iBitmapOffsetY);
            ptCorrV1 = new Point((int)(ptTop.x * bmpscale) + iBitmapOffsetX, (int)(ptTop.y * bmpscale) + iBitmapOffsetY);
            ptCorrV2 = new Point((int)(ptBottom.x * bmpscale) + iBitmapOffsetX, (int)(ptBottom.y * bmpscale) + iBitmapOffsetY);

            // the volumes of this cine (for the peak and the mean volume)
            if (m_bFreshCineBuffer)
            {
                ClearAutoVolumes();
                m_bFreshCineBuffer = false;
            }
            if (*quality > 0)
            {
                AutoVolumes.Add((int)(volume + 0.5f));
                AutoVolumesIndxs.Add(m_iFrameCounter);
                iVolumesArray[iVolumesIdx] = (int)(volume + 0.5f);
                iVolumesFrameNo[iVolumesIdx] = m_iFrameCounter;
                iVolumesIdx = (iVolumesIdx + 1) % iVolumesBufferSize;
                if (volume > iPeakVolume)
                {
                    iPeakVolume = (int)(volume + 0.5f);
                }
            }
        }
        finally
        {
            Module1.DeleteBuffer(vvector);
            Module1.DeleteBuffer(hvector);
        }
        return volume;
    }

    private readonly Font VolumeFont = new Font("Arial", 12f, FontStyle.Bold);

    // The volume text (green: good quality, yellow: fair, red: poor) and the bladder's two diameters
    public void DisplayAutoBladderVolume(int quality, bool display)
    {
        if (display && m_bDisplayVolume && BlinkingDisplay(iBlinkingCycle))
        {
            Brush brush = quality >= 3 ? Brushes.LightGreen : (quality >= 1 ? Brushes.Yellow : Brushes.Red);
            string text = string.Format("V: {0,4:d} ml", iDisplayedVolume);
            gOverlayGraphics.DrawString(text, VolumeFont, brush, iBitmapOffsetX + 10, iBitmapOffsetY + 40);
            if (quality > 0)
            {
                DrawVBStraightLine(ptCorrH1, ptCorrH2);
                DrawVBStraightLine(ptCorrV1, ptCorrV2);
            }
        }
        GC.KeepAlive(this);
    }

    // Saves the exam's bladder results (peak volume, its frame, the diameters and the volume of each analysed frame)
    // in BladderVolume.ini in the calculations folder; a MIDEREN customer also gets them in its exchange file
    public unsafe void SaveBladderAutoCalculations()
    {
        tagAUTOVOLUME peak;
        GetPeakVolume(&peak, AutoVolumes);
        string folder = Module1.GetCalculationsFolderPath();
        if (!string.IsNullOrEmpty(folder))
        {
            Directory.CreateDirectory(folder);
            using (CIniFile ini = new CIniFile())
            {
                ini.OpenConfigFile(Path.Combine(folder, "BladderVolume.ini"), (sbyte)'w');
                ini.WritePrflInt("BladderVolume", "Volume", peak.autoVolume);
                ini.WritePrflInt("BladderVolume", "Frame", peak.autoVolumeIndex);
                ini.WritePrflInt("BladderVolume", "Distance1", Module1.iBladderDistance1);
                ini.WritePrflInt("BladderVolume", "Distance2", Module1.iBladderDistance2);
                ini.WritePrflInt("BladderVolume", "Distance3", Module1.iBladderDistance3);
                for (int i = 0; i < AutoVolumes.Count; i++)
                {
                    ini.WritePrflInt("Volumes", "Frame" + AutoVolumesIndxs[i], AutoVolumes[i]);
                }
            }
        }
        m_bSaveBladderAutoCalculations = true;
        if (Module1.GetCustomer() == tagCUSTOMERTYPE.kMIDEREN)
        {
            WriteAutoBladderVolumeMIDEREN();
        }
    }
}
