using System;

namespace nsXMLLogServer.nsTypes
{
    /// <summary>
	/// Schnittstelle für den LogServer.
	/// </summary>
    public interface ILogConfig
    {
        #region Methode Deklarationen

        /// <summary>
        /// Liest die Config-Einstellungen von der .config Datei
        /// </summary>
        TLogEntry[] LoadConfig();

        /// <summary>
        /// Speichert die Config-Einstellungen in die .config Datei
        /// </summary>
        TLogEntry[] SaveConfig();

        /// <summary>
        /// Startet den Dialog für neue Einstellungen in den ProjektLogConfig.xml
        /// </summary>
        void NewConfig();

        #endregion Methode Deklarationen

        #region Property Deklarationen

        /// <summary>
        /// Speichert bei jeden neuen Eintrag
        /// </summary>
        bool AutoSave { get; set; }

        /// <summary>
        /// Anzahl der zu löschenden Einträge sobald die maximale Anzahl überschritten ist.
        /// </summary>
        int DeleteEntryCount { get; set; }

        /// <summary>
        /// Zeit bis der LogPool neu geladen wird.
        /// </summary>
        int DeleteEntryTime { get; set; }

        /// <summary>
        /// Fehler-Log soll erstellt werden.
        /// </summary>
        bool LogError { get; set; }

        /// <summary>
        /// Fehlschlags-Log soll erstellt werden.
        /// </summary>
        bool LogFailure { get; set; }

        /// <summary>
        /// Informations-Log soll erstellt werden.
        /// </summary>
        bool LogInfo { get; set; }

        /// <summary>
        /// Warnungs-Log soll erstellt werden.
        /// </summary>
        bool LogWarning { get; set; }

        /// <summary>
        /// Anzahl der maximalen Einträge in den Logpool.
        /// </summary>
        int MaxLogPoolSize { get; set; }

        /// <summary>
        /// Über das (Log)-Error-Ereigniss eine Exception auslösen.
        /// </summary>
        bool RaiseExceptions { get; set; }

        /// <summary>
        /// Erstellen eines EventLogs bei kritischen Situation im Logserver.
        /// </summary>
        bool WriteAppEventLog { get; set; }

        /// <summary>
        /// Bei einer LogPool-Überschreitung wird das gesamte LogFile neu erstellt. Dieser Parameter soll true gesetzt werden, wird bei einem alten Log ein Backup des LogPools erzeugt.
        /// </summary>
        bool UpdateAndClearLog { get; set; }

        /// <summary>
        /// Bei einer LogPool-Überschreitung wird das gesamte LogFile neu erstellt. Dieser Parameter soll true gesetzt werden, wird bei einem alten Log mit inkrementiertem Suffix eine neue Datei erzeugt.
        /// </summary>
        bool UpdateToNewFile { get; set; }

        #endregion Property Deklarationen
    }
}
