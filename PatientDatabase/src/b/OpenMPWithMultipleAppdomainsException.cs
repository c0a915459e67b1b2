using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace b
{
    /// <summary>
    /// Thrown when an attempt is made to load a /openmp module into an appdomain which has already loaded a different /openmp module.
    /// </summary>
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : Exception
    {
        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context)
        : base(info, context)
        {
        }

        /// <summary>
        /// OpenMPWithMultipleAppdomainsException - Initializes the OpenMPWithMultipleAppdomainsException.
        /// </summary>
        public OpenMPWithMultipleAppdomainsException()
        {
        }
    }
}
