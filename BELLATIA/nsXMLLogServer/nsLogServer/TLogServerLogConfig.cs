/*
 * Holds the log server settings in fields exposed through the ILogConfig properties, and stores
 * them in an XML file placed beside the running executable, or beside the calling assembly when
 * hosted in an IIS worker process. The constructor applies defaults through NewConfig. LoadConfig
 * resets to those defaults and then reads each key from the file, while SaveConfig writes all
 * twelve fields into a fresh TXMLConfig. XML errors during load or save come back as a one-element
 * array of Failure log entries instead of being thrown. Every other exception propagates to the
 * caller.
 */
using System;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using nsXMLLayer.nsConfig;
using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;


namespace nsXMLLogServer
{
namespace nsLogServer
{
/// <summary>
/// Konfiguration des LogServers, gespeichert in einer Xml-Config-Datei
/// </summary>
internal class TLogConfig : ILogConfig
    {
    #region const

    /// <summary>
    /// Section names that group the keys in the config file. Each key constant below is paired with
    /// one section in both WriteFieldsToConfig and ReadFieldsFromConfig, so a pairing changed in
    /// only one method would save a value where it is never read back.
    /// </summary>
    private const string cCONF_FILE_SECNAME_LOGTYPES = "LogTypes";
    private const string cCONF_FILE_SECNAME_LOGSECURITY = "LogSecurity";
    private const string cCONF_FILE_SECNAME_LOGSAVE = "LogSave";
    private const string cCONF_FILE_SECNAME_LOGXMLSAVE = "LogXmlSave";
    private const string cCONF_FILE_SECNAME_LOGHANDLING = "LogHandling";

    private const string cCONF_FILE_KEYNAME_LOGTYPES_LOGERROR = "LogError";
    private const string cCONF_FILE_KEYNAME_LOGTYPES_LOGFAILURE = "LogFailure";
    private const string cCONF_FILE_KEYNAME_LOGTYPES_LOGWARNING = "LogWarning";
    private const string cCONF_FILE_KEYNAME_LOGTYPES_LOGInfo = "LogInfo";
    private const string cCONF_FILE_KEYNAME_LOGSECURITY_MAXLOGPOOLSIZE = "MaxLogPoolSize";
    private const string cCONF_FILE_KEYNAME_LOGSAVE_AUTOSAVE = "AutoSave";
    private const string cCONF_FILE_KEYNAME_LOGSAVE_UPDATETONEWFILE = "UpdateToNewFile";
    private const string cCONF_FILE_KEYNAME_LOGSAVE_UPDATEANDCLEARLOG = "UpdateAndClearLog";
    private const string cCONF_FILE_KEYNAME_LOGXMLSAVE_DELENTRYCOUNT = "DeleteEntryCount";
    private const string cCONF_FILE_KEYNAME_LOGXMLSAVE_DELENTRYTIME = "DeleteEntryTime";
    private const string cCONF_FILE_KEYNAME_LOGHANDLING_RAISEEXCEPTIONS = "RaiseExceptions";
    private const string cCONF_FILE_KEYNAME_LOGHANDLING_WRITEAPPEVENTLOG = "WriteAppEventLog";

    #endregion // const
    #region fields

    private bool _bAutoSave;
    private int _iDeleteEntryCount;
    private int _iDeleteEntryTime;
    private bool _bLogError;
    private bool _bLogFailure;
    private bool _bLogInfo;
    private bool _bLogWarning;
    private int _iMaxLogPoolSize;
    private bool _bRaiseExceptions;
    private bool _bWriteAppEventLog;
    private bool _bUpdateAndClearLog;
    private bool _bUpdateToNewFile;
    #endregion // fields

