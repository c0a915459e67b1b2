/*
 * A class with two private ushort fields, left at zero by its empty constructor.
 */
using UtilsLibrary;

namespace DataPersistance
{
    public class DataFiles 
    {
        private ushort wOldMilliseconds;
        private ushort wOldSeconds;

        public DataFiles() 
        {
        }
    }
}
