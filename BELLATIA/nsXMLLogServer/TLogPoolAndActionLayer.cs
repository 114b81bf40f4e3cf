using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using nsXMLLayer.nsConfig;
using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;
using nsXMLLogServer.nsLogActions;

namespace nsXMLLogServer
{
namespace nsLogServer
{
/// <summary>
/// Liste von Log-Einträgen
/// </summary>
internal class TLogPool
    {
    private ArrayList _alLogEntry = null;

    /// <summary>
    /// -1 means "before the first entry". Current throws until MoveNext has been called.
    /// </summary>
    private int _iCurrentEnumIndex = -1;

    /// <summary>
    /// Anzahl Objekte in der Liste ermitteln
    /// </summary>
    public int Count
            {
            get
                {
                return _alLogEntry.Count;
                } // get
            } // Count

    /// <summary>
    /// Aktuelle Position im Enumerator 
    /// </summary>
    public TLogEntry Current
            {
            get
                {
                // Valid range is 0 to Count-1. This throws before the first MoveNext and after
                // MoveNext has returned false.
                if ((_iCurrentEnumIndex == _alLogEntry.Count ) || (_iCurrentEnumIndex < 0))
                    {
                    throw new InvalidOperationException();
                    } // if ((_iCurrentEnumIndex == _alLogEntry.Count ) || (_iCurrentEnumIndex < 0))
                return (TLogEntry)_alLogEntry[_iCurrentEnumIndex];
                } // get
            } // Current

    /// <summary>
    /// Standardkonstruktor der Liste
    /// </summary>
    public TLogPool()
        {
        _alLogEntry = new ArrayList();
        } // TLogPool

    /// <summary>
    /// Fügt einen neuen Log-Eintrag hinten an die Liste an
    /// </summary>
    /// <param name="ALogEntry">der gefüllte Log-Eintrag</param>
    public void Add(TLogEntry ALogEntry)
        {
        // Null is rejected so the casts in Current and GetByIndex never return null.
        if (ALogEntry == null)
            throw new ArgumentNullException("ALogEntry");
        _alLogEntry.Add(ALogEntry);
        } // Add

    /// <summary>
    /// Liste löschen
    /// </summary>
    public void Clear()
        {
        _alLogEntry.Clear();
        } // Clear

    /// <summary>
    /// Log-Eintrag anhand seines Index abfragen
    /// </summary>
    /// <param name="AIndex">der Index des gesuchten Log-Eintrag</param>
    /// <returns>der Log-Eintrag</returns>
    public TLogEntry GetByIndex(int AIndex)
        {
        // Does not touch the enumeration index. An index outside 0 to Count-1 throws from
        // ArrayList.
        return (TLogEntry)_alLogEntry[AIndex];
        } // GetByIndex

    /// <summary>
    /// Enumerator der Log-Einträge holen
    /// </summary>
    /// <returns>Enumerator der Log-Einträge</returns>
    public TLogPool GetEnumerator()
        {
        // The enumeration state lives in the pool itself. Starting a new foreach resets any
        // enumeration in progress, so two enumerations of one pool cannot overlap.
        _iCurrentEnumIndex = -1;
        return this;
        } // GetEnumerator

    /// <summary>
    /// Bewegt den Iterator vorwärts
    /// </summary>
    /// <returns></returns>
    public bool MoveNext()
        {
        // Example with Count 2: successive calls return true, true, false, false, then throw.
        if (_iCurrentEnumIndex > _alLogEntry.Count)
            throw new InvalidOperationException();
        return (++_iCurrentEnumIndex < _alLogEntry.Count);
        } // MoveNext
    } // TLogPool

}
namespace nsLogActions
{

/// <summary>
/// eine LogAction die den Logeintrag in die System-Ereignisanzeige schreibt
/// </summary>
public class TLogAction_EventLog : TLogActionSync
    {
    /// <summary>
    /// Verbindung zum System-EventLog
    /// </summary>
    private EventLog evLog = null;

