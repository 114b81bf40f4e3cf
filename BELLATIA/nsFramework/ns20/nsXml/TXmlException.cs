using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace nsBELLATIA.nsFramework.ns20.nsXml {
    /// <summary>
    /// Exception class for nsXml namespace
    /// </summary>
    public class TXmlException : Exception {
        /// <summary>
        /// Creates an Instance.
        /// </summary>
        public TXmlException() { }
        /// <summary>
        /// Creates an Instance.
        /// </summary>
        /// <param name="AMessage">Error message</param>
        public TXmlException(String AMessage) : base(AMessage) { }
        /// <summary>
        /// Creates an Instance.
        /// </summary>
        /// <param name="AFormatMessage">Format Error message</param>
        /// <param name="AFormatParams">Format Error params</param>
        public TXmlException(String AFormatMessage, params string[] AFormatParams) : base(string.Format(AFormatMessage, AFormatParams)) { }
        /// <summary>
        /// Creates an Instance.
        /// </summary>
        /// <param name="AMessage">Error message</param>
        /// <param name="AInnerException">Inner exception</param>
        public TXmlException(String AMessage, Exception AInnerException) : base(AMessage, AInnerException) { }
        /// <summary>
        /// Creates an Instance.
        /// </summary>
        /// <param name="AFormatMessage">Format Error message</param>
        /// <param name="AInnerException">Inner exception</param>
        /// <param name="AFormatParams">Format Error params</param>
        public TXmlException(String AFormatMessage, Exception AInnerException, params string[] AFormatParams) : base(String.Format(AFormatMessage, AFormatParams), AInnerException) { }
       /// <summary>
        /// Creates an Instance.
       /// </summary>
       /// <param name="AInfo"></param>
       /// <param name="AContext"></param>
        protected TXmlException (System.Runtime.Serialization.SerializationInfo AInfo, System.Runtime.Serialization.StreamingContext AContext) : base(AInfo, AContext) { }
    }
}
