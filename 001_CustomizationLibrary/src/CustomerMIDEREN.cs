/*
 * Stores the name of the file currently being worked on, which callers set and read through one
 * property, and supports the standard dispose pattern so a host can release the object.
 */
using System;

namespace CustomizationLibrary
{
    public class CustomerMIDEREN : IDisposable
    {
        private string CurrentFileName;
        private uint RESTOREDOCSNEWULTRASOUND;
        private uint RESTOREDOCSULTRASOUNDREVIEW;

        public CustomerMIDEREN()
        {

        }
        void alz()
        {

        }//alz

        #region Dedicated local attributes


        /// <summary>
        /// Plain pass-through to CurrentFileName with no checks, so a null or empty name is stored
        /// and returned as given.
        /// </summary>
        public string MIDERENCurrentFileName
        {
            set { CurrentFileName = value; }
            get { return CurrentFileName; }
        }
        #endregion

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
        }//Dispose   

        public void Dispose()
        {
            // Passing true tells overrides of the virtual Dispose(bool) that the call came from
            // code rather than from a finalizer.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        #endregion

    }//CustomerMIDEREN
}
