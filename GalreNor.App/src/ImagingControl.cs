using UltrasoundControl;

namespace GalreNor.App
{
    /// <summary>
    /// The imaging control the screens drive, the customer interface they show, and the start-up
    /// flags they wait for before they pass settings to the control.
    /// </summary>
    public static class ImagingControl
    {
        public static UltrasoundArrayControl ImagingHandle;
        public static CustomInterface CustomInterfaceHandle;

        // set true by the main window once the control's hardware is initialized
        public static bool ProbeInitialized;
        // set true by the main window once it is loaded
        public static bool ApplicationInitialized;
        // device pixels per WPF unit of the main window
        public static double WindowScale = 1.0;
    }
}
