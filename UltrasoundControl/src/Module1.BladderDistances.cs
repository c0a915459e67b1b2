/////////////////////////////////////////////////////////////////////////////
// Module1 - values of the measurement graphics and the automatic bladder volume

// the tests check the measurement values that the control does not return
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("GalreNorTests")]

internal partial class Module1
{
  // the bladder's three diameters (mm) found by the last automatic volume calculation
  internal static int iBladderDistance1;
  internal static int iBladderDistance2;
  internal static int iBladderDistance3;

  // a screen point as the measurement graphics take it
  internal static tagPOINT PointToPOINT(System.Drawing.Point pt)
  {
    tagPOINT result = default(tagPOINT);
    result.x = pt.X;
    result.y = pt.Y;
    return result;
  }
}
