/*
 * Keeps log entries in an in-memory pool and writes them to an XML file or a text file. When the
 * pool grows past its configured limit, its entries go to a dump file next to the executable
 * instead. AddLog filters each entry by the configured log types, adds it and counts failures,
 * checks the pool for dumping, saves when AutoSave is set, raises OnLog, and finally hands the
 * entry to the action layer. Problems met while writing are turned into internal entries and fed
 * back through the same add path, so one failure can cause further pool additions and dumps.
 * Public methods share the pool, the failure state and the closed flag, several of them under
 * lock(this), and the calls that check the closed flag throw ObjectDisposedException after Close.
 */
namespace nsXMLLogServer.nsLogServer {
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;
    using System.Text;
    using System.Threading;
    using System.Timers;
    using System.Xml;
    using nsXMLLayer;
    using nsXMLLayer.nsTypes;
    using nsXMLLogServer.nsLogActions;
    using nsXMLLogServer.nsLogEntrys;
    using nsXMLLogServer.nsTypes;

    #region TLogServer
    internal class TLogServer : ILogServer, ILog {

        #region private const

        /// <summary>
        /// Element name of each entry node appended under the document element of the XML log.
        /// </summary>
        private const string cXMLELEMENT_LOGENTRY_NAME = "LogEntry";
        /// <summary>
        /// Name of the root element created for each new XML document.
        /// </summary>
        private const string cXMLELEMENT_DOCELEMENT_NAME = "LogDaten";
        private const TXMLEncoding cXMLELEMENT_DOC_CODING = TXMLEncoding.xe_UTF8;
        /// <summary>
        /// Dump file names are built from this prefix, a timestamp and the extension below; see
        /// GetDumpFilePathName.
        /// </summary>
        private const string cDUMPFILE_NAME_FIRSTPART = "LogDump";
        private const string cDUMPFILE_NAME_EXTENSION = "dmp";

        #endregion

        #region private variables

        /// <summary>
        /// Created in the constructor; receives Init with the config, the entries enabled for
        /// processing, and DeInit on Close. Entries it returns are added back as failures with a
        /// dump.
        /// </summary>
        private TActionLayer _alActionLayer;
        /// <summary>
        /// Never null after construction, because a default TLogConfig is made when none is passed.
        /// </summary>
        private ILogConfig _lcLogConfig;
        /// <summary>
        /// Entries waiting to be written. Emptied by ClearLog, by dumps and by saves with
        /// UpdateAndClearLog.
        /// </summary>
        private TLogPool _lpLogPool;
        /// <summary>
        /// Set only when the server type is not lstMem; the file-writing paths are reached only for
        /// the XML and text types.
        /// </summary>
        private string _sFileNamePath;
        private TLogServerType _lstLogServerType;
        /// <summary>
        /// Counts Error and Failure entries added since construction or since the last ClearLog;
        /// ResetLogFailure leaves it unchanged.
        /// </summary>
        private int _iFailureCount;
        private TLogEntry _leLastFailure;
        /// <summary>
        /// Set only by Close. AddLog checks it both before and inside the lock.
        /// </summary>
        private Boolean _IsClosed;

        #endregion

        #region Private static Methods

        ///<summary>
        /// Returns true if TLogEntry is a Failure or Error
        ///</summary>
        private bool IsFailureEntry(TLogEntry ALogEntry) {
            // Only Error and Failure count, so Info and Warning entries never change the failure
            // state.
            if (ALogEntry.LogType == TLogTypes.lt_Error)
                return true;
            if (ALogEntry.LogType == TLogTypes.lt_Failure)
                return true;
            return false;
        }
        ///<summary>
        /// Returns true if the given LogEntry shold be processed (depends of
        /// the type of the log entry and the configurations)
        ///</summary>
        private bool CheckProcessLogEntry(TLogEntry ALogEntry, bool ASaveConfig) {
            // ASaveConfig true lets Error and Failure through regardless of the config, which is
            // how internal failures always reach the pool. Info and Warning follow their config
            // flags in both modes, so an Info entry with LogInfo false returns false even when
            // ASaveConfig is true. Any other log type falls through to false.
            switch (ALogEntry.LogType) {
            #region lt_Error
            case TLogTypes.lt_Error: {
                if (ASaveConfig) {
                    return true;
                }
                if (_lcLogConfig.LogError == true) {
                    return true;
                }
                break;
            } //lt_Error
            #endregion
            #region lt_Failure
            case TLogTypes.lt_Failure: {
                if (ASaveConfig) {
                    return true;
                }
                if (_lcLogConfig.LogFailure == true) {
                    return true;
                }
                break;
            } //lt_Failure
            #endregion
            #region lt_Info
            case TLogTypes.lt_Info: {
                if (_lcLogConfig.LogInfo == true) {
                    return true;
                }
                break;
            } //lt_Info
            #endregion
            #region lt_Warning
            case TLogTypes.lt_Warning: {
                if (_lcLogConfig.LogWarning == true) {
                    return true;
                }
                break;
            } //lt_Warning
            #endregion
            } //switch (ALogEntry.LogType)
            return false;
        }

        #endregion

        #region private Methoden

        /// <summary>
        /// Copies only the entries whose type is enabled in the config. A pooled internal Failure
        /// is therefore left out of the file when LogFailure is false.
        /// </summary>
        private TLogEntry[] GetAllEntriesToWriteLogFile() {
            ArrayList lalEntrys = new ArrayList();
            // Presizing to the pool count avoids regrowth while copying; the result may be
            // smaller.
            lalEntrys.Capacity = _lpLogPool.Count;
            foreach (TLogEntry leEntry in _lpLogPool) {
                if (CheckProcessLogEntry(leEntry, false)) {
                    lalEntrys.Add(leEntry);
                }
            }
            return (TLogEntry[])(lalEntrys.ToArray(typeof(TLogEntry)));
        }

