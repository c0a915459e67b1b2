using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UtilsLibrary
{
    public class MiscUtilities
    {
        public MiscUtilities()
        {
        }

        // <summary>True when the drive (e.g. "C:", the text before the first backslash of a path)
        // is connected and its root can be reached.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CheckDriveReady(string drive)
        {
            return Directory.Exists(drive + @"\");
        }
    }
}
