using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace nsBELLATIA.nsFramework.ns20.nsCryptography {
    /// <summary>
    /// Exception class for nsCryptography namespace
    /// </summary>
    public class TCryptographyException : Exception {
        /// <summary>
        /// Creates an Instance.
        /// </summary>
        public TCryptographyException() { }
        /// <summary>
        /// Creates an Instance.
        /// </summary>
        /// <param name="AMessage">Error message</param>
        public TCryptographyException(String AMessage) : base(AMessage) { }
        /// <summary>
        /// Creates an Instance.
        /// </summary>
        /// <param name="AFormatMessage">Format Error message</param>
        /// <param name="AFormatParams">Format Error params</param>
        public TCryptographyException(String AFormatMessage, params string[] AFormatParams) : base(string.Format(AFormatMessage, AFormatParams)) { }
        /// <summary>
        /// Creates an Instance.
        /// </summary>
        /// <param name="AMessage">Error message</param>
        /// <param name="AInnerException">Inner exception</param>
        public TCryptographyException(String AMessage, Exception AInnerException) : base(AMessage, AInnerException) { }
        /// <summary>
        /// Creates an Instance.
        /// </summary>
        /// <param name="AFormatMessage">Format Error message</param>
        /// <param name="AInnerException">Inner exception</param>
        /// <param name="AFormatParams">Format Error params</param>
        public TCryptographyException(String AFormatMessage, Exception AInnerException, params string[] AFormatParams) : base(String.Format(AFormatMessage, AFormatParams), AInnerException) { }
       /// <summary>
        /// Creates an Instance.
       /// </summary>
       /// <param name="AInfo"></param>
       /// <param name="AContext"></param>
        protected TCryptographyException (System.Runtime.Serialization.SerializationInfo AInfo, System.Runtime.Serialization.StreamingContext AContext) : base(AInfo, AContext) { }
    }
}
