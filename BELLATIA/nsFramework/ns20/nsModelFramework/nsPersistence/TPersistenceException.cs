using System;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsPersistence
{
	/// <summary>
	/// Exception used when a persistence operation (read, write etc.) fails.
	/// </summary>
	public class TPersistenceException : Exception
	{
		/// <summary>
		/// Creates an empty persistence exception.
		/// </summary>
		public TPersistenceException()
			: base() { }
		/// <summary>
		/// Creates a persistence exception with a message.
		/// </summary>
		/// <param name="AIMessage">The message for the exception.</param>
		public TPersistenceException(String AIMessage)
			: base(AIMessage) { }
		/// <summary>
		/// Creates a persistence exception with messages.
		/// </summary>
		/// <param name="AIFormatMessage">The formatted message for the exception.</param>
		/// <param name="AIFormatParams">The formatted params for the exception message.</param>
		public TPersistenceException(String AIFormatMessage, params string[] AIFormatParams)
			: base(string.Format(AIFormatMessage, AIFormatParams)) { }
		/// <summary>
		/// Creates a persistence exception with a message and inner exception
		/// </summary>
		/// <param name="AIMessage">The message for the exception.</param>
		/// <param name="AIInnerException">Exception to insert as inner exception.</param>
		public TPersistenceException(String AIMessage, Exception AIInnerException)
			: base(AIMessage, AIInnerException) { }
		/// <summary>
		/// Creates a persistence exception with messages.
		/// </summary>
		/// <param name="AIFormatMessage">The formatted message for the exception.</param>
		/// <param name="AIInnerException">Exception to insert as inner exception.</param>
		/// <param name="AIFormatParams">The formatted params for the exception message.</param>
		public TPersistenceException(String AIFormatMessage, Exception AIInnerException, params string[] AIFormatParams)
			: base(string.Format(AIFormatMessage, AIFormatParams), AIInnerException) { }
		/// <summary>
		/// Persistence base exception constructor.
		/// </summary>
		/// <param name="AIInfo">Serialization info.</param>
		/// <param name="AIContext">Streaming context.</param>
		protected TPersistenceException(SerializationInfo AIInfo, StreamingContext AIContext)
			: base(AIInfo, AIContext) { }
	}
}
