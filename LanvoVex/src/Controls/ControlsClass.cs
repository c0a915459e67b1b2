namespace LanvoVex.Controls
{
    // Class responsible for sending commands to the USB hardware.
    internal class ControlsClass
    {
        #region Private Declarations

        // Declare vendor requests for the control endpoint, which must match the values used in the library portion
        internal const byte VR_EEPROM16 = 0xD7;
        internal const byte VR_FPGA = 0xD8;
        internal const byte VR_FIFORESET = 0xD9;

        internal const byte VR_READ_HW_BUTTON = 0xDA;
        internal const byte VR_WRITE_AFE = 0xDB;
        internal const byte VR_OEM_REQUEST = 0xDC;
        #endregion

        internal ControlsClass()
        {
            // Constructor.
        }

        internal static bool DoFifoReset()
        {
            // Do a ResetFIFO vendor request to reset the firmware's DMS-FPGA transfers.
            return LanvoVex.UsbAccess.UsbAccessApi.DoControlWriteTransfer(VR_FIFORESET, null, 0, 0, 0);
        }

        internal static void DoUsbAndFifoReset()
        {
            //  reset the Data FIFO
            DoFifoReset();

            //  reset the PC USB stack
            LanvoVex.UsbAccess.UsbAccessApi.AbortUsbData();
            LanvoVex.UsbAccess.UsbAccessApi.FlushUsbData();
            LanvoVex.UsbAccess.UsbAccessApi.ResetUsbData();
        }
    }
}
