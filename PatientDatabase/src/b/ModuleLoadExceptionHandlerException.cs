using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace b
{
    /// <summary>
    /// Thrown when an exception has occurred while invoking the body of an exception handler or finally block.  This exception is wrapped in a ModuleLoadException.
    /// </summary>
    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

        private Exception m_nestedException;
        
        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));

            GC.KeepAlive(this);
        }

        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
            : base(message, innerException)
        {
            this.NestedException = nestedException;
        }


        /// <summary>
        /// NestedException - C++ exception that caused the current exception and its InnerException owner to be raised.
        /// </summary>
        public Exception NestedException
        {
            get { return m_nestedException; }
            set { m_nestedException = value; }
        }

        /// <summary>
        /// ToString - get a string representation of the ModuleLoadExceptionHandlerException.
        /// </summary>
        public override string ToString()
        {
            string innerMessage = (InnerException == null) ? string.Empty : InnerException.ToString();
            string nestedMessage = (NestedException == null) ? string.Empty : NestedException.ToString();
            
            object[] args = new object[4];
            
            Type thisType = this.GetType();
            
            args[0] = thisType;
            
            args[1] = (Message != null) ? Message : string.Empty;
            
            args[2] = (innerMessage != null) ? innerMessage : string.Empty;
            
            args[3] = (nestedMessage != null) ? nestedMessage : string.Empty;

            string compleateString = string.Format(formatString, args);

            GC.KeepAlive(this);

            return compleateString;
        }

        /// <summary>
        /// GetObjectData - Adds the nested exception to the serialization data.
        /// </summary>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("NestedException", NestedException, typeof(Exception));

            GC.KeepAlive(this);
        }
    }
}
