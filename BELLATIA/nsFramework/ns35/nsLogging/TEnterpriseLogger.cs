using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using nsBELLATIA.nsFramework.ns20.nsLogging;

namespace nsBELLATIA.nsFramework.ns35.nsLogging
{
    /// <summary>
    /// Class providing methods for logging.
    /// </summary>
    public class TEnterpriseLogger : ILogger
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public TEnterpriseLogger()
        {
            // Every construction writes an entry through the static Logger facade, so each new
            // instance shows up in the log.
            Logger.Write(TEnterpriseLoggerRES.Info_LoggerInitialized);
        }

        /// <summary>
        /// Logs a message of a certain event type's category. Message logged as string type.
        /// </summary>
        /// <param name="AIMessage">Message to write to log device.</param>
        /// <param name="AIEventType">Event type to be used for category.</param>
        public void Write(string AIMessage, TraceEventType AIEventType)
        {
            // The event type's name is used as the category, so TraceEventType.Warning logs under
            // the category "Warning".
            Logger.Write(AIMessage, AIEventType.ToString());
        }

        /// <summary>
        /// Logs a message of a certain event type's category. Message logged as object.
        /// </summary>
        /// <param name="AIValue">Value to write to log device.</param>
        /// <param name="AIEventType">Event type to be used for category.</param>
        public void Write(object AIValue, TraceEventType AIEventType)
        {
            Logger.Write(AIValue, AIEventType.ToString());
        }

        /// <summary>
        /// Logs a message. Message logged as string type.
        /// </summary>
        /// <param name="AIMessage">Message to write to log device.</param>
        /// <param name="AICategory">Category to use as string.</param>
        public void Write(string AIMessage, string AICategory)
        {
            Logger.Write(AIMessage, AICategory);
        }

        /// <summary>
        /// Logs a message. Message logged as string type.
        /// </summary>
        /// <param name="AIValue">Value to write to log device.</param>
        /// <param name="AICategory">Category to use as string.</param>
        public void Write(object AIValue, string AICategory)
        {
            Logger.Write(AIValue, AICategory);
        }

        /// <summary>
        /// Logs a message. Message logged as string type.
        /// </summary>
        /// <param name="AIMessage">Message to write to log device.</param>
        public void Write(string AIMessage)
        {
            // Without a category the Enterprise Library default category is used.
            Logger.Write(AIMessage);
        }

        /// <summary>
        /// Logs a message. Message logged as object.
        /// </summary>
        /// <param name="AIValue">Value to write to log device.</param>
        public void Write(object AIValue)
        {
            Logger.Write(AIValue);
        }
    }
}