    /// <summary>
    /// Übersetzt den LogType der XML.Server.Dll in den EventLogEntryType der Win32-Eventlog-API
    /// </summary>
    /// <param name="ALogType">der zu übersetzende LogType</param>
    /// <returns>der übersetze EventLogEntryType</returns>
    private EventLogEntryType TranslateLogType(TLogTypes ALogType)
        {
        // Failure and any unlisted type map to Error, so new log types still show up as errors.
        switch (ALogType)
            {
            case TLogTypes.Error:
                return EventLogEntryType.Error;
            case TLogTypes.Failure:
                return EventLogEntryType.Error;
            case TLogTypes.Warning:
                return EventLogEntryType.Warning;
            case TLogTypes.Info:
                return EventLogEntryType.Information;
            default:
                return EventLogEntryType.Error;
            } // switch (ALogType)
        } // TranslateLogType

    /// <summary>
    /// Abbaut die Logaction
    /// </summary>
    public override void DeInit()
        {
        // Can be called repeatedly. It does not call base.DeInit.
        if (evLog != null)
            {
            evLog.Close();
            evLog = null;
            } // if (evLog != null)
        } // DeInit

    /// <summary>
    /// Initialiesiert die Logaction
    /// </summary>
    /// <returns>Auftreten von Fehlern wird in frei einfügbaren Logeinträgen gemeldet</returns>
    public override TLogEntry[] Init()
        {
        // Init always returns null, so TActionLayer always keeps this action even if the event log
        // later fails to write.
        evLog = new EventLog("Application", ".", "XMLLogServer V3");
        return null;
        } // Init

    /// <summary>
    /// schreibt den übergebenen Logeintrag in das Windows-EventLog
    /// </summary>
    /// <param name="ALogEntry">der zu schreibende Logeintrag</param>
    /// <returns>Auftreten von Fehlern wird in frei einfügbaren Logeinträgen gemeldet</returns>
    public override TLogEntry[] ProcessLogEntry(TLogEntry ALogEntry)
        {
        // Before Init or after DeInit nothing is written; only the base result is returned.
        if (evLog == null)
            return base.ProcessLogEntry(ALogEntry);

        try
            {
            evLog.WriteEntry(ALogEntry.CreateStringLog(), TranslateLogType(ALogEntry.LogType));
            } // try
        catch (Exception e)
            { 
            // A write failure is returned as a Failure entry instead of being thrown. In that case
            // the base ProcessLogEntry is skipped.
            return new TLogEntry[] {
                new TLogEntry_Internal(
                    "Fehler [{0}] beim schreiben von EventLog", TLogTypes.Failure, 
                    new string[] {e.ToString()})
                }; 
            } // catch (Exception e)

        return base.ProcessLogEntry(ALogEntry);
        } // ProcessLogEntry
    } // TLogAction_EventLog

/// <summary>
/// eine LogAction die den Logeintrag in die LogServer-Trapdore wirft
/// </summary>
public class TLogAction_Error : TLogActionSync
    {
    /// <summary>
    /// Abbaut die Logaction
    /// </summary>
    public override void DeInit()
        {
        base.DeInit();
        } // DeInit

    /// <summary>
    /// Initialiesiert die Logaction
    /// </summary>
    /// <returns>Auftreten von Fehlern wird in frei einfügbaren Logeinträgen gemeldet</returns>
    public override TLogEntry[] Init()
        {
        return base.Init();
        } // Init

    /// <summary>
    /// Wirft den Logeintrag wenn es ein Fehler ist
    /// </summary>
    /// <param name="ALogEntry"></param>
    /// <returns></returns>
    public override TLogEntry[] ProcessLogEntry(TLogEntry ALogEntry)
        {
        // Base results come first. If the base reports entries, they are returned and nothing is
        // thrown, even for an Error entry.
        TLogEntry[] alte = base.ProcessLogEntry(ALogEntry);
        if ((alte != null) && (alte.Length > 0))
            return alte;
        else
            {
            // Only Error throws. Failure, Warning and Info return null.
            if (ALogEntry.LogType == TLogTypes.Error)
                throw (new TLogErrorException(ALogEntry));
            else
                return null;
            } // if ((alte != null) && (alte.Length > 0))
        } // ProcessLogEntry
    } // TLogAction_Error


}
namespace nsLogServer
{

public class TActionLayer
    {
    private TLogAction[] _a_LogAction = null;