        /// <summary>
        /// Copies every pooled entry unfiltered, because dump files keep all types.
        /// </summary>
        private TLogEntry[] GetAllEntriesToWriteDumpFile() {
            ArrayList lalEntrys = new ArrayList();
            lalEntrys.Capacity = _lpLogPool.Count;
            foreach (TLogEntry leEntry in _lpLogPool) {
                lalEntrys.Add(leEntry);
            }
            return (TLogEntry[])(lalEntrys.ToArray(typeof(TLogEntry)));
        }
        
        /// <summary>
        /// Builds a fresh document with a LogDaten root and UTF-8 encoding. Unless UpdateToNewFile
        /// is set, it then loads the existing log file into the same document.
        /// </summary>
        private IXMLDoc GetXmlFile() {
            IXMLDoc m_oXMLDoc;
            IXMLNode m_oDocElement;
            FileInfo m_filFile;

            m_oXMLDoc = TXMLManager.CreateNewDocument(this);
            m_oDocElement = m_oXMLDoc.Write.CreateNode(null, cXMLELEMENT_DOCELEMENT_NAME);
            m_oXMLDoc.Write.ChangeEncoding(cXMLELEMENT_DOC_CODING);

            // With UpdateToNewFile each save goes to a new file name, so no old file is loaded.
            if (_lcLogConfig.UpdateToNewFile == false) {
                m_filFile = new FileInfo(this._sFileNamePath);
                //wenn die Datei existiert und sie nicht geladen werden kann
                if (m_filFile.Exists && (m_oXMLDoc.Load(m_filFile.FullName) == false)) {
                    // A file that exists but will not load is reported as a failure with a dump.
                    // Null is returned, so UpdateXMLFile adds its own error and writes nothing.
                    TLogEntry leNewLogEntry = InternCreateLogEntry("Es konnte keine " +
                        "XML-LogDatei mit dem Pfad [" + m_filFile.FullName + "] geladen " +
                        "werden, obwohl die Datei existiert", null);
                    InternAddLogAndSetFailureWithDump(leNewLogEntry);
                    return null;
                }
            }
            // A missing file is not an error here; the new document is returned and the file is
            // created on save.
            return m_oXMLDoc;
        }

        ///<summary>
        /// Liefert den Pfad der Log-Datei; bei UpdateToNewFile wird für ein altes Log
        /// eine neue Datei mit inkrementiertem Suffix erzeugt
        ///</summary>
        private string GetLogFileNamePath() {
            string m_sFileNamePath = this._sFileNamePath;
            // With UpdateToNewFile and an existing Logs/app.xml, this tries app_1.xml, then
            // app_2.xml and so on, and returns the first name that does not exist. Without
            // UpdateToNewFile the loop body never runs and the configured path is returned.
            for (int m_iSuffix = 1; _lcLogConfig.UpdateToNewFile && File.Exists(m_sFileNamePath); m_iSuffix++) {
                m_sFileNamePath = Path.Combine(Path.GetDirectoryName(this._sFileNamePath),
                    Path.GetFileNameWithoutExtension(this._sFileNamePath) + "_" + m_iSuffix + Path.GetExtension(this._sFileNamePath));
            }
            return m_sFileNamePath;
        }

        private IXMLNode GetXmlDocElement(IXMLDoc AXMLDoc) {
            // A null parent with an empty name is the lookup whose null result is reported as a
            // missing LogDaten element. That case records a failure with a dump and returns null.
            IXMLNode m_oDocElement = AXMLDoc.Read.GetNode(null, "");
            //GetNode
            if (m_oDocElement == null) {
                TLogEntry leNewLogEntry = InternCreateLogEntry("Das LogDaten " +
                    "Element konnte im Xml-LogDaten-File nicht gefunden werden", null);
                InternAddLogAndSetFailureWithDump(leNewLogEntry);
                return null;
            }
            return m_oDocElement;
        }

        /// <summary>
        /// Writes one CreateStringLog line per entry and returns the number written, or 0 on any
        /// failure. The file is appended to unless UpdateToNewFile is set, in which case
        /// GetLogFileNamePath already supplies an unused name.
        /// </summary>
        private int UpdateTxtFile(TLogEntry[] ALogEntrys) {
            int m_lnCounter = 0;
            StreamWriter m_StreamWriter = GetStreamWriterAndEnsureDirectory(new FileInfo(GetLogFileNamePath()), !_lcLogConfig.UpdateToNewFile, true);
            if (m_StreamWriter == null) {
                TLogEntry m_oLogEntry = InternCreateLogEntry("Es ist ein Fehler " +
                    "beim Update des Text-Files aufgetreten(0x03)", null, TLogTypes.lt_Error);
                // Errors go through InternAddLogAllWithoutAutoSave, which adds the entry, checks
                // for a dump and runs the actions but never calls UpdateLogDaten. A failing save
                // therefore does not start another save.
                InternAddLogAllWithoutAutoSave(m_oLogEntry);
                return 0;
            }

            try {
                #region add entries
                foreach (TLogEntry m_oLogEntry in ALogEntrys) {
                    m_StreamWriter.WriteLine(m_oLogEntry.CreateStringLog());
                }
                #endregion
                m_StreamWriter.Flush();
                // The count is set only after Flush succeeds. Every failure path returns 0, so the
                // caller treats all entries as unwritten.
                m_lnCounter = ALogEntrys.Length;
            } catch (IOException e) {
                TLogEntry m_oLogEntry = InternCreateLogEntry("Es ist ein Fehler " +
                    "beim Update des Text-Files aufgetreten(0x04)", e, TLogTypes.lt_Error);
                InternAddLogAllWithoutAutoSave(m_oLogEntry);
                return 0;
            } catch (ObjectDisposedException e) {
                TLogEntry m_oLogEntry = InternCreateLogEntry("Es ist ein Fehler " +
                    "beim Update des Text-Files aufgetreten(0x05)", e, TLogTypes.lt_Error);
                InternAddLogAllWithoutAutoSave(m_oLogEntry);
                return 0;
            } finally {
                // Close runs on every path, including the early returns in the catch blocks.
                m_StreamWriter.Close();
            }
            return m_lnCounter;
        }

