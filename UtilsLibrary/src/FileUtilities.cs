using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UtilsLibrary
{
    // <summary>File and folder helpers: the special (per-user application data) folder,
    // copying files and folders, finding files and making folders.</summary>
    public class FileUtilities : IDisposable
    {
        public FileUtilities()
        {
        }

        // <summary>Prefix a relative path (e.g. "\GalreNor\Settings\") with the local application
        // data folder. A path that already starts with that folder is left as it is.</summary>
        public void AppendToSpecialFolderPath(ref string path)
        {
            if (path == null)
                return;
            string special = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (path.StartsWith(special, StringComparison.OrdinalIgnoreCase))
                return;
            path = special + path;
        }

        // <summary>The folder that holds the application (no trailing separator).</summary>
        public string GetApplicationFolder()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        }

        // <summary>Copy all files from the source folder to the destination folder (made if missing).
        // Return the number of files copied. Sub-folders are ignored.</summary>
        public int CopyThisFolder(string source, string destination)
        {
            int copied = 0;
            if (!Directory.Exists(source))
                return 0;
            Directory.CreateDirectory(destination);
            foreach (string file in Directory.GetFiles(source))
            {
                if (CopyThisFile(file, destination + @"\" + Path.GetFileName(file)))
                    copied++;
            }
            return copied;
        }

        // <summary>Copy a file, overwriting the destination; a file copied onto itself is left as it is.
        // Return true if success else false.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CopyThisFile(string source, string destination)
        {
            try
            {
                if (string.Equals(Path.GetFullPath(source.Replace('\\', '/')), Path.GetFullPath(destination.Replace('\\', '/')), StringComparison.OrdinalIgnoreCase))
                    return File.Exists(source);
                File.Copy(source, destination, true);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool FindThisFile(string fileName)
        {
            return File.Exists(fileName);
        }

        // <summary>Make a folder (and its parents). Return true if it exists afterwards.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool MakeFolder(string folder)
        {
            try
            {
                Directory.CreateDirectory(folder);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
