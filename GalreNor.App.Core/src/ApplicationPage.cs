namespace GalreNor.App.Core
{
    /// <summary>
    /// The pages the main window can show.
    /// </summary>
    public enum ApplicationPage
    {
        ScanPage
    }
}
