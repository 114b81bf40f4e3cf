using System;

namespace nsXMLLogServer.nsTypes
{
    /// <summary>
	/// Schnittstelle für den LogServer.
	/// </summary>
    public interface ILogServer : ILog
    {
        #region Property Deklarationen

        /// <summary>
        /// Ereigniss bei neuem Log-Eintrag
        /// </summary>
        event TOnLog OnLog;

        /// <summary>
        /// Liefert den Schnittstelle für normalen und erweiterte Config-Einstellungen.
        /// </summary>
        ILogConfig LogConfig { get; }

        #endregion Property Deklarationen

        #region Methode Deklarationen

        /// <summary>
        /// Liest die Protokolldatei neu ein.
        /// </summary>
        /// <returns>Die Anzahl der Einträge in der Datei</returns>
        int UpdateLogDaten();

        /// <summary>
        /// Liest die Protokolldatei neu ein.
        /// </summary>
        void UpdateLogDatenAsync();

        /// <summary>
        /// Löscht die Protokolldatei.
        /// </summary>
        void ClearLog();

        /// <summary>
        /// Such-Methode u den LogPool durchsuchen zu können.
        /// </summary>
        /// <param name="ALogEntryType">Der Typ des Objektes vom TLogEntry</param>
        /// <returns>Liefert die Einträge, die dem selben Typ entsprechen.</returns>
        TLogEntry[] SearchLogPool(Type ALogEntryType);

        /// <summary>
        /// Abmeldung vom LogServer.
        /// </summary>
        void Close();

        #endregion Methode Deklarationen
    }
}
