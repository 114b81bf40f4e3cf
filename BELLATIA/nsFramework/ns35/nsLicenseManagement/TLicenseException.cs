using System;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
    /// <summary>
    /// LicenseFramework specific exception class based on TErrorCodeException.
    /// </summary>
    public sealed class TLicenseException : TErrorCodeException
    {
        /// <summary>
        /// Instance codes of the licence factory.
        /// </summary>
        internal enum ExceptionLevel : uint { WARNING = 1, LICENSE_FAILURE = 2 }

        /// <summary>
        /// Exception codes: a wrong call (null or empty argument) or an internal error.
        /// </summary>
        internal enum TExceptionLevel : uint { Internal = 10, Call = 11 }

        /// <summary>
        /// Class codes.
        /// </summary>
        internal enum TExceptionLocation : uint { ActivationManager = 27 }

        /// <summary>
        /// Instance codes of TActivationManager.
        /// </summary>
        internal enum TActivationManagerExceptionMessage : uint
        {
            /// <summary>
            /// Only the first member is numbered (1); the rest follow in order, so inserting or
            /// reordering changes every later code. For example, InvalidRequestPath is 7.
            /// </summary>
            ProductIDNullOrEmtpy = 1, ProductVersionNullOrEmpty, ApplicationNameNullOrEmpty, LicenseNamespaceNullOrEmpty,
            CorporationNullOrEmpty, RequestSettingsError, InvalidRequestPath, GenerateRequestError, InvalidResponsePath,
            ProcessResponseError, InvalidLicenseResponse, ActivationUrlNullOrEmpty, ActivationError
        }

        /// <summary>
        /// Serialization Constructor.
        /// </summary>
        /// <param name="AIInfo">Serialization Info.</param>
        /// <param name="AIContext">Streaming Context.</param>
        private TLicenseException(SerializationInfo AIInfo, StreamingContext AIContext): 
            base(AIInfo, AIContext)
        {
            // Also used when deserializing, so a null info is rejected here as well as by the
            // base.
            if(AIInfo == null)
            {
                throw new ArgumentNullException("AIInfo");
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="AIExceptionCode">Exception Code.</param>
        /// <param name="AIClassCode">Class Code.</param>
        /// <param name="AIInstanceCode">Instance Code.</param>
        internal TLicenseException(uint AIExceptionCode, uint AIClassCode, uint AIInstanceCode): 
            base(AIExceptionCode, AIClassCode, AIInstanceCode)
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="AIExceptionCode">Exception Code.</param>
        /// <param name="AIClassCode">Class Code.</param>
        /// <param name="AIInstanceCode">Instance Code.</param>
        /// <param name="AIInnerException">Inner Exception.</param>
        internal TLicenseException(uint AIExceptionCode, uint AIClassCode, uint AIInstanceCode, Exception AIInnerException):
            base(AIExceptionCode, AIClassCode, AIInstanceCode, AIInnerException)
        {
            
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="AIExceptionCode">Exception Code.</param>
        /// <param name="AIClassCode">Class Code.</param>
        /// <param name="AIInstanceCode">Instance Code.</param>
        /// <param name="AIMessage">Exception Message.</param>
        internal TLicenseException(uint AIExceptionCode, uint AIClassCode, uint AIInstanceCode, string AIMessage): 
            base(AIExceptionCode, AIClassCode, AIInstanceCode, AIMessage)
        {

        }

        /// <summary>
        /// The enums are cast to their numeric values, so Call with ActivationManager yields
        /// exception code 11 and class code 27.
        /// </summary>
        internal TLicenseException(TExceptionLevel AILevel, TExceptionLocation AILocation, uint AIInstanceCode, string AIMessage = null) :
            base((uint)AILevel, (uint)AILocation, AIInstanceCode, AIMessage)
        {
        }

        internal TLicenseException(TExceptionLevel AILevel, TExceptionLocation AILocation, uint AIInstanceCode, Exception AIInnerException) :
            base((uint)AILevel, (uint)AILocation, AIInstanceCode, AIInnerException)
        {
        }

        /// <summary>
        /// Each argument is cast to uint. In an unchecked build a negative instance code wraps; for
        /// example, -1 becomes 4294967295.
        /// </summary>
        internal TLicenseException(eLicenseError AIError, eLicenseObject AIObject, int AIInstanceCode) :
            base((uint)AIError, (uint)AIObject, (uint)AIInstanceCode)
        {
        }
    }
}