    /// <summary>
    /// alle Felder der Config-Klasse in die übergebene XmlConfig-Klasse übernehmen
    /// </summary>
    /// <param name="AXmlConfig">die zu füllende XmlXonfig-Klasse</param>
    private void WriteFieldsToConfig(TXMLConfig AXmlConfig)
        {
        // This must stay in step with ReadFieldsFromConfig: a field added here but not there is
        // saved but never loaded again.
        AXmlConfig.AddSectionValue(cCONF_FILE_SECNAME_LOGTYPES, cCONF_FILE_KEYNAME_LOGTYPES_LOGERROR, _bLogError);
        AXmlConfig.AddSectionValue(cCONF_FILE_SECNAME_LOGTYPES, cCONF_FILE_KEYNAME_LOGTYPES_LOGFAILURE, _bLogFailure);
        AXmlConfig.AddSectionValue(cCONF_FILE_SECNAME_LOGTYPES, cCONF_FILE_KEYNAME_LOGTYPES_LOGInfo, _bLogInfo);
        AXmlConfig.AddSectionValue(cCONF_FILE_SECNAME_LOGTYPES, cCONF_FILE_KEYNAME_LOGTYPES_LOGWARNING, _bLogWarning);
        AXmlConfig.AddSectionValue(cCONF_FILE_SECNAME_LOGSECURITY, cCONF_FILE_KEYNAME_LOGSECURITY_MAXLOGPOOLSIZE, _iMaxLogPoolSize);
        AXmlConfig.AddSectionValue(cCONF_FILE_SECNAME_LOGSAVE, cCONF_FILE_KEYNAME_LOGSAVE_AUTOSAVE, _bAutoSave);
        AXmlConfig.AddSectionValue(cCONF_FILE_SECNAME_LOGSAVE, cCONF_FILE_KEYNAME_LOGSAVE_UPDATEANDCLEARLOG, _bUpdateAndClearLog);
        AXmlConfig.AddSectionValue(cCONF_FILE_SECNAME_LOGSAVE, cCONF_FILE_KEYNAME_LOGSAVE_UPDATETONEWFILE, _bUpdateToNewFile);
        AXmlConfig.AddSectionValue(cCONF_FILE_SECNAME_LOGXMLSAVE, cCONF_FILE_KEYNAME_LOGXMLSAVE_DELENTRYCOUNT, _iDeleteEntryCount);
        AXmlConfig.AddSectionValue(cCONF_FILE_SECNAME_LOGXMLSAVE, cCONF_FILE_KEYNAME_LOGXMLSAVE_DELENTRYTIME, _iDeleteEntryTime);
        AXmlConfig.AddSectionValue(cCONF_FILE_SECNAME_LOGHANDLING, cCONF_FILE_KEYNAME_LOGHANDLING_RAISEEXCEPTIONS, _bRaiseExceptions);
        AXmlConfig.AddSectionValue(cCONF_FILE_SECNAME_LOGHANDLING, cCONF_FILE_KEYNAME_LOGHANDLING_WRITEAPPEVENTLOG, _bWriteAppEventLog);
        } // WriteFieldsToConfig

    /// <summary>
    /// alle Felder der Config-Klasse aus der Xml-Config-Datei lesen
    /// </summary>
    /// <param name="AXmlConfig"></param>
    private void ReadFieldsFromConfig(TXMLConfig AXmlConfig)
        {
        // Each call passes the field's current value as the third argument. LoadConfig has just
        // reset these values through NewConfig, so the fallback values are the defaults rather
        // than earlier property assignments.
        _bLogError = AXmlConfig.GetSectionValue(cCONF_FILE_SECNAME_LOGTYPES, cCONF_FILE_KEYNAME_LOGTYPES_LOGERROR, _bLogError);
        _bLogFailure = AXmlConfig.GetSectionValue(cCONF_FILE_SECNAME_LOGTYPES, cCONF_FILE_KEYNAME_LOGTYPES_LOGFAILURE, _bLogFailure);
        _bLogInfo = AXmlConfig.GetSectionValue(cCONF_FILE_SECNAME_LOGTYPES, cCONF_FILE_KEYNAME_LOGTYPES_LOGInfo, _bLogInfo);
        _bLogWarning = AXmlConfig.GetSectionValue(cCONF_FILE_SECNAME_LOGTYPES, cCONF_FILE_KEYNAME_LOGTYPES_LOGWARNING, _bLogWarning);
        _iMaxLogPoolSize = AXmlConfig.GetSectionValue(cCONF_FILE_SECNAME_LOGSECURITY, cCONF_FILE_KEYNAME_LOGSECURITY_MAXLOGPOOLSIZE, _iMaxLogPoolSize);
        _bAutoSave = AXmlConfig.GetSectionValue(cCONF_FILE_SECNAME_LOGSAVE, cCONF_FILE_KEYNAME_LOGSAVE_AUTOSAVE, _bAutoSave);
        _bUpdateAndClearLog = AXmlConfig.GetSectionValue(cCONF_FILE_SECNAME_LOGSAVE, cCONF_FILE_KEYNAME_LOGSAVE_UPDATEANDCLEARLOG, _bUpdateAndClearLog);
        _bUpdateToNewFile = AXmlConfig.GetSectionValue(cCONF_FILE_SECNAME_LOGSAVE, cCONF_FILE_KEYNAME_LOGSAVE_UPDATETONEWFILE, _bUpdateToNewFile);
        _iDeleteEntryCount = AXmlConfig.GetSectionValue(cCONF_FILE_SECNAME_LOGXMLSAVE, cCONF_FILE_KEYNAME_LOGXMLSAVE_DELENTRYCOUNT, _iDeleteEntryCount);
        _iDeleteEntryTime = AXmlConfig.GetSectionValue(cCONF_FILE_SECNAME_LOGXMLSAVE, cCONF_FILE_KEYNAME_LOGXMLSAVE_DELENTRYTIME, _iDeleteEntryTime);
        _bRaiseExceptions = AXmlConfig.GetSectionValue(cCONF_FILE_SECNAME_LOGHANDLING, cCONF_FILE_KEYNAME_LOGHANDLING_RAISEEXCEPTIONS, _bRaiseExceptions);
        _bWriteAppEventLog = AXmlConfig.GetSectionValue(cCONF_FILE_SECNAME_LOGHANDLING, cCONF_FILE_KEYNAME_LOGHANDLING_WRITEAPPEVENTLOG, _bWriteAppEventLog);
        } // ReadFieldsFromConfig

