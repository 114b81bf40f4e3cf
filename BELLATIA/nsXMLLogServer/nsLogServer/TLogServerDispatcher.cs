using System;
using System.Collections.Generic;
using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;
using nsXMLLogServer.nsLogServer;

namespace nsXMLLogServer
{
namespace nsLogServer
{
/// <summary>
/// Forwards every ILogServer call to the registered server while one is set, and otherwise to the
/// base server given to the constructor. The constructor rejects a null base server, so
/// GetLogServer never returns null.
/// </summary>
class TLogServerDispatcher : ILogServerDispatcher
    {
    private ILogServer _lsBasisLogServer = null;
    private ILogServer _lsDispLogServer = null;


    /// <summary>
    /// gibt den LogServer zurück der aktuell die Daten unterbringen kann
    /// </summary>
    /// <returns></returns>
    private ILogServer GetLogServer()
        {
        if (_lsDispLogServer == null)
            return _lsBasisLogServer;
        else
            return _lsDispLogServer;
        } // GetLogServer

    #region OnLog
    /// <summary>
    /// Event das beim einfügen neuer LogEinträge auftritt
    /// </summary>
    public event TOnLog OnLog
        {
        add
            {
            // Subscribing and unsubscribing lock on the dispatcher, so that two threads combining
            // delegates at the same time cannot lose one of the handlers.
            lock (this)
                OnLogEvent = (TOnLog)Delegate.Combine(OnLogEvent, value);
            }
        remove
            {
            lock (this)
                OnLogEvent = (TOnLog)Delegate.Remove(OnLogEvent, value);
            }
        } // OnLog

    private TOnLog OnLogEvent;

    private void OnLogBasis(ILog ALog, TLogEntry ALogEntry)
        {
        // The delegate is copied to a local first, so that an unsubscribe between the null check
        // and the call cannot cause a NullReferenceException.
        TOnLog olOnLog = OnLogEvent;
        if (olOnLog == null)
            return;

        olOnLog(ALog, ALogEntry);
        } // EmitOnLogBasis
    #endregion // OnLog

    #region ILogServer-Properties

    public ILogConfig LogConfig { get { return GetLogServer().LogConfig; } } // LogConfig

    #endregion // ILogServer-Properties
    #region ILogServer-Methoden

    public bool IsClosed { get { return GetLogServer().IsClosed; } } // IsClosed

    public void Close() { GetLogServer().Close(); } // Close

    /// <summary>
    /// Hinzufügen eines Log-Eintrages und ruft das OnLog-Event auf
    /// </summary>
    /// <param name="ALogEntry">der zu speichernde Log-Eintrag</param>
    public void AddLog(TLogEntry ALogEntry)
        {
        GetLogServer().AddLog(ALogEntry);
        // OnLog is raised only after the current server accepted the entry, and the sender is the
        // dispatcher rather than the inner server. If AddLog throws, no event is raised.
        OnLogBasis(this, ALogEntry);
        } // AddLogEntry

    /// <summary>
    /// Löschen des gesamten LogPools
    /// </summary>
    public void ClearLog()
        {
        GetLogServer().ClearLog();
        } // ClearLog

    /// <summary>
    /// Anzahl der technischen LogFehler holen
    /// </summary>
    /// <returns>Anzahl</returns>
    public int GetLogFailureCounter()
        {
        return GetLogServer().GetLogFailureCounter();
        } // GetLogFailureCounter

    public TLogEntry[] SearchLogPool(Type ALogEntryType)
        {
        return GetLogServer().SearchLogPool(ALogEntryType);
        } // SearchLogPool

    /// <summary>
    /// Logeinträge im LogPool den Logeinträgen in den gelisteten Dateien hinzufügen
    /// falls diese noch nicht im LogPool abgelegt sind
    /// </summary>
    /// <returns>Ergebnis des aktuellen LogServers</returns>
    public int UpdateLogDaten()
        {
        return GetLogServer().UpdateLogDaten();
        } // UpdateLogDaten

    public void UpdateLogDatenAsync()
        {
        GetLogServer().UpdateLogDatenAsync();
        } // UpdateLogDatenAsync

    /// <summary>
    /// Liefert den letzten Logeintrag des LogFailure-Types
    /// </summary>
    /// <returns>der letzte Fehler oder null wenn nichts aufgetreten ist</returns>
    public TLogEntry GetLastFailure()
        {
        return GetLogServer().GetLastFailure();
        } // GetLastFailure

    /// <summary>
    /// Reset des LogFailureCounters
    /// </summary>
    public void ResetLogFailure()
        {
        GetLogServer().ResetLogFailure();
        } // ResetLogFailure
    #endregion // ILogServer-Methoden

    public TLogServerDispatcher(ILogServer ABasisLogServer)
        {
        if (ABasisLogServer == null)
            throw new ArgumentNullException("ABasisLogServer", "ABasisLogServer darf nicht null sein");

        _lsBasisLogServer = ABasisLogServer;
        } // TLogServerDispatcher

    #region ILogServerDispatcher-Methoden

    /// <summary>
    /// Hängt den übergebenen LogServer ein
    /// </summary>
    /// <param name="ALogServer">der neue LogServer</param>
    public void RegisterLogServer(ILogServer ALogServer)
        {
        // Rejected registrations are not thrown; they are logged as Failure entries on the base
        // server, and the current state stays as it is. This check comes first, so a null argument
        // passed while a server is registered is reported as "already registered".
        if (_lsDispLogServer != null)
            {
            _lsBasisLogServer.AddLog(new TLogEntry_Internal("Es ist bereits ein Log-Server registriert, dieser muß zu vor entfernt werden", TLogTypes.Failure));
            return;
            } // if (_lsDispLogServer != null)
        if (ALogServer == null)
            {
            _lsBasisLogServer.AddLog(new TLogEntry_Internal("Der übergeben LogServer darf nicht null sein", TLogTypes.Failure));
            return;
            } // if (ALogServer == null)
        // This is a reference comparison. Registering the base server as the dispatch server is
        // refused, so the two fields never hold the same instance.
        if (_lsBasisLogServer == ALogServer)
            {
            _lsBasisLogServer.AddLog(new TLogEntry_Internal("Der übergeben LogServer darf nicht er selbst sein", TLogTypes.Failure));
            return;
            } // if (_lsBasisLogServer == ALogServer)
        _lsDispLogServer = ALogServer;
        } // RegisterLogServer

    /// <summary>
    /// Klinkt den eingehängten Server wieder aus
    /// </summary>
    public void UnregisterLogServer()
        {
        // After this call, all calls go back to the base server. The removed server is not closed
        // here.
        _lsDispLogServer = null;
        } // UnregisterLogServer
    #endregion // ILogServerDispatcher-Methoden
    } // TLogServerDispatcher

}
}
