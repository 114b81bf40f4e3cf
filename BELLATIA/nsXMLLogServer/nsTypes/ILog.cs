namespace nsXMLLogServer.nsTypes
{
    /// <summary>
    /// Log-Schnittstelle
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Status anzeige, ob die LogServer-Instanz Operationen ausführen kann
        /// </summary>
        bool IsClosed { get; }

        /// <summary>
        /// Fügt einen Log-Eintrag dem Logfenster hinzu.
        /// </summary>
        /// <param name="ALogEntry">Log Entry Instanz</param>
        void AddLog(TLogEntry ALogEntry);

        /// <summary>
        /// liefert den letzten Failure-Log zurück
        /// </summary>
        /// <returns></returns>
        TLogEntry GetLastFailure();

        /// <summary>
        /// Ließt den Failure-Log-Counter aus
        /// </summary>
        /// <returns></returns>
        int GetLogFailureCounter();

        /// <summary>
        /// setzt den Failure-Log-Counter auf 0 zurück
        /// </summary>
        void ResetLogFailure();
    }

    /// <summary>
    /// Änderung einer LogPool
    /// </summary>
    /// <param name="ALog">LogServer Ermittler</param>
    /// <param name="ALogEntry">Log Entry, der angehängt wurde</param>
    public delegate void TOnLog(ILog ALog, TLogEntry ALogEntry);
}