        /// <summary>
        /// Loads or creates the XML log, appends one LogEntry node per entry, prunes old and
        /// surplus entries, and saves to GetLogFileNamePath. It returns the entry count on success,
        /// and 0 on any failure or when the array is empty.
        /// </summary>
        private int UpdateXMLFile(TLogEntry[] ALogEntrys) {
            //## z.z. ist keine multi-thread unterstützung enthalten die beiden
            //## Methoden 'GetXmlFile' und 'UpdateXMLFile' müssen entweder als
            //## eine interne Methode angesehen Werden, oder Synchronisiert werden

            // ## checken ob das XMl-File erstellt werden konnte
            IXMLDoc m_oXMLDoc = GetXmlFile();
            if (m_oXMLDoc == null) {
                TLogEntry m_oLogEntry = InternCreateLogEntry("Es ist ein Fehler " +
                    "beim Update des XML-Files aufgetreten(0x01)", null, TLogTypes.lt_Error);
                InternAddLogAllWithoutAutoSave(m_oLogEntry);
                return 0;
            }
            // ## überprüfen ob das DocElement existiert
            IXMLNode m_oDocElement = GetXmlDocElement(m_oXMLDoc);
            if (m_oDocElement == null) {
                TLogEntry m_oLogEntry = InternCreateLogEntry("Es ist ein Fehler " +
                    "beim Update des XML-Files aufgetreten(0x02)", null, TLogTypes.lt_Error);
                InternAddLogAllWithoutAutoSave(m_oLogEntry);
                return 0;
            }

            #region Entrys hinzufügen
            //log entrys hinzufügen
            foreach (TLogEntry m_oLogEntry in ALogEntrys) {
                IXMLNode m_oChildElement = m_oXMLDoc.Write.CreateNode(m_oDocElement, cXMLELEMENT_LOGENTRY_NAME);
                m_oLogEntry.CreateXMLLog(m_oXMLDoc.Write, m_oChildElement);
            }
            #endregion
            //wenn die Datei nicht upgedatet werden muss
            if (ALogEntrys.Length == 0) {
                return 0;
            }
            // Age pruning runs before count pruning, so the count limit applies only to the
            // entries that survive the age check.
            DeleteToOldEntriesInXmlDoc(m_oXMLDoc, m_oDocElement);
            DeleteToManyEntriesInXmlDoc(m_oXMLDoc, m_oDocElement);
            string m_sFileNamePath = GetLogFileNamePath();
            // A directory failure is logged by EnsureDirectory with a dump. Saving is still
            // attempted and reports its own error if it fails.
            EnsureDirectory(new FileInfo(m_sFileNamePath).Directory, true);
            if (m_oXMLDoc.Save(m_sFileNamePath) == false) {
                TLogEntry m_oLogEntry = InternCreateLogEntry("Es ist ein Fehler " +
                    "beim Update des XML-Files aufgetreten es konnte nicht gespeichert werden", null, TLogTypes.lt_Error);
                InternAddLogAllWithoutAutoSave(m_oLogEntry);
                return 0;
            }
            return ALogEntrys.Length;
        }

        ///<summary>
        /// Löscht unnötige Einträge aus 'AXMLDoc' wenn das Limit der Einträge erreicht wurde
        ///</summary>
        private void DeleteToManyEntriesInXmlDoc(IXMLDoc AXMLDoc, IXMLNode ADocElement) {
            // DeleteEntryCount is the number of entries to keep; a value of 0 or less turns the
            // limit off.
            if (_lcLogConfig.DeleteEntryCount > 0) {
                IXMLNodeLst m_oXMLNodeListEintrag = AXMLDoc.Read.GetChildNodes(ADocElement, "");
                // For example, 120 child nodes with a limit of 100 gives 20 deletions, while a
                // zero or negative result skips the loop.
                int m_lnLoschEintragAnzahl = m_oXMLNodeListEintrag.Count - _lcLogConfig.DeleteEntryCount;
                IXMLNode iXMLNode;
                bool m_blError = false;
                for (int m_lnCounter = 0; m_lnCounter < m_lnLoschEintragAnzahl; m_lnCounter++) {
                    // Removes from the front of the list on every pass.
                    iXMLNode = m_oXMLNodeListEintrag.GetByIndex(0);
                    if (AXMLDoc.Write.DeleteNode(iXMLNode) == false) {
                        m_blError = true;
                    }
                }
                // Failed deletions are reported once after the loop, not once per node.
                if (m_blError) {
                    TLogEntry m_oLogEntry = InternCreateLogEntry(@"Mindestens ein " +
                        @"LogEntry-Eintrag in der Xml-Datei konnte nicht gelöscht werden", null);
                    InternAddLogAndSetFailureWithDump(m_oLogEntry);
                }
            }
        }

