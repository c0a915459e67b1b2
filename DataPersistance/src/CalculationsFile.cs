/*
 * Adds no state or file access to ConfigFiles: constructing it only runs the base path setup and
 * first-start copy, and disposing it forwards to the base class.
 */
using UtilsLibrary;

namespace DataPersistance
{
    public class CalculationsFile : ConfigFiles
    {
        public CalculationsFile() : base()
        {
        }
        void ReleaseResources()
        {
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                {
                try
                    {
                    }
                finally
                    {
                    base.Dispose(true);
                    }
                }
            else
                {
                base.Dispose(false);
                }
        }
    }
}
