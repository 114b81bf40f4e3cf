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
        /// Serialization Constructor.
        /// </summary>
        /// <param name="AIInfo">Serialization Info.</param>
        /// <param name="AIContext">Streaming Context.</param>
        private TLicenseException(SerializationInfo AIInfo, StreamingContext AIContext): 
            base(AIInfo, AIContext)
        {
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
    }
}