        /// <summary>
        /// Reads the date and time attributes from the TLogEntry child element of an entry node. It
        /// returns false, with both outputs empty, when the child or either attribute is missing.
        /// </summary>
        private bool GetEntryDateAndTimeFromEntryNode(IXMLDocRead AXMLDocRead, IXMLNode AEntryNode, out string AEntryDate, out string AEntryTime) {
            AEntryDate = string.Empty; AEntryTime = string.Empty;
            if (AXMLDocRead.IsNodeAvailable(AEntryNode, TLogEntry.cELE_CLASS_TLOGENTRY) == false)
                return false;
            IXMLNode m_oXMLNode = AXMLDocRead.GetNode(AEntryNode, TLogEntry.cELE_CLASS_TLOGENTRY);
            if (AXMLDocRead.IsAttributeAvailable(m_oXMLNode, "", TLogEntry.cATT_LOGENTRY_DATE) == false)
                return false;
            if (AXMLDocRead.IsAttributeAvailable(m_oXMLNode, "", TLogEntry.cATT_LOGENTRY_TIME) == false)
                return false;
            AEntryDate = AXMLDocRead.GetAttributeValue(m_oXMLNode, "", TLogEntry.cATT_LOGENTRY_DATE);
            AEntryTime = AXMLDocRead.GetAttributeValue(m_oXMLNode, "", TLogEntry.cATT_LOGENTRY_TIME);
            return true;
        }

        private void DeleteToOldEntriesInXmlDoc(IXMLDoc AXMLDoc, IXMLNode ADocElement) {
            // DeleteEntryTime is a maximum age in minutes; a value of 0 or less turns age pruning
            // off.
            if (_lcLogConfig.DeleteEntryTime > 0) {
                IXMLNodeLst m_oXMLNodeListEintrag = AXMLDoc.Read.GetChildNodes(null, "");
                bool m_blError = false;
                bool m_blCurrentNodeError = false;
                string m_sMsgTime, m_sMsgDate;
                DateTime dtMsgDate;
                DateTime dtCurrentDate = System.DateTime.Now;
                TimeSpan tsDifference;
                // The nodes are copied into an ArrayList first, so deleting them does not disturb
                // the enumeration of the node list.
                ArrayList m_lalNodes = new ArrayList();
                foreach (IXMLNode m_oIXMLNode in m_oXMLNodeListEintrag) {
                    m_lalNodes.Add(m_oIXMLNode);
                }
                foreach (IXMLNode m_oIXMLNode in m_lalNodes) {
                    if (GetEntryDateAndTimeFromEntryNode(AXMLDoc.Read, m_oIXMLNode, out m_sMsgDate, out m_sMsgTime) == false) {
                        m_blCurrentNodeError = true;
                        continue;
                    }
                    try {
                        // Date and time are stored separately: the date is parsed and the time is
                        // added as a TimeSpan. A time attribute of 13:45:00, for example, adds 13
                        // hours 45 minutes to midnight of the parsed date. Both parses use the
                        // current culture.
                        dtMsgDate = System.DateTime.Parse(m_sMsgDate);
                        dtMsgDate = dtMsgDate.Add(System.TimeSpan.Parse(m_sMsgTime));
                    } catch (FormatException) {
                        m_blCurrentNodeError = true;
                        continue;
                    }
                    tsDifference = dtCurrentDate.Subtract(dtMsgDate);
                    // With DeleteEntryTime 1440, for example, an entry 25 hours old (1500 minutes)
                    // is deleted and one 23 hours old (1380 minutes) is kept.
                    if (tsDifference.TotalMinutes > _lcLogConfig.DeleteEntryTime) {
                        if (AXMLDoc.Write.DeleteNode(m_oIXMLNode) == false) {
                            m_blError = true;
                        }
                    }
                } // ende foreach
                // Missing attributes and parse failures are reported together as one failure with
                // a dump.
                if (m_blCurrentNodeError) {
                    TLogEntry m_oLogEntry = InternCreateLogEntry(@"Mindestens ein LogEntry-Eintrag " +
                        "hat nicht alle benötigten Attribute oder Elemente für TLogEntry oder Werte konnten " +
                        "nicht konvertiert werden", null);
                    InternAddLogAndSetFailureWithDump(m_oLogEntry);
                }
                if (m_blError) {
                    TLogEntry m_oLogEntry = InternCreateLogEntry(@"Mindestens ein " +
                        @"LogEntry-Eintrag in der Xml-Datei konnte nicht gelöscht werden", null);
                    InternAddLogAndSetFailureWithDump(m_oLogEntry);
                }
            }
        }

