using System;
using System.Drawing;
using LanvoVex.Controls;

namespace LanvoVex.Imaging
{
    // This structure is used to build the TableInterpolation
    internal struct structArrayConverter
    {
        internal Size SizeBitmap; // B
        internal Size SizeImage; // S
        internal Point ptFirstPixel; // Start pointor in the buffer, inscan conversion. Zero for EXTARY
        internal Point ptFirstSample; // Start point in interp.table. Zero.
        internal uint uiNbLinesAcq; //PTSERIE
        internal uint uiNbLinesCenter; //PTSERIEMILEIEU //Line of probe axes
        internal int iNbSamplesPerLines; 
        internal int iDepth;
        internal float fltHeightDepthPixel; // DELTAZ. Height of pixel in depth
        internal float fltMmPerPixel; //PrSP: Horizontal distance between adjacent beams at highest absorption position
        internal float fltLinesPerPixel; // IncrLinesperPixel. Use when user unzoom the image
        internal float fltSamplesPerPixel;
        internal float fltThetaPerLine; //IncrTETA - The angle between consecutive lines.
        internal float fltY0; //LINES0
        internal int iZeroOfYScale; //ZERODEY - SizeImage.Width / 2
        internal byte bytRxHighFrequency; //FACTFR
        internal bool bLeftRight;
        internal bool bUpDown;
        internal float fltCompoundAngle;
        internal ProbeArray eProbeArray;
        internal int iRxDelay;
        internal float fltLinearWidth; //FF_DELTAX - width of linear array
        internal float fltSteering; // NTETA
        internal double dblCosSteering;
        internal double dblSinSteering;
        internal bool bCompound;
        internal bool bTrapezoid;
        internal bool bPA;
        internal bool bHalfnHalf; // Half of the lines are 30 degree tilted to right, half to the left
        internal float fltCvxRadius;
        internal float fltCvxAngle; // angl between two vector
        internal double dblCosCvxAngle;
        internal double dblSinCvxAngle;

        internal structArrayConverter(int i)
        {
            SizeBitmap = new System.Drawing.Size();
            SizeImage = new System.Drawing.Size();
            ptFirstPixel = new System.Drawing.Point();
            ptFirstSample = new System.Drawing.Point();
            uiNbLinesAcq = 0;
            uiNbLinesCenter = 0;
            iNbSamplesPerLines = 0;
            iDepth = 0;
            fltHeightDepthPixel = 0;
            fltMmPerPixel = 0;
            fltLinesPerPixel = 0;
            fltSamplesPerPixel = 0;
            fltThetaPerLine = 0;
            fltY0 = 0;
            iZeroOfYScale = 0;
            bytRxHighFrequency = 0;
            bLeftRight = false;
            bUpDown = false;
            fltCompoundAngle = 0;
            eProbeArray = ProbeArray.LINEAR;
            iRxDelay = 0;
            fltLinearWidth = 0;
            fltSteering = 0;
            dblCosSteering = 0;
            dblSinSteering = 0;
            bCompound = false;
            bTrapezoid = false;
            bPA = false;
            bHalfnHalf = false;
            fltCvxRadius = 0;
            fltCvxAngle = 0;
            dblCosCvxAngle = 0;
            dblSinCvxAngle = 0;
        }

    }
}
