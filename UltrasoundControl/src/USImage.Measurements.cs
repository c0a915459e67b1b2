using System;
using System.Drawing;

/// 
///  USImage measurement side: a measurement finished with the mouse, the measurements drawn over the image
///  (and the one being dragged), annotation text input and the automatic bladder volume of a frame
/// 
internal unsafe partial class USImage
{
    // The mouse went down on the still image: an M-mode caliper or vector tip is taken, a zoom box or a measurement
    // starts, or (automatic bladder volume) an edge point of the bladder outline is corrected
    public void ButtonMouseDown(Point pt)
    {
        if (!GetScanRunning() && !Module1.GetCineRunning())
        {
            bMouseDown = true;
            bMouseUp = false;
            bMouseMoving = false;

            SetStartingMouseLocation(pt);
            SetCurrentMouseLocation(pt);

            if (Module1.GetM_Mode())
            {
                bTouchedTimeCaliper1 = pt.Y > MmodeImgRect.Y && Math.Abs(pt.X - iTimeCaliper1) <= 5;
                bTouchedTimeCaliper2 = !bTouchedTimeCaliper1 && pt.Y > MmodeImgRect.Y && Math.Abs(pt.X - iTimeCaliper2) <= 5;
                bTouchedDistCaliper1 = pt.Y > MmodeImgRect.Y && Math.Abs(pt.Y - iDistCaliper1) <= 5;
                bTouchedDistCaliper2 = !bTouchedDistCaliper1 && pt.Y > MmodeImgRect.Y && Math.Abs(pt.Y - iDistCaliper2) <= 5;
                bTouchedVectorTip = Math.Abs(pt.X - ptVectorTip.X) <= 10 && Math.Abs(pt.Y - ptVectorTip.Y) <= 10;
            }
            else if (GetZoomingEnabled())
            {
                m_bZoomingStarted = true;
                ptZoomBoxStartPt = pt;
                ptZoomBoxUpperLeft = pt;
                ptZoomBoxLowerRigth = pt;
            }
            else if (!Module1.EnableMeasurements() && Module1.GetCalculationType() == tagCALCULATIONTYPE.AUTO_BLADDER_VOLUME)
            {
                Module1.SetCorrectedVBPoint(Module1.PointToPOINT(pt));
                Module1.SetVBCorrected(true);
            }
            else
            {
                m_AnnotationPoint = pt;
            }
        }
    }

    void FinishMeasurement(tagPOINT pt)
    {
        tagPOINT start = Module1.PointToPOINT(ptMouseStart);

        if (Module1.CheckDistanceDescriptionField(start))
        {
            // the distance description field was dragged to pt
            Module1.UpdateDistanceDescriptionLocation(pt);
        }
        else
        {
            switch (Module1.GetMeasurementType())
            {
                case tagMEASUREMENT.kDistance:
                    Module1.DrawDistanceEntity(start, pt);
                    break;
                case tagMEASUREMENT.kCircle:
                    Module1.DrawCircleEntity(start, pt);
                    break;
                case tagMEASUREMENT.kAngle360:
                    Module1.DrawAngleFromCenterEntity(start, pt);
                    break;
                case tagMEASUREMENT.kFreeHand:
                    // the outline dragged since the mouse went down is closed back to its first point
                    if (m_bFreehandAreaFlag)
                    {
                        Module1.StoreDataPoint(pt);
                        Module1.DrawFreehandAreaLine(pt, Module1.PointToPOINT(ptAnchor), true);
                        m_bFreehandAreaFlag = false;
                    }
                    break;
                case tagMEASUREMENT.k5Point:
                    // five clicks make a closed curve
                    if (m_iDataPtsIdx == 0)
                    {
                        Module1.RemoveUnfinishedEntity();
                        ptAnchor = Module1.POINTToPoint(pt);
                    }
                    Module1.StoreDataPoint(pt);
                    if (++m_iDataPtsIdx == 5)
                    {
                        Module1.DrawFreehandAreaLine(pt, Module1.PointToPOINT(ptAnchor), true);
                        m_iDataPtsIdx = 0;
                    }
                    break;
                case tagMEASUREMENT.kAngle:
                    // three clicks: one arm's end, the vertex, the other arm's end
                    Module1.IncrementAngleMeasurementPoint();
                    switch (Module1.GetAngleMeasurementPoints())
                    {
                        case 1:
                            ptAngleStart = Module1.POINTToPoint(pt);
                            break;
                        case 2:
                            ptAngleMid = Module1.POINTToPoint(pt);
                            break;
                        default:
                            ptAngleEnd = Module1.POINTToPoint(pt);
                            Module1.DrawAngleEntity(Module1.PointToPOINT(ptAngleStart), Module1.PointToPOINT(ptAngleMid), pt);
                            Module1.SetAngleMeasurementPoints(0);
                            break;
                    }
                    break;
                case tagMEASUREMENT.kPointer:
                    // the end of the last pointer is moved, else a new pointer points at pt
                    if (Module1.CheckPointerEndLocation(start))
                        Module1.UpdatePointerEndLocation(pt);
                    else
                        Module1.Pointer(pt);
                    break;
                case tagMEASUREMENT.kAnnotation:
                    // a click ends the annotation being typed; the next one is typed where the mouse went down
                    Module1.EnterAnnotation();
                    Module1.SetInAnnotation(false);
                    m_sAnnotation = string.Empty;
                    break;
            }
        }

        RefreshDisplay();
    }

