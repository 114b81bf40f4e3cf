/*
 * Exception type for transformation errors, with constructors for a plain or a formatted message,
 * an optional inner exception, and the protected constructor used for deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsTransformation
{
	/// <summary>
	/// exception implementation for all exceptions occoured
	/// within the nsTransformation namespace
	/// </summary>
	public class TTransformationException : Exception
	{
		public TTransformationException()
		{
		}

		public TTransformationException(string AIMessage) : base(AIMessage)
		{
		}

		/// <summary>
		/// Formats the message with string.Format, so a placeholder index beyond AIFormatParams
		/// throws FormatException while the exception is being built.
		/// </summary>
		public TTransformationException(string AIFormatMessage, params string[] AIFormatParams)
			: base(string.Format(AIFormatMessage, AIFormatParams))
		{
			
		}

		public TTransformationException(string AIMessage, Exception AIInnerException)
			: base(AIMessage, AIInnerException)
		{
		}

		public TTransformationException(string AIFormatMessage, Exception AIInnerException, params string[] AIFormatParams)
			: base(string.Format(AIFormatMessage, AIFormatParams), AIInnerException)
		{
			
		}

		protected TTransformationException(SerializationInfo AIInfo, StreamingContext AIContext)
			: base(AIInfo, AIContext)
		{
		}
	}
}
