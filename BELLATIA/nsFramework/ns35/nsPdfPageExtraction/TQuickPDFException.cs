/*
 * Exception type for PDF page extraction errors, offering the usual constructors including the
 * protected serialization one.
 */
using System;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns35.nsPdfPageExtraction
{
    public class TQuickPDFException : Exception
    {
        public TQuickPDFException() : base() { }

        public TQuickPDFException(String AIMessage) : base(AIMessage) { }

        public TQuickPDFException(String AIMessage, Exception AIInnerException) : base(AIMessage, AIInnerException) { }

        protected TQuickPDFException(SerializationInfo AIInfo, StreamingContext AIContext) : base(AIInfo, AIContext) { }
    }
}