    void MeasurementsOverlay()
    {
        bool dragging = bMouseDown && bMouseMoving && !Module1.GetM_Mode();
        tagPOINT start = Module1.PointToPOINT(ptMouseStart);
        tagPOINT curr = Module1.PointToPOINT(ptMouseCurr);

        // the freehand outline follows the mouse: its points are kept with the unfinished entity
        if (dragging && !m_bZoomingStarted && Module1.GetMeasurementType() == tagMEASUREMENT.kFreeHand)
        {
            if (!m_bFreehandAreaFlag)
            {
                Module1.RemoveUnfinishedEntity();
                Module1.StoreDataPoint(start);
                ptAnchor = ptMouseStart;
                m_bFreehandAreaFlag = true;
            }
            Module1.StoreDataPoint(curr);
        }

        // the finished measurements, the M-mode overlay and the automatic bladder volume over the image just shown
        Module1.RedrawAllEntities();
        if (Module1.GetM_Mode())
            DrawMmodeOverlay();
        if (GetPerformingViewBladder())
            Module1.DisplayAutoBladderVolume(iAutoVolumeQuality, true);

        if (!dragging)
            return;

        // what is being dragged
        if (m_bZoomingStarted)
        {
            ptZoomBoxLowerRigth = ptMouseCurr;
            Rectangle box = Rectangle.FromLTRB(Math.Min(ptZoomBoxUpperLeft.X, ptMouseCurr.X), Math.Min(ptZoomBoxUpperLeft.Y, ptMouseCurr.Y),
                                               Math.Max(ptZoomBoxUpperLeft.X, ptMouseCurr.X), Math.Max(ptZoomBoxUpperLeft.Y, ptMouseCurr.Y));
            gImageGraphics.DrawRectangle(Pens.Yellow, box);
        }
        else if (Module1.CheckDistanceDescriptionField(start))
        {
            Module1.DrawDistanceDescription(gImageGraphics, curr);
        }
        else
        {
            switch (Module1.GetMeasurementType())
            {
                case tagMEASUREMENT.kDistance:
                case tagMEASUREMENT.kAngle360:
                    Module1.DisplayDistanceEntity(gImageGraphics, start, curr);
                    break;
                case tagMEASUREMENT.kCircle:
                    Module1.DrawCircleEntity(gImageGraphics, start, curr, false);
                    break;
            }
        }
    }

    public void AnnotationCharInput(string nChar)
    {
        m_bAnnotating = true;

        // typing starts an annotation where the mouse was last pressed
        if (!Module1.GetInAnnotation())
        {
            m_sAnnotation = string.Empty;
            fixed (char* empty = m_sAnnotation)
            {
                Module1.SetAnnotations(empty);
            }
            Module1.Cursor(Module1.PointToPOINT(m_AnnotationPoint), true);
            Module1.SetInAnnotation(true);
        }

        if (nChar == "\b")
        {
            Module1.BackspacingAnnotation();
        }
        else if (nChar == "\r" || nChar == "\n")
        {
            Module1.EnterAnnotation();
            Module1.SetInAnnotation(false);
        }
        else
        {
            string text = new string(Module1.GetAnnotations()) + nChar;
            fixed (char* s = text)
            {
                Module1.SetAnnotations(s);
            }
        }
        m_sAnnotation = new string(Module1.GetAnnotations());

        // redraw the still image, then the measurements and the annotation
        PreDrawImageGraphics();
        DrawNewImageGraphics();
    }

    // quality (0..3) of the last automatic bladder volume
    private int iAutoVolumeQuality;

    // The automatic bladder volume of the frame in 'bmp' (drawn into the image rectangle); MeasurementsOverlay shows it
    public void ProcessAutoBladderVolume(Bitmap bmp)
    {
        int quality = 0;
        float scale = (float)ImageRect.Height / bmp.Height;

        Module1.InitializeAutoBladderBitmap(bmp, iImgXOff, iImgYOff);
        Module1.AutomaticBladderVolumeCalculation(bmp, m_iCurrentFrameIdx, scanConverter.ZeroOfYScale, scale, m_bVolumeDisplayed, &quality);
        iAutoVolumeQuality = quality;
        m_bVolumeDisplayed = true;
    }
}