    /// <summary>
    /// ermittelt den Namen und Pfad der Config-Datei. Der Name wird aus dem Namen der aktuellen Assembly abgeleitet.
    /// Wird die Xml-LogServer-Dll im IIS eingebunden, so wird der Name vom DLL-Pfad geholt. Bei der normalen .Net-Anwendung
    /// wird das Main-Modul genutzt.
    /// </summary>
    /// <returns></returns>
    private FileInfo GetConfigFilePathName()
        {
        // Any failure while working out the path, such as the main module being unreadable, is
        // rethrown as a general Exception that keeps the original as its inner exception.
        try
            {
            Process pPro = Process.GetCurrentProcess();
            String sFileNamePath = pPro.MainModule.FileName;
            // Only the file name is needed from the Process object, so it is disposed right after
            // reading it.
            pPro.Dispose();
            // The ToUpper comparison makes the check case-insensitive. Under aspnet_wp.exe or
            // w3wp.exe the main module is the web server's worker, so the path is taken from the
            // assembly of the calling method instead.
            if (sFileNamePath.ToUpper().IndexOf("ASPNET_WP.EXE") > -1 || sFileNamePath.ToUpper().IndexOf("W3WP.EXE") > -1)
                {
                Assembly asMyself = Assembly.GetCallingAssembly();
                // CodeBase is a file URI, and LocalPath turns it into a normal file system path
                // that FileInfo accepts.
                Uri urMyself = new Uri(asMyself.CodeBase);
                sFileNamePath = urMyself.LocalPath;
                }
            FileInfo fiExePath = new FileInfo(sFileNamePath);

            // The suffix is appended to the full file name, extension included, so Tool.exe gives
            // Tool.exe.XMLLogServer.config in the same folder.
            return new FileInfo(fiExePath.FullName + ".XMLLogServer.config");
            }
        catch (Exception e)
            {
            throw new Exception("Fehler beim auswerten der aktuellen Assembly-/Prozess-Informationen", e);
            }
        } // GetConfigFilePathName

    #region ILogConfig

    #region properties
    public bool AutoSave { get { return _bAutoSave; } set { _bAutoSave = value; } }
    public int DeleteEntryCount { get { return _iDeleteEntryCount; } set { _iDeleteEntryCount = value; } }
    public int DeleteEntryTime { get { return _iDeleteEntryTime; } set { _iDeleteEntryTime = value; } }
    public bool LogError { get { return _bLogError; } set { _bLogError = value; } }
    public bool LogFailure { get { return _bLogFailure; } set { _bLogFailure = value; } }
    public bool LogInfo { get { return _bLogInfo; } set { _bLogInfo = value; } }
    public bool LogWarning { get { return _bLogWarning; } set { _bLogWarning = value; } }
    public int MaxLogPoolSize { get { return _iMaxLogPoolSize; } set { _iMaxLogPoolSize = value; } }
    public bool RaiseExceptions { get { return _bRaiseExceptions; } set { _bRaiseExceptions = value; } }
    public bool WriteAppEventLog { get { return _bWriteAppEventLog; } set { _bWriteAppEventLog = value; } }
    public bool UpdateAndClearLog { get { return _bUpdateAndClearLog; } set { _bUpdateAndClearLog = value; } }
    public bool UpdateToNewFile { get { return _bUpdateToNewFile; } set { _bUpdateToNewFile = value; } }