    /// <summary>
    /// initialisiert die übergeben LogAction wenn sie vorhanden sind. Wird diese initialisiert so kommt
    /// sie in die ALogActionList-Liste sonst wird wenn beim initialisieren Fehler aufgetreten sind diese 
    /// dem ALogEntryList angehängt
    /// </summary>
    /// <param name="ALogAction">die zu initialisierende LogAction</param>
    /// <param name="ALogEntryList">ggf. aufgetretene Fehler</param>
    /// <param name="ALogActionList">bei Erfolg die Liste initialisierten LogActions</param>
    private void InternInit(TLogAction ALogAction, ArrayList ALogEntryList, ArrayList ALogActionList)
        {
        // An action whose Init returns a non-empty array is treated as failed. It stays out of
        // _a_LogAction, so it gets neither ProcessLogEntry nor DeInit.
        TLogEntry[] aInitFailure = ALogAction.Init();
        if ((aInitFailure != null) && (aInitFailure.Length > 0))
            ALogEntryList.AddRange(aInitFailure);
        else
            ALogActionList.Add(ALogAction);
        } // InternInit

    /// <summary>
    /// Abbaut alle Logactions
    /// </summary>
    public void DeInit()
        {
        // Null until Init has run.
        if (_a_LogAction == null)
            return;
        foreach (TLogAction al in _a_LogAction)
            al.DeInit();
        } // DeInit

    /// <summary>
    /// Initialisiert alle LogActions
    /// </summary>
    /// <returns>aufgetretene Fehler wird hier als internes Log gemeldet</returns>
    public TLogEntry[] Init(ILogConfig ALogConfig)
        {
        ArrayList cActionList = new ArrayList();
        ArrayList cLogEntryList = new ArrayList();

        // die akutiven LogAction je nach Einstellung erzeugen
        if (ALogConfig.WriteAppEventLog)
            InternInit(new TLogAction_EventLog(), cLogEntryList, cActionList);
        // This order matters: the event log action comes first, so an Error entry is written there
        // before TLogAction_Error throws.
        if (ALogConfig.RaiseExceptions)
            InternInit(new TLogAction_Error(), cLogEntryList, cActionList);

        // LogActions-Liste als Array abspeichern
        _a_LogAction = (TLogAction[])cActionList.ToArray(typeof(TLogAction));

        // wenm Fehler aufgetreten sind diese Zurückgeben
        if (cLogEntryList.Count > 0)
            return (TLogEntry[])cLogEntryList.ToArray(typeof(TLogEntry));
        // Null, not an empty array, when no action reported errors.
        return null;
        } // Init

    /// <summary>
    /// Gibt den übergeben Logeintrag and alle Logactions weiter
    /// </summary>
    /// <param name="ALogEntry">der zu Loggende Logeintrag</param>
    /// <returns>bei Problemen oder Informationen zum LogActions die internen Logeinträge</returns>
    public TLogEntry[] ProcessLogEntrys(TLogEntry ALogEntry)
        {
        // Before Init, entries are dropped without any result.
        if (_a_LogAction == null)
            return null;

        ArrayList cLogEntryList = new ArrayList();
        TLogEntry[] alLogEntry;

        foreach (TLogAction al in _a_LogAction)
            {
            // An exception from an action, such as TLogErrorException, leaves the loop. Later
            // actions are skipped and entries collected so far are lost.
            alLogEntry = al.ProcessLogEntry(ALogEntry);
            if (alLogEntry != null)
                cLogEntryList.AddRange(alLogEntry);
            } // foreach (TLogAction al in _a_LogAction)

        if (cLogEntryList.Count > 0)
            return (TLogEntry[])cLogEntryList.ToArray(typeof(TLogEntry));

        // Null, not an empty array, when no action returned entries.
        return null;
        } // ProcessLogEntrys
    } // TLogActionList

}
}
