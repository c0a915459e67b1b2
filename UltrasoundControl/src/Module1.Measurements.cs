/*
 * Gives the rest of Module1 static entry points into a measurement and overlay graphics object
 * that lives on the managed heap but is referred to through a raw pointer.
 * CreateMeasurementsGraphics builds a USImageGraphics, wraps it in a GCHandle, writes the handle
 * value into a 4-byte native block and keeps that block in the static measGraphics field. Every
 * method other than CreateMeasurementsGraphics and ReleaseEntityData casts a pointer to
 * GraphicsHandle*, passes it to ResolveGraphics and calls one method on the result, returning that
 * method's value unchanged. The earlier methods take an explicit MeasurementsGraphics* target,
 * while the later ones read measGraphics, so CreateMeasurementsGraphics has to run before those or
 * they resolve whatever measGraphics holds.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using ATL;



internal partial class Module1
{
    //MEASUREMENT CALCULATIONS
    internal static unsafe string FetchCalculationsFolderPath(MeasurementsGraphics* target) {
        // The MeasurementsGraphics* is reinterpreted as a GraphicsHandle* only so ResolveGraphics
        // can take it. Nothing here checks for null, so a null target goes straight to
        // ResolveGraphics. GetCalculationsFolderPath further down reaches the same callee through
        // measGraphics instead of a caller-chosen pointer.
        return ResolveGraphics((GraphicsHandle*)target).GetCalculationsFolderPath();
    }
    internal static unsafe string RunCalculations(MeasurementsGraphics* target) {
        // The string from ProcessCalculations is handed back as is, with no trimming or null
        // substitution here.
        return ResolveGraphics((GraphicsHandle*)target).ProcessCalculations();
    }
    internal static unsafe void PostStatusMessage(MeasurementsGraphics* target, string message) {
        // PostStatusMessage maps to SetStatusMessage and ShowStatusMessage maps to
        // DisplayStatusMessage. The resolved object decides what each of them does with the text,
        // and no null or length check is made on the message first.
        ResolveGraphics((GraphicsHandle*)target).SetStatusMessage(message);
    }
    internal static unsafe string FetchStatusMessage(MeasurementsGraphics* target) {
        // Reads back through GetStatusMessage on the same target, so the result reflects only what
        // was posted to that target, not to measGraphics.
        return ResolveGraphics((GraphicsHandle*)target).GetStatusMessage();
    }
    internal static unsafe void ShowStatusMessage(MeasurementsGraphics* target, string message) {
        ResolveGraphics((GraphicsHandle*)target).DisplayStatusMessage(message);
    }
    internal static unsafe void SetAnnotationInProgress(MeasurementsGraphics* target, bool @in) {
        // @in is the escaped C# keyword used as a parameter name. The flag goes straight to
        // SetInAnnotation and can be read back with GetAnnotationInProgress on the same target.
        ResolveGraphics((GraphicsHandle*)target).SetInAnnotation(@in);
    }
    internal static unsafe bool GetAnnotationInProgress(MeasurementsGraphics* target) {
        return ResolveGraphics((GraphicsHandle*)target).GetInAnnotation();
    }
    internal static unsafe void BeginAnnotation(MeasurementsGraphics* target) {
        // Takes no input, so it acts only on annotation state kept inside the resolved object. A
        // sequence of Begin, Backspace and Flush calls has to use the same target to affect the
        // same state.
        ResolveGraphics((GraphicsHandle*)target).EnterAnnotation();
    }
    internal static unsafe void BackspaceAnnotation(MeasurementsGraphics* target) {
        ResolveGraphics((GraphicsHandle*)target).BackspacingAnnotation();
    }
    internal static unsafe void FlushAnnotationsToString(MeasurementsGraphics* target) {
        // Returns nothing. Any text it produces has to be read through another call, such as
        // FetchAnnotations.
        ResolveGraphics((GraphicsHandle*)target).WriteAnnotationsToString();
    }
    internal static unsafe void ReplaceAnnotations(MeasurementsGraphics* target, char* str) {
        // The raw char* is forwarded without copying, length check or null check. The memory it
        // points to has to stay valid for as long as SetAnnotations uses it.
        ResolveGraphics((GraphicsHandle*)target).SetAnnotations(str);
    }
    internal static unsafe char* FetchAnnotations(MeasurementsGraphics* target) {
        // Returns the callee's char* directly. This wrapper neither copies nor frees the buffer.
        return ResolveGraphics((GraphicsHandle*)target).GetAnnotations();
    }
    internal static unsafe void RecordDataPoint(MeasurementsGraphics* target, tagPOINT pt) {
        // tagPOINT is a struct passed by value, so the callee receives a copy of the caller's
        // point.
        ResolveGraphics((GraphicsHandle*)target).StoreDataPoint(pt);
    }
    internal static unsafe int CountDataPoints(MeasurementsGraphics* target) {
        // The count comes from GetTotalPoints on the same target that RecordDataPoint fed.
        return ResolveGraphics((GraphicsHandle*)target).GetTotalPoints();
    }
    internal static unsafe tagCALCULATIONTYPE FetchCalculationType(MeasurementsGraphics* target) {
        return ResolveGraphics((GraphicsHandle*)target).GetCalculationType();
    }
    internal static unsafe float ComputeUrologyVolumes(MeasurementsGraphics* target, tagCALCULATIONTYPE type) {
        // The type argument is forwarded as given and selects the computation inside
        // CalculateUrologyVolumes. The float is returned without rounding or unit conversion here.
        return ResolveGraphics((GraphicsHandle*)target).CalculateUrologyVolumes(type);
    }
    internal static unsafe float ComputeProstateVolume(MeasurementsGraphics* target) {
        // Unlike ComputeUrologyVolumes, this takes no calculation type, so the choice of inputs
        // rests entirely with the resolved object.
        return ResolveGraphics((GraphicsHandle*)target).CalculateProstateVolume();
    }
    internal static unsafe int CountMeasurementEntities(MeasurementsGraphics* target) {
        // The three counters below each map to their own callee (GetNoOfMeasurementEntities,
        // GetNoOfDistanceMeasurements, GetNoOfAerialMeasurements). None of them is derived from
        // another in this code.
        return ResolveGraphics((GraphicsHandle*)target).GetNoOfMeasurementEntities();
    }
    internal static unsafe int CountDistanceMeasurements(MeasurementsGraphics* target) {
        return ResolveGraphics((GraphicsHandle*)target).GetNoOfDistanceMeasurements();
    }
    internal static unsafe int CountAerialMeasurements(MeasurementsGraphics* target) {
        return ResolveGraphics((GraphicsHandle*)target).GetNoOfAerialMeasurements();
    }
    internal static unsafe void AnnotateAerialCircumferenceAt(MeasurementsGraphics* target, tagPOINT pt, float fCircumf) {
        // Same callee as AnnotateAerialCircumference near the end, but on the given target rather
        // than measGraphics.
        ResolveGraphics((GraphicsHandle*)target).AnnotateAerialCircumference(pt, fCircumf);
    }
    internal static unsafe void AnnotateAerialAreaAndCircumferenceAt(MeasurementsGraphics* target, tagPOINT pt, tagAERIALDATA data) {
        // tagAERIALDATA is copied by value into the call, along with the anchor point.
        ResolveGraphics((GraphicsHandle*)target).AnnotateAerialAreaAndCircumference(pt, data);
    }
    internal static unsafe void AddMeasurementValue(MeasurementsGraphics* target, int measurement) {
        // The int is forwarded unchanged. No range or sign check is made here.
        ResolveGraphics((GraphicsHandle*)target).AddIntegerMeasurement(measurement);
    }
    internal static unsafe void WriteCalculationsIniFile(MeasurementsGraphics* target) {
        // WriteCalculationsIniFile, ShowCalculationsMeasurements and ResetCalculationsMeasurements
        // take no arguments. Their effect depends only on what the target already holds.
        ResolveGraphics((GraphicsHandle*)target).GenerateCalculationsIniFile();
    }
    internal static unsafe void ShowCalculationsMeasurements(MeasurementsGraphics* target) {
        ResolveGraphics((GraphicsHandle*)target).DisplayCalculationsMeasurements();
    }
    internal static unsafe void ResetCalculationsMeasurements(MeasurementsGraphics* target) {
        ResolveGraphics((GraphicsHandle*)target).ClearCalculationsMeasurements();
    }
    internal static unsafe void SetEnteredAnnotationFlag(MeasurementsGraphics* target, bool set) {
        // Writes the flag that FetchEnteredAnnotation reads back through GetEnteredAnnotation. It
        // is separate from the in-progress flag set by SetAnnotationInProgress.
        ResolveGraphics((GraphicsHandle*)target).SetEnteredAnnotation(set);
    }
    internal static unsafe bool FetchEnteredAnnotation(MeasurementsGraphics* target) {
        return ResolveGraphics((GraphicsHandle*)target).GetEnteredAnnotation();
    }
    internal static unsafe bool DrawCircleBetween(MeasurementsGraphics* target, tagPOINT pt1, tagPOINT pt2) {
        // This overload passes only the two points. The next one also supplies the Graphics to
        // draw with and a display flag. Both return the bool that DrawCircleEntity gives.
        return ResolveGraphics((GraphicsHandle*)target).DrawCircleEntity(pt1, pt2);
    }
    internal static unsafe bool DrawCircleBetween(MeasurementsGraphics* target, Graphics graphics, tagPOINT pt1, tagPOINT pt2, bool display)
    {
        // The caller's Graphics is passed through without being disposed, so the caller keeps
        // ownership of it.
        return ResolveGraphics((GraphicsHandle*)target).DrawCircleEntity(graphics, pt1, pt2, display);
    }
    internal static unsafe int DecreaseDistanceCount(MeasurementsGraphics* target) {
        // Returns the int from DecreaseDistanceMeasurement unchanged. Any lower limit on the count
        // is applied by the callee, not here.
        return ResolveGraphics((GraphicsHandle*)target).DecreaseDistanceMeasurement();
    }
    internal static unsafe void SetMeasurementKind(MeasurementsGraphics* target, tagMEASUREMENT meas) {
        // tagMEASUREMENT is forwarded as given. FetchMeasurementKind reads the value back from the
        // same target.
        ResolveGraphics((GraphicsHandle*)target).SetMeasurementType(meas);
    }
    internal static unsafe tagMEASUREMENT FetchMeasurementKind(MeasurementsGraphics* target) {
        return ResolveGraphics((GraphicsHandle*)target).GetMeasurementType();
    }
    internal static unsafe void SetMeasurementsEnabled(MeasurementsGraphics* target, bool set) {
        // Enables or disables measurements on this target only. GetMeasurementsEnabled returns the
        // stored flag.
        ResolveGraphics((GraphicsHandle*)target).SetMeasurements(set);
    }
    internal static unsafe bool GetMeasurementsEnabled(MeasurementsGraphics* target) {
        return ResolveGraphics((GraphicsHandle*)target).GetMeasurements();
    }
    internal static unsafe void SetMeasurementsFontSize2(MeasurementsGraphics* target, int size) {
        // The size is forwarded without validation. ApplyFonts is a separate call to SetFonts and
        // is not triggered from here.
        ResolveGraphics((GraphicsHandle*)target).SetMeasurementsFontSize(size);
    }
    internal static unsafe void ApplyFonts(MeasurementsGraphics* target) {
        ResolveGraphics((GraphicsHandle*)target).SetFonts();
    }
    internal static unsafe void PushImageBitmap2(MeasurementsGraphics* target, Bitmap map) {
        // The Bitmap reference is passed on. This method does not dispose it, and it does not copy
        // it.
        ResolveGraphics((GraphicsHandle*)target).PushImageBitmap(map);
    }
    internal static unsafe void ApplyCalculationType(MeasurementsGraphics* target, tagCALCULATIONTYPE type) {
        // ApplyCalculationType takes the enum value, while TrySetCalculationTypeName takes a
        // string. The later SetCalculationType and SetCalculationTypeFromString wrappers call the
        // same two callees on measGraphics.
        ResolveGraphics((GraphicsHandle*)target).SetCalculationType(type);
    }
    internal static unsafe bool TrySetCalculationTypeName(MeasurementsGraphics* target, string sCalcType) {
        // Returns the bool from SetCalculationTypeFromString unchanged, so the caller can tell
        // whether the string was taken.
        return ResolveGraphics((GraphicsHandle*)target).SetCalculationTypeFromString(sCalcType);
    }
    internal static unsafe string FetchCalculationTypeName(MeasurementsGraphics* target) {
        return ResolveGraphics((GraphicsHandle*)target).GetCalculationTypeFromString();
    }
    internal static unsafe void CalculateObstetricMeasures(MeasurementsGraphics* target, tagCALCULATIONTYPE type) {
        // Returns nothing. Results of CalculateOB have to be read through other calls on the same
        // target.
        ResolveGraphics((GraphicsHandle*)target).CalculateOB(type);
    }
    internal static unsafe float CalculateAmnioticFluidIndexValue(MeasurementsGraphics* target) {
        return ResolveGraphics((GraphicsHandle*)target).CalculateAmnioticFluidIndex();
    }
    internal static unsafe int IncrementCalcIndex(MeasurementsGraphics* target) {
        // The calculation index lives in the resolved object. IncrementCalcIndex,
        // DecrementCalcIndex, FetchCalcIndex and ResetCalcIndex each return the int their callee
        // gives, and no bounds are checked here.
        return ResolveGraphics((GraphicsHandle*)target).IncrCalcIdx();
    }
    internal static unsafe int DecrementCalcIndex(MeasurementsGraphics* target) {
        return ResolveGraphics((GraphicsHandle*)target).DecrCalcIdx();
    }
    internal static unsafe int FetchCalcIndex(MeasurementsGraphics* target) {
        return ResolveGraphics((GraphicsHandle*)target).GetCalcIdx();
    }
    internal static unsafe int ResetCalcIndex(MeasurementsGraphics* target) {
        return ResolveGraphics((GraphicsHandle*)target).ResetCalcIdx();
    }
    internal static unsafe void SetMeasurementsCompleted(MeasurementsGraphics* target, bool set) {
        // Sets the finished flag that FetchMeasurementsCompleted reads through
        // GetMeasurementsFinished on the same target.
        ResolveGraphics((GraphicsHandle*)target).SetMeasurementsFinished(set);
    }
    internal static unsafe bool FetchMeasurementsCompleted(MeasurementsGraphics* target) {
        return ResolveGraphics((GraphicsHandle*)target).GetMeasurementsFinished();
    }
    internal static unsafe void AdvanceAngleMeasurementPoint(MeasurementsGraphics* target) {
        // Advances the angle point counter inside the resolved object.
        // SetAngleMeasurementPointCount can set that counter directly, and
        // FetchAngleMeasurementPointCount reads it.
        ResolveGraphics((GraphicsHandle*)target).IncrementAngleMeasurementPoint();
    }
    internal static unsafe void SetAngleMeasurementPointCount(MeasurementsGraphics* target, int point) {
        // The point count is forwarded unchecked. Zero or negative values reach
        // SetAngleMeasurementPoints as given.
        ResolveGraphics((GraphicsHandle*)target).SetAngleMeasurementPoints(point);
    }
    internal static unsafe int FetchAngleMeasurementPointCount(MeasurementsGraphics* target) {
        return ResolveGraphics((GraphicsHandle*)target).GetAngleMeasurementPoints();
    }
    internal static unsafe bool DrawAngleFromCenter(MeasurementsGraphics* target, tagPOINT pt1, tagPOINT pt2) {
        // Two points go to DrawAngleFromCenterEntity. The three-point DrawAngleBetweenPoints
        // overloads go to DrawAngleEntity instead.
        return ResolveGraphics((GraphicsHandle*)target).DrawAngleFromCenterEntity(pt1, pt2);
    }
    internal static unsafe bool DrawAngleBetweenPoints(MeasurementsGraphics* target, tagPOINT pt1, tagPOINT pt2, tagPOINT pt3) {
        return ResolveGraphics((GraphicsHandle*)target).DrawAngleEntity(pt1, pt2, pt3);
    }
    internal static unsafe bool DrawAngleBetweenPoints(MeasurementsGraphics* target, Graphics graphics, tagPOINT pt1, tagPOINT pt2, tagPOINT pt3)
    {
        // Same as the overload above, but draws with the caller's Graphics, which is not disposed
        // here.
        return ResolveGraphics((GraphicsHandle*)target).DrawAngleEntity(graphics, pt1, pt2, pt3);
    }
    internal static unsafe void DrawCrosshairs(MeasurementsGraphics* target) {
        // No arguments are passed, so where the crosshairs go is decided by the resolved object's
        // own state.
        ResolveGraphics((GraphicsHandle*)target).DrawCrossHairs();
    }

    internal static unsafe void ReleaseEntityData(tagENTITYDATA* entityData) {
        // tagENTITYDATA is treated as raw bytes. The ATL string object sits 4 bytes past the
        // start, and DestroyAtlString runs on that address. Nothing else in the struct is touched
        // and the struct's own memory is not freed, so the caller still owns it.
        DestroyAtlString((AtlObjectHandle*)((byte*)entityData + 4));
    }

    internal static unsafe void CreateMeasurementsGraphics() {
        // @new(4u) reserves exactly 4 bytes, room for the single int that will hold the handle
        // value.
        MeasurementsGraphics* allocated = (MeasurementsGraphics*)@new(4u);
        // constructed stays false until the try body finishes. This lets the finally block tell a
        // thrown exception from normal completion.
        bool constructed = false;
        MeasurementsGraphics* created;
        try {
            // A null allocation is not treated as an error. created becomes null, constructed is
            // still set, and measGraphics ends up null.
            if (allocated != null) {
                // GCHandle.Alloc with no type argument makes a normal handle, which keeps the new
                // USImageGraphics alive without pinning it. The cast to IntPtr yields the handle
                // value, which is then written into the block as a 32-bit int.
                IntPtr handle = (IntPtr)GCHandle.Alloc(new USImageGraphics());
                *(int*)allocated = handle.ToInt32();
                created = allocated;
            } else {
                created = null;
            }
            // Set after both branches, so a null allocation skips the delete in the finally block.
            constructed = true;
        } finally {
            // Runs only when something in the try threw, for example the USImageGraphics
            // constructor. The block is released with the same 4-byte size it was allocated with,
            // the exception keeps propagating, and measGraphics is left as it was.
            if (!constructed) {
                delete((void*)allocated, 4u);
            }
        }
        // measGraphics is replaced only after the try completes normally. Any block it pointed to
        // before is not released here.
        measGraphics = created;
    }


    internal static unsafe void InitializeDisplayOverlay(Graphics gGraphics, tagDISPLAYSIZE dsViewSize, tagDISPLAYSIZE dsImageSize, int iImgXOffset, int iImgYOffset) {
        // From here on, every method resolves the shared measGraphics field rather than a
        // passed-in target. This call hands over the caller's Graphics, both display sizes and the
        // image offsets unchanged.
        ResolveGraphics((GraphicsHandle*)measGraphics).InitializeDisplayOverlay(gGraphics, dsViewSize, dsImageSize, iImgXOffset, iImgYOffset);
    }

    internal static unsafe Graphics GetOverlayGraphics() {
        // Returns the Graphics held by the resolved object. This wrapper does not dispose it, and
        // callers get the same reference the callee returns.
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetOverlayGraphics();
    }
    internal static unsafe void SetHDC(HDC__* hDC) {
        // The native HDC__* is forwarded as a raw pointer. It is not validated, and its lifetime
        // is not managed here.
        ResolveGraphics((GraphicsHandle*)measGraphics).SetHDC(hDC);
    }

    internal static unsafe void InitializeMeasurements() {
        // Takes no arguments. It acts on whatever object measGraphics resolves to at the time of
        // the call.
        ResolveGraphics((GraphicsHandle*)measGraphics).InitializeMeasurements();
    }

    internal static unsafe void SetMetricToPixel(float coeff) {
        // coeff is forwarded unchecked, so zero or negative values reach SetMetricToPixel as
        // given.
        ResolveGraphics((GraphicsHandle*)measGraphics).SetMetricToPixel(coeff);
    }
    internal static unsafe void SetImageZero(int imgzero) {

        // The image zero value is an int passed without range checking.
        ResolveGraphics((GraphicsHandle*)measGraphics).SetImageZero(imgzero);
    }

    internal static unsafe void DisplayProbeDepth(int depth) {
        // Depth is an int and frequency is a float. Each goes to its own Display method without
        // conversion.
        ResolveGraphics((GraphicsHandle*)measGraphics).DisplayProbeDepth(depth);
    }

    internal static unsafe void DisplayProbeFrequency(float freq) {
        ResolveGraphics((GraphicsHandle*)measGraphics).DisplayProbeFrequency(freq);
    }

    internal static unsafe void ProbeParamsInfo(Graphics graphics, int xOff, int yOff) {
        // Draws with the caller's Graphics at the given offsets, rather than with any Graphics
        // held by the resolved object.
        ResolveGraphics((GraphicsHandle*)measGraphics).ProbeParamsInfo(graphics, xOff, yOff);
    }

    internal static unsafe void DisplayMmodeInfo(int xOff, int yOff, int vectnum, float deltadist, float deltatime) {
        // Two overloads: this one lets the resolved object choose the drawing surface, and the
        // next one draws with the caller's Graphics. Both forward the vector number, distance
        // delta and time delta unchanged.
        ResolveGraphics((GraphicsHandle*)measGraphics).DisplayMmodeInfo(xOff, yOff, vectnum, deltadist, deltatime);
    }

    internal static unsafe void DisplayMmodeInfo(Graphics graphics, int xOff, int yOff, int vectnum, float deltadist, float deltatime) {
        ResolveGraphics((GraphicsHandle*)measGraphics).DisplayMmodeInfo(graphics, xOff, yOff, vectnum, deltadist, deltatime);
    }

    internal static unsafe void DisplayMmodeTestInfo(int framenum1, int frametime1, int framenum2, int frametime2) {
        // The frame numbers and frame times are forwarded as four separate ints. No ordering
        // between the first and second frame is enforced here.
        ResolveGraphics((GraphicsHandle*)measGraphics).DisplayMmodeTestInfo(framenum1, frametime1, framenum2, frametime2);
    }

    internal static unsafe void DisplayMmodeTestInfo(Graphics graphics, int framenum1, int frametime1, int framenum2, int frametime2) {
        ResolveGraphics((GraphicsHandle*)measGraphics).DisplayMmodeTestInfo(graphics, framenum1, frametime1, framenum2, frametime2);
    }

    internal static unsafe void SetVerticalUpOrientation(bool orientation) {
        // The two orientation flags are independent calls. Setting one does not touch the other in
        // this code.
        ResolveGraphics((GraphicsHandle*)measGraphics).SetVerticalUpOrientation(orientation);
    }

    internal static unsafe void SetHorizontalLeftOrientation(bool orientation) {
        ResolveGraphics((GraphicsHandle*)measGraphics).SetHorizontalLeftOrientation(orientation);
    }

    internal static unsafe int GetVectorIndex(float scale, Point pt) {
        // The index comes entirely from the callee, based on scale and pt. No clamping to a valid
        // vector range happens here.
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetVectorIndex(scale, pt);
    }

    internal static unsafe void DrawMmodeTimeScale(Rectangle rect, float time) {
        // The Rectangle is a struct and is copied into the call. The time value is forwarded as a
        // float without conversion.
        ResolveGraphics((GraphicsHandle*)measGraphics).DrawMmodeTimeScale(rect, time);
    }

    internal static unsafe void DrawMmodeTimeCaliper(Rectangle rect, int location) {
        // The caliper overloads with and without Graphics mirror those for
        // DrawMmodeDistanceCaliper below. Location is an int passed unchecked.
        ResolveGraphics((GraphicsHandle*)measGraphics).DrawMmodeTimeCaliper(rect, location);
    }

    internal static unsafe void DrawMmodeTimeCaliper(Graphics graphics, Rectangle rect, int location) {
        ResolveGraphics((GraphicsHandle*)measGraphics).DrawMmodeTimeCaliper(graphics, rect, location);
    }

    internal static unsafe void DrawMmodeDistanceCaliper(Rectangle rect, int location) {
        ResolveGraphics((GraphicsHandle*)measGraphics).DrawMmodeDistanceCaliper(rect, location);
    }

    internal static unsafe void DrawMmodeDistanceCaliper(Graphics graphics, Rectangle rect, int location) {
        ResolveGraphics((GraphicsHandle*)measGraphics).DrawMmodeDistanceCaliper(graphics, rect, location);
    }

    internal static unsafe Point DrawMmodeVector(float scale, int index) {
        // Returns the Point from DrawMmodeVector. The overload below does the same but draws with
        // the caller's Graphics.
        return ResolveGraphics((GraphicsHandle*)measGraphics).DrawMmodeVector(scale, index);
    }

    internal static unsafe Point DrawMmodeVector(Graphics graphics, float scale, int index) {
        return ResolveGraphics((GraphicsHandle*)measGraphics).DrawMmodeVector(graphics,scale, index);
    }

    internal static unsafe void DisplayAnnotation() {
        ResolveGraphics((GraphicsHandle*)measGraphics).DisplayAnnotation();
    }

    internal static unsafe void DrawCenterline(bool set) {
        // The bool is forwarded as given. What true or false does is decided by DrawCenterline in
        // the resolved object.
        ResolveGraphics((GraphicsHandle*)measGraphics).DrawCenterline(set);
    }

    internal static unsafe void DrawBiopsyGuide(bool set) {
        // Same pattern as DrawCenterline, with the flag going to DrawBiopsyGuide.
        ResolveGraphics((GraphicsHandle*)measGraphics).DrawBiopsyGuide(set);
    }
    internal static unsafe void HorizontalLine() {
        ResolveGraphics((GraphicsHandle*)measGraphics).HorizontalLine();
    }

    internal static unsafe void DisplayReferenceImage() {
        // DisplayReferenceImage and DeleteReferenceImage take no arguments, so they work only on
        // the reference image already held by the resolved object.
        ResolveGraphics((GraphicsHandle*)measGraphics).DisplayReferenceImage();
    }

    internal static unsafe void DeleteReferenceImage() {
        ResolveGraphics((GraphicsHandle*)measGraphics).DeleteReferenceImage();
    }

    internal static unsafe void SetPushbutton(bool left, bool down)
    {
        // Both button flags are forwarded together. GetPushbutton and GetPushbuttonArea read back
        // from the same object.
        ResolveGraphics((GraphicsHandle*)measGraphics).SetPushbutton(left, down);
    }

    internal static unsafe Rectangle GetPushbuttonArea()
    {
        // Returns the Rectangle by value, so changing the result does not affect the resolved
        // object.
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetPushbuttonArea();
    }
    internal static unsafe bool GetPushbutton() {
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetPushbutton();
    }

    internal static unsafe void StreamCursor()
    {
        ResolveGraphics((GraphicsHandle*)measGraphics).StreamCursor();
    }

    internal static unsafe int GetHorizontalOffset()
    {
        // Returns the int offset from the callee unchanged.
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetHorizontalOffset();
    }

    internal static unsafe void ClearOverlayGraphics() {
        // Takes no arguments and acts on the overlay held by the resolved object.
        ResolveGraphics((GraphicsHandle*)measGraphics).ClearOverlayGraphics();
    }

    internal static unsafe void DisplayZoomScale(float zoomScale) {
        // DisplayZoomScale and SetZoomScale are separate callees. Calling one does not invoke the
        // other here.
        ResolveGraphics((GraphicsHandle*)measGraphics).DisplayZoomScale(zoomScale);
    }

    internal static unsafe void SetZoomScale(float scale) {
        ResolveGraphics((GraphicsHandle*)measGraphics).SetZoomScale(scale);
    }

    internal static unsafe float CalculateDistance(tagPOINT pt1, tagPOINT pt2)
    {
        // Returns the float computed by CalculateDistance from the two points. No scaling is
        // applied in this wrapper.
        return ResolveGraphics((GraphicsHandle*)measGraphics).CalculateDistance(pt1, pt2);
    }

    //--Distance
    internal static unsafe void DisplayVolume()
    {
        // Takes no arguments and returns nothing, so any volume shown comes from state already
        // held by the resolved object.
        ResolveGraphics((GraphicsHandle*)measGraphics).DisplayVolume();
    }

    internal static unsafe void UpdateDistanceDescriptionLocation(tagPOINT pt)
    {
        // The point goes to UpdateDistanceDescriptionLocation. CheckDistanceDescriptionField tests
        // a point against the same object and returns its bool.
        ResolveGraphics((GraphicsHandle*)measGraphics).UpdateDistanceDescriptionLocation(pt);
    }
    internal static unsafe bool CheckDistanceDescriptionField(tagPOINT pt)
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).CheckDistanceDescriptionField(pt);
    }
    internal static unsafe void DrawDistanceDescription(tagPOINT pt)
    {
        // This overload leaves the drawing surface to the resolved object. The next one uses the
        // caller's Graphics.
        ResolveGraphics((GraphicsHandle*)measGraphics).DrawDistanceDescription(pt);
    }
    internal static unsafe void DrawDistanceDescription(Graphics graphics, tagPOINT pt)
    {
        ResolveGraphics((GraphicsHandle*)measGraphics).DrawDistanceDescription(graphics, pt);
    }
    internal static unsafe void GetDistanceLastPoints(tagPOINT* pt1, tagPOINT* pt2)
    {
        // The two pointers are forwarded as given, so the callee works with the caller's storage
        // addresses, not copies. Both must point at usable tagPOINT memory.
        ResolveGraphics((GraphicsHandle*)measGraphics).GetDistanceLastPoints(pt1, pt2);
    }
    internal static unsafe void SetDrawDistanceDescription(bool display)
    {
        // Passes the display flag to SetDrawDistanceDescription, separately from the
        // DrawDistanceDescription calls above.
        ResolveGraphics((GraphicsHandle*)measGraphics).SetDrawDistanceDescription(display);
    }
    internal static unsafe bool DrawDistanceEntity(tagPOINT pt1, tagPOINT pt2)
    {
        // Returns the bool that DrawDistanceEntity gives for the two endpoints.
        return ResolveGraphics((GraphicsHandle*)measGraphics).DrawDistanceEntity(pt1, pt2);
    }
    internal static unsafe bool DrawDistanceEntity(Graphics graphics, tagPOINT pt1, tagPOINT pt2, bool display)
    {
        // Same callee name as above, but with the caller's Graphics and a display flag added.
        return ResolveGraphics((GraphicsHandle*)measGraphics).DrawDistanceEntity(graphics, pt1, pt2, display);
    }
    internal static unsafe bool DisplayDistanceEntity(Graphics graphics, tagPOINT pt1, tagPOINT pt2)
    {
        // Routes to DisplayDistanceEntity, a different callee from DrawDistanceEntity, using the
        // caller's Graphics.
        return ResolveGraphics((GraphicsHandle*)measGraphics).DisplayDistanceEntity(graphics, pt1, pt2);
    }

    internal static unsafe Point POINTToPoint(tagPOINT PT)
    {
        // The conversion from tagPOINT to Point is done entirely by the resolved object, not by
        // copying fields here.
        return ResolveGraphics((GraphicsHandle*)measGraphics).POINTToPoint(PT);
    }
    internal static unsafe void CrossPoint(tagPOINT pt, uint color)
    {
        // color is a uint forwarded without interpretation.
        ResolveGraphics((GraphicsHandle*)measGraphics).CrossPoint(pt, color);
    }

    internal static unsafe void Cursor(tagPOINT pt, bool on)
    {
        // on is forwarded as given. Whether the cursor is drawn or removed at pt is decided by the
        // callee.
        ResolveGraphics((GraphicsHandle*)measGraphics).Cursor(pt, on);
    }
    //AERIAL
    internal static unsafe bool GetDrawLineAndArea()
    {
        // Returns the bool from GetDrawLineAndArea, read from the shared object.
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetDrawLineAndArea();
    }
    internal static unsafe void AnnotateAerialArea(tagPOINT pt, float fArea)
    {
        // The area is a float anchored at pt. The two methods below forward circumference alone,
        // or area and circumference together as tagAERIALDATA.
        ResolveGraphics((GraphicsHandle*)measGraphics).AnnotateAerialArea(pt, fArea);
    }
    internal static unsafe void AnnotateAerialCircumference(tagPOINT pt, float fCircumf)
    {
        ResolveGraphics((GraphicsHandle*)measGraphics).AnnotateAerialCircumference(pt, fCircumf);
    }
    internal static unsafe void AnnotateAerialAreaAndCircumference(tagPOINT pt, tagAERIALDATA data)
    {
        ResolveGraphics((GraphicsHandle*)measGraphics).AnnotateAerialAreaAndCircumference(pt, data);
    }
    internal static unsafe void DrawFreehandAreaLine(tagPOINT pt1, tagPOINT pt2, bool draw)
    {
        // draw is forwarded with both points, and the callee decides what to do for either value.
        ResolveGraphics((GraphicsHandle*)measGraphics).DrawFreehandAreaLine(pt1, pt2, draw);
    }
    internal static unsafe void UpdatePointerEndLocation(tagPOINT pt)
    {
        // UpdatePointerEndLocation and CheckPointerEndLocation pair the same way as the distance
        // description methods, with one storing and one testing a point.
        ResolveGraphics((GraphicsHandle*)measGraphics).UpdatePointerEndLocation(pt);
    }
    internal static unsafe bool CheckPointerEndLocation(tagPOINT pt)
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).CheckPointerEndLocation(pt);
    }
    internal static unsafe void Pointer(tagPOINT pt)
    {
        // Pointer takes only the point and returns nothing.
        ResolveGraphics((GraphicsHandle*)measGraphics).Pointer(pt);
    }
    internal static unsafe void SetCalculationType(tagCALCULATIONTYPE type)
    {
        // This wrapper, along with SetCalculationTypeFromString, GetCalculationTypeFromString,
        // CalculateOB, CalculateAmnioticFluidIndex and the CalcIdx methods below, reaches the same
        // callees as the targeted wrappers earlier, but always through measGraphics.
        ResolveGraphics((GraphicsHandle*)measGraphics).SetCalculationType(type);
    }
    internal static unsafe bool SetCalculationTypeFromString(string sCalcType)
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).SetCalculationTypeFromString(sCalcType);
    }
    internal static unsafe string GetCalculationTypeFromString()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetCalculationTypeFromString();
    }
    internal static unsafe void CalculateOB(tagCALCULATIONTYPE type)
    {
        ResolveGraphics((GraphicsHandle*)measGraphics).CalculateOB(type);
    }
    internal static unsafe float CalculateAmnioticFluidIndex()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).CalculateAmnioticFluidIndex();
    }
    internal static unsafe int IncrCalcIdx()
    {
        // Returns the callee's index value. Repeated calls are not limited here, so any wrap or
        // clamp happens in IncrCalcIdx itself.
        return ResolveGraphics((GraphicsHandle*)measGraphics).IncrCalcIdx();
    }
    internal static unsafe int DecrCalcIdx()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).DecrCalcIdx();
    }
    internal static unsafe int GetCalcIdx()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetCalcIdx();
    }
    internal static unsafe int ResetCalcIdx()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).ResetCalcIdx();
    }

    internal static unsafe void SetMeasurementsFinished(bool set)
    {
        // Shares the finished flag with SetMeasurementsCompleted when that method is given the
        // same pointer that measGraphics holds.
        ResolveGraphics((GraphicsHandle*)measGraphics).SetMeasurementsFinished(set);
    }

    internal static unsafe bool GetMeasurementsFinished()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetMeasurementsFinished();
    }

    //--- Init Methods ---
    internal static unsafe void RemoveAllMeasurements()
    {
        // RemoveAllMeasurements returns nothing, while the RemoveAllEntities, RemoveEntities,
        // RedrawEntities and RemoveUnfinishedEntity wrappers return the callee's int unchanged.
        ResolveGraphics((GraphicsHandle*)measGraphics).RemoveAllMeasurements();
    }
    internal static unsafe int RemoveAllEntities()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).RemoveAllEntities();
    }
    internal static unsafe int RemoveEntities()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).RemoveEntities();
    }
    internal static unsafe void SetEntityRemoved(bool removed)
    {
        // The removed flag is forwarded as given. It does not itself trigger any of the remove or
        // redraw calls.
        ResolveGraphics((GraphicsHandle*)measGraphics).SetEntityRemoved(removed);
    }
    internal static unsafe int RedrawEntities()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).RedrawEntities();
    }
    internal static unsafe int RemoveUnfinishedEntity()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).RemoveUnfinishedEntity();
    }
    internal static unsafe void RedrawAllEntities()
    {
        // Unlike RedrawEntities, this returns nothing.
        ResolveGraphics((GraphicsHandle*)measGraphics).RedrawAllEntities();
    }
    internal static unsafe void CloseCalculations()
    {
        // CloseCalculations and SaveCalculationsImage take no arguments and act on the shared
        // object's current state.
        ResolveGraphics((GraphicsHandle*)measGraphics).CloseCalculations();
    }

    internal static unsafe void SaveCalculationsImage()
    {
        ResolveGraphics((GraphicsHandle*)measGraphics).SaveCalculationsImage();
    }

    internal static unsafe void SetCalculationsFolderPath(string path)
    {
        // The path string is forwarded without checking whether it is null, empty or exists.
        // GetCalculationsFolderPath reads back what the shared object holds.
        ResolveGraphics((GraphicsHandle*)measGraphics).SetCalculationsFolderPath(path);
    }
    internal static unsafe string GetCalculationsFolderPath()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetCalculationsFolderPath();
    }

    internal static unsafe string ProcessCalculations()
    {
        // From here to the end, the methods repeat the targeted wrappers at the top of the class,
        // one for one, but resolve measGraphics instead of a caller-supplied pointer.
        return ResolveGraphics((GraphicsHandle*)measGraphics).ProcessCalculations();
    }
    internal static unsafe void SetStatusMessage(string message)
    {
        ResolveGraphics((GraphicsHandle*)measGraphics).SetStatusMessage(message);
    }
    internal static unsafe string GetStatusMessage()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetStatusMessage();
    }
    internal static unsafe void DisplayStatusMessage(string message)
    {
        ResolveGraphics((GraphicsHandle*)measGraphics).DisplayStatusMessage(message);
    }

    internal static unsafe void SetInAnnotation(bool @in)
    {
        ResolveGraphics((GraphicsHandle*)measGraphics).SetInAnnotation(@in);
    }
    internal static unsafe bool GetInAnnotation()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetInAnnotation();
    }
    internal static unsafe void EnterAnnotation()
    {
        ResolveGraphics((GraphicsHandle*)measGraphics).EnterAnnotation();
    }
    internal static unsafe void BackspacingAnnotation()
    {
        ResolveGraphics((GraphicsHandle*)measGraphics).BackspacingAnnotation();
    }
    internal static unsafe void WriteAnnotationsToString()
    {
        ResolveGraphics((GraphicsHandle*)measGraphics).WriteAnnotationsToString();
    }
    internal static unsafe void SetAnnotations(char* str)
    {
        // As with ReplaceAnnotations, the char* is passed on without copying, so its buffer has to
        // stay valid for the callee.
        ResolveGraphics((GraphicsHandle*)measGraphics).SetAnnotations(str);
    }
    internal static unsafe char* GetAnnotations()
    {
        // Returns the callee's char* unchanged, without copying or freeing it.
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetAnnotations();
    }
    internal static unsafe void StoreDataPoint(tagPOINT pt)
    {
        // The point is copied by value into StoreDataPoint. GetTotalPoints reports the count kept
        // by the same shared object.
        ResolveGraphics((GraphicsHandle*)measGraphics).StoreDataPoint(pt);
    }
    internal static unsafe int GetTotalPoints()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetTotalPoints();
    }
    internal static unsafe tagCALCULATIONTYPE GetCalculationType()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetCalculationType();
    }
    internal static unsafe float CalculateUrologyVolumes(tagCALCULATIONTYPE type)
    {
        // Returns the callee's float unchanged for the given calculation type.
        return ResolveGraphics((GraphicsHandle*)measGraphics).CalculateUrologyVolumes(type);
    }
    internal static unsafe float CalculateProstateVolume()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).CalculateProstateVolume();
    }
    internal static unsafe int GetNoOfMeasurementEntities()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetNoOfMeasurementEntities();
    }
    internal static unsafe int GetNoOfDistanceMeasurements()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetNoOfDistanceMeasurements();
    }
    internal static unsafe int GetNoOfAerialMeasurements()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetNoOfAerialMeasurements();
    }
    internal static unsafe void AddIntegerMeasurement(int measurement)
    {
        // The int is forwarded with no validation.
        ResolveGraphics((GraphicsHandle*)measGraphics).AddIntegerMeasurement(measurement);
    }
    internal static unsafe void GenerateCalculationsIniFile()
    {
        ResolveGraphics((GraphicsHandle*)measGraphics).GenerateCalculationsIniFile();
    }
    internal static unsafe void DisplayCalculationsMeasurements()
    {
        ResolveGraphics((GraphicsHandle*)measGraphics).DisplayCalculationsMeasurements();
    }
    internal static unsafe void ClearCalculationsMeasurements()
    {
        ResolveGraphics((GraphicsHandle*)measGraphics).ClearCalculationsMeasurements();
    }
    internal static unsafe void SetEnteredAnnotation(bool set)
    {
        ResolveGraphics((GraphicsHandle*)measGraphics).SetEnteredAnnotation(set);
    }
    internal static unsafe bool GetEnteredAnnotation()
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).GetEnteredAnnotation();
    }
    internal static unsafe bool DrawCircleEntity(tagPOINT pt1, tagPOINT pt2)
    {
        // Mirrors DrawCircleBetween, but on measGraphics. The overload below adds the caller's
        // Graphics and a display flag.
        return ResolveGraphics((GraphicsHandle*)measGraphics).DrawCircleEntity(pt1, pt2);
    }
    internal static unsafe bool DrawCircleEntity(Graphics graphics, tagPOINT pt1, tagPOINT pt2, bool display)
    {
        return ResolveGraphics((GraphicsHandle*)measGraphics).DrawCircleEntity(graphics, pt1, pt2, display);
    }
}
