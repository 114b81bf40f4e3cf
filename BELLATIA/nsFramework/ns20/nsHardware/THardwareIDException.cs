/*
 * Exception for this hardware namespace; only code in the same assembly can construct it. Its
 * formatting constructors run string.Format on the message with the given parameters before
 * passing it to the base class.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace nsBELLATIA.nsFramework.ns20.nsHardware {
    internal class THardwareIDException : Exception {
        internal THardwareIDException() { }
        internal THardwareIDException(string AMessage) : base(AMessage) { }
        /// <summary>
        /// A format parameter containing braces is harmless, because only AFormatMessage is parsed
        /// as a format string.
        /// </summary>
        internal THardwareIDException(String AFormatMessage, params string[] AFormatParams) : base(string.Format(AFormatMessage, AFormatParams)) { }
        internal THardwareIDException(String AMessage, Exception AInnerException) : base(AMessage, AInnerException) { }
        internal THardwareIDException(String AFormatMessage, Exception AInnerException, params string[] AFormatParams) : base(String.Format(AFormatMessage, AFormatParams), AInnerException) { }
        protected THardwareIDException (System.Runtime.Serialization.SerializationInfo AInfo, System.Runtime.Serialization.StreamingContext AContext) : base(AInfo, AContext) { }
    }
}
