/*
 * Draws the ultrasound overlay (M-mode axes, calipers, vectors, arrows, logo and status text) and
 * turns stored caliper distances into calculation results. Many drawing methods come in pairs,
 * where a short overload passes the shared gOverlayGraphics to an overload that takes an explicit
 * Graphics. Measurement data flows through shared state. Distances collect in
 * fDistanceMeasurement, and the Calculate methods read them by position, add a formatted line to
 * sMeasurementResult and draw it at yMeasBase, which grows by iFontSize per result. A separate
 * screenshot bitmap, replaced by PushImageBitmap or RemoveScreenShotEntities, backs the pixel
 * reads and writes. Probe data from Module1, such as vector count and depth, combines with
 * fmmPerPixel, fZoomScale and the orientation flags to map between screen pixels, millimetres and
 * vector indices.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using LanvoVex;
using Microsoft.Win32;

internal partial class USImageGraphics : IDisposable
{
	#region Variables definitions

	// Graphics contexts
	private Graphics gOverlayGraphics;
	/// <summary>
	/// Drawing context over screenShotBmp. It is recreated together with that bitmap and is
	/// disposed before the bitmap it draws on.
	/// </summary>
	private Graphics gScreenShotGraphics;
	// Images
	#pragma warning disable IDE0044, CA1416
	private Bitmap screenShotBmp;
	/// <summary>
	/// DisplayReferenceImage draws this only when it is non-null.
	/// </summary>
	private Bitmap bmpReferenceImage;
	private Image imgPushButton;
	private Image imgMIDERENLogo;
	private Image imgCursor;
	private Image imgCFMscale;
	#pragma warning restore IDE0044, CA1416
	private unsafe HDC__* m_hDC;
	/// <summary>
	/// Sized to the current screenshot by PushImageBitmap. GetImagePixel and SetPixel clamp
	/// coordinates to it.
	/// </summary>
	private Rectangle ImageDisplayRect;
	/// <summary>
	/// Hit area recorded by Pushbutton and returned by GetPushbuttonArea. It is 44 pixels square,
	/// while the drawn button image is 24.
	/// </summary>
	private Rectangle PushbuttonImgRect;
	private Rectangle MIDERENLogoImgRect;
	// Colors (COLORREF values)
	private UInt32 crColorTransparent;
	private UInt32 crColorBlack;
	private UInt32 crColorWhite;
	private UInt32 crColorGray;
	private UInt32 crColorRed;
	private UInt32 crColorGreen;
	private UInt32 crColorBlue;
	private UInt32 crColorYellow;
	private UInt32 crColorLightBlue;

	// Pens and brushes
	private Pen TransparentPen;
	private Pen WhitePen;
	private Pen BlackPen;
	private Pen YellowPen;
	private Pen RedPen;
	private Pen GreenPen;
	private Pen BluePen;
	private Brush fontTransparentBrush;
	private Brush fontWhiteBrush;
	private Brush fontBlackBrush;
	private Brush fontYellowBrush;
	private Brush fontRedBrush;
	private Brush GreenBrush;
	// Text related
	private Font viewFont;
	private Font messageFont;
	private Font measurementsFont;

	// Measurement state
	private tagCALCULATIONTYPE CalculationType;
	private Point ptAnnotationPoint;
	private Point ptLastPoint1;
	private Point ptLastPoint2;
	private tagMEASUREMENT MeasurementType;
	private string sAnnotation;
	private string sStatusMessage;
	private string sOldStatusMessage;
	private string m_sPatient_ID;
	private string m_sClincian;
	private string m_sFacility;
	private string m_sOwnerPet;
	private string m_sCalculationsType;
	private string sCalculationsPath;
	/// <summary>
	/// Caliper distances in the order they were entered. The Calculate methods read fixed positions
	/// 0 to 3, so entry order decides each distance's role in a formula.
	/// </summary>
	private List<float> fDistanceMeasurement;
	/// <summary>
	/// Formatted result lines, replayed top to bottom by DisplayCalculationsMeasurements.
	/// </summary>
	private List<string> sMeasurementResult;
	private List<string> sDistanceDescription;
	private bool bDrawLineAndArea;
	private bool bMeasurementsFinished;
	private bool bInAnnotation;
	private bool bEnteredAnnotation;
	private bool bMeasurements;
	private bool bImageReference;
	private bool bOldImageReference;
	private bool bVariablesInitialized;
	private bool bPerformCalculations;
	private bool bSteppedIn;
	private bool bRedrawingEntities;
	private bool bDisplayDistanceDescription;
	private bool bEntityRemoved;
	private bool bImgVerticalalUpOrientation;
	private bool bImgHorizontalLeftOrientation;
	private int iXOffset;
	private int iYOffset;
	private int iImgXOffset;
	private int iImgYOffset;
	private int yHORIS_LINE;		// screen y coordinate of the horizontal line
	private int xRightOffset;
	private int xLeftOffset;
	/// <summary>
	/// Line spacing in pixels for stacked text, such as the M-mode info block and the status
	/// message position.
	/// </summary>
	private int iOffsetY;
	private int xDisplaySize;
	private int yDisplaySize;
	private int iImageWidth;
	private int iImageHeight;
	/// <summary>
	/// Added to a 10-pixel offset in CalculatePoint and CalculateReversePoint when converting
	/// between screen y and depth.
	/// </summary>
	private int iImageZero;
	private int iPointerIdx;
	private int iLineIdx;
	private int iAreaIdx;
	private int iAngleIdx;
	private int iMeasurementIdx;
	private int iEntityIdx;
	private int iCalculationsMeasurementIdx;
	private int iTotalDataPtsIdx;
	private int iDataPtsPerEntityIdx;
	private int iCalcImageIdx;
	private int iAnnotationIdx;
	private int iAngleMeasurementPoints;
	private int iSetMeasurementsFontSize;
	private int iViewFontSize;
	private int yPATIENTDATAFIELD;
	private int iPatientDataFieldHeight;
	private int iImageXOffset;
	private int iRefFinalWidth;
	private int iRefFinalHeight;
	/// <summary>
	/// End position and size that DisplayReferenceImage snaps to once iRefY reaches iRefFinalY.
	/// </summary>
	private int iRefFinalX;
	private int iRefFinalY;
	private int iRefWidth;
	private int iRefHeight;
	private int iRefX;
	private int iRefY;
	/// <summary>
	/// Per-call movement of the reference image. iRefYStep has to be positive for the snap to the
	/// final rectangle to happen.
	/// </summary>
	private int iRefXStep;
	private int iRefYStep;
	/// <summary>
	/// Running y position for calculation result text. The Calculate methods and DisplayVolume each
	/// advance it by iFontSize before drawing.
	/// </summary>
	private int yMeasBase;
	private int iFontSize;
	private int iMeasurementsPrecision;
	private int iAerialDataIndex;
	private int iColorValue;
	/// <summary>
	/// Set by SetMetricToPixel. Lengths are divided by it to get pixels, so it has to be nonzero
	/// before the probe geometry methods run.
	/// </summary>
	private float fmmPerPixel;
	/// <summary>
	/// Pixel offsets are divided by this on the way to millimetres in CalculatePoint and multiplied
	/// by it on the way back in CalculateReversePoint.
	/// </summary>
	private float fZoomScale;
	private float fEntityData;
	private byte bytBlue;

	#endregion

	#region Creation, Initialization and Clean Up

	/// <summary>
	/// Starts with no calculation and no measurement. The "None" string is a key
	/// SetCalculationTypeFromString accepts, so GetCalculationTypeFromString returns a value that
	/// can be fed back in.
	/// </summary>
	public USImageGraphics()
	{
		this.bVariablesInitialized = false;
		CalculationType = tagCALCULATIONTYPE.kCalcTypeNoCalculation;
		this.m_sCalculationsType = "None";
		MeasurementType = tagMEASUREMENT.kNoMeasurement;
	}

	/// <summary>
	/// Disposes the pens, brushes, fonts, the screenshot bitmap and its Graphics. Most calls are
	/// null-conditional, so pens, brushes or fonts that were never created are skipped.
	/// </summary>
	private void ReleaseResources()
	{
		// Pens
		this.TransparentPen?.Dispose();
		this.WhitePen?.Dispose();
		this.BlackPen?.Dispose();
		this.YellowPen?.Dispose();
		this.RedPen?.Dispose();
		this.GreenPen?.Dispose();
		this.BluePen?.Dispose();

		// Brushes
		this.fontTransparentBrush?.Dispose();
		this.fontWhiteBrush?.Dispose();
		this.fontBlackBrush?.Dispose();
		this.fontYellowBrush?.Dispose();
		this.fontRedBrush?.Dispose();
		this.GreenBrush?.Dispose();
		// Fonts
		this.viewFont?.Dispose();
		this.messageFont?.Dispose();
		this.measurementsFont?.Dispose();

		// Lists
		(fDistanceMeasurement as IDisposable)?.Dispose();
		(sMeasurementResult as IDisposable)?.Dispose();

		// Images
		screenShotBmp?.Dispose();
		gScreenShotGraphics.Dispose();

		// KeepAlive keeps this instance reachable up to this point, so finalization cannot overlap
		// the calls above. The same call ends many methods below.
		GC.KeepAlive(this);
	}

	public int GetHorizontalOffset() {
		return iImgXOffset;
	}

	#endregion

	#region Graphics Setters and Getters

	public System.Drawing.Graphics GetOverlayGraphics() {
		return this.gOverlayGraphics;
	}

	public unsafe void SetHDC(HDC__* hDC) {
		this.m_hDC = hDC;
	}

	/// <summary>
	/// Maps a COLORREF to a named Color by comparing it with the crColor fields in order. The first
	/// equal field wins, so two fields holding the same value resolve to the earlier colour. A
	/// value that matches none gives Color.Transparent.
	/// </summary>
	public Color COLORREFToColor(uint color)
	{
		if (color == this.crColorTransparent) {
			Color tempColor = Color.Transparent;
            GC.KeepAlive(this);
            return tempColor;
		}
		if (color == this.crColorBlack) {
			Color tempMmmColor = Color.Black;
            GC.KeepAlive(this);
            return tempMmmColor;
		}
		if (color == this.crColorWhite) {
			Color tempColor2 = Color.White;
            GC.KeepAlive(this);
            return tempColor2;
		}
		if (color == this.crColorGray) {
			Color tempColor3 = Color.Gray;
            GC.KeepAlive(this);
            return tempColor3;
		}
		if (color == this.crColorRed) {
			Color tempColor4 = Color.Red;
            GC.KeepAlive(this);
            return tempColor4;
		}
		if (color == this.crColorGreen) {
			Color tempColor5 = Color.Green;
            GC.KeepAlive(this);
            return tempColor5;
		}
		if (color == this.crColorBlue) {
			Color tempColor6 = Color.Blue;
            GC.KeepAlive(this);
            return tempColor6;
		}
		if (color == this.crColorYellow) {
			Color tempColor7 = Color.Yellow;
            GC.KeepAlive(this);
            return tempColor7;
		}
		if (color == this.crColorLightBlue) {
			Color tempColor8 = Color.LightBlue;
            GC.KeepAlive(this);
            return tempColor8;
		}

		Color tempMmmmColor = Color.Transparent;
        GC.KeepAlive(this);
        return tempMmmmColor;
    }

	public void SetMetricToPixel(float coeff)
	{
		this.fmmPerPixel = coeff;
	}

	public void SetImageZero(int imgzero)
	{
		this.iImageZero = imgzero;
	}

	public void SetZoomScale(float scale)
	{
		this.fZoomScale = scale;
	}

    #endregion

    #region Display Graphics Methods

    public unsafe void DisplayPatientData(tagPATIENTDATA* data)
	{
        Module1.DestroyPatientData(data);

		GC.KeepAlive(this);
    }

	/// <summary>
	/// Draws four white lines from (xOff, yOff), each iOffsetY below the last: a header, the vector
	/// number, and the distance and time deltas. For example, deltadist 12.6 prints as "ΔD:  13
	/// mm", because N0 rounds to whole units and the width pads the number to three characters.
	/// </summary>
	public void DisplayMmodeInfo(System.Drawing.Graphics graphics, int xOff, int yOff, int vectnum, float deltadist, float deltatime)
	{
		// Declare local variables
		Point point = default(Point);
		point.X = xOff;
		point.Y = yOff;

		// Display Mmode header
		PointF pointf = point;
		graphics.DrawString("M-mode", this.viewFont, this.fontWhiteBrush, pointf);
		point.Y += iOffsetY;

		// Display Mmode cursor position
		string sMsg = string.Format("Vector: {0,1:d}", vectnum);
		pointf = point;
		graphics.DrawString(sMsg, this.viewFont, this.fontWhiteBrush, pointf);
		point.Y += iOffsetY;

		// Display Mmode distance caliper location
		sMsg = string.Format("ΔD: {0,3:N0} mm", deltadist);
		pointf = point;
		graphics.DrawString(sMsg, this.viewFont, this.fontWhiteBrush, pointf);
		point.Y += iOffsetY;
		sMsg = string.Format("ΔT: {0,3:N1} s", deltatime);
		pointf = point;
		graphics.DrawString(sMsg, this.viewFont, this.fontWhiteBrush, pointf);

        GC.KeepAlive(this);

    }

	public void DisplayMmodeInfo(int xOff, int yOff, int vectnum, float deltadist, float deltatime) {
		this.DisplayMmodeInfo(this.gOverlayGraphics, xOff, yOff, vectnum, deltadist, deltatime);
	}

	/// <summary>
	/// Anchors the block at the bottom right. x is 15 font point sizes left of the right edge, and
	/// y starts ten font heights above the bottom and then skips one iOffsetY. Lines print in the
	/// order framenum1, framenum2, frametime1, frametime2. For a 640x480 display, a 10-point font
	/// 16 pixels high and iOffsetY 18, the text starts at x 490, y 338.
	/// </summary>
	public void DisplayMmodeTestInfo(System.Drawing.Graphics graphics, int framenum1, int frametime1, int framenum2, int frametime2)
	{
		// Declare local variables
		Point point2 = default(Point);
        double displayWidth = xDisplaySize;
		// Calculate x location of text lines
		point2.X = (int)(displayWidth - this.viewFont.SizeInPoints * 15.0);

		// Calculate y offset for text lines
		int textBlockHeight = this.viewFont.Height * 10;
		point2.Y = yDisplaySize - textBlockHeight;

		// Leave room for the header line
		point2.Y += iOffsetY;

		// Display M-Mode test data
		string sMsg = string.Format("Frame #: {0,1:d}", framenum1);
		PointF pointf = point2;
		graphics.DrawString(sMsg, this.viewFont, this.fontWhiteBrush, pointf);
		point2.Y += iOffsetY;
		sMsg = string.Format("Frame #: {0,1:d}", framenum2);
		pointf = point2;
		graphics.DrawString(sMsg, this.viewFont, this.fontWhiteBrush, pointf);
		point2.Y += iOffsetY;
		sMsg = string.Format("Time: {0,3:d} ms", frametime1);
		pointf = point2;
		graphics.DrawString(sMsg, this.viewFont, this.fontWhiteBrush, pointf);
		point2.Y += iOffsetY;
		sMsg = string.Format("Quality: {0,3:d} %", frametime2);
		pointf = point2;
		graphics.DrawString(sMsg, this.viewFont, this.fontWhiteBrush, pointf);

        GC.KeepAlive(this);

    }

	public void DisplayMmodeTestInfo(int framenum1, int frametime1, int framenum2, int frametime2) {
		this.DisplayMmodeTestInfo(this.gOverlayGraphics, framenum1, frametime1, framenum2, frametime2);
	}

	public void SetVerticalUpOrientation(bool orientation)
	{
		this.bImgVerticalalUpOrientation = orientation;
	}

	public void SetHorizontalLeftOrientation(bool orientation)
	{
		this.bImgHorizontalLeftOrientation = orientation;
	}

    /// <summary>
    /// Draws a time axis along the bottom of rect with one tick per 0.1 s. The cine buffer size
    /// sets the spacing. Every tickStep-th tick is drawn 10 pixels tall, every intervalStep-th tick
    /// 20 pixels tall, and every labelStep-th tick also gets a seconds label. Buffer sizes other
    /// than 256, 512 or 1024 keep the steps 1, 10 and 10. When time is zero or negative, nothing is
    /// drawn.
    /// </summary>
    public void DrawMmodeTimeScale(Rectangle rect, float time)
	{
        Point point = default(Point);
        Point point3 = default(Point);
        int tickStep = 1;
		int intervalStep = 10;
		int labelStep = 10;
		// Calculate # of frames in cine buffer
        Module1.GetCineBufferFrames();
        int bufferFrames = Module1.GetCineBufferFrames();

		switch (bufferFrames) {
		case 256:
			tickStep = 1;
			intervalStep = 10;
			labelStep = 20;
			break;
		case 512:
			tickStep = 2;
			intervalStep = 20;
			labelStep = 40;
			break;
		case 1024:
			tickStep = 4;
			intervalStep = 20;
			labelStep = 100;
			break;
		}

		if (time > 0f) {
			int bottom = rect.Y + rect.Height;
			int width = rect.Width;

			// Compute the distance between tick marks (one tick per 0.1 s)
			double tickCount = time * 10.0;
			// For example, 2.5 s over a 500-pixel width gives 25 ticks spaced 20 pixels apart.
			// With 256 frames, labels appear at ticks 0 and 20 as "0.0s" and "2.0s".
			float tickSpacing = (float)(rect.Width / tickCount);

			// Draw vertical axis line
			point.X = 0;
			point.Y = rect.Y;
			point3.X = 0;
			point3.Y = bottom;
			gOverlayGraphics.DrawLine(this.WhitePen, point, point3);

			// Draw horizontal axis line along the bottom of the display window
			point.X = 0;
			point.Y = bottom;
			point3.X = width;
			point3.Y = bottom;
            gOverlayGraphics.DrawLine(this.WhitePen, point, point3);

            // Count from left to right
            int tick = 0;
			// Truncation drops a partial last tick. The do-while covers ticks 0 through lastTick
			// inclusive, so tick 0 sits on the vertical axis at x 0.
			int lastTick = (int)tickCount;
			if (0 <= lastTick) {
				do {
                    // Each tick's x comes from multiplying the float spacing by the tick number
                    // and rounding, so rounding error does not build up from tick to tick.
                    point.X = (int)((double)tick * (double)tickSpacing + 0.5);
                    point3.X = point.X;
                    if (tick % tickStep == 0) {
                        point.Y = bottom - 10; // defines default tick height
                        if (tick % intervalStep == 0) {
                            point.Y = bottom - 20; // defines interval tick height
                        }
                        point3.Y = bottom;
						gOverlayGraphics.DrawLine(this.WhitePen, point, point3);
                        if (tick % labelStep == 0) {
                            point.Y = bottom - 20; // defines interval tick height
                            string sMsg = string.Format("{0,3:N1}s", (double)tick / 10.0);
                            // The label goes 25 pixels left of the tick and 20 pixels above its
                            // top, which puts it over the tall interval tick.
                            var meas = new System.Drawing.PointF(point.X - 25, point.Y - 20);
                            gOverlayGraphics.DrawString(sMsg, this.viewFont, this.fontWhiteBrush, meas);
                        }
					}
					tick++;
				} while (tick <= lastTick);
			}
		}

        GC.KeepAlive(this);

    }

	/// <summary>
	/// Draws a dashed vertical line at x = location across the height of rect. WhitePen is shared
	/// by the other drawing methods, so its DashStyle is set back to Solid right after the line;
	/// otherwise later white lines would be dashed.
	/// </summary>
	public void DrawMmodeTimeCaliper(System.Drawing.Graphics graphics, Rectangle rect, int location)
	{
		// Local variables
		int bottom = rect.Y + rect.Height;
		Point point = default(Point);
		Point point3 = default(Point);
        // Setup Caliper
        point.X = location;
        point.Y = rect.Y;
        point3.X = location;
        point3.Y = bottom;
        // Draw Caliper
        this.WhitePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
		graphics.DrawLine(this.WhitePen, point, point3);
		this.WhitePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;

        GC.KeepAlive(this);

    }

	public void DrawMmodeTimeCaliper(Rectangle rect, int location) {
		this.DrawMmodeTimeCaliper(this.gOverlayGraphics, rect, location);
	}

	/// <summary>
	/// The horizontal counterpart: a dashed line at y = location from x 0 to rect.Width, with the
	/// same temporary switch of the shared pen.
	/// </summary>
	public void DrawMmodeDistanceCaliper(System.Drawing.Graphics graphics, Rectangle rect, int location)
	{
        // Declare & Setup Caliper (left and right sides of frame)
        Point point = default(Point);
        Point point3 = default(Point);
        point.X = 0;
        point.Y = location;
        point3.X = rect.Width;
        point3.Y = location;

        // Draw Caliper
        this.WhitePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
        graphics.DrawLine(this.WhitePen, point, point3);
        this.WhitePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;

        GC.KeepAlive(this);
    }

	public void DrawMmodeDistanceCaliper(Rectangle rect, int location) {
		this.DrawMmodeDistanceCaliper(this.gOverlayGraphics, rect, location);
	}

	public Point DrawMmodeVector(float scale, int index) {
		return this.DrawMmodeVector(this.gOverlayGraphics, scale, index);
	}

	/// <summary>
	/// Draws a dashed vertical line at the horizontal centre of the display, from y 10 to
	/// iImageHeight, in white when set is true and in Color.Transparent otherwise. A private pen
	/// keeps the shared pens' style untouched and is disposed after the single line.
	/// </summary>
	public void DrawCenterline(bool set)
	{
        Point point = default(Point);
        Point point3 = default(Point);
        // Setup
		Color color = System.Drawing.Color.White;
		if (!set) {
			color = System.Drawing.Color.Transparent;
		}
        System.Drawing.Pen pen = new System.Drawing.Pen(color);
        pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
        point.X = xDisplaySize / 2;
        point.Y = 10;
        point3.X = xDisplaySize / 2;
        point3.Y = iImageHeight;

        gOverlayGraphics.DrawLine(pen, point, point3);

        pen.Dispose();

        GC.KeepAlive(this);

    }

	public void HorizontalLine()
	{
        Point point = default(Point);
        Point point3 = default(Point);
        // Setup
		point.X = 0;
		point.Y = this.yHORIS_LINE;
		point3.X = this.xDisplaySize;
		point3.Y = this.yHORIS_LINE;
		
        gOverlayGraphics.DrawLine(this.WhitePen, point, point3);

        GC.KeepAlive(this);
    }

	/// <summary>
	/// Each call shrinks the reference rectangle to 90 percent and moves it by the step values, so
	/// repeated calls walk it toward the final rectangle. Once iRefY reaches iRefFinalY, it snaps
	/// to the final position and size. For example, 200 by 150 becomes 180 by 135, then 162 by 121
	/// after truncation.
	/// </summary>
	public void DisplayReferenceImage()
	{
		// Calculate new rectangle dimensions
		this.iRefWidth = (int)((double)this.iRefWidth * 0.9);
		this.iRefHeight = (int)((double)this.iRefHeight * 0.9);

		// Calculate new rectangle starting position
		this.iRefX = this.iRefXStep + this.iRefX;
		this.iRefY = this.iRefYStep + this.iRefY;
		if (this.iRefY >= this.iRefFinalY) {
			this.iRefX = this.iRefFinalX;
			this.iRefY = this.iRefFinalY;
			this.iRefWidth = this.iRefFinalWidth;
			this.iRefHeight = this.iRefFinalHeight;
		}
        Bitmap refImg = this.bmpReferenceImage;

		// Draw the reference image on the overlay
		if(refImg != null)
			gOverlayGraphics.DrawImage(refImg, iRefX, iRefY, this.iRefWidth, this.iRefHeight);

		GC.KeepAlive(this);
	}

	public void DeleteReferenceImage()
	{
		// Delete reference image
		this.bmpReferenceImage = null;
	}

	public Rectangle GetPushbuttonArea()
	{
		return this.PushbuttonImgRect;
	}

	public bool GetPushbutton()
	{
		return this.bImageReference;
	}

	/// <summary>
	/// Replaces every overlay pixel with fully transparent, which removes all drawn entities at
	/// once.
	/// </summary>
	public void ClearOverlayGraphics()
	{	
        this.gOverlayGraphics.Clear(Color.Transparent);

        GC.KeepAlive(this);
    }

	/// <summary>
	/// Drawn at a fixed spot 40 pixels in and 35 pixels down. A zoom of 1.5 prints as "Zoom: 1.5".
	/// </summary>
	public void DisplayZoomScale(float zoomScale)
	{
		// Declare local variables
		Point point = default(Point);
		point.Y = 35;
		point.X = 40;

        // Display zoom scale
        PointF pointff = point;
        string sMsg = string.Format("Zoom: {0,3:N1}", zoomScale);
		gOverlayGraphics.DrawString(sMsg, this.measurementsFont, this.fontYellowBrush, pointff);

        GC.KeepAlive(this);
    }

	/// <summary>
	/// Draws a "Volume" heading on the next result row. yMeasBase advances by one font size,
	/// iCalculationsMeasurementIdx counts the heading, and iMeasurementIdx restarts at 0.
	/// Formatting with an empty argument array leaves the text as it is.
	/// </summary>
	public void DisplayVolume() {

		// Declare local variables
		PointF pointff;
		Point point = default(Point);

		// Display volume
		string text;
		object[] array = new object[0];
		text = string.Format("Volume", array);
		this.iMeasurementIdx = 0;
		this.yMeasBase += this.iFontSize;
		this.iCalculationsMeasurementIdx++;
		point.X = 40;
		point.Y = this.yMeasBase;
        pointff = point;
        gOverlayGraphics.DrawString(text, this.measurementsFont, this.fontYellowBrush, pointff);

        GC.KeepAlive(this);
    }

	/// <summary>
	/// Skipped while SetEntityRemoved(true) is in effect.
	/// </summary>
	public void DrawDistanceDescription(tagPOINT pt) {
		if (!this.bEntityRemoved) {
            DrawDistanceDescription(this.gOverlayGraphics, pt);
		}
	}

	public void SetDrawDistanceDescription(bool display) {
		this.bDisplayDistanceDescription = display;
	}

    public bool DrawDistanceEntity(tagPOINT pt1, tagPOINT pt2)
	{
		return this.DrawDistanceEntity(this.gOverlayGraphics, pt1, pt2, true);
	}

	public bool GetDrawLineAndArea()
	{

		return this.bDrawLineAndArea;
	}

	/// <summary>
	/// Writes pt into the caller's struct and returns the same pointer so calls can be chained. b
	/// has to point at valid memory.
	/// </summary>
	public unsafe tagPOINT* PointToPOINT(tagPOINT* b, Point pt)
	{
		b->x = pt.X;
		b->y = pt.Y;

        GC.KeepAlive(this);
		return b;
    }

    // Draw the acquisition cross hair
    public void CrossPoint(tagPOINT pt, uint color)
	{
        this.CrossPoint(this.gOverlayGraphics, pt, color);
	}

	/// <summary>
	/// The overload that takes a Graphics fills b, and returning b lets callers use the result
	/// inline.
	/// </summary>
	public unsafe tagPOINT* RotatingPointer(tagPOINT* b, tagPOINT pt1, tagPOINT pt2, bool rotating)
	{
		this.RotatingPointer(b, this.gOverlayGraphics, pt1, pt2, rotating);

		return b;
	}

	// Annotations
	private void Pointer(System.Drawing.Graphics graphics, Point pt1, Point pt2, float angle)
	{
		/* Declare internal variables */
		Point point = default(Point);
		Point point2 = default(Point);
		Point point3 = default(Point);
		Point point4 = default(Point);
		Point point5 = default(Point);
		Point point6 = default(Point);
		Point point7 = default(Point);
		// Draws an arrow whose tip is pt1 and whose shaft ends at pt2. angle is in radians and
		// points from the tip back along the shaft. dx and dy are a 10-pixel step along angle,
		// rounded by adding 0.5 before truncation, and the base of the head lies that far from the
		// tip.
		int dx = (int)((double)(System.Math.Cos((double)angle) * 10.0 + 0.5));
		int dy = (int)((double)(System.Math.Sin((double)angle) * 10.0 + 0.5));

		// Base of the arrow head
		point.X = pt1.X + dx;
		point.Y = pt1.Y + dy;

		// Arrow head sides from the tip ('pt1')
		point2.X = point.X + dy;
		point2.Y = point.Y - dx;
		graphics.DrawLine(this.WhitePen, pt1, point2);
		point3.X = point.X - dy;
		point3.Y = point.Y + dx;
		graphics.DrawLine(this.WhitePen, pt1, point3);
		// Arrow shaft
		int shaftX = (int)((double)(System.Math.Sin((double)angle) * 0.35f * 10.0 + 0.5));
		int shaftY = (int)((double)(System.Math.Cos((double)angle) * 0.35f * 10.0 + 0.5));
		point4.X = point.X + shaftX;
		point4.Y = point.Y - shaftY;
		graphics.DrawLine(this.WhitePen, point2, point4);
		point5.X = point.X - shaftX;
		point5.Y = point.Y + shaftY;
		graphics.DrawLine(this.WhitePen, point3, point5);
		point6.X = pt2.X + shaftX;
		point6.Y = pt2.Y - shaftY;
		graphics.DrawLine(this.WhitePen, pt2, point6);
		point7.X = pt2.X - shaftX;
		point7.Y = pt2.Y + shaftY;
		graphics.DrawLine(this.WhitePen, pt2, point7);
		// These last two lines run the shaft edges from the head's base to pt2 and close the
		// outline.
		graphics.DrawLine(this.WhitePen, point6, point4);
		graphics.DrawLine(this.WhitePen, point7, point5);

        GC.KeepAlive(this);

    }

	/// <summary>
	/// Display name for each measurement type. kNoMeasurement reads "No measurement", while values
	/// not listed fall through to "None".
	/// </summary>
	public string GetEntityName(tagMEASUREMENT meas)
	{
		switch(meas)
		{
		case tagMEASUREMENT.kCircle:
			return "Circle";
		case tagMEASUREMENT.kDistance:
			return "Distance";
		case tagMEASUREMENT.kFreeHand:
			return "Freehand";
		case tagMEASUREMENT.kPointer:
			return "Pointer";
		case tagMEASUREMENT.kAnnotation:
			return "Annotation";
		case tagMEASUREMENT.k5Point:
			return "5-point";
		case tagMEASUREMENT.kAngle:
			return "Angle";
		case tagMEASUREMENT.kAngle360:
			return "Angle 360";
		case tagMEASUREMENT.kNoMeasurement:
			return "No measurement";
		default:
			return "None";
		}
	}

	/// <summary>
	/// Discards everything drawn on the screenshot by replacing it with a new 24-bit bitmap the
	/// size of the display. The old Graphics is disposed before the bitmap it draws on, and the new
	/// Graphics wraps the new bitmap so later drawing goes there.
	/// </summary>
	public void RemoveScreenShotEntities()
	{
		// Recreate the screenshot bitmap and its graphics context
		this.gScreenShotGraphics?.Dispose();

		this.screenShotBmp?.Dispose();
		this.screenShotBmp = new Bitmap(this.xDisplaySize, this.yDisplaySize, PixelFormat.Format24bppRgb);
		this.gScreenShotGraphics = Graphics.FromImage(this.screenShotBmp);
		this.bytBlue -= 10;
	}

	public void SetEntityRemoved(bool removed)
	{
		this.bEntityRemoved = removed;
	}

	public void SetStatusMessage(string message)
	{
		this.sStatusMessage = message;
	}

	public string GetStatusMessage()
	{
		return this.sStatusMessage;
	}

	/// <summary>
	/// Redraws the previous message in black at the same spot before drawing the new one in yellow,
	/// then remembers the new text for the next call. The position is 60 percent of the width
	/// across and 1.7 line spacings above the bottom. For a 640x480 display with iOffsetY 20, that
	/// is x 384, y 446.
	/// </summary>
	public void DisplayStatusMessage(string message)
	{
		// Declare local variables
		Point point = default(Point);

		PointF pointf;
		int messageY = (int)((double)yDisplaySize - iOffsetY * 1.7);
		point.X = (int)((double)xDisplaySize * 0.6 + 	0.5);
		point.Y = messageY;
		pointf = point;
		gOverlayGraphics.DrawString(sOldStatusMessage, messageFont, (Brush)fontBlackBrush, pointf);
		sOldStatusMessage = message;
		pointf = point;
		gOverlayGraphics.DrawString(message, messageFont, (Brush)fontYellowBrush, pointf);

        GC.KeepAlive(this);
    }

	public void SetInAnnotation(bool @in)
	{
		this.bInAnnotation = @in;
	}

	public bool GetInAnnotation()
	{
		return this.bInAnnotation;
	}

    /// <summary>
    /// Returns one less than the data point index, so an index of 0 gives -1.
    /// </summary>
    public int GetTotalPoints() {
		return this.iTotalDataPtsIdx - 1;
	}

    public int GetNoOfDistanceMeasurements()
	{
        int count = this.fDistanceMeasurement.Count;

		GC.KeepAlive(this);

        return count;
    }

	/// <summary>
	/// Redraws every stored result line at x 40, starting one font size below y 45, with each line
	/// one font size apart: y 63, 81 and 99 for an 18-pixel font. It uses its own row counter, not
	/// yMeasBase, so it does not move where the next calculation result is drawn.
	/// </summary>
	public void DisplayCalculationsMeasurements()
	{
		// Declare local variables
		System.Drawing.PointF pointf;
		Point point = default(Point);

		// Display all measurements
		int lineY = 45;
		int i = 0;
		if (i < this.sMeasurementResult.Count) {
			do {
				string sMsg = this.sMeasurementResult[i];
				lineY += this.iFontSize;
				point.X = 40;
				point.Y = lineY;
				pointf = point;
                gOverlayGraphics.DrawString(sMsg, this.measurementsFont, this.fontYellowBrush, pointf);

				i++;
			} while (i < this.sMeasurementResult.Count);
		}

        GC.KeepAlive(this);

    }

	public void SetEnteredAnnotation(bool set)
	{
		this.bEnteredAnnotation = set;
	}

	public bool GetEnteredAnnotation()
	{
		return this.bEnteredAnnotation;
	}

	public bool DrawCircleEntity(tagPOINT pt1, tagPOINT pt2)
	{
		return this.DrawCircleEntity(this.gOverlayGraphics, pt1, pt2, true);
	}

	/// <summary>
	/// Removes the newest distance, if there is one, and returns how many remain. On an empty list
	/// it removes nothing and returns 0.
	/// </summary>
	public int DecreaseDistanceMeasurement()
	{
		int result;
		int count = this.fDistanceMeasurement.Count;
		if (count > 0)
		{
			this.fDistanceMeasurement.RemoveAt(count - 1);
		}
		int count2 = this.fDistanceMeasurement.Count;
		result = count2;

        GC.KeepAlive(this);

        return result;
	}

	public void SetMeasurementType(tagMEASUREMENT meas)
	{
		 this.MeasurementType = meas;
	}

	public tagMEASUREMENT GetMeasurementType()
	{
		return this.MeasurementType;
	}

	public void SetMeasurements(bool set)
	{
		this.bMeasurements = set;
	}

	public bool GetMeasurements()
	{
		return this.bMeasurements;
	}

	/// <summary>
	/// Only stores the formatted line; it reaches the screen when DisplayCalculationsMeasurements
	/// runs. A value of 42 stores "V:   42 ml", because the width pads the number to four
	/// characters.
	/// </summary>
	public void AddIntegerMeasurement(int measurement)
	{
        string sVol = string.Format("V: {0,4:d} ml", measurement);
		this.sMeasurementResult.Add(sVol);

        GC.KeepAlive(this);
    }

	public void SetMeasurementsFontSize(int size)
	{
		this.iSetMeasurementsFontSize = size;
	}

	/// <summary>
	/// Replaces the screenshot with a 24-bit clone of map and sizes ImageDisplayRect to match,
	/// which sets the bounds that GetImagePixel and SetPixel clamp to. map must not be null. The
	/// old Graphics is disposed before the old bitmap, and then a Graphics over the clone is
	/// created.
	/// </summary>
	public void PushImageBitmap(Bitmap map) {
        ImageDisplayRect.X = 0;
        ImageDisplayRect.Y = 0;
        ImageDisplayRect.Width = map.Width;
        ImageDisplayRect.Height = map.Height;
        gScreenShotGraphics?.Dispose();
        screenShotBmp?.Dispose();
        screenShotBmp = map.Clone(ImageDisplayRect, PixelFormat.Format24bppRgb);
        gScreenShotGraphics = Graphics.FromImage(screenShotBmp);

        GC.KeepAlive(this);
    }

	/// <summary>
	/// Converts GetProbeWidth into pixels by dividing by fmmPerPixel and rounding. At depth 20 or
	/// less, a fixed 27 is used in its place. With fmmPerPixel 0.1, a 127-vector probe gives 390
	/// pixels, or 270 at shallow depth. Vector counts GetProbeWidth does not list give 0 unless the
	/// depth rule applies.
	/// </summary>
	public int GetLinearProbeImageWidth() {
        double width = this.GetProbeWidth();
        int imageWidth = (int)(width / (double)this.fmmPerPixel + 0.5);
        if (Module1.prbGetDepth() <= 20) {
            imageWidth = (int)((27 / (double)this.fmmPerPixel) + 0.5);
        }
        return imageWidth;
    }

	public void SetCalculationType(tagCALCULATIONTYPE type)
	{
		this.CalculationType = type;
	}

	public tagCALCULATIONTYPE GetCalculationType()
	{
		return this.CalculationType;
	}

	/// <summary>
	/// Matches the name exactly and case-sensitively, and returns false for any other text. The raw
	/// string is stored first, so an unknown name is still returned by GetCalculationTypeFromString
	/// while CalculationType keeps its old value. "Gestational Sac 2-plane" maps to
	/// kCalcTypeGestationalSac3.
	/// </summary>
	public bool SetCalculationTypeFromString(string sCalcType)
	{
		this.m_sCalculationsType = sCalcType;
		if (sCalcType == "Bladder Volume 2D") {
			this.SetCalculationType(tagCALCULATIONTYPE.kCalcTypeBladderVolume2D);
			return true;
		}
		if (sCalcType == "Bladder Volume 3D") {
			this.SetCalculationType(tagCALCULATIONTYPE.kCalcTypeBladderVolume3D);
			return true;
		}

		if (sCalcType == "Bladder Volume") {
			this.SetCalculationType(tagCALCULATIONTYPE.kCalcTypeBladderVolume);
			// The automatic bladder volume is flagged ready only for the sports package.
			if (Module1.GetPackageType() == tagPACKAGETYPE.kSports) {
				Module1.SetAutoBladderVolumeReady(true);
			}

			GC.KeepAlive(this);
			return true;
		}

		if (sCalcType == "Prostate Volume 3D") {
			this.SetCalculationType(tagCALCULATIONTYPE.kCalcTypeProstateVolume3D);
			return true;
		}
		if (sCalcType == "Amniotic Fluid Index") {
			this.SetCalculationType(tagCALCULATIONTYPE.kCalcTypeAmnioticFluidIndex);
			return true;
		}
		if (sCalcType == "Abdominal Circumference") {
			this.SetCalculationType(tagCALCULATIONTYPE.kCalcTypeAbdominalCircumference);
			return true;
		}
		if (sCalcType == "Bi-Parietal Diameter") {
			this.SetCalculationType(tagCALCULATIONTYPE.kCalcTypeBiParietalDiameter);
			return true;
		}
		if (sCalcType == "Crown Rump Length") {
			this.SetCalculationType(tagCALCULATIONTYPE.kCalcTypeCrownRumpLength);
			return true;
		}
		if (sCalcType == "Femur Length") {
			this.SetCalculationType(tagCALCULATIONTYPE.kCalcTypeFemurLength);
			return true;
		}
		if (sCalcType == "Gestational Sac") {
			this.SetCalculationType(tagCALCULATIONTYPE.kCalcTypeGestationalSac);
			return true;
		}
		if (sCalcType == "Gestational Sac 2-plane") {
			this.SetCalculationType(tagCALCULATIONTYPE.kCalcTypeGestationalSac3);
			return true;
		}
		if (sCalcType == "Head Circumference") {
			this.SetCalculationType(tagCALCULATIONTYPE.kCalcTypeHeadCircumference);
			return true;
		}
		if (sCalcType == "None") {
			this.SetCalculationType(tagCALCULATIONTYPE.kCalcTypeNoCalculation);
			return true;
		}
		return false;
	}

	public string GetCalculationTypeFromString()
	{
		return this.m_sCalculationsType;
	}

	/// <summary>
	/// Sums the first four distances, so at least four must be stored or the list indexer throws
	/// ArgumentOutOfRangeException; any later entries are ignored. The displayed value is the sum
	/// divided by ten with a cm label, but the return value is the undivided sum. For example, 40,
	/// 35, 30 and 25 display "AFI: 13.00 cm" and return 130.
	/// </summary>
	public float CalculateAmnioticFluidIndex()
	{
		int i = 0;
		float sum = 0f;
		do {
			sum += this.fDistanceMeasurement[i];
			i++;
		} while (i < 4);

		// Display index
        string sMsg = string.Format("AFI: {0,4:N2} cm", sum / 10.0);
		this.sMeasurementResult.Add(sMsg);
		this.yMeasBase += this.iFontSize;

		Point point = default(Point);

		PointF pointf;
		point.X = 40;
		point.Y = this.yMeasBase;
		pointf = point;
		gOverlayGraphics.DrawString(sMsg, this.measurementsFont, this.fontYellowBrush, pointf);
		Module1.UndoRefreshTheDisplay();

        GC.KeepAlive(this);

        return sum;
	}

	/// <summary>
	/// Turns the stored distances into a volume for the given type, shows it in whole millilitres,
	/// and returns the unrounded value after dividing by 1000. Types other than the three handled
	/// leave the volume at 0. For the customer type checked below, the distances and the volume are
	/// also written to a config file.
	/// </summary>
	public float CalculateUrologyVolumes(tagCALCULATIONTYPE type) {

		// Declare local variables
		float volume = 0f;
		// Reading both entries first means a call with fewer than two distances throws before
		// anything is drawn or stored. The 3D cases also need a third distance.
		_ = fDistanceMeasurement[0];
		_ = fDistanceMeasurement[1];
		switch (type)
		{
        case tagCALCULATIONTYPE.kCalcTypeBladderVolume2D:
        {
            // 2D volume = d1 × 0.7·d0 × (d0+d1)/2 × (d0+d1)/205 × 1.3. With d0 100 and d1 80, that
            // is 80 × 70 × 90 × 0.878 × 1.3 ≈ 575298, which becomes 575.3 after the division and
            // displays as "V:  575 ml".
            double distance2 = fDistanceMeasurement[1];
            float axesFactor = (float)((fDistanceMeasurement[0] + distance2) / 205.0);
            double distance2b = fDistanceMeasurement[1];
            float averageDistance = (float)((fDistanceMeasurement[0] + distance2b) * 0.5);
            double scaledDistance1 = fDistanceMeasurement[0] * 0.7;
            volume = (float)((float)(fDistanceMeasurement[1] * scaledDistance1 * averageDistance * axesFactor) * 1.3);
        }
            break;
		case tagCALCULATIONTYPE.kCalcTypeBladderVolume3D:
        {
            // The 3D volume is the product of the three distances, with the first scaled by 0.7.
            // For example, 100, 80 and 60 give 336000, which is 336 after the division.
            double scaledDistance1 = fDistanceMeasurement[0] * 0.7;
            double area = fDistanceMeasurement[1] * scaledDistance1;
            volume = (float)(fDistanceMeasurement[2] * area);
        }
            break;
        case tagCALCULATIONTYPE.kCalcTypeProstateVolume3D:
        {
            // Ellipsoid volume
            double scaledDistance1 = fDistanceMeasurement[0] * 0.523;
            double area = fDistanceMeasurement[1] * scaledDistance1;
            volume = (float)(fDistanceMeasurement[2] * area);
        }
            break;
		}
		volume = (float)((double)volume / 1000.0);
		// Adding 0.5 before truncation rounds the volume to the nearest whole number, but only for
		// display.
		int roundedVolume = (int)(volume + 0.5);

		// Display volume
		string sMsg = string.Format("V: {0,4:d} ml", roundedVolume);
		this.sMeasurementResult.Add(sMsg);
		this.yMeasBase += this.iFontSize;

		// Declare local variables
		PointF pointf;
		Point point = default(Point);
		// Display volume
		point.X = 40;
		point.Y = this.yMeasBase;
		pointf = point;
		gOverlayGraphics.DrawString(sMsg, this.measurementsFont, this.fontYellowBrush, pointf);

		// Export measurements to the MIDEREN config file
        if (Module1.GetCustomer() == tagCUSTOMERTYPE.kMIDEREN)
		{
			// The export truncates each value to int, so a volume of 575.3 is written as 575 and
			// the distances lose their fractions. 2D has no third distance, so it writes 0.
			using (CustomizationLibrary.CustomerMIDEREN mideren = new CustomizationLibrary.CustomerMIDEREN())
			{
				// MIDEREN Measurements	
				mideren.MIDERENDistance1 = (int)this.fDistanceMeasurement[0];
				mideren.MIDERENDistance2 = (int)this.fDistanceMeasurement[1];

				switch (type)
				{
				case tagCALCULATIONTYPE.kCalcTypeBladderVolume3D:
				case tagCALCULATIONTYPE.kCalcTypeProstateVolume3D:
					mideren.MIDERENDistance3 = (int)this.fDistanceMeasurement[2];
					break;
				default:
					mideren.MIDERENDistance3 = 0;
					break;
				}
				mideren.MIDERENVolume = (int)volume;
				mideren.WriteMIDERENConfigFile();
			}
		}
		Module1.UndoRefreshTheDisplay();

        GC.KeepAlive(this);

        return volume;
	}

	/// <summary>
	/// Reads three distances, so fewer than three stored throws. Adding 5 and then integer-dividing
	/// by 10 and multiplying back rounds the display to the nearest ten. For example, 40, 30 and 35
	/// give 21.97, shown as "V:   20 ml", and the unrounded 21.97 is returned. Unlike the AFI and
	/// urology calculations, it ends with RefreshTheDisplay.
	/// </summary>
	public float CalculateProstateVolume()
	{
		float volume = 0f;
        double scaledDistance1 = fDistanceMeasurement[0] * 0.523;
        double area = fDistanceMeasurement[1] * scaledDistance1;
        volume = (float)(fDistanceMeasurement[2] * area);
		volume = (float)(volume / 1000.0);
		int roundedVolume = (int)(volume + 5.0);
		string sMsg = string.Format("V: {0,4:d} ml", (int)(roundedVolume / 10 * 10));
		this.sMeasurementResult.Add(sMsg);
		this.yMeasBase += this.iFontSize;

		// Declare local variables
		PointF pointf;
		Point point = default(Point);

		point.X = 40;
		point.Y = this.yMeasBase;
		pointf = point;
		gOverlayGraphics.DrawString(sMsg, this.measurementsFont, this.fontYellowBrush, pointf);
        Module1.RefreshTheDisplay();

        GC.KeepAlive(this);

        return volume;
	}

	/// <summary>
	/// Pre-increment, so it returns the index after adding one. DecrCalcIdx mirrors it, and
	/// ResetCalcIdx returns the 0 it stores.
	/// </summary>
	public int IncrCalcIdx() {
        var idx = ++this.iCalcImageIdx;
        return idx;
    }

    public int DecrCalcIdx() {
        var idx = --this.iCalcImageIdx;
        return idx;
    }

    public int GetCalcIdx() {
        return this.iCalcImageIdx;
    }

    public int ResetCalcIdx() {
        return this.iCalcImageIdx = 0;
    }

    public void SetMeasurementsFinished(bool set)
	{
		this.bMeasurementsFinished = set;
	}

	public bool GetMeasurementsFinished()
	{
		return this.bMeasurementsFinished;
	}


	/// <summary>
	/// Clears the calculating state both here and in Module1 and sets the measurement type back to
	/// none. CalculationType itself is left unchanged.
	/// </summary>
	public void CloseCalculations()
	{
		this.bPerformCalculations = false;
		Module1.SetPerformingCalculations(false);
		this.SetMeasurementType(tagMEASUREMENT.kNoMeasurement);
	}

	public void SetCalculationsFolderPath(string path)
	{
		this.sCalculationsPath = path;
	}

	public string GetCalculationsFolderPath()
	{
		return this.sCalculationsPath;
	}

	public void IncrementAngleMeasurementPoint()
	{
		this.iAngleMeasurementPoints++;
	}

	public void SetAngleMeasurementPoints(int point)
	{
		this.iAngleMeasurementPoints = point;
	}

	public int GetAngleMeasurementPoints()
	{
		return this.iAngleMeasurementPoints;
	}

	public bool DrawAngleFromCenterEntity(tagPOINT pt1, tagPOINT pt2)
	{
		return this.DrawAngleFromCenterEntity(this.gOverlayGraphics, pt1, pt2);
	}

	public bool DrawAngleEntity(tagPOINT pt1, tagPOINT pt2, tagPOINT pt3)
	{
		return this.DrawAngleEntity(this.gOverlayGraphics, pt1, pt2, pt3);
	}

	// Draw Entities
	public void DrawCrossHairs()
	{
		this.DrawCrossHairs(this.gOverlayGraphics);
    }

	/// <summary>
	/// Reads the struct as ints and rewrites its first two fields, scaled by
	/// iPatientDataFieldHeight over yPATIENTDATAFIELD. The float casts keep the ratio fractional.
	/// At a ratio of 0.5, the fields become 17 (truncated from 17.5) and 20 (rounded from 20.0).
	/// </summary>
	private unsafe tagDISPLAYCOMPONENTS* ScaleDisplayComponents(tagDISPLAYCOMPONENTS* dc)
	{
		double scale = (float)this.iPatientDataFieldHeight/(float)this.yPATIENTDATAFIELD;
		int* components = (int*)dc;
		components[0] = (int)(scale * 35.0);
		components[1] = (int)(scale * 40.0 + 0.5);

		return dc;
	}

    /// <summary>
    /// Clamps each coordinate into the screenshot before reading, so an out-of-range request
    /// returns an edge pixel instead of throwing. With a 640-pixel width, x -5 reads column
    /// ImageDisplayRect.X and x 700 reads column 639. screenShotBmp has to exist already.
    /// </summary>
    Color GetImagePixel(int x, int y)
	{
		if (x < 0) {
			x = ImageDisplayRect.X;
		}
		if (x >= ImageDisplayRect.Width) {
			x = ImageDisplayRect.Width - 1;
		}
		if (y < 0) {
			y = ImageDisplayRect.Y;
		}
		if (y >= ImageDisplayRect.Height) {
			y = ImageDisplayRect.Height - 1;
		}

        Color tempColor = this.screenShotBmp.GetPixel(x, y);

		GC.KeepAlive(this);

		return tempColor;
	}

    /// <summary>
    /// Uses the same clamping as GetImagePixel, so a write outside the image lands on the nearest
    /// edge row or column.
    /// </summary>
    void SetPixel(int x, int y, Color color)
    {
        if (x < 0) {
            x = ImageDisplayRect.X;
        }
        if (x >= ImageDisplayRect.Width) {
            x = ImageDisplayRect.Width - 1;
        }
        if (y < 0) {
            y = ImageDisplayRect.Y;
        }
        if (y >= ImageDisplayRect.Height) {
            y = ImageDisplayRect.Height - 1;
        }

        screenShotBmp.SetPixel(x, y, color);

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Compares only the four channel values. Color's own equality also compares whether a colour
    /// is named, so Color.Red and an ARGB colour with the same channels are equal here but not with
    /// ==.
    /// </summary>
    bool ColorsEqual(System.Drawing.Color clr1, System.Drawing.Color clr2)
	{

		// RGB Matching is obvious	
		if (clr1.A == clr2.A && clr1.R == clr2.R && clr1.G == clr2.G && clr1.B == clr2.B)
		{

            GC.KeepAlive(this);

            return true;
		}

		return false;
	}

    /// <summary>
    /// Turns millimetre coordinates back into screen pixels. x is ptx in pixels times the zoom plus
    /// the display centre, rounded. For y, ptx in pixels divided by tan(atan(ptx/pty)) equals pty
    /// in pixels; iImageZero + 10 is then subtracted and the zoom applied. At zoom 1, this maps
    /// CalculatePoint's output back to the original pixel.
    /// </summary>
    private unsafe void CalculateReversePoint(float ptx, float pty, int* x, int* y)
    {
        int zeroOffset = this.iImageZero + 10;
        float xPixels = ptx / this.fmmPerPixel;
        *x = (int)(this.fZoomScale * xPixels + (float)this.xDisplaySize * 0.5 + 0.5);
        *y = (int)(((double)(float)(xPixels / (float)System.Math.Tan((float)System.Math.Atan((double)ptx / (double)pty))) - (double)zeroOffset) * (double)this.fZoomScale + 0.5);
    }

    /// <summary>
    /// Converts a screen pixel to millimetres. xPos is the distance from the display centre, and
    /// yPos is y plus iImageZero + 10; both are divided by the zoom. pty is yPos in millimetres,
    /// and ptx is pty divided by tan(atan(yPos/xPos)), which equals xPos in millimetres. For
    /// example, zoom 1, fmmPerPixel 0.2, iImageZero 0, x 50 right of centre and y 90 give yPos 100,
    /// pty 20, tangent 2 and ptx 10.
    /// </summary>
    private unsafe void CalculatePoint(int x, int y, float* ptx, float* pty)
	{
		int zeroOffset = this.iImageZero + 10;
		float zoom = this.fZoomScale;
		float xPos;
		if (zoom == 1f)
		{
			xPos = (float)(x - this.xDisplaySize / 2) / zoom;
		}
		else
		{
			xPos = (float)(x - this.xDisplaySize / 2) / zoom;
		}
		float yPos = (float)(zeroOffset + y) / zoom;
		float angle = (float)(System.Math.Atan((double)yPos / (double)xPos));
		float depth = (float)((double)this.fmmPerPixel * (double)yPos);
		*pty = depth;
		double tangent = (double)(System.Math.Tan((double)angle));
		// A zero tangent occurs when yPos is 0, where depth is also 0. Taking depth in that case
		// avoids dividing by zero and gives ptx 0.
		if (tangent == 0.0)
		{
			*ptx = depth;
		}
		else
		{
           *ptx = (float)((double)depth / tangent);
		}
	}

	/// <summary>
	/// Fills point with the horizontal display centre and half the image height plus 10, and
	/// returns the same pointer.
	/// </summary>
	private unsafe tagPOINT* Get360ImageCenter(tagPOINT* point)
	{
		point->x = this.xDisplaySize / 2;
		point->y = this.iImageHeight / 2 + 10;
		return point;
	}

	/// <summary>
	/// Angle in degrees for each known vector count: 111 gives 52.4, 127 gives 60, and any other
	/// count gives 0. GetProbeWidth uses the same keys.
	/// </summary>
	private float GetProbeAngle()
	{
		int probeCurrentVectorsNumber = Module1.GetProbeCurrentVectorsNumber();
		if (probeCurrentVectorsNumber == 111)
		{
			return 52.4f;
		}
		if (probeCurrentVectorsNumber != 127)
		{
			return 0f;
		}
		return 60f;
	}

	private float GetProbeWidth()
	{
		int probeCurrentVectorsNumber = Module1.GetProbeCurrentVectorsNumber();
		if (probeCurrentVectorsNumber == 111)
		{
			return 33f;
		}
		if (probeCurrentVectorsNumber != 127)
		{
			return 0f;
		}
		return 39f;
	}

	/// <summary>
	/// Maps a screen point to a vector index on a fan image. The point's angle from the display
	/// centre is converted to degrees and counted in vector steps from the middle vector. With 127
	/// vectors, each step is 60/126 ≈ 0.476 degrees. A point at 80 degrees gives 63 − 21 = 42. A
	/// point directly below the centre makes the atan argument infinite, which gives 90 degrees and
	/// index 63, or 64 once mirrored when left orientation is off.
	/// </summary>
	private int GetAngleProbeIndex(float scale, Point pt)
	{
		int offset = (int)(scale * 62.25 / (double)this.fmmPerPixel + 0.5);
        int probeCurrentVectorsNumber = Module1.GetProbeCurrentVectorsNumber();
        float degreesPerVector = (float)((double)GetProbeAngle() / (double)(float)(probeCurrentVectorsNumber - 1));
        int centerX = this.xDisplaySize / 2;

        // In up orientation, pt.Y gains offset + 10 when it lies above yDisplaySize + 10.
        // Otherwise, a point with y above 6 is measured from the bottom as offset − pt.Y +
        // yDisplaySize + 10.
        if (this.bImgVerticalalUpOrientation)
		{
			int yOffset = 10 - pt.Y;
			if (this.yDisplaySize + yOffset > 0)
			{
				pt.Y = offset + pt.Y + 10;
			}
		}
		else if (pt.Y > 6)
		{
			int yOffset = offset - pt.Y;
			pt.Y = yOffset + this.yDisplaySize + 10;
		}

        double angle = System.Math.Atan((double)pt.Y / (centerX - pt.X));
        int result;
        if (angle >= 0.0)
        {
            result = probeCurrentVectorsNumber / 2 - (int)((90.0 - angle * 57.29577951308232) / degreesPerVector);
        }
        else
        {
            result = (int)((angle * 57.29577951308232 + 90.0) / degreesPerVector) + probeCurrentVectorsNumber / 2;
        }
        if (!this.bImgHorizontalLeftOrientation)
        {
            result = probeCurrentVectorsNumber - result;
        }
        return result;
    }
        
	/// <summary>
	/// Divides the point's distance from the left edge of the centred linear image by the pixels
	/// per vector. Points with y of 6 or less, or of yDisplaySize + 10 or more, are not measured
	/// and start from -1. For example, a 640-pixel display, a 400-pixel image and 128 vectors give
	/// a left edge of 120 and 3.15 pixels per vector, so x 320 gives index 63.
	/// </summary>
	private int GetLinearProbeIndex(Point pt)
	{
		int result = -1;
		int probeCurrentVectorsNumber = Module1.GetProbeCurrentVectorsNumber();
		int yOffset = 10 - pt.Y;
		if (this.yDisplaySize + yOffset > 0 && pt.Y > 6)
		{
			int linearProbeImageWidth = this.GetLinearProbeImageWidth();
			int imageLeft = (int)(((double)(this.xDisplaySize - linearProbeImageWidth) * 0.5) + 0.5);
			result = (int)(((double)(pt.X - imageLeft)) / (double)(float)((double)linearProbeImageWidth / (double)(probeCurrentVectorsNumber - 1)));
		}
		if (!this.bImgHorizontalLeftOrientation)
		{
			result = probeCurrentVectorsNumber - result;
		}
		return result;
	}

	/// <summary>
	/// Draws the M-mode line for a linear image at index steps from the image's left edge. It is
	/// mirrored across the display when left orientation is off and spans yDisplaySize pixels from
	/// y 10. The returned point2 is the end at y 10 + yDisplaySize in up orientation and the end at
	/// y 10 otherwise.
	/// </summary>
	private Point DrawMmodeVerticalVector(System.Drawing.Graphics graphics, int index)
	{
		Point point = default(Point);
		// Calculate the x coordinate
		int probeCurrentVectorsNumber = Module1.GetProbeCurrentVectorsNumber();
		int linearProbeImageWidth = this.GetLinearProbeImageWidth();
		point.X = (int)((float)(int)(((double)(this.xDisplaySize - linearProbeImageWidth) * 0.5) + 0.5) + (double)(float)((double)linearProbeImageWidth / (double)(probeCurrentVectorsNumber - 1)) * (double)(float)index);
		if (!this.bImgHorizontalLeftOrientation)
		{
			point.X = this.xDisplaySize - point.X;
		}

		// Draw line through y axis 
		Point point2 = default(Point);
		point2.X = point.X;
		if (this.bImgVerticalalUpOrientation)
		{
			point.Y = 10;
			point2.Y = point.Y + yDisplaySize;
		}
		else
		{
			point2.Y = 10;
			point.Y = point2.Y + yDisplaySize;
		}
		graphics.DrawLine(this.WhitePen, point, point2);

        GC.KeepAlive(this);

        return point2;
	}

	private Point DrawMmodeVerticalVector(int index) {
		return this.DrawMmodeVerticalVector(this.gOverlayGraphics, index);
	}

	/// <summary>
	/// Draws one fan vector as a radial segment. Depth comes from the file when the image or cine
	/// is loaded from file, and from the probe otherwise. The index becomes a signed count from the
	/// middle vector, with its sign set by orientation, and then an angle in radians. Both ends lie
	/// on a ray from (centre x, 10 − offset). The far radius is yDisplaySize + offset, and the near
	/// radius is shorter by the depth in pixels. For the middle vector, the angle is 0 and the far
	/// end lands at y 10 + yDisplaySize.
	/// </summary>
	private Point DrawMmodeAngularVector(System.Drawing.Graphics graphics, float scale, int index)
	{
		// Determine the imaging depth
		int depth = Module1.prbGetDepth();
		if (Module1.GetImageFromFile() || Module1.GetCineFromFile()) {
			depth = Module1.GetFileDepth();
		}

		int offset = (int)(scale * 62.25 / (double)this.fmmPerPixel + 0.5);
		int probeCurrentVectorsNumber = Module1.GetProbeCurrentVectorsNumber();
		float degreesPerVector = (float)((double)this.GetProbeAngle() / (double)(float)(probeCurrentVectorsNumber - 1));

		// Calculate the x coordinate relative to the display window
		int centerX = (int)((double)this.xDisplaySize * 0.5 + 0.5);

		// Determine index offsets
		if (this.bImgHorizontalLeftOrientation) {
			index = probeCurrentVectorsNumber / 2 - index;
		}
		else {
			index = -(probeCurrentVectorsNumber / 2) + index;
		}

		int nearRadius = this.yDisplaySize - (int)((double)depth / (double)this.fmmPerPixel + 0.5) + offset;
		int farRadius = this.yDisplaySize + offset;

		double angle = (double)index * (double)degreesPerVector * 3.141592653589793 / 180.0;
		double cosAngle = System.Math.Cos(angle);
		double nearY = (double)nearRadius * cosAngle;
		double farY = (double)farRadius * cosAngle;
		double centerXd = (double)centerX;
		double sinAngle = System.Math.Sin(angle);
		Point point = default(Point);
		point.X = (int)(centerXd - sinAngle * (double)nearRadius);
		Point point2 = default(Point);
		point2.X = (int)(centerXd - sinAngle * (double)farRadius);
		double baseY = (double)(10 - offset);
		point.Y = (int)(baseY + nearY);
		point2.Y = (int)(baseY + farY);
		// Without up orientation, each end's y becomes yDisplaySize + 10 + offset minus its ray
		// component. This flips the fan vertically, so for the middle vector the far end moves to
		// y 10.
		if (!this.bImgVerticalalUpOrientation)
		{
			double startY = (double)point.Y;
			double offsetd = (double)offset;
			point.Y = (int)((double)this.yDisplaySize + (offsetd - nearY) * 2.0 + startY);
			double endY = (double)point2.Y;
			point2.Y = (int)((double)this.yDisplaySize + (offsetd - farY) * 2.0 + endY);
		}
		graphics.DrawLine(this.WhitePen, point, point2);

        GC.KeepAlive(this);
        return point2;
	}

	private Point DrawMmodeAngularVector(float scale, int index)
	{
		return this.DrawMmodeAngularVector(this.gOverlayGraphics, scale, index);
	}

	/// <summary>
	/// Draws the 24-pixel button 40 percent of the image width left or right of centre. The left
	/// position moves a further 24 pixels so the icon's right edge sits there; for a 640 display
	/// and a 500 image, that is x 96 or x 520. The button goes near the top, or near the image
	/// bottom when the rotation is 180 or up is false. iImageWidth is clamped to the display width,
	/// and that change to the field lasts.
	/// </summary>
	private void Pushbutton(bool left, bool up)
	{
		// Declare local variables
		int buttonY = -15;
		int imageYOffset = 40;
		if (Module1.GetImageRotation() == 180 || !up)
		{
			buttonY = (int)((double)iImageHeight - 5.0);
			imageYOffset = -40;
		}
		int displayWidth = xDisplaySize;

		// Calculate X coordinate
		int buttonX = displayWidth / 2;
		if (iImageWidth > displayWidth)
		{
			iImageWidth = displayWidth;
		}
		if (left)
		{
			buttonX = (int)(buttonX - ((double)iImageWidth * 0.8 * 0.5 + 24.0));
		}
		else
		{
			buttonX = (int)(((double)iImageWidth * 0.8 * 0.5) + (double)buttonX);
		}

		// Draw button
		this.PushbuttonImgRect.Width = 44;
		this.PushbuttonImgRect.Height = 44;
		this.PushbuttonImgRect.X = buttonX + 12;
		this.PushbuttonImgRect.Y = buttonY + 12;
		gOverlayGraphics.DrawImage(this.imgPushButton, buttonX, imageYOffset + buttonY, 24, 24);

        GC.KeepAlive(this);
	}

	/// <summary>
	/// Places the logo at its natural size, at x 100 or flush with the display's right edge, with
	/// its top 5 pixels above iImageHeight. The rectangle is kept for later use.
	/// </summary>
	private void MIDERENLogo(bool left)
	{
		this.MIDERENLogoImgRect.Width = this.imgMIDERENLogo.Width;
		this.MIDERENLogoImgRect.Height = this.imgMIDERENLogo.Height;
		if (left)
		{
			this.MIDERENLogoImgRect.X = 100;
		}
		else
		{
			this.MIDERENLogoImgRect.X = this.xDisplaySize - this.MIDERENLogoImgRect.Width;
		}
		this.MIDERENLogoImgRect.Y = (int)((double)this.iImageHeight - 5.0);

        gOverlayGraphics.DrawImage(this.imgMIDERENLogo, this.MIDERENLogoImgRect);
        
        GC.KeepAlive(this);
    }

	/// <summary>
	/// Looks up three periods for a measured value in a table of vect_size entries of four doubles,
	/// sorted ascending by their first value. A value outside the table leaves all three at 0, and
	/// the last key is matched exactly. Otherwise, the range [entry, next) that holds the value is
	/// found and the nearer end is taken, with ties going to the lower. With keys 10 and 20, values
	/// 14 and 15 give the first entry's periods and 16 gives the second's.
	/// </summary>
	private unsafe tagPERIOD* CalculationsLUT(tagPERIOD* period, float measuredValue, Calibration.RangeEntry* vect, int vect_size)
	{
		// Set the periods to a dummy value
		period->period1 = 0;
		period->period2 = 0;
		period->period3 = 0;

		// Each table entry holds four doubles: the measured value followed by three periods
		double* table = (double*)vect;
		if (measuredValue < table[0])
		{
			return period;
		}

		double* last = table + vect_size * 4 - 4;
		if (measuredValue > last[0])
		{
			return period;
		}

		if (measuredValue == last[0])
		{
			period->period1 = (int)last[1];
			period->period2 = (int)last[2];
			period->period3 = (int)last[3];
			return period;
		}

		// Find the range holding the measured value and take the closer entry
		for (int i = 0; i < vect_size; i++)
		{
			double* entry = table + i * 4;
			double lower = entry[0];
			// In the final iteration the first test fails, because values at or past the last key
			// already returned above. The short-circuit therefore never reads past the end of the
			// table.
			if (measuredValue >= lower && measuredValue < entry[4])
			{
				if (measuredValue - lower <= entry[4] - measuredValue)
				{
					period->period1 = (int)entry[1];
					period->period2 = (int)entry[2];
					period->period3 = (int)entry[3];
					return period;
				}

				period->period1 = (int)entry[5];
				period->period2 = (int)entry[6];
				period->period3 = (int)entry[7];
				return period;
			}
		}

		return period;
	}

	/// <summary>
	/// Resources are released only when disposing is true; the false path releases nothing.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			this.ReleaseResources();
		}
	}

	/// <summary>
	/// Releases the resources and tells the GC that no finalizer call is needed for this instance.
	/// </summary>
	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);

        GC.KeepAlive(this);
    }

    #endregion
}
