/*
 * Response-error exception that adds no state of its own. Each constructor passes the exception,
 * class and instance codes, with an optional message and inner exception, straight to
 * TErrorCodeException. The private constructor lets the base type restore those values on
 * deserialization, and the internal ones keep raising it inside this assembly.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement {
	public sealed class TResponseErrorException: TErrorCodeException {
		private TResponseErrorException(SerializationInfo AIInfo,StreamingContext AIContext) : base(AIInfo,AIContext) {
		}
		internal TResponseErrorException(uint AIExceptionCode,uint AIClassCode,uint AIInstanceCode) :
			base(AIExceptionCode,AIClassCode,AIInstanceCode) {
		}
		internal TResponseErrorException(uint AIExceptionCode,uint AIClassCode,uint AIInstanceCode,Exception AIInnerException) :
			base(AIExceptionCode,AIClassCode,AIInstanceCode,AIInnerException) {
		}
		internal TResponseErrorException(uint AIExceptionCode,uint AIClassCode,uint AIInstanceCode,string AIMessage) :
			base(AIExceptionCode,AIClassCode,AIInstanceCode,AIMessage) {
		}
		internal TResponseErrorException(uint AIExceptionCode,uint AIClassCode,uint AIInstanceCode,string AIMessage,Exception AIInnerException) :
			base(AIExceptionCode,AIClassCode,AIInstanceCode,AIMessage,AIInnerException) {
		}
	}
}
