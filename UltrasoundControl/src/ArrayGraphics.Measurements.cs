/*
 * Draws the measurement overlay and turns the marks into numbers. Distance and circle tools can
 * draw a preview with display false. A finished distance, circle, outline, angle, pointer or typed
 * annotation becomes a MeasurementEntity in lEntities. RedrawEntities replays that list in order,
 * and RemoveEntities undoes its last entry while rolling back the matching per-type counter.
 * Finished distances also go into fDistanceMeasurement and the description list.
 * ProcessCalculations counts these until a calculation has all its inputs, then records the result
 * in sMeasurementResult, the INI file and a saved image. Almost all drawing uses the shared
 * gOverlayGraphics, which SaveCalculationsImage points at a bitmap copy for a while.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

using UtilsLibrary;

// The set-up, the measurement entities (distance, circle, freehand, 5-point, angle, pointer, annotation), their
// removal and redrawing, and the calculations of USImageGraphics: the members that the Module1 wrappers call.
// Lengths are in mm (screen pixels times fmmPerPixel over the zoom scale), areas in mm², angles in degrees.
internal partial class USImageGraphics
{
	// One finished measurement on the overlay: its tool, its points and its values
	private class MeasurementEntity
	{
		/// <summary>
		/// Chooses how DrawEntity draws the points and how RemoveEntities rolls back the counters.
		/// </summary>
		public tagMEASUREMENT Type;
		/// <summary>
		/// Distance and circle: two ends (of the line or of a diameter). Angle: arm end, vertex,
		/// arm end. Pointer: tip then end. Annotation: its text position. Outlines: the stored
		/// points in click order.
		/// </summary>
		public Point[] Points;
		/// <summary>
		/// Distance in mm, area in mm² or angle in degrees, depending on Type; pointers and
		/// annotations keep 0.
		/// </summary>
		public float Value1;
		/// <summary>
		/// Circumference or outline perimeter in mm for the area tools; 0 for the others.
		/// </summary>
		public float Value2;
		/// <summary>
		/// The distance's number label or the annotation text; null for the other types.
		/// </summary>
		public string Text;
	}

	/// <summary>
	/// Kept in creation order, which is also drawing order; undo always takes the last element.
	/// </summary>
	private List<MeasurementEntity> lEntities;
	private List<Point> lDataPoints;            // points of the freehand / 5-point outline being drawn
	private Point ptDescriptionLocation;        // upper left corner of the distance description field
	private IntPtr pAnnotations;                // native copy of the annotation handed out by GetAnnotations

	#region Set-up

	/// <summary>
	/// Needs to run before any drawing, because the pens and brushes used by every drawing member
	/// are created here. Sizes and offsets are taken again on every call.
	/// </summary>
	public void InitializeDisplayOverlay(Graphics gGraphics, tagDISPLAYSIZE dsViewSize, tagDISPLAYSIZE dsImageSize, int iImgXOffset, int iImgYOffset)
	{
		this.gOverlayGraphics = gGraphics;
		this.xDisplaySize = dsViewSize.iWidth;
		this.yDisplaySize = dsViewSize.iHeight;
		this.iImageWidth = dsImageSize.iWidth;
		this.iImageHeight = dsImageSize.iHeight;
		this.iImgXOffset = iImgXOffset;
		this.iImgYOffset = iImgYOffset;
		// The image is drawn 10 pixels below the top (see the cross hairs and biopsy guide), so
		// this line lies 10 pixels under the image's bottom edge.
		this.yHORIS_LINE = this.iImageHeight + 10;

		// COLORREF values (0x00BBGGRR); "transparent" is CLR_NONE
		this.crColorTransparent = 0xFFFFFFFFu;
		this.crColorBlack = (uint)ColorTranslator.ToWin32(Color.Black);
		this.crColorWhite = (uint)ColorTranslator.ToWin32(Color.White);
		this.crColorGray = (uint)ColorTranslator.ToWin32(Color.Gray);
		this.crColorRed = (uint)ColorTranslator.ToWin32(Color.Red);
		this.crColorGreen = (uint)ColorTranslator.ToWin32(Color.Green);
		this.crColorBlue = (uint)ColorTranslator.ToWin32(Color.Blue);
		this.crColorYellow = (uint)ColorTranslator.ToWin32(Color.Yellow);
		this.crColorLightBlue = (uint)ColorTranslator.ToWin32(Color.LightBlue);

		// made once: the overlay is laid out again at every view change (M-mode)
		if (this.WhitePen == null)
		{
			this.TransparentPen = new Pen(Color.Transparent);
			this.WhitePen = new Pen(Color.White);
			this.BlackPen = new Pen(Color.Black);
			this.YellowPen = new Pen(Color.Yellow);
			this.RedPen = new Pen(Color.Red);
			this.GreenPen = new Pen(Color.Green);
			this.BluePen = new Pen(Color.Blue);
			this.fontTransparentBrush = new SolidBrush(Color.Transparent);
			this.fontWhiteBrush = new SolidBrush(Color.White);
			this.fontBlackBrush = new SolidBrush(Color.Black);
			this.fontYellowBrush = new SolidBrush(Color.Yellow);
			this.fontRedBrush = new SolidBrush(Color.Red);
			this.GreenBrush = new SolidBrush(Color.Green);

			// The button, logo and cursor pictures were resources that are not in the repository: blank placeholders
			this.imgPushButton = new Bitmap(24, 24);
			this.imgMIDERENLogo = new Bitmap(64, 24);
			this.imgCursor = new Bitmap(16, 16);
		}

		GC.KeepAlive(this);
	}

	/// <summary>
	/// DrawText, Cursor and the probe labels all use these fonts, so this must run before them. A
	/// measurement font size set earlier (above 0) is kept; otherwise 12 is used.
	/// </summary>
	public void SetFonts()
	{
		this.iViewFontSize = 10;
		if (this.iSetMeasurementsFontSize <= 0)
		{
			this.iSetMeasurementsFontSize = 12;
		}
		this.viewFont = new Font("Arial", this.iViewFontSize);
		this.messageFont = new Font("Arial", this.iViewFontSize + 2, FontStyle.Bold);
		this.measurementsFont = new Font("Arial", this.iSetMeasurementsFontSize);
		// The probe info lines are stacked one view-font height apart: frequency at 10 + iOffsetY,
		// depth at 10 + 2 × iOffsetY.
		this.iOffsetY = this.viewFont.Height;
		this.iFontSize = this.measurementsFont.Height;

		GC.KeepAlive(this);
	}

	/// <summary>
	/// Creates the lists that every entity member reads, so calling those members before this one
	/// fails on null lists.
	/// </summary>
	public void InitializeMeasurements()
	{
		this.fDistanceMeasurement = new List<float>();
		this.sMeasurementResult = new List<string>();
		this.sDistanceDescription = new List<string>();
		this.lEntities = new List<MeasurementEntity>();
		this.lDataPoints = new List<Point>();
		this.sAnnotation = string.Empty;
		this.sStatusMessage = string.Empty;
		this.sOldStatusMessage = string.Empty;
		this.fZoomScale = 1f;
		this.iMeasurementsPrecision = 1;
		// CalculateOB adds one font height before each result. With a font height of 18, the first
		// result is drawn at y 63 and the second at y 81.
		this.yMeasBase = 45;
		this.bDisplayDistanceDescription = true;
		// The distance description field starts at 70% of the view width. On an 800-pixel view
		// that is x 560, y 45.
		this.ptDescriptionLocation = new Point((int)(this.xDisplaySize * 0.7), 45);
		this.bVariablesInitialized = true;
	}

	#endregion

	#region Conversions and small drawings

	public Point POINTToPoint(tagPOINT pt)
	{
		return new Point(pt.x, pt.y);
	}

	/// <summary>
	/// Pixel length scaled to mm and divided by the zoom. Example: (0,0) to (30,40) is 50 px; with
	/// 0.2 mm/px and zoom 2, 50 × 0.2 / 2 = 5 mm.
	/// </summary>
	public float CalculateDistance(tagPOINT pt1, tagPOINT pt2)
	{
		double dx = pt2.x - pt1.x;
		double dy = pt2.y - pt1.y;
		return (float)(Math.Sqrt(dx * dx + dy * dy) * this.fmmPerPixel / this.fZoomScale);
	}

	// Area (mm²) and perimeter (mm) of a closed outline
	private void OutlineAreaAndLength(PointF[] pts, out float area, out float length)
	{
		// Shoelace formula. The index (i + 1) % Length joins the last point back to the first, and
		// Math.Abs makes the result the same for either winding direction. Example: the 10×10 px
		// square (0,0),(10,0),(10,10),(0,10) gives sum 200, so 100 px². At 0.5 mm/px that is 25
		// mm², and the 40 px perimeter is 20 mm.
		double sum = 0.0, perimeter = 0.0;
		for (int i = 0; i < pts.Length; i++)
		{
			PointF a = pts[i];
			PointF b = pts[(i + 1) % pts.Length];
			sum += (double)a.X * b.Y - (double)b.X * a.Y;
			perimeter += Math.Sqrt((double)(b.X - a.X) * (b.X - a.X) + (double)(b.Y - a.Y) * (b.Y - a.Y));
		}
		double mm = this.fmmPerPixel / this.fZoomScale;
		area = (float)(Math.Abs(sum) * 0.5 * mm * mm);
		length = (float)(perimeter * mm);
	}

	private void DrawText(Graphics graphics, string text, Point pt)
	{
		graphics.DrawString(text, this.measurementsFont, this.fontYellowBrush, (PointF)pt);
	}

	/// <summary>
	/// A 9-pixel plus sign centred on pt. The temporary pen is disposed here; the shared pens are
	/// not touched.
	/// </summary>
	public void CrossPoint(Graphics graphics, tagPOINT pt, uint color)
	{
		using (Pen pen = new Pen(this.COLORREFToColor(color)))
		{
			graphics.DrawLine(pen, pt.x - 4, pt.y, pt.x + 4, pt.y);
			graphics.DrawLine(pen, pt.x, pt.y - 4, pt.x, pt.y + 4);
		}
		GC.KeepAlive(this);
	}

	public void DrawCrossHairs(Graphics graphics)
	{
		// Cross hairs through the centre of the image
		int x = this.xDisplaySize / 2;
		int y = this.iImageHeight / 2 + 10;
		// WhitePen is shared, so its dash style is put back to Solid afterwards; otherwise later
		// white lines would be dotted.
		this.WhitePen.DashStyle = DashStyle.Dot;
		graphics.DrawLine(this.WhitePen, x, 10, x, this.iImageHeight + 10);
		graphics.DrawLine(this.WhitePen, 0, y, this.xDisplaySize, y);
		this.WhitePen.DashStyle = DashStyle.Solid;
		GC.KeepAlive(this);
	}

	public void Cursor(tagPOINT pt, bool on)
	{
		// The annotation text cursor: the annotation is written at pt, the cursor follows its text
		this.ptAnnotationPoint = this.POINTToPoint(pt);
		// The bar is drawn just after the typed text. A white pen shows the cursor; a black pen
		// draws over it in black.
		SizeF size = this.gOverlayGraphics.MeasureString(this.sAnnotation, this.measurementsFont);
		int x = pt.x + (int)size.Width;
		this.gOverlayGraphics.DrawLine(on ? this.WhitePen : this.BlackPen, x, pt.y, x, pt.y + this.iFontSize);
		GC.KeepAlive(this);
	}

	public void StreamCursor()
	{
		// Streaming indicator in the upper right corner of the image
		this.gOverlayGraphics.DrawImage(this.imgCursor, this.xDisplaySize - this.imgCursor.Width - 10, 10);
		GC.KeepAlive(this);
	}

	public void SetPushbutton(bool left, bool up)
	{
		this.Pushbutton(left, up);
		if (Module1.GetCustomer() == tagCUSTOMERTYPE.kMIDEREN)
		{
			this.MIDERENLogo(!left);
		}
	}

	public void DisplayProbeDepth(int depth)
	{
		// Depth comes in tenths of a centimetre, and the format right-aligns it in three places
		// with one decimal. Example: 150 gives "15.0 cm".
		string str = string.Format("{0, 3:N1} cm", depth / 10.0);
		this.gOverlayGraphics.DrawString(str, this.viewFont, this.fontWhiteBrush, new PointF(10f, 10 + 2 * this.iOffsetY));
		GC.KeepAlive(this);
	}

	public void DisplayProbeFrequency(float freq)
	{
		string str = string.Format("{0, 3:N1} MHz", freq);
		this.gOverlayGraphics.DrawString(str, this.viewFont, this.fontWhiteBrush, new PointF(10f, 10 + this.iOffsetY));
		GC.KeepAlive(this);
	}

	public void ProbeParamsInfo(Graphics graphics, int xOff, int yOff)
	{
		string depth = string.Format("Depth: {0, 3:N1} cm", Module1.prbGetDepth() / 10.0);
		// The frequency is looked up from the probe's current frequency index, not from a stored
		// MHz value.
		string freq = string.Format("Freq: {0, 3:N1} MHz", Module1.GetProbeFrequency(Module1.GetProbeFrequencyIndex()));
		graphics.DrawString(depth, this.viewFont, this.fontWhiteBrush, new PointF(xOff, yOff));
		graphics.DrawString(freq, this.viewFont, this.fontWhiteBrush, new PointF(xOff, yOff + this.iOffsetY));
		GC.KeepAlive(this);
	}

	public void DrawBiopsyGuide(bool set)
	{
		// Dashed guide line from the centre of the probe face, 20 degrees off the centre line
		using (Pen pen = new Pen(set ? Color.Green : Color.Transparent))
		{
			pen.DashStyle = DashStyle.Dash;
			int x = this.xDisplaySize / 2;
			// The horizontal run over the image height at 20 degrees, rounded. Example: height 400
			// gives 400 × tan 20° ≈ 145.6, plus 0.5, truncated to 146. The line then ends at (x +
			// 146, 410).
			int dx = (int)(this.iImageHeight * Math.Tan(20.0 * Math.PI / 180.0) + 0.5);
			this.gOverlayGraphics.DrawLine(pen, x, 10, x + dx, this.iImageHeight + 10);
		}
		GC.KeepAlive(this);
	}

	#endregion

	#region M-mode vector

	// A scale (apex offset factor) of 0 means a linear probe: vertical vectors
	public Point DrawMmodeVector(Graphics graphics, float scale, int index)
	{
		// Only a positive scale takes the angular path; 0 and negative values both give vertical
		// vectors.
		if (scale > 0f)
		{
			return this.DrawMmodeAngularVector(graphics, scale, index);
		}
		return this.DrawMmodeVerticalVector(graphics, index);
	}

	public int GetVectorIndex(float scale, Point pt)
	{
		if (scale > 0f)
		{
			return this.GetAngleProbeIndex(scale, pt);
		}
		return this.GetLinearProbeIndex(pt);
	}

	#endregion

	#region Distances

	public bool DrawDistanceEntity(Graphics graphics, tagPOINT pt1, tagPOINT pt2, bool display)
	{
		// Equal ends would give a zero-length line, so nothing is drawn and false is returned.
		if (pt1.x == pt2.x && pt1.y == pt2.y)
		{
			return false;
		}
		graphics.DrawLine(this.YellowPen, this.POINTToPoint(pt1), this.POINTToPoint(pt2));
		this.CrossPoint(graphics, pt1, this.crColorYellow);
		this.CrossPoint(graphics, pt2, this.crColorYellow);
		// With display false only the line and crosses are drawn, and no state changes, so a
		// preview can be drawn again on every move.
		if (display)
		{
			// a finished distance: it is kept, numbered and listed in the description field
			float distance = this.CalculateDistance(pt1, pt2);
			this.fDistanceMeasurement.Add(distance);
			// The number is the list count after adding. A third distance of 12.34 mm gets "D3:
			// 12.3 mm" and the label "3", drawn 6 px right of the second end.
			this.sDistanceDescription.Add(string.Format("D{0}: {1:F1} mm", this.fDistanceMeasurement.Count, distance));
			// Kept for GetDistanceLastPoints; they always hold the ends of the last distance
			// finished here.
			this.ptLastPoint1 = this.POINTToPoint(pt1);
			this.ptLastPoint2 = this.POINTToPoint(pt2);
			this.iLineIdx++;
			this.AddEntity(tagMEASUREMENT.kDistance, new Point[] { this.ptLastPoint1, this.ptLastPoint2 }, distance, 0f, this.fDistanceMeasurement.Count.ToString());
			this.DrawText(graphics, this.fDistanceMeasurement.Count.ToString(), new Point(pt2.x + 6, pt2.y));
		}
		GC.KeepAlive(this);
		return true;
	}

	// The line being drawn, with its length next to the moving end
	public bool DisplayDistanceEntity(Graphics graphics, tagPOINT pt1, tagPOINT pt2)
	{
		// Draws the preview, then writes the live length where a finished distance would put its
		// number.
		bool drawn = this.DrawDistanceEntity(graphics, pt1, pt2, false);
		if (drawn)
		{
			this.DrawText(graphics, string.Format("{0:F1} mm", this.CalculateDistance(pt1, pt2)), new Point(pt2.x + 6, pt2.y));
		}
		return drawn;
	}

	public void DrawDistanceDescription(Graphics graphics, tagPOINT pt)
	{
		int y = pt.y;
		for (int i = 0; i < this.sDistanceDescription.Count; i++)
		{
			this.DrawText(graphics, this.sDistanceDescription[i], new Point(pt.x, y));
			y += this.iFontSize;
		}
		GC.KeepAlive(this);
	}

	public bool CheckDistanceDescriptionField(tagPOINT pt)
	{
		// The field is 150 px wide and one font height tall per description line, with at least
		// one line. With 3 lines at height 18 it is 150×54 from ptDescriptionLocation. With no
		// descriptions the result is always false.
		Rectangle field = new Rectangle(this.ptDescriptionLocation, new Size(150, Math.Max(1, this.sDistanceDescription.Count) * this.iFontSize));
		return this.sDistanceDescription.Count > 0 && field.Contains(pt.x, pt.y);
	}

	public void UpdateDistanceDescriptionLocation(tagPOINT pt)
	{
		this.ptDescriptionLocation = this.POINTToPoint(pt);
	}

	public unsafe void GetDistanceLastPoints(tagPOINT* pt1, tagPOINT* pt2)
	{
		*pt1 = Module1.PointToPOINT(this.ptLastPoint1);
		*pt2 = Module1.PointToPOINT(this.ptLastPoint2);
	}

	#endregion

	#region Areas: circle, freehand and 5-point outlines

	// pt1 and pt2 are the ends of a diameter
	public unsafe tagAERIALDATA* DrawCircle(tagAERIALDATA* c, Graphics graphics, tagPOINT pt1, tagPOINT pt2)
	{
		// The drawing uses pixel radius around the midpoint. The area and circumference below use
		// the mm radius from CalculateDistance, so zoom and pixel size apply only to the numbers.
		float cx = (pt1.x + pt2.x) * 0.5f;
		float cy = (pt1.y + pt2.y) * 0.5f;
		double dx = pt2.x - pt1.x;
		double dy = pt2.y - pt1.y;
		float r = (float)(Math.Sqrt(dx * dx + dy * dy) * 0.5);
		graphics.DrawEllipse(this.YellowPen, cx - r, cy - r, 2f * r, 2f * r);
		double radius = this.CalculateDistance(pt1, pt2) * 0.5;
		// A 20 mm diameter gives radius 10 mm, area π × 100 ≈ 314.16 mm² (shown as "A: 3.14 cm²")
		// and circumference ≈ 62.8 mm.
		c->fArea = (float)(Math.PI * radius * radius);
		c->fCircumference = (float)(2.0 * Math.PI * radius);
		GC.KeepAlive(this);
		return c;
	}

	public unsafe bool DrawCircleEntity(Graphics graphics, tagPOINT pt1, tagPOINT pt2, bool display)
	{
		if (pt1.x == pt2.x && pt1.y == pt2.y)
		{
			return false;
		}
		// The results go into a local struct. A preview (display false) therefore leaves no trace
		// beyond the drawing.
		tagAERIALDATA data = default(tagAERIALDATA);
		this.DrawCircle(&data, graphics, pt1, pt2);
		if (display)
		{
			this.iAreaIdx++;
			this.iAerialDataIndex++;
			this.AddEntity(tagMEASUREMENT.kCircle, new Point[] { this.POINTToPoint(pt1), this.POINTToPoint(pt2) }, data.fArea, data.fCircumference, null);
			this.AnnotateAerial(graphics, pt2, data.fArea, data.fCircumference);
		}
		return true;
	}

	public void StoreDataPoint(tagPOINT pt)
	{
		this.lDataPoints.Add(this.POINTToPoint(pt));
		this.iTotalDataPtsIdx++;
		this.iDataPtsPerEntityIdx++;
	}

	// A segment of the outline being drawn; with 'draw' set it is the closing segment: the outline of the stored
	// points becomes an area entity (freehand, or a closed curve for the 5-point tool)
	public void DrawFreehandAreaLine(tagPOINT pt1, tagPOINT pt2, bool draw)
	{
		this.gOverlayGraphics.DrawLine(this.YellowPen, this.POINTToPoint(pt1), this.POINTToPoint(pt2));
		// An area needs at least three points. With fewer points, only the segment is drawn and
		// the stored points stay as they are.
		if (draw && this.lDataPoints.Count > 2)
		{
			Point[] pts = this.lDataPoints.ToArray();
			tagMEASUREMENT type = this.MeasurementType == tagMEASUREMENT.k5Point ? tagMEASUREMENT.k5Point : tagMEASUREMENT.kFreeHand;
			float area, length;
			// the area and length of the outline drawn: the polygon, or the closed curve of the 5-point tool
			using (GraphicsPath outline = new GraphicsPath())
			{
				// The 5-point curve is flattened into short line segments so the shoelace sum in
				// OutlineAreaAndLength can measure it. The entity still keeps the clicked points,
				// and DrawEntity redraws the curve from them.
				if (type == tagMEASUREMENT.k5Point)
				{
					outline.AddClosedCurve(pts);
					outline.Flatten();
				}
				else
				{
					outline.AddPolygon(pts);
				}
				this.OutlineAreaAndLength(outline.PathPoints, out area, out length);
			}
			this.AddEntity(type, pts, area, length, null);
			// The stored points now belong to the entity, so the list is emptied for the next
			// outline.
			this.lDataPoints.Clear();
			this.iDataPtsPerEntityIdx = 0;
			this.iAreaIdx++;
			this.iAerialDataIndex++;
			this.bDrawLineAndArea = true;
			this.DrawEntity(this.gOverlayGraphics, this.lEntities[this.lEntities.Count - 1]);
		}
		GC.KeepAlive(this);
	}

	private void AnnotateAerial(Graphics graphics, tagPOINT pt, float fArea, float fCircumf)
	{
		// The area is kept in mm² and shown in cm²: 100 mm² is 1 cm², so 314.16 shows as "3.14
		// cm²".
		this.DrawText(graphics, string.Format("A: {0:F2} cm²", fArea / 100f), new Point(pt.x + 8, pt.y));
		this.DrawText(graphics, string.Format("C: {0:F1} mm", fCircumf), new Point(pt.x + 8, pt.y + this.iFontSize));
	}

	public void AnnotateAerialArea(tagPOINT pt, float fArea)
	{
		this.DrawText(this.gOverlayGraphics, string.Format("A: {0:F2} cm²", fArea / 100f), new Point(pt.x + 8, pt.y));
	}

	public void AnnotateAerialCircumference(tagPOINT pt, float fCircumf)
	{
		this.DrawText(this.gOverlayGraphics, string.Format("C: {0:F1} mm", fCircumf), new Point(pt.x + 8, pt.y));
	}

	public void AnnotateAerialAreaAndCircumference(tagPOINT pt, tagAERIALDATA data)
	{
		this.AnnotateAerial(this.gOverlayGraphics, pt, data.fArea, data.fCircumference);
	}

	public int GetNoOfAerialMeasurements()
	{
		// All three area tools count here, so a freehand or 5-point outline also satisfies the
		// circumference calculations.
		return this.lEntities.FindAll(e => e.Type == tagMEASUREMENT.kCircle || e.Type == tagMEASUREMENT.kFreeHand || e.Type == tagMEASUREMENT.k5Point).Count;
	}

	public int GetNoOfMeasurementEntities()
	{
		return this.lEntities.Count;
	}

	#endregion

	#region Angles

	// The angle at pt2 between the arms to pt1 and pt3
	public bool DrawAngleEntity(Graphics graphics, tagPOINT pt1, tagPOINT pt2, tagPOINT pt3)
	{
		// Each arm's direction is taken from the vertex pt2. The absolute difference above 180 is
		// folded back, so the result is the inner angle in 0..180. Example: arms at 170° and −170°
		// differ by 340°, which becomes 20°.
		double a1 = Math.Atan2(pt1.y - pt2.y, pt1.x - pt2.x);
		double a2 = Math.Atan2(pt3.y - pt2.y, pt3.x - pt2.x);
		double degrees = Math.Abs(a1 - a2) * 180.0 / Math.PI;
		if (degrees > 180.0)
		{
			degrees = 360.0 - degrees;
		}
		this.iAngleIdx++;
		this.AddEntity(tagMEASUREMENT.kAngle, new Point[] { this.POINTToPoint(pt1), this.POINTToPoint(pt2), this.POINTToPoint(pt3) }, (float)degrees, 0f, null);
		this.DrawEntity(graphics, this.lEntities[this.lEntities.Count - 1]);
		return true;
	}

	// The angle (0..360) between the rays from the centre of a 360-degree image to pt1 and to pt2
	public unsafe bool DrawAngleFromCenterEntity(Graphics graphics, tagPOINT pt1, tagPOINT pt2)
	{
		tagPOINT center = default(tagPOINT);
		this.Get360ImageCenter(&center);
		double a1 = Math.Atan2(pt1.y - center.y, pt1.x - center.x);
		double a2 = Math.Atan2(pt2.y - center.y, pt2.x - center.x);
		// Measured from the ray to pt1 towards the ray to pt2, with negatives wrapped into 0..360.
		// Screen y grows downwards, so a ray to the right (0°) and a ray straight down (90°) give
		// 90.
		double degrees = (a2 - a1) * 180.0 / Math.PI;
		if (degrees < 0.0)
		{
			degrees += 360.0;
		}
		this.iAngleIdx++;
		this.AddEntity(tagMEASUREMENT.kAngle360, new Point[] { this.POINTToPoint(pt1), this.POINTToPoint(center), this.POINTToPoint(pt2) }, (float)degrees, 0f, null);
		this.DrawEntity(graphics, this.lEntities[this.lEntities.Count - 1]);
		return true;
	}

	#endregion

	#region Pointers

	// A new arrow pointer with its tip at pt; its end can then be moved (UpdatePointerEndLocation)
	public void Pointer(tagPOINT pt)
	{
		Point tip = this.POINTToPoint(pt);
		// A new pointer's end sits 40 px right and 40 px down from the tip, about 56.6 px away.
		Point end = new Point(tip.X + 40, tip.Y + 40);
		this.iPointerIdx++;
		this.AddEntity(tagMEASUREMENT.kPointer, new Point[] { tip, end }, 0f, 0f, null);
		this.DrawEntity(this.gOverlayGraphics, this.lEntities[this.lEntities.Count - 1]);
	}

	private void DrawPointer(Graphics graphics, Point tip, Point end)
	{
		// Direction from tip to end in radians; the Pointer overload draws the arrow from it.
		float angle = (float)Math.Atan2(end.Y - tip.Y, end.X - tip.X);
		this.Pointer(graphics, tip, end, angle);
	}

	private MeasurementEntity LastPointer()
	{
		// Pointer members act on the most recent pointer only, and none when there is none.
		return this.lEntities.FindLast(e => e.Type == tagMEASUREMENT.kPointer);
	}

	public bool CheckPointerEndLocation(tagPOINT pt)
	{
		MeasurementEntity pointer = this.LastPointer();
		// A hit is within 8 px of the end on each axis, which makes a 17×17 px square around it.
		return pointer != null && Math.Abs(pointer.Points[1].X - pt.x) <= 8 && Math.Abs(pointer.Points[1].Y - pt.y) <= 8;
	}

	public void UpdatePointerEndLocation(tagPOINT pt)
	{
		MeasurementEntity pointer = this.LastPointer();
		if (pointer != null)
		{
			pointer.Points[1] = this.POINTToPoint(pt);
		}
	}

	// Draws a trial pointer from pt1 (tip) to pt2 and gives back its tip
	public unsafe tagPOINT* TestPointer(tagPOINT* c, Graphics graphics, tagPOINT pt1, tagPOINT pt2)
	{
		// Only draws; no entity is added, so the trial leaves nothing in lEntities.
		this.DrawPointer(graphics, this.POINTToPoint(pt1), this.POINTToPoint(pt2));
		*c = pt1;
		return c;
	}

	// Turns the pointer with its tip at pt1 towards pt2, keeping its length; gives back the new end
	public unsafe void RotatingPointer(tagPOINT* b, Graphics graphics, tagPOINT pt1, tagPOINT pt2, bool rotating)
	{
		MeasurementEntity pointer = this.LastPointer();
		Point tip = this.POINTToPoint(pt1);
		Point end = this.POINTToPoint(pt2);
		if (rotating && pointer != null)
		{
			// The length of the last pointer is kept while the direction follows pt2. For the
			// default 56.57 px pointer turned to 0°, the new end is tip + (57, 0) after the +0.5
			// rounding.
			double length = Math.Sqrt(Math.Pow(pointer.Points[1].X - pointer.Points[0].X, 2) + Math.Pow(pointer.Points[1].Y - pointer.Points[0].Y, 2));
			double angle = Math.Atan2(pt2.y - pt1.y, pt2.x - pt1.x);
			end = new Point(tip.X + (int)(Math.Cos(angle) * length + 0.5), tip.Y + (int)(Math.Sin(angle) * length + 0.5));
		}
		this.DrawPointer(graphics, tip, end);
		*b = Module1.PointToPOINT(end);
	}

	#endregion

	#region Annotations

	public void DisplayAnnotation()
	{
		this.DrawText(this.gOverlayGraphics, this.sAnnotation, this.ptAnnotationPoint);
		this.Cursor(Module1.PointToPOINT(this.ptAnnotationPoint), this.bInAnnotation);
	}

	public void EnterAnnotation()
	{
		// Empty text is not stored, but the annotation still counts as entered and the text buffer
		// is reset.
		if (this.sAnnotation.Length > 0)
		{
			this.iAnnotationIdx++;
			this.AddEntity(tagMEASUREMENT.kAnnotation, new Point[] { this.ptAnnotationPoint }, 0f, 0f, this.sAnnotation);
		}
		this.sAnnotation = string.Empty;
		this.bEnteredAnnotation = true;
	}

	public void BackspacingAnnotation()
	{
		if (this.sAnnotation.Length > 0)
		{
			this.sAnnotation = this.sAnnotation.Substring(0, this.sAnnotation.Length - 1);
		}
	}

	// All entered annotations, one per line
	public void WriteAnnotationsToString()
	{
		// Replaces the text being typed with every stored annotation, in entry order.
		List<string> texts = this.lEntities.FindAll(e => e.Type == tagMEASUREMENT.kAnnotation).ConvertAll(e => e.Text);
		this.sAnnotation = string.Join("\n", texts);
	}

	public unsafe void SetAnnotations(char* str)
	{
		// Reads characters up to the first null character.
		this.sAnnotation = new string(str);
	}

	public unsafe char* GetAnnotations()
	{
		// The previous copy is freed before a new one is made. A returned pointer therefore stays
		// valid only until the next GetAnnotations call.
		if (this.pAnnotations != IntPtr.Zero)
		{
			Marshal.FreeHGlobal(this.pAnnotations);
		}
		// A null-terminated UTF-16 copy on the unmanaged heap, which matches the char* return.
		this.pAnnotations = Marshal.StringToHGlobalUni(this.sAnnotation);
		return (char*)this.pAnnotations.ToPointer();
	}

	#endregion

	#region Entities: keep, draw, remove

	private void AddEntity(tagMEASUREMENT type, Point[] points, float value1, float value2, string text)
	{
		MeasurementEntity entity = new MeasurementEntity();
		entity.Type = type;
		entity.Points = points;
		entity.Value1 = value1;
		entity.Value2 = value2;
		entity.Text = text;
		this.lEntities.Add(entity);
		// iEntityIdx always equals the list count, and fEntityData holds the newest entity's main
		// value.
		this.iEntityIdx = this.lEntities.Count;
		this.fEntityData = value1;
	}

	private void DrawEntity(Graphics graphics, MeasurementEntity e)
	{
		Point[] p = e.Points;
		switch (e.Type)
		{
		case tagMEASUREMENT.kDistance:
			graphics.DrawLine(this.YellowPen, p[0], p[1]);
			this.CrossPoint(graphics, Module1.PointToPOINT(p[0]), this.crColorYellow);
			this.CrossPoint(graphics, Module1.PointToPOINT(p[1]), this.crColorYellow);
			this.DrawText(graphics, e.Text, new Point(p[1].X + 6, p[1].Y));
			break;
		case tagMEASUREMENT.kCircle:
		{
			float r = (float)(Math.Sqrt(Math.Pow(p[1].X - p[0].X, 2) + Math.Pow(p[1].Y - p[0].Y, 2)) * 0.5);
			graphics.DrawEllipse(this.YellowPen, (p[0].X + p[1].X) * 0.5f - r, (p[0].Y + p[1].Y) * 0.5f - r, 2f * r, 2f * r);
			this.AnnotateAerial(graphics, Module1.PointToPOINT(p[1]), e.Value1, e.Value2);
			break;
		}
		case tagMEASUREMENT.kFreeHand:
			graphics.DrawPolygon(this.YellowPen, p);
			// Outline results are written next to the last clicked point.
			this.AnnotateAerial(graphics, Module1.PointToPOINT(p[p.Length - 1]), e.Value1, e.Value2);
			break;
		case tagMEASUREMENT.k5Point:
			graphics.DrawClosedCurve(this.YellowPen, p);
			this.AnnotateAerial(graphics, Module1.PointToPOINT(p[p.Length - 1]), e.Value1, e.Value2);
			break;
		case tagMEASUREMENT.kAngle:
		case tagMEASUREMENT.kAngle360:
			graphics.DrawLine(this.YellowPen, p[1], p[0]);
			graphics.DrawLine(this.YellowPen, p[1], p[2]);
			this.DrawText(graphics, string.Format("{0:F1}°", e.Value1), new Point(p[1].X + 8, p[1].Y));
			break;
		case tagMEASUREMENT.kPointer:
			this.DrawPointer(graphics, p[0], p[1]);
			break;
		case tagMEASUREMENT.kAnnotation:
			this.DrawText(graphics, e.Text, p[0]);
			break;
		}
		GC.KeepAlive(this);
	}

	public int RedrawEntities()
	{
		for (int i = 0; i < this.lEntities.Count; i++)
		{
			this.DrawEntity(this.gOverlayGraphics, this.lEntities[i]);
		}
		return this.lEntities.Count;
	}

	// The entities, the outline being drawn, the distance field, the annotation being typed and the results
	public void RedrawAllEntities()
	{
		this.RedrawEntities();
		// The outline still being drawn is shown as an open polyline; it needs two points to draw
		// a segment.
		if (this.lDataPoints.Count > 1)
		{
			this.gOverlayGraphics.DrawLines(this.YellowPen, this.lDataPoints.ToArray());
		}
		// The description list is not drawn while bEntityRemoved is set.
		if (this.bDisplayDistanceDescription && !this.bEntityRemoved)
		{
			this.DrawDistanceDescription(this.gOverlayGraphics, Module1.PointToPOINT(this.ptDescriptionLocation));
		}
		if (this.bInAnnotation)
		{
			this.DisplayAnnotation();
		}
		// The calculation results are drawn after the entities, so they sit above the measurement
		// marks.
		this.DisplayCalculationsMeasurements();
	}

	// Undo: removes the last finished entity; gives the number left
	public int RemoveEntities()
	{
		int count = this.lEntities.Count;
		if (count > 0)
		{
			MeasurementEntity last = this.lEntities[count - 1];
			this.lEntities.RemoveAt(count - 1);
			// Each removed type rolls back the counter its creation raised, keeping the counters
			// equal to the number of entities of that type.
			switch (last.Type)
			{
			case tagMEASUREMENT.kDistance:
				this.DecreaseDistanceMeasurement();
				// The description added with the distance is removed too; otherwise the field
				// would still list it.
				this.sDistanceDescription.RemoveAt(this.sDistanceDescription.Count - 1);
				this.iLineIdx--;
				break;
			case tagMEASUREMENT.kCircle:
			case tagMEASUREMENT.kFreeHand:
			case tagMEASUREMENT.k5Point:
				this.iAreaIdx--;
				this.iAerialDataIndex--;
				break;
			case tagMEASUREMENT.kAngle:
			case tagMEASUREMENT.kAngle360:
				this.iAngleIdx--;
				break;
			case tagMEASUREMENT.kPointer:
				this.iPointerIdx--;
				break;
			case tagMEASUREMENT.kAnnotation:
				this.iAnnotationIdx--;
				break;
			}
		}
		this.iEntityIdx = this.lEntities.Count;
		return this.lEntities.Count;
	}

	// Drops the outline or angle being drawn; gives the number of points dropped
	public int RemoveUnfinishedEntity()
	{
		// Only the points of the unfinished outline and the angle click count are cleared;
		// finished entities stay.
		int count = this.lDataPoints.Count;
		this.lDataPoints.Clear();
		this.iDataPtsPerEntityIdx = 0;
		this.iAngleMeasurementPoints = 0;
		return count;
	}

	/// <summary>
	/// Everything that tracks finished or unfinished entities is emptied and reset. The results
	/// list and annotation text are left to ClearCalculationsMeasurements and
	/// RemoveAllMeasurements.
	/// </summary>
	public int RemoveAllEntities()
	{
		int count = this.lEntities.Count;
		this.lEntities.Clear();
		this.fDistanceMeasurement.Clear();
		this.sDistanceDescription.Clear();
		this.lDataPoints.Clear();
		this.iPointerIdx = 0;
		this.iLineIdx = 0;
		this.iAreaIdx = 0;
		this.iAngleIdx = 0;
		this.iAnnotationIdx = 0;
		this.iEntityIdx = 0;
		this.iAerialDataIndex = 0;
		this.iTotalDataPtsIdx = 0;
		this.iDataPtsPerEntityIdx = 0;
		this.iAngleMeasurementPoints = 0;
		this.bDrawLineAndArea = false;
		return count;
	}

	public void RemoveAllMeasurements()
	{
		this.RemoveAllEntities();
		this.sAnnotation = string.Empty;
		this.bInAnnotation = false;
		this.bEnteredAnnotation = false;
		this.bMeasurementsFinished = false;
	}

	#endregion

	#region Calculations

	public void ClearCalculationsMeasurements()
	{
		this.sMeasurementResult.Clear();
		// Emptying the distance list makes the count that ProcessCalculations checks start from
		// zero for the next calculation.
		this.fDistanceMeasurement.Clear();
		this.iMeasurementIdx = 0;
		this.iCalculationsMeasurementIdx = 0;
		this.yMeasBase = 45;
		this.sStatusMessage = string.Empty;
	}

	// One step of the calculation in progress (the control's calculations timer): while measurements are missing it
	// asks for the next one; when all are there it computes, writes and saves the result and closes the calculation.
	// The automatic bladder volume reports the current volume.
	public string ProcessCalculations()
	{
		int required;
		tagMEASUREMENT tool = tagMEASUREMENT.kDistance;
		switch (this.CalculationType)
		{
		case tagCALCULATIONTYPE.kCalcTypeNoCalculation:
			return this.sStatusMessage;
		case tagCALCULATIONTYPE.kCalcTypeBladderVolume:
			this.sStatusMessage = string.Format("V: {0,4:d} ml", Module1.GetAutomaticBladderVolume());
			return this.sStatusMessage;
		case tagCALCULATIONTYPE.kCalcTypeBladderVolume2D:
			required = 2;
			break;
		case tagCALCULATIONTYPE.kCalcTypeBladderVolume3D:
		case tagCALCULATIONTYPE.kCalcTypeProstateVolume3D:
		case tagCALCULATIONTYPE.kCalcTypeGestationalSac3:
			required = 3;
			break;
		case tagCALCULATIONTYPE.kCalcTypeAmnioticFluidIndex:
			required = 4;
			break;
		case tagCALCULATIONTYPE.kCalcTypeAbdominalCircumference:
		case tagCALCULATIONTYPE.kCalcTypeHeadCircumference:
			required = 1;
			tool = tagMEASUREMENT.kCircle;
			break;
		default:
			required = 1;
			break;
		}

		// Circumference calculations count area entities; all others count finished distances.
		// Example: a gestational sac with two distances gives done 2, so it asks for distance 3 of
		// 3 and selects the distance tool.
		int done = tool == tagMEASUREMENT.kCircle ? this.GetNoOfAerialMeasurements() : this.fDistanceMeasurement.Count;
		if (done < required)
		{
			this.SetMeasurementType(tool);
			this.sStatusMessage = string.Format("{0}: {1} {2} of {3}", this.m_sCalculationsType, this.GetEntityName(tool), done + 1, required);
			return this.sStatusMessage;
		}

		switch (this.CalculationType)
		{
		case tagCALCULATIONTYPE.kCalcTypeBladderVolume2D:
		case tagCALCULATIONTYPE.kCalcTypeBladderVolume3D:
		case tagCALCULATIONTYPE.kCalcTypeProstateVolume3D:
			this.CalculateUrologyVolumes(this.CalculationType);
			break;
		case tagCALCULATIONTYPE.kCalcTypeAmnioticFluidIndex:
			this.CalculateAmnioticFluidIndex();
			break;
		default:
			this.CalculateOB(this.CalculationType);
			break;
		}
		// The calculation members add their result to sMeasurementResult, so the newest entry is
		// the status. It is written to the file and into the saved image before CloseCalculations
		// runs.
		this.sStatusMessage = this.sMeasurementResult[this.sMeasurementResult.Count - 1];
		this.GenerateCalculationsIniFile();
		this.SaveCalculationsImage();
		this.CloseCalculations();
		return this.sStatusMessage;
	}

	// The obstetric measurement of the calculation: a diameter, the mean of the sac's three diameters, or a
	// circumference (the gestational-age tables are not part of this library)
	public void CalculateOB(tagCALCULATIONTYPE type)
	{
		string name;
		float value;
		switch (type)
		{
		case tagCALCULATIONTYPE.kCalcTypeAbdominalCircumference:
		case tagCALCULATIONTYPE.kCalcTypeHeadCircumference:
			name = type == tagCALCULATIONTYPE.kCalcTypeHeadCircumference ? "HC" : "AC";
			MeasurementEntity area = this.lEntities.FindLast(e => e.Type == tagMEASUREMENT.kCircle || e.Type == tagMEASUREMENT.kFreeHand || e.Type == tagMEASUREMENT.k5Point);
			// For the area tools, Value2 is the circumference or perimeter in mm, so HC and AC
			// report the length around the last outline.
			value = area.Value2;
			break;
		case tagCALCULATIONTYPE.kCalcTypeGestationalSac3:
			name = "GS";
			// Uses the first three distances. For 20, 24 and 28 mm the mean is 24.0, shown as "GS:
			// 24.0 mm".
			value = (this.fDistanceMeasurement[0] + this.fDistanceMeasurement[1] + this.fDistanceMeasurement[2]) / 3f;
			break;
		case tagCALCULATIONTYPE.kCalcTypeBiParietalDiameter:
			name = "BPD";
			value = this.fDistanceMeasurement[0];
			break;
		case tagCALCULATIONTYPE.kCalcTypeCrownRumpLength:
			name = "CRL";
			value = this.fDistanceMeasurement[0];
			break;
		case tagCALCULATIONTYPE.kCalcTypeFemurLength:
			name = "FL";
			value = this.fDistanceMeasurement[0];
			break;
		default:
			name = "GS";
			value = this.fDistanceMeasurement[0];
			break;
		}
		string sMsg = string.Format("{0}: {1:F1} mm", name, value);
		this.sMeasurementResult.Add(sMsg);
		// Each result goes one font height below the previous one, at x 40.
		this.yMeasBase += this.iFontSize;
		this.DrawText(this.gOverlayGraphics, sMsg, new Point(40, this.yMeasBase));
		Module1.UndoRefreshTheDisplay();

		GC.KeepAlive(this);
	}

	// Writes the calculation (its distances and results) into calculations.txt (INI form) in the calculations folder, the file the GalreNor screens copy to the exam
	public void GenerateCalculationsIniFile()
	{
		// Without a calculations folder nothing is written.
		if (string.IsNullOrEmpty(this.sCalculationsPath))
		{
			return;
		}
		Directory.CreateDirectory(this.sCalculationsPath);
		using (CIniFile ini = new CIniFile())
		{
			ini.OpenConfigFile(Path.Combine(this.sCalculationsPath, "calculations.txt"), (sbyte)'a');
			// One section per calculation type. Keys Distance1..N and Result1..N follow the list
			// order, with a fixed-format time stamp.
			string section = this.m_sCalculationsType;
			ini.WritePrflString(section, "Date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
			for (int i = 0; i < this.fDistanceMeasurement.Count; i++)
			{
				ini.WritePrflFloat(section, "Distance" + (i + 1), this.fDistanceMeasurement[i]);
			}
			for (int i = 0; i < this.sMeasurementResult.Count; i++)
			{
				ini.WritePrflString(section, "Result" + (i + 1), this.sMeasurementResult[i]);
			}
		}
	}

	// Saves the measured image, with the calipers and results drawn over it as on the screen, as CalcImageN.jpg in the calculations folder
	public void SaveCalculationsImage()
	{
		if (string.IsNullOrEmpty(this.sCalculationsPath))
		{
			return;
		}
		// A stored screenshot is used if there is one, otherwise the current image. Nothing is
		// saved when neither exists.
		Bitmap bmp = this.screenShotBmp ?? Module1.GetUpdatedImageBitmap();
		if (bmp != null)
		{
			Directory.CreateDirectory(this.sCalculationsPath);
			// The entities are drawn on a copy, so the source bitmap stays unmarked.
			using (Bitmap copy = new Bitmap(bmp))
			{
				Graphics overlay = this.gOverlayGraphics;
				// Every drawing member draws through gOverlayGraphics. Pointing it at the copy
				// makes RedrawAllEntities draw there; the screen overlay is put back afterwards.
				this.gOverlayGraphics = Graphics.FromImage(copy);
				this.RedrawAllEntities();
				this.gOverlayGraphics.Dispose();
				this.gOverlayGraphics = overlay;
				// Named with the value IncrCalcIdx returns, so each saved image gets its own
				// CalcImage number.
				using (FileStream stream = File.Create(Path.Combine(this.sCalculationsPath, string.Format("CalcImage{0}.jpg", this.IncrCalcIdx()))))
				{
					copy.Save(stream, ImageFormat.Jpeg);
				}
			}
		}
	}

	#endregion
}
