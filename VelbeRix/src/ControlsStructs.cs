/*
 * Declares a parameterless, void delegate type for hard-button handlers.
 */
namespace VelbeRix
{
    namespace Controls
    {
        #region Event handler structures

        public delegate void NewHardButtonHandler();

        #endregion
    }
}
