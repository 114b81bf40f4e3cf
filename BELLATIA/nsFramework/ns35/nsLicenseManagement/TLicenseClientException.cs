using System;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
	/// <summary>
	/// Exception in the client aplication
	/// </summary>
	public class TLicenseClientException : Exception
	{
		/// <summary>
		/// Constructor A
		/// </summary>
		public TLicenseClientException()
			: base()
		{
		}

		/// <summary>
		/// Constructor B
		/// </summary>
		/// <param name="AIMessage">Message to send to user</param>
		public TLicenseClientException(string AIMessage)
			: base(AIMessage)
		{
		}

		/// <summary>
		/// Constructor C
		/// </summary>
		/// <param name="AIMessage">Message to send to user</param>
		/// <param name="AIInnerException">Inner Exception</param>
		public TLicenseClientException(string AIMessage, Exception AIInnerException)
			: base(AIMessage, AIInnerException)
		{
		}

		/// <summary>
		/// Constructor D
		/// </summary>
		/// <param name="AIInfo">Serialization Info</param>
		/// <param name="AIContext">Serialization Context</param>
		protected TLicenseClientException(SerializationInfo AIInfo, StreamingContext AIContext)
			: base(AIInfo, AIContext)
		{
		}
	}
}