    #endregion // properties
    #region methods

    /// <summary>
    /// gleich wie im ILogConfig definiert
    /// </summary>
    public void NewConfig()
        {
        // The lock guards only the multi-field reset, load and save. The property accessors read
        // and write the fields without locking.
        lock (this)
            {
            _bAutoSave = false;
            _iDeleteEntryCount = 0;
            _iDeleteEntryTime = 0;
            _bLogError = true;
            _bLogFailure = true;
            _bLogInfo = true;
            _bLogWarning = true;
            // Default upper limit for the log pool size when no config file overrides it.
            _iMaxLogPoolSize = 500000;
            _bRaiseExceptions = true;
            _bWriteAppEventLog = false;
            // Both update flags default to true, while AutoSave and WriteAppEventLog default to
            // false.
            _bUpdateAndClearLog = true;
            _bUpdateToNewFile = true;
            } // lock (this)
        } // NewConfig

    /// <summary>
    /// gleich wie im IConfig definiert
    /// </summary>
    public TLogEntry[] LoadConfig()
        {
        // NewConfig locks the same object again from inside this lock, which works because Monitor
        // locks are reentrant for the owning thread.
        lock (this)
            {
            FileInfo fiConfigFilePathName = GetConfigFilePathName();
            // A missing config file is not treated as an error: null is returned and the current
            // values, including any set through properties, stay as they are.
            if (!fiConfigFilePathName.Exists)
                return null;

            TXMLConfig cXmlConfig = new TXMLConfig();
            try
                {
                // Only XmlException is caught, so file access errors raised by Load reach the
                // caller.
                cXmlConfig.Load(fiConfigFilePathName);
                } // try
            catch (XmlException e)
                { 
                // The entry carries the file path and the full exception text, so the caller can
                // log it like any other internal failure.
                TLogEntry_Internal cLogEntry = new TLogEntry_Internal(
                    "Die LogConfig-Datei [" + fiConfigFilePathName + "] konnte nicht geladen werden [" + e.ToString() + "]"
                    , TLogTypes.Failure);
                return new TLogEntry[] {cLogEntry}; 
                } // catch (XmlException e)

            // Defaults are restored only after a successful load, so a broken file leaves the
            // previous settings unchanged.
            NewConfig();
            ReadFieldsFromConfig(cXmlConfig);
            return null;
            } // lock (this)
        } // LoadConfig
    /// <summary>
    /// gleich wie im IConfig definiert
    /// </summary>
    public TLogEntry[] SaveConfig()
        {
        lock (this)
            {
            // Saving does not check Exists, so a missing config file is created by Save.
            FileInfo fiConfigFilePathName = GetConfigFilePathName();

            // A new TXMLConfig is used for each save, so the written file contains exactly the
            // keys from WriteFieldsToConfig.
            TXMLConfig cXmlConfig = new TXMLConfig();
            WriteFieldsToConfig(cXmlConfig);
            try
                {
                cXmlConfig.Save(fiConfigFilePathName);
                } // try
            catch (XmlException e)
                { 
                TLogEntry_Internal cLogEntry = new TLogEntry_Internal(
                    "Die LogConfig-Datei [" + fiConfigFilePathName + "] konnte nicht gespeichert werden [" + e.ToString() + "]"
                    , TLogTypes.Failure);
                return new TLogEntry[] {cLogEntry}; 
                } // catch (XmlException e)
            return null;
            } // lock (this)
        } // SaveConfig
    #endregion // methods
    #endregion // ILogConfig

    /// <summary>
    /// Konstruktor
    /// </summary>
    public TLogConfig()
        {
        // Every instance starts with the defaults, so a caller that never calls LoadConfig still
        // gets a usable configuration.
        NewConfig();
        } // TLogConfig
    } // TLogConfig

}
}
