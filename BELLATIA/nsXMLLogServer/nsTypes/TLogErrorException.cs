using System;

namespace nsXMLLogServer.nsTypes
{
    /// <summary>
    /// Exception beim Fehlgeschlagenen Log
    /// </summary>
    public class TLogErrorException : Exception
    {
        private TLogEntry _LogErrorEntry;
        /// <summary>
        /// Log-Fehler Instanz
        /// </summary>
        public TLogEntry LogErrorEntry
        {
            get { return _LogErrorEntry; }
        }

        /// <summary>
        /// Static because it runs in the base constructor call; a null entry yields a fixed text
        /// instead of a call on null.
        /// </summary>
        private static string GetMessage(TLogEntry ALogErrorEntry)
        {
            if (ALogErrorEntry != null)
                return ALogErrorEntry.CreateStringLog();
            else
                return "LogEntry not available !";
        }

        /// <summary>
        /// Konstruktor der Exceptionklasse
        /// </summary>
        /// <param name="ALogErrorEntry">Log Fehler Entry</param>
        public TLogErrorException(TLogEntry ALogErrorEntry)
            : base(GetMessage(ALogErrorEntry))
        {
            // May be null; LogErrorEntry then returns null.
            _LogErrorEntry = ALogErrorEntry;
        }
    }
}