        /// <summary>
        /// Creates the directory when it is missing. On IOException it logs a failure, with or
        /// without a dump depending on ALogWithDump, and returns false. The dump writer passes
        /// false, so a failure while writing a dump does not start another dump.
        /// </summary>
        private bool EnsureDirectory(DirectoryInfo ADirectoryInfo, bool ALogWithDump) {
            TLogEntry m_oLogEntry;
            if (ADirectoryInfo.Exists == false) {
                try {
                    ADirectoryInfo.Create();
                } catch (IOException e) {
                    m_oLogEntry = InternCreateLogEntry("Beim Speichern des XML-LogFile " +
                        "konnte das Verzeichnis nicht gefunden oder erstellt werden", e);
                    if (ALogWithDump) {
                        InternAddLogAndSetFailureWithDump(m_oLogEntry);
                    } else {
                        InternAddLogAndSetFailure(m_oLogEntry);
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Opens a UTF-8 writer with a 0xA00000-byte (10,485,760) buffer. It returns null when the
        /// directory or the writer cannot be created, and logs each caught exception once using the
        /// same dump choice as EnsureDirectory.
        /// </summary>
        private StreamWriter GetStreamWriterAndEnsureDirectory(FileInfo AFileNamePath, bool AAppend, bool ALogWithDump) {
            TLogEntry m_oLogEntry;
            if (EnsureDirectory(AFileNamePath.Directory, ALogWithDump) == false) {
                return null;
            }
            Exception m_Exception = null;
            StreamWriter m_StreamWriter = null;
            try {
                m_StreamWriter = new StreamWriter(AFileNamePath.FullName, AAppend, Encoding.UTF8, 0xA00000);
            } catch (SecurityException e) {
                m_Exception = e;
            } catch (PathTooLongException e) {
                m_Exception = e;
            } catch (DirectoryNotFoundException e) {
                m_Exception = e;
            } catch (IOException e) {
                m_Exception = e;
            } catch (ArgumentNullException e) {
                m_Exception = e;
            } catch (ArgumentException e) {
                m_Exception = e;
            } catch (UnauthorizedAccessException e) {
                m_Exception = e;
            }
            if (m_Exception != null) {
                m_oLogEntry = InternCreateLogEntry("Es ist ein Fehler beim " +
                    "erstellen eines Stream-Writers aufgetreten", m_Exception);
                if (ALogWithDump) {
                    InternAddLogAndSetFailureWithDump(m_oLogEntry);
                } else {
                    InternAddLogAndSetFailure(m_oLogEntry);
                }
            }
            return m_StreamWriter;
        }

        ///<summary>
        /// Process the created log entry
        ///</summary>
        private void InternProcessLogEntry(TLogEntry ALogEntry) {
            // Runs the actions only for entries that are enabled in the config. A
            // TLogErrorException from the action layer is rethrown only when RaiseExceptions is
            // set. Entries returned by the actions are added as failures with a dump, not passed
            // through the actions again.
            TLogEntry[] m_AProcessLogEntrys = null;
            #region ProcessLogEntrys by the different actions
            try {
                if (CheckProcessLogEntry(ALogEntry, false) == true) {
                    m_AProcessLogEntrys = _alActionLayer.ProcessLogEntrys(ALogEntry);
                }
            } catch (TLogErrorException e) {
                if (_lcLogConfig.RaiseExceptions == true) {
                    throw e;
                }
                //else ignore exception
            }
            if (m_AProcessLogEntrys != null) {
                InternAddLogAndSetFailureWithDump(m_AProcessLogEntrys);
            }
            #endregion
        }

        private TLogEntry InternCreateLogEntry(string AErrorText, Exception AException) {
            return InternCreateLogEntry(AErrorText, AException, TLogTypes.lt_Failure);
        }

        /// <summary>
        /// Builds a TLogEntry_Internal from the text and, when an exception is given, its source,
        /// stack trace, message and type in one bracketed string. A null text becomes empty, and
        /// the two-argument overload defaults to lt_Failure.
        /// </summary>
        private TLogEntry InternCreateLogEntry(string AErrorText, Exception AException, TLogTypes ALogType) {
            string m_sErrorText = string.Empty;
            if (AErrorText != null)
                m_sErrorText += AErrorText;
            if (AException != null) {
                m_sErrorText += "| Exception aufgetreten: [Herkunft   : " +
                    AException.Source + "StackTrace : " +
                    AException.StackTrace + "Nachricht  : " +
                    AException.Message + "Typ        : " +
                    AException.GetType().ToString() + "]";
            }
            return new TLogEntry_Internal(m_sErrorText, ALogType);
        }

        private void InternAddLogAllWithoutAutoSave(TLogEntry[] ALogEntries) {
            foreach (TLogEntry m_LogEntry in ALogEntries)
                InternAddLogAllWithoutAutoSave(m_LogEntry);
        }

        /// <summary>
        /// Used for errors during a save: the entry is added, the pool is checked for a dump and
        /// the actions run, but no save is started.
        /// </summary>
        private void InternAddLogAllWithoutAutoSave(TLogEntry ALogEntry) {
            InternAddLogAndSetFailure(ALogEntry);
            WriteDumpFile();
            InternProcessLogEntry(ALogEntry);
        }

        private void InternAddLogAndSetFailure(TLogEntry[] ALogEntries) {
            foreach (TLogEntry m_LogEntry in ALogEntries)
                InternAddLogAndSetFailure(m_LogEntry);
        }
        ///<summary>
        /// Add the created log entry and - if it is a failure - the failure Log Data
        ///</summary>
        private void InternAddLogAndSetFailure(TLogEntry ALogEntry) {
            if (CheckProcessLogEntry(ALogEntry, true) == true) {
                _lpLogPool.Add(ALogEntry);
            }
            // The newest Error or Failure replaces _leLastFailure, so GetLastFailure returns the
            // most recent one.
            if (IsFailureEntry(ALogEntry)) {
                _leLastFailure = ALogEntry;
                _iFailureCount++;
            }

        }

        private void InternAddLogAndSetFailureWithDump(TLogEntry[] ALogEntries) {
            foreach (TLogEntry m_LogEntry in ALogEntries)
                InternAddLogAndSetFailureWithDump(m_LogEntry);
        }

        /// <summary>
        /// Adds the entry, then checks whether the pool now exceeds MaxLogPoolSize and must be
        /// dumped.
        /// </summary>
        private void InternAddLogAndSetFailureWithDump(TLogEntry ALogEntry) {
            InternAddLogAndSetFailure(ALogEntry);
            WriteDumpFile();
        }

        private FileInfo GetDumpFilePathName() {
            //ein Dump hat die Form
            //<Dateiname>_<Jahr>_<Mon>_<Tag>-<Std>_<Mint>_<Sec>_<MilliSec>.dmp
            DateTime m_oDateTime = System.DateTime.Now;
            //aktueller Prozess
            Process currentProcess = Process.GetCurrentProcess();
            //Dateiname des Prozesses mit Zugriffspfad.
            string m_tmpFileName = currentProcess.MainModule.FileName;
            FileInfo m_oFileInfo = new FileInfo(m_tmpFileName);
            // The dump goes into the directory of the running executable. At 9:05:03.042 on day 7
            // of month 3 of year Y, for example, the name is LogDump_Y_3_7-9_5_3_42.dmp. Parts are
            // not zero-padded, and two dumps in the same millisecond get the same name and are
            // appended to one file.
            string m_tmpFileNamePath = m_oFileInfo.DirectoryName +
                Path.DirectorySeparatorChar + cDUMPFILE_NAME_FIRSTPART + "_" +
                m_oDateTime.Year + "_" + m_oDateTime.Month + "_" +
                m_oDateTime.Day + "-" + m_oDateTime.Hour + "_" +
                m_oDateTime.Minute + "_" + m_oDateTime.Second + "_" +
                m_oDateTime.Millisecond + "." + cDUMPFILE_NAME_EXTENSION;
            return new FileInfo(m_tmpFileNamePath);
        }

        private void InternOnLogEvent(TLogEntry ALogEntry) {
            // Copying the delegate to a local before the null check means a handler removed
            // between the check and the call cannot cause a NullReferenceException.
            TOnLog m_oOnLog = OnLog;
            if (m_oOnLog == null) {
                return;
            }
            m_oOnLog(this, ALogEntry);
        }

        #endregion

        #region constructor / destructor

        /// <summary>
        /// For lstMem the file path is ignored. Without a passed config, a default TLogConfig is
        /// created and LoadConfig is called; a passed config is used as it is, with no loading.
        /// Entries returned by LoadConfig and by the action layer's Init are added as failures with
        /// a dump.
        /// </summary>
        public TLogServer(TLogServerType ALogServerType, FileInfo AFileNamePath, ILogConfig ALogConfig) {
            this._lstLogServerType = ALogServerType;
            if (this._lstLogServerType != TLogServerType.lstMem) {
                this._sFileNamePath = AFileNamePath.FullName;
            }

            this._lpLogPool = new TLogPool();
            this._alActionLayer = new TActionLayer();

            if (ALogConfig == null) {
                this._lcLogConfig = new TLogConfig();
            } else {
                this._lcLogConfig = ALogConfig;
            }

            if (ALogConfig == null) {
                //Einstellungen laden, wenn beim Konstruktoraufruf nichts
                //übergeben wurde.
                TLogEntry[] m_oConfigEntrys = this._lcLogConfig.LoadConfig();
                if (m_oConfigEntrys != null)
                    InternAddLogAndSetFailureWithDump(m_oConfigEntrys);
            }

            #region call Init from actions
            TLogEntry[] m_oActionCtorErrors = this._alActionLayer.Init(this._lcLogConfig);
            if (m_oActionCtorErrors != null)
                InternAddLogAndSetFailureWithDump(m_oActionCtorErrors);
            #endregion
        }
        #endregion

        #region Events, Properties, Indizers, Operators

        ///<summary>
        ///Hint: Thread-Safe
        ///</summary>
		public event TOnLog OnLog;

        ///<summary>
        /// Hint: Thread-Safe
        ///</summary>
        public ILogConfig LogConfig {
            get {
                //_lcLogConfig ist immer ein Live-Object
                return this._lcLogConfig;
            }
        }

        ///<summary>
        ///Hint: Thread-Safe
        ///</summary>
        public bool IsClosed {
            get {
                return _IsClosed;
            }
        }
        #endregion

        #region Methoden


        #region ilog

        #region public
        ///<summary>
        ///Hint: Thread-Safe
        ///</summary>
		public void AddLog(TLogEntry ALogEntry) {
            // The closed check and the type filter run before the lock, so entries of disabled
            // types are dropped without waiting for it. The closed flag is checked again inside
            // the lock because Close may run in between. A null entry passes the filter and is
            // turned into an internal failure inside the lock.
            if (_IsClosed) {
                throw new ObjectDisposedException("LogServer", "Der LogServer ist geschlossen");
            }
            if (ALogEntry != null && CheckProcessLogEntry(ALogEntry, false) == false) {
                return;
            }
            lock (this) {
                if (_IsClosed) {
                    throw new ObjectDisposedException("LogServer", "Der LogServer ist geschlossen");
                }
                try {
                    // Asserts unrestricted permission for the file and process operations below.
                    // The finally block reverts the assert on every exit, including the early
                    // return for a null entry.
                    SecurityPermission oSecPerm = new SecurityPermission(PermissionState.Unrestricted);
                    oSecPerm.Assert();
                    #region logentry schreiben
                    if (ALogEntry == null) {
                        TLogEntry m_oLogEntry = InternCreateLogEntry("Das übergebene Argument ALogEntry war null", null);
                        InternAddLogAndSetFailureWithDump(m_oLogEntry);
                        return;
                    } else {
                        InternAddLogAndSetFailure(ALogEntry);
                    }
                    #endregion
                    // The order matters: the dump check comes first, so an overfull pool goes to a
                    // dump, then AutoSave, then OnLog, then the actions. If the dump cleared the
                    // pool, the auto-save finds it empty and writes nothing.
                    WriteDumpFile();
                    if (_lcLogConfig.AutoSave) {
                        // UpdateLogDaten takes lock(this) again. Monitor locks are reentrant on
                        // the same thread, so this does not block.
                        UpdateLogDaten();
                    }
                    #region call OnLog
                    InternOnLogEvent(ALogEntry);
                    #endregion
                    InternProcessLogEntry(ALogEntry);
                } finally {
                    CodeAccessPermission.RevertAssert();
                }
            }
        }

        ///<summary>
        ///Hint: Thread-Safe
        ///</summary>
        public void ClearLog() {
            lock (this) {
                if (_IsClosed) {
                    throw new ObjectDisposedException("LogServer", "Der LogServer ist geschlossen");
                }
                // Resets the failure state together with the pool. WriteDumpFile also calls this
                // method, so a dump resets the failure counter as well.
                _leLastFailure = null;
                _iFailureCount = 0;
                _lpLogPool.Clear();
            }
        }

        ///<summary>
        ///Hint: Thread-Safe
        ///<br />
        ///gibt die interne LogFailure-Counter wider
        ///</summary>
        public int GetLogFailureCounter() {
            return _iFailureCount;
        }

        public TLogEntry[] SearchLogPool(Type ALogEntryType) {
            lock (this) {
                if (_IsClosed) {
                    throw new ObjectDisposedException("LogServer", "Der LogServer ist geschlossen");
                }
                // A null type is logged and yields an empty array. A type not derived from
                // TLogEntry is logged, but the search still runs, and IsInstanceOfType matches any
                // pooled entry assignable to that type, subclasses included.
                if (ALogEntryType == null) {
                    TLogEntry m_oLogEntry = InternCreateLogEntry("Das übergebene" +
                        " Argument ALogEntryType war null", null);
                    InternAddLogAndSetFailureWithDump(m_oLogEntry);
                    return new TLogEntry[0];
                }
                if (ALogEntryType.IsSubclassOf(typeof(TLogEntry)) == false) {
                    TLogEntry m_oLogEntry = InternCreateLogEntry("Der übergebene " +
                        "Type [" + ALogEntryType.Name.ToString() + "] ist nicht von der " +
                        "abstrakten Klasse TLogEntry abgeleitet", null);
                    InternAddLogAndSetFailureWithDump(m_oLogEntry);
                }
                ArrayList m_lalLogEntrys = new ArrayList();
                foreach (TLogEntry m_oLogEntry in _lpLogPool) {
                    if (ALogEntryType.IsInstanceOfType(m_oLogEntry)) {
                        m_lalLogEntrys.Add(m_oLogEntry);
                    }
                }
                return (TLogEntry[])m_lalLogEntrys.ToArray(typeof(TLogEntry));
            }
        }
        ///<summary>
        ///Hint: Thread-Safe
        ///<br />
        ///gibt einen return Wert größer Null wenn Erfolg; sonst Null
        ///</summary>
        public int UpdateLogDatenIntern() {
            TLogEntry[] m_LogEntrys = null;
            int m_iCount = 0;
            lock (this) {
                if (_IsClosed) {
                    throw new ObjectDisposedException("LogServer", "Der LogServer ist geschlossen");
                }
                // An empty pool returns 0 without touching any file.
                if (this._lpLogPool.Count == 0) {
                    return 0;
                }
                //Den Log-Pool 'clonen', so kann der LogPool geleert 
                //werden und trotzdem warten die Einträge auf 
                //Verarbeitung.
                m_LogEntrys = this.GetAllEntriesToWriteLogFile();
                if (this._lcLogConfig.UpdateAndClearLog) {
                    //löschen
                    this.ClearLog();
                }
            }//lock(this)
            try {
                //nur Einträge mit eingestellten LogTyp werden aktualisiert
                //das ist bei Dump-Files nicht so...
                if (this._lstLogServerType == TLogServerType.lstXML) {
                    #region Xml-File
                    return m_iCount = this.UpdateXMLFile(m_LogEntrys);
                    #endregion
                } else if (this._lstLogServerType == TLogServerType.lstText) {
                    #region Text-File
                    return m_iCount = this.UpdateTxtFile(m_LogEntrys);
                    #endregion
                } else {
                    // lstMem and any other type write nothing and return 0.
                    return 0;
                }
            } finally {
                // Restores the snapshot when the write fell short. For example, 50 entries with a
                // failed save give m_iCount 0, so all 50 are added back after any entries logged
                // in the meantime. Both writers return either the full count or 0. A snapshot of 0
                // entries gives 0 < 0, which is false, so nothing is restored.
                if (this._lcLogConfig.UpdateAndClearLog && this._lstLogServerType != TLogServerType.lstMem && m_iCount < m_LogEntrys.Length) {
                    //nicht geschriebene Einträge warten wieder im LogPool
                    lock (this) {
                        foreach (TLogEntry m_oLogEntry in m_LogEntrys) {
                            this._lpLogPool.Add(m_oLogEntry);
                        }
                    }
                }
            }
        }	//UpdateLogDatenIntern
        #endregion

        #region internal
		///<summary>
		///Hint: Thread-Safe
		///<br />
		///gibt einen return Wert größer Null wenn Erfolg; sonst Null
		///</summary>
		public int UpdateLogDaten() {
            return UpdateLogDatenIntern();
        }

        ///<summary>
        ///Hint: Thread-Safe
        ///<br />
        ///Kein Rückgabewert, da asynchrom
        ///</summary>
		public void UpdateLogDatenAsync() {
            if (_IsClosed) {
                throw new ObjectDisposedException("LogServer", "Der LogServer ist geschlossen");
            }
            // Hands the update job to a new TLogServerWorkerThread; nothing from that job is
            // returned here.
            new TLogServerWorkerThread(this, TLogServerWorkerThreadJobs.lswjUpdate, null);
        }		//public LogDaten aktualisieren
        #endregion
        #endregion

        #region DumpFile

        /// <summary>
        /// Receives the unfiltered snapshot from WriteDumpFile. Errors are added with
        /// InternAddLogAndSetFailure rather than the dump variant, so a failing dump does not start
        /// another dump.
        /// </summary>
        internal void WriteDumpFileInternal(TLogEntry[] ALogEntrys) {
            //TLogEntry-Entrys entgegennehmen und in eine Dump-Datei schreiben
            //wir die Methode intern aufgerufen, kann ALogEntry nicht null sein
            if (ALogEntrys == null) {
                return;
            }
            StreamWriter m_StreamWriter = GetStreamWriterAndEnsureDirectory(GetDumpFilePathName(), true, false);
            if (m_StreamWriter == null) {
                InternAddLogAndSetFailure(InternCreateLogEntry(@"Es ist ein Fehler beim " +
                    "Schreiben des Dump-Files aufgetreten(0x01)", null));
                return;
            }

            TLogEntry m_oLogEntryNew;
            try {
                // With AutoFlush off, lines stay in the buffer until the single Flush below.
                m_StreamWriter.AutoFlush = false;

                #region write to file
                foreach (TLogEntry m_oLogEntry in ALogEntrys) {
                    m_StreamWriter.WriteLine(m_oLogEntry.CreateStringLog());
                }
                #endregion

                m_StreamWriter.Flush();
            } catch (IOException e) {
                m_oLogEntryNew = InternCreateLogEntry(@"Es ist ein Fehler beim " +
                    "Schreiben des Dump-Files aufgetreten(0x02)", e);
                InternAddLogAndSetFailure(m_oLogEntryNew);
                return;
            } catch (ObjectDisposedException e) {
                m_oLogEntryNew = InternCreateLogEntry(@"Es ist ein Fehler beim " +
                    "Schreiben des Dump-Files aufgetreten(0x03)", e);
                InternAddLogAndSetFailure(m_oLogEntryNew);
                return;
            } finally {
                m_StreamWriter.Close();
            }
        }

        ///<summary>
        ///Hint: Thread-Safe
        ///</summary>
        public void WriteDumpFile() {
            //wurde die maximale Einträgsgröße überschritten,
            //dann Einträge in ein DumpFile schreiben
            if (_lcLogConfig.MaxLogPoolSize < this._lpLogPool.Count) {
                // Runs only when the pool count exceeds MaxLogPoolSize. With a limit of 1000, for
                // example, the 1001st entry sends all 1001 entries to a dump job and then clears
                // the pool, which also resets the failure counter and the last failure.
                TLogEntry[] m_LogEntrys = GetAllEntriesToWriteDumpFile();
                new TLogServerWorkerThread(this, TLogServerWorkerThreadJobs.lswjDump, m_LogEntrys);
                ClearLog();
            }
        }
        #endregion

        #region sonstige Public Methoden

        ///<summary>
        ///Hint: Thread-Safe
        ///<br />
        ///Gibt den letzten Log-Fehler (Failure o. Error) zurück. Ist kein Fehler aufgetreten gibt 
        ///die Methode null zurück.
        ///</summary>
        public TLogEntry GetLastFailure() {
            //neueste Entry returnieren wenn mehrere Failures
            return this._leLastFailure;
        }

        ///<summary>
        ///Hint: Thread-Safe
        ///</summary>
        public void ResetLogFailure() {
            // Clears only the last failure; the counter returned by GetLogFailureCounter keeps its
            // value.
            this._leLastFailure = null;
        }

        public void Close() {
            lock (this) {
                if (_IsClosed) {
                    throw new ObjectDisposedException("LogServer", "Der LogServer ist geschlossen");
                }
                // Actions are de-initialised first, then the pool is written once more, and only
                // then is the server marked closed. UpdateLogDatenIntern has to run before the
                // flag is set, because it throws once the server is closed.
                _alActionLayer.DeInit();
                UpdateLogDatenIntern();
                _IsClosed = true;
            }
        }
        #endregion
        #endregion
    }
    #endregion

    #region TLogServerWorkerThread

    #region TLogServerWorkerThreadState
    ///<summary>
    ///Klasse um Threads zu verwalten, welche von TLogServer aus gestartet 
    ///wurden.
    ///</summary>
    internal class TLogServerWorkerThreadState {
		#region Variables
        /// <summary>
        /// Plain public fields with no locking of their own, so any sharing of an instance between
        /// threads has to order its reads and writes from outside.
        /// </summary>
        public TLogServer LogServer;
		public int Result;	// Return value
		public Thread WorkerThread;
		public Exception ExceptionObj;

        public TLogServerWorkerThreadJobs Job;
        public Object Param;
        #endregion
    }
    #endregion

    #endregion

}
