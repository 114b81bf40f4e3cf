using System.Diagnostics;

namespace nsBELLATIA.nsFramework.ns20.nsLogging
{
	/// <summary>
	/// Hält die Nachricht als einen Trace fest. Dabei werden die Messages design-
	/// time gesammelt und ohne weitere Konfiguration ausgegeben.
	/// </summary>
	public class TTraceLogger : ILogger
	{
		/// <summary>
		/// Trace.Write appends no line break. Output depends on the configured trace listeners.
		/// </summary>
		public void Write(object AIValue)
		{
			System.Diagnostics.Trace.Write(AIValue);
		}

		public void Write(string AIMessage)
		{
			System.Diagnostics.Trace.Write(AIMessage);
		}

		public void Write(object AIValue, string AICategory)
		{
			System.Diagnostics.Trace.Write(AIValue, AICategory);
		}

		public void Write(string AIMessage, string AICategory)
		{
			System.Diagnostics.Trace.Write(AIMessage, AICategory);
		}

		public void Write(object AIValue, System.Diagnostics.TraceEventType AIEventType)
		{
			// The event type is passed as the category name, for example "Warning".
			System.Diagnostics.Trace.Write(AIValue, AIEventType.ToString());
		}

		public void Write(string AIMessage, System.Diagnostics.TraceEventType AIEventType)
		{
			System.Diagnostics.Trace.Write(AIMessage, AIEventType.ToString());
		}
	}
}
