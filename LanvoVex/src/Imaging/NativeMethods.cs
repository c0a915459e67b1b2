using System;
using System.Runtime.InteropServices;


namespace LanvoVex.Imaging
{ /// <summary>
  /// NativeMethods class
  /// </summary>
  /// 
    internal static class NativeMethods
    {
        [DllImport("IntersonCFM", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void CFMData(IntPtr INbuffer, IntPtr OUTbuffer);
        /// <summary>
        /// This method allocates memory for CFM image processing.
        /// </summary>
        /// <param name="HighLow">High/Low configuration flag: 0: High configuration or 1: Low configuration</param>
        /// <param name="inILASet">CFM ILA setting obtained using CFM_Header::get_MIDAS_IlaFromAngle method.</param>
        /// <param name="inoneSideMedianLengthSet">The length (in number of samples) of a one-side of a median filter for artifact removal function.</param>
        ///  Its value should an odd number of 3 or more. 
        ///  If it's specified as an even number, then median length value will be (inoneSideMedianLengthSet + 1).  
        /// <param name="inWall_FilterSelectionSet">Changes the low pass (Wall) filter in CFM processing by the following values:
        /// 0=0.5MHz,
        /// 1=1.0MHz,
        /// 2=1.5MHz,
        /// 3=2.0MHz
        /// ,4=2.5MHz (V50 only)
        /// ,5=3.0MHz (V50 only)
        ///  </param>
        /// <param name="inBP_FilterSelectionSet">Changes the band pass filter in CFM processing by the following values:
        /// 0=2MHz,
        /// 1=4MHz,
        /// 2=6MHz,
        /// 3=8MHz,
        /// 4=1MHz (PHASE 2 only),
        /// 5=3MHz (PHASE 2 only),
        /// 6=Average two frames (PHASE 2 only)
        /// </param>
        /// <param name="inBPGainSet">Band Pass filter gain value between 0 and 1. Recommended default is 0.8.</param>
        /// <param name="inSensSet">CFM Persistence: Library currently allows values up to: 32</param>
        /// <param name="inGainSet">CFM Gain setting (gain value between 0 and 255)</param>
        /// <param name="inrangeGainCompensationSet">Range Gain Compensations (RGC): value between 0.0 and 10.0. 
        /// Recommended default is 5.0.</param>
        /// <param name="invertOffsetSet">Invert Offset: INT16 value between -16384 and +16384. Recommended default 0.</param>
        [DllImport("IntersonCFM", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void AllocCfmMemory(int HighLow, ushort inILASet, ushort inoneSideMedianLengthSet, ushort inWall_FilterSelectionSet, ushort inBP_FilterSelectionSet,
            int inBPGainSet, uint inSensSet, byte inGainSet, double inrangeGainCompensationSet, Int16 invertOffsetSet);

        /// <summary>
        /// This method frees memory allocated for CFM imaging
        /// </summary>
        [DllImport("IntersonCFM", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void FreeCfmMemory();
    }
}
