/*
 * Supports automatic bladder volume measurement on ultrasound frames. It samples pixel brightness
 * along bitmap rows and columns into byte vectors, locates edges by threshold or peak search, and
 * grades how consistent two widths are. It also picks a representative volume from a stored list
 * and draws guide lines on an overlay. InitializeAutoBladderVolume must run before the other
 * members, because it stores the overlay Graphics and creates the unmanaged buffers, lists and
 * pens they use. iDisplayedVolume is shared state: the frame calculation and both volume selectors
 * write it, and GetAutomaticBladderVolume and WriteAutoBladderVolumeMIDEREN read it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

internal partial class AutoBladderVol : IDisposable
{
    private bool m_bFreshCineBuffer;
    private bool m_bEnginneringTest;
    private bool m_bDisplayVolume;
    private bool m_bSaveBladderAutoCalculations;
    /// <summary>
    /// Each of the four edge positions is reset to 2 and each running sum to 0 by both
    /// InitializeAutoBladderVolume and ResetAutoBladderVolumeVars.
    /// </summary>
    private byte BSignalThreshold;
    private int m_iFrameCounter;
    private int iWidthLengthIdx;
    private int iWidthArraySize;
    private int iVolumesIdx;
    private int iBlinkingCycle;
    private int iBlinkingIdx;
    private int iVolumesBufferSize;
    private int iPeakVolume;
    private int iVolumeSum;
    private int iDisplayedVolume;
    private int iTopPointSum;
    private int iBottomPointSum;
    private int iLeftPointSum;
    private int iRightPointSum;
    private int iTopPoint;
    private int iBottomPoint;
    private int iLeftPoint;
    private int iRightPoint;
    /// <summary>
    /// Both buffers hold iWidthArraySize ints and are allocated in InitializeAutoBladderVolume;
    /// GetQualityFactor fills them in step, using iWidthLengthIdx as the shared write position.
    /// </summary>
    private unsafe int* iWidthArray1;
    private unsafe int* iWidthArray2;
    /// <summary>
    /// These two buffers hold iVolumesBufferSize (3) ints each.
    /// </summary>
    private unsafe int* iVolumesArray;
    private unsafe int* iVolumesFrameNo;
    private int iVerticalIdx;
    private int iHorizontalIdx;
    private int iBitmapOffsetX;
    private int iBitmapOffsetY;
    private float fDistance1;
    private float fDistance2;
    private float fVolume;
    private Point ptVBMissingPoint;
    private Point ptVBCorrectedPoint;
    private Point ptCorrH1;
    private Point ptCorrH2;
    private Point ptCorrV1;
    private Point ptCorrV2;
    private Point ptTmpCorrH1;
    private Point ptTmpCorrH2;
    private Point ptTmpCvH1;
    private Point ptTmpCvH2;
    /// <summary>
    /// Parallel lists: the selectors read the value and its stored index from the same position in
    /// each.
    /// </summary>
    private List<int> AutoVolumes;
    private List<int> AutoVolumesIndxs;
    private List<Point> BezierPoints;
    private Graphics gOverlayGraphics;
    private Bitmap bmpOverlayBitmap;
    private Pen WhitePen;
    private Pen BlackPen;
    private Pen YellowPen;
    private Pen RedPen;
    private Pen GreenPen;
    private Pen BluePen;

    /// <summary>
    /// Copies the Point into the caller's struct and returns that same pointer. GC.KeepAlive(this),
    /// used throughout, keeps the instance reachable until that call.
    /// </summary>
    private unsafe tagPOINT* GetPOINTFromPoint(tagPOINT* b, Point Pt)
    {
        b->x = Pt.X;
        b->y = Pt.Y;
        GC.KeepAlive(this);
        return b;
    }
    /// <summary>
    /// Draws through gOverlayGraphics rather than through bmp, so InitializeAutoBladderVolume must
    /// have supplied the Graphics.
    /// </summary>
    private void DrawStraightLine(Bitmap bmp, tagPOINT Pt1, tagPOINT Pt2, Pen pen)
    { 
        Point point = GetPointFromPOINT(Pt1);
        Point point2 = GetPointFromPOINT(Pt2);
        gOverlayGraphics.DrawLine(pen, point, point2);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Sets pixels in column pt1.X from pt1.Y up to but not including pt2.Y; nothing is drawn when
    /// pt2.Y &lt;= pt1.Y.
    /// </summary>
    private void DrawVerticalLine(Bitmap bmp, Point pt1, Point pt2, Color color)
    {
        for (int index = pt1.Y; index < pt2.Y; index++)
            bmp.SetPixel(pt1.X, index, color);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Finds the first sample, scanning from startPoint toward endPoint in either direction, that
    /// reaches 1.5 times the mean of the samples strictly between the two ends. For example, with
    /// start 0, end 5 and samples 1..4 = 10,20,30,40, the mean is 25 and the threshold 37.5, so
    /// index 4 is returned. If no sample qualifies, startPoint is returned.
    /// </summary>
    private unsafe int FindThresholdPoint(byte* vector, int length, int startPoint, int endPoint)
    {
        int index;
        float sum;
        int delta = 1;
        int resultPoint = startPoint;
        delta = startPoint > endPoint ? -1 : 1;
        sum = 0;
        // The endpoints are excluded from the average, so the divisor is the distance minus one.
        for (index = delta + startPoint; index != endPoint; index += delta)
        {
            sum = vector[index] + sum;
        }
        sum = (((sum) / (Math.Abs(endPoint - startPoint) - 1))) * (1.5f);
        // The scan includes startPoint itself even though it was left out of the average.
        for (index = startPoint; index != endPoint; index += delta)
        {
            if (vector[index] >= sum)
            {
                resultPoint = index;
                break;
            }
        }
        return resultPoint;
    }

    /// <summary>
    /// Grades agreement between two widths by their difference relative to hLength2. Above 0.3 the
    /// result is 0 and above 0.2 it is 1. For example, 125 against 100 gives 0.25, which returns 1,
    /// while 110 against 100 gives exactly 0.1 and returns 3. Any zero length returns 0 and
    /// restarts the width history.
    /// </summary>
    private unsafe int GetQualityFactor(int vLength, int hLength1, int hLength2)
    {
        if ((vLength != 0) && (hLength1 != 0) && (hLength2 != 0))
        {
            float difference = Math.Abs(hLength1 - hLength2);
            var ratio = ((double)difference) / ((float)hLength2);

            if (ratio > 0.3f)
                return 0;

            if (ratio > 0.2f)
                return 1;

            // Moderate mismatches are recorded. Only when the tenth is stored does the history
            // decide the result: 3 if both widths' deviations are under 1.5, otherwise 1. Until
            // the buffer fills, the result falls through to 3.
            if (ratio > 0.1f)
            {
                iWidthArray1[iWidthLengthIdx] = hLength1;
                iWidthArray2[iWidthLengthIdx] = hLength2;
                if (++iWidthLengthIdx == iWidthArraySize)
                {
                    iWidthLengthIdx = 0;
                    var sd1 = StandardDeviation(iWidthArray1, iWidthArraySize);
                    var sd2 = StandardDeviation(iWidthArray2, iWidthArraySize);

                    if ((sd1 < 1.5f) && (sd2 < 1.5f))

                        return (3);
                    else
                        return (1);
                }
            }
            return (3);
        }
        iWidthLengthIdx = 0;
        return (0);
    }

    /// <summary>
    /// Reads column hpoint from row 0 to length-1, scaling HSL brightness (0..1) to 0..255. The
    /// mask keeps the value within a byte.
    /// </summary>
    private unsafe void GetVerticalVector(Bitmap bmp, int length, int hpoint, byte* vector)
    {
        for (int index = 0; index < length; index++)
        {
            Color pixel;
            pixel = bmp.GetPixel(hpoint, index);
            vector[index] = (byte)(((int)(pixel.GetBrightness() * 255d)) & 255);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Samples the same way as GetVerticalVector but casts to byte without masking.
    /// </summary>
    private unsafe void GetAveragedVerticalVector(Bitmap bmp, int length, int hpoint, byte* vector)
    {
        for (int index = 0; index < length; index++)
        {
            Color pixel;
            pixel = bmp.GetPixel(hpoint, index);
            var value = (int)(((pixel.GetBrightness() * 255)));
            vector[index] = (byte)value;
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Reads row vect_num from column 0 to length-1 with the same brightness scaling.
    /// </summary>
    private unsafe void GetHorizontalVector(Bitmap bmp, int length, int vect_num, byte* vector)
    {
        for (int index = 0; index < length; index++)
        {
            Color pixel;
            pixel = bmp.GetPixel(index, vect_num);
            vector[index] = (byte)(((int)(pixel.GetBrightness() * 255d)) & 255);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Maps ptVBCorrectedPoint back to unscaled image coordinates by removing the offsets, dividing
    /// by scale and adding 0.5 before truncating. With scale 2 and an offset-free value of 201,
    /// this gives 101.
    /// </summary>
    private unsafe void CorrectVBDataPoints(float scale, tagPOINT* pt1, tagPOINT* pt2, tagPOINT* pt3, tagPOINT* pt4)
    {
        int x;
        int y;
        y = this.ptVBCorrectedPoint.Y - this.iBitmapOffsetY;
        x = this.ptVBCorrectedPoint.X - Module1.GetHorizontalOffset();
        y = ((int)(((((double)y) / scale) + 0.5)));
        x = ((int)(((((double)x) / scale) + 0.5)));
        var part2y = pt1->y;
        // A point within 10 pixels of the horizontal line's y replaces the left or right end,
        // depending on its side of pt3.x. When x equals pt3.x, both ends move.
        if ((y <= (part2y + 10)) && (y >= (part2y - 10)))
        {
            if (x <= pt3->x)
            {
                pt1->x = x;
            }
            if (x >= pt3->x)
            {
                pt2->x = x;
            }
            GC.KeepAlive(this);
        }
        else
        {
            // Otherwise, a point within 10 pixels of the vertical line's x replaces the top (pt3)
            // or bottom (pt4) y, split at pt1's y. When y equals it, both are set.
            var part3x = pt3->x;
            if ((x <= (part3x + 10)) && (x >= (part3x - 10)))
            {
                if (y <= part2y)
                {
                    pt3->y = y;
                }
                if (y >= pt1->y)
                {
                    pt4->y = y;
                }
            }
        }
    }
    
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Must run before any other use. It allocates the buffers at 4 bytes per int (3 entries take
    /// 12 bytes and 10 entries take 40), and it creates the lists that ClearAutoVolumes and the
    /// selectors dereference.
    /// </summary>
    public unsafe void InitializeAutoBladderVolume(Graphics graphics)
    {
        gOverlayGraphics = graphics;
        m_bDisplayVolume = true;
        m_bSaveBladderAutoCalculations = false;
        m_iFrameCounter = 0;

        iWidthLengthIdx = 0;
        iWidthArraySize = 10;
        iVolumesIdx = 0;
        iBlinkingCycle = 0;
        iBlinkingIdx = 0;
        iPeakVolume = 0;
        iVolumeSum = 0;
        iDisplayedVolume = 0;
        m_bFreshCineBuffer = true;

        iVolumesBufferSize = 3;
        iVolumesArray = ((int*)Module1.NewBuffer(((UInt32)(iVolumesBufferSize << 2))));
        iVolumesFrameNo = ((int*)Module1.NewBuffer(((UInt32)(iVolumesBufferSize << 2))));
        iTopPoint = 2;
        iBottomPoint = 2;
        iLeftPoint = 2;
        iRightPoint = 2;
        iTopPointSum = 0;
        iBottomPointSum = 0;
        iLeftPointSum = 0;
        iRightPointSum = 0;
        AutoVolumes = new List<int>();
        AutoVolumesIndxs = new List<int>();
        BezierPoints = new List<Point>();
        iWidthArray1 = ((int*)Module1.NewBuffer(((UInt32)(iWidthArraySize << 2))));
        iWidthArray2 = ((int*)Module1.NewBuffer(((UInt32)(iWidthArraySize << 2))));
        WhitePen = new Pen(Brushes.White);
        BlackPen = new Pen(Brushes.Black);
        YellowPen = new Pen(Brushes.Yellow);
        RedPen = new Pen(Brushes.Red);
        GreenPen = new Pen(Brushes.Green);
        BluePen = new Pen(Brushes.Blue);

        m_bEnginneringTest = true;
        Module1.SetAutoBladderVolumeValidation(true);

        GC.KeepAlive(this);
    }
    /// <summary>
    /// Restores per-scan state without reallocating anything, then empties both volume lists.
    /// </summary>
    public void ResetAutoBladderVolumeVars()
    {
        m_bFreshCineBuffer = true;
        iPeakVolume = 0;
        iVolumeSum = 0;
        iTopPoint = 2;
        iBottomPoint = 2;
        iLeftPoint = 2;
        iRightPoint = 2;
        iTopPointSum = 0;
        iBottomPointSum = 0;
        iLeftPointSum = 0;
        iRightPointSum = 0;
        iDisplayedVolume = 0;
        iVolumesIdx = 0;
        ClearAutoVolumes();
    }
    public void ClearAutoVolumes()
    {
        AutoVolumes.Clear();
        AutoVolumesIndxs.Clear();
        GC.KeepAlive(this);
    }
    public List<int> GetAutoVolumes()
    {
        return AutoVolumes;
    }
    /// <summary>
    /// Chooses the first largest positive entry of volumes. For example, [120, 340, 340, 200]
    /// selects position 1. The stored index and value are then taken from AutoVolumesIndxs and
    /// AutoVolumes at that position. An empty list, or one whose values are all &lt;= 0, yields
    /// index -1 and volume 0.
    /// </summary>
    public unsafe tagAUTOVOLUME* GetPeakVolume(tagAUTOVOLUME* b, List<int> volumes)
    {
        int index = -1;
        int max = 0;
        int count = volumes.Count;
        for (int i = 0; i < count; i++)
        {
            var volume = volumes[i];
            if (volume > max)
            {
                max = volume;
                index = i;
            }
        }
        if (index < 0)
        {
            b->autoVolumeIndex = -1;
            b->autoVolume = 0;
        }
        else
        {
            b->autoVolumeIndex = AutoVolumesIndxs[index];
            b->autoVolume = AutoVolumes[index];
        }
        iDisplayedVolume = b->autoVolume;

        return b;
    }
    /// <summary>
    /// Needs at least three values. It targets the mean plus one population standard deviation,
    /// then picks the value closest to that target. For example, [100,200,300] gives a target of
    /// about 281.6, so 300 is selected.
    /// </summary>
    public unsafe tagAUTOVOLUME* GetMeanVolume(tagAUTOVOLUME* b, List<int> volumes)
    {
        float mean, stdDev;
        int i;
        int count = volumes.Count;
        int index = -1;
        mean = 0;
        stdDev = 0;
        if (count >= 3)
        {
            for (i = 0; i < count; i++)
            {
                mean += volumes[i];
            }
            mean /= count;
            for (i = 0; i < count; i++)
            {
                stdDev += (volumes[i] - mean) * (volumes[i] - mean);
            }
            mean = mean + ((float)Math.Sqrt(stdDev / count));
            // The target itself is the starting bound, so a value qualifies only if its distance
            // from the target is strictly below it; if none qualifies, the result is -1 and 0.
            stdDev = mean;
            for (i = 0; i < count; i++)
            {
                var difference = (float)Math.Abs(volumes[i] - mean);
                if (difference < stdDev)
                {
                    stdDev = difference;
                    index = i;
                }
            }
            if (index > -1)
            {
                b->autoVolumeIndex = AutoVolumesIndxs[index];
                b->autoVolume = AutoVolumes[index];
                iDisplayedVolume = b->autoVolume;
                return b;
            }
        }
        b->autoVolumeIndex = -1;
        b->autoVolume = 0;
        iDisplayedVolume = b->autoVolume;
        return b;
    }
    public AutoBladderVol()
    {
    }

    private void ReleaseResources()
    {
    }

    /// <summary>
    /// Returns false for cycle calls, then true for the next cycle calls, and repeats. With cycle 2
    /// the pattern is false, false, true, true. When cycle is 0, it always returns true without
    /// advancing the counter.
    /// </summary>
    public bool BlinkingDisplay(int cycle)
    {
        if (cycle == 0)
        {
            return true;
        }
        int index = iBlinkingIdx;
        bool flag = false;
        if (((index) >= (cycle)))
        {
            flag = !(((index) >= ((cycle) << 1)));
        }
        // Reaching 2*cycle returns false and restarts the counter at 1, which keeps the period at
        // 2*cycle calls.
        if (((index) >= ((cycle) << 1)))
        {
            iBlinkingIdx = 0;
        }
        iBlinkingIdx++;
        return flag;
    }

    public void SetSaveBladderAutoCalculations(bool set)
    {
        m_bSaveBladderAutoCalculations = set;
    }

    public bool GetSaveBladderAutoCalculations()
    {
        return m_bSaveBladderAutoCalculations;
    }
    public void ShowAutoBladderVolume(bool enable)
    {
        m_bDisplayVolume = enable;
    }
    /// <summary>
    /// Only acts while display is enabled. It sets the ready flag false before turning display off,
    /// erasing and redrawing, and sets it true again afterward.
    /// </summary>
    public void ClearAutoBladderVolume()
    {
        if (m_bDisplayVolume)
        {
            Module1.SetAutoBladderVolumeReady(false);
            m_bDisplayVolume = false;
            DisplayAutoBladderVolume(3, false);
            Module1.RedrawDisplay();
            Module1.SetAutoBladderVolumeReady(true);
        }
        GC.KeepAlive(this);
    }

    public int GetAutomaticBladderVolume()
    {
        return iDisplayedVolume;
    }
    /// <summary>
    /// Rounds the analysis result by adding 0.5 and truncating, so 249.6 becomes 250. That rounded
    /// value becomes the displayed volume.
    /// </summary>
    public unsafe int AutomaticBladderVolumeCalculation(Bitmap bmp, int framecounter, float zeroOffset,
        float bmpscale, bool volumedisplayed, int* quality)
    {
        m_iFrameCounter = framecounter;
        var returnValue = (int)(((AnalyzeBladderData(bmp, zeroOffset, bmpscale, quality)) + 0.5));

        iDisplayedVolume = returnValue;

        return returnValue;
    }
    /// <summary>
    /// Saves the three bladder distances held by Module1 and the current displayed volume; the
    /// using block disposes the writer.
    /// </summary>
    public void WriteAutoBladderVolumeMIDEREN()
    {
        using (var saveData = new CustomizationLibrary.CustomerMIDEREN())
        {
            saveData.MIDERENDistance1 = Module1.iBladderDistance1;
            saveData.MIDERENDistance2 = Module1.iBladderDistance2;
            saveData.MIDERENDistance3 = Module1.iBladderDistance3;
            saveData.MIDERENVolume = iDisplayedVolume;
            saveData.WriteMIDERENConfigFile();
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Draws a solid green line on the overlay Graphics.
    /// </summary>
    public void DrawVBStraightLine(tagPOINT Pt1, tagPOINT Pt2)
    {
        var color = GreenPen;
        DrawStraightLine(bmpOverlayBitmap, Pt1, Pt2, color);
        GC.KeepAlive(this);
    }

    public void DrawVBStraightLine(Point Pt1, Point Pt2)
    {
        var x1 = Pt1.X;
        var y1 = Pt1.Y;
        var x2 = Pt2.X;
        var y2 = Pt2.Y;
        // Skips the line if any coordinate is zero or negative. Setting the dash style changes
        // YellowPen for all its later uses.
        if ((x1 > 0) && (y1 > 0) && (x2 > 0) && (y2 > 0))
        {
            YellowPen.DashStyle = DashStyle.Dash;
            gOverlayGraphics.DrawLine(YellowPen, Pt1, Pt2);
        }
        GC.KeepAlive(this);
    }

    public void SetVBMissingPoint(int x, int y)
    {
        ptVBMissingPoint.X = x;
        ptVBMissingPoint.Y = y;
        GC.KeepAlive(this);
    }
    public Point GetVBMissingPoint()
    {
        return ptVBMissingPoint;
    }
    public int GetDistance1()
    {
        return Module1.iBladderDistance1;
    }
    public int GetDistance2()
    {
        return Module1.iBladderDistance2;
    }
    /// <summary>
    /// Finds the first strictly largest value in [210, length/2) for point1 and in [length/2,
    /// length-210) for point2. Either point is left unchanged when its range is empty or holds no
    /// positive value.
    /// </summary>
    public unsafe void FindHorizontalEdgePoints(int* vector, int length, tagPOINT* point1, tagPOINT* point2)
    {
        int index;
        int endindex = length / 2;
        int value;
        int maxValue1 = 0;
        int maxValue2 = 0;

        for (index = 210; index < endindex; index++)
        {
            value = vector[index];
            if (value > maxValue1)
            {
                maxValue1 = value;
                point1->x = index;
            }
        }

        for (index = endindex; index < length - 210; index++)
        {
            value = vector[index];
            if (value > maxValue2)
            {
                maxValue2 = value;
                point2->x = index;
            }
        }
    }

    /// <summary>
    /// Dispose(true) runs ReleaseResources. The public Dispose also suppresses finalization.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            ReleaseResources();
        }
    }
}
