/*
 * Tests a log server and its dispatcher, built through the TCoLogServer factory. They cover
 * in-memory pooling and failure counting, forwarding between servers, the configured actions
 * (event log, exceptions, async processing), flushing to text and XML files with suffix rotation
 * and pruning, pool overflow dumps, config persistence beside the main module, and how entries
 * format and serialize themselves. Most tests build their own server from NewConfig, so exceptions
 * stay off unless a test turns them on. File-based tests use GUID-named temp paths that are
 * removed in finally blocks. WaitForFile polls for output that the tests do not expect on disk
 * when the call returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using nsXMLLayer;
using nsXMLLayer.nsTypes;
using nsXMLLogServer.nsLogActions;
using nsXMLLogServer.nsLogEntrys;
using nsXMLLogServer.nsLogServer;
using nsXMLLogServer.nsTypes;
using Xunit;

namespace nsBELLATIA.nsTests
{
    public class LogServerTests
    {
        /// <summary>
        /// Gives every test a fresh config with RaiseExceptions off, so Error entries are recorded
        /// instead of thrown; a test that needs throwing sets the flag back itself.
        /// </summary>
        private static TLogConfig NewConfig()
        {
            TLogConfig lcConfig = new TLogConfig();
            lcConfig.RaiseExceptions = false;
            return lcConfig;
        }

        /// <summary>
        /// Polls up to 100 times, 100 ms apart (about 10 seconds), for a file in ADirectory that
        /// matches APattern and contains AContent. Returns that file's path, or null on timeout, so
        /// an assertion does not race a writer running elsewhere.
        /// </summary>
        private static string WaitForFile(string ADirectory, string APattern, string AContent)
        {
            // The Thread.Sleep sits in the iterator clause, so it runs only after a failed pass
            // and the first check happens at once.
            for (int liTry = 0; liTry < 100; liTry++, Thread.Sleep(100))
                foreach (string lsFile in Directory.GetFiles(ADirectory, APattern))
                    if (File.ReadAllText(lsFile).Contains(AContent))
                        return lsFile;
            return null;
        }

        [Fact]
        public void G1_MemoryServerFiltersCountsSearchesAndCloses()
        {
            TLogConfig lcConfig = NewConfig();
            // Even with LogInfo off, the test expects all four entries to raise OnLog and the
            // three internal entries to stay in the pool.
            lcConfig.LogInfo = false;
            ILogServerDispatcher llLog = TCoLogServer.CreateLogServer(lcConfig);
            int liEvents = 0;
            llLog.OnLog += delegate(ILog ALog, TLogEntry AEntry) { liEvents++; };

            llLog.AddLog(new TLogEntry_Internal("Info", TLogTypes.INFO));
            llLog.AddLog(new TLogEntry_Internal("Warnung", TLogTypes.WARNING));
            llLog.AddLog(new TLogXMLServer_User("Benutzer", TLogTypes.Failure, 3));
            TLogEntry leError = new TLogEntry_Internal("Fehler", TLogTypes.Error);
            llLog.AddLog(leError);

            // The counter is 2 because only the Failure entry (the user entry) and the Error entry
            // count; the Info and Warning entries don't.
            Assert.Equal(4, liEvents);
            Assert.Equal(2, llLog.GetLogFailureCounter());
            Assert.Same(leError, llLog.GetLastFailure());
            // The search by TLogEntry_Internal finds the info, warning and error entries but not
            // the TLogXMLServer_User entry, which the next line finds on its own.
            Assert.Equal(3, llLog.SearchLogPool(typeof(TLogEntry_Internal)).Length);
            Assert.Single(llLog.SearchLogPool(typeof(TLogXMLServer_User)));
            llLog.ResetLogFailure();
            Assert.Null(llLog.GetLastFailure());
            // The counter is only checked after ClearLog, which must empty the pool and also bring
            // the failure counter back to zero.
            llLog.ClearLog();
            Assert.Empty(llLog.SearchLogPool(typeof(TLogEntry_Internal)));
            Assert.Equal(0, llLog.GetLogFailureCounter());

            // After Close, the server reports IsClosed and refuses new entries with
            // ObjectDisposedException.
            llLog.Close();
            Assert.True(llLog.IsClosed);
            Assert.Throws<ObjectDisposedException>(() => llLog.AddLog(leError));
        }

        [Fact]
        public void G1_DispatcherForwardsToTheRegisteredServer()
        {
            ILogServerDispatcher llBase = TCoLogServer.CreateLogServer(NewConfig());
            ILogServerDispatcher llOther = TCoLogServer.CreateLogServer(NewConfig());
            ILogServerDispatcher llDisp = TCoLogServer.CreateLogServerDispatcher(llBase);

            // Once llOther is registered, the dispatcher sends entries only to it, so llBase stays
            // empty.
            llDisp.RegisterLogServer(llOther);
            llDisp.AddLog(new TLogEntry_Internal("weiter", TLogTypes.Info));
            Assert.Single(llOther.SearchLogPool(typeof(TLogEntry_Internal)));
            Assert.Empty(llBase.SearchLogPool(typeof(TLogEntry_Internal)));

            // Registering a second server on top is expected to leave one failure in llBase. That
            // entry plus "zurück" are the two internal entries counted at the end, which shows
            // that UnregisterLogServer returns forwarding to the base server.
            llDisp.RegisterLogServer(llBase);
            Assert.Equal(1, llBase.GetLogFailureCounter());
            llDisp.UnregisterLogServer();
            llDisp.AddLog(new TLogEntry_Internal("zurück", TLogTypes.Info));
            Assert.Equal(2, llBase.SearchLogPool(typeof(TLogEntry_Internal)).Length);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void G1_Actions_EventLogRunsAndErrorsRaiseOnlyWhenConfigured(bool ARaise)
        {
            // Runs twice, with and without RaiseExceptions, while the application event log action
            // is on.
            TLogConfig lcConfig = NewConfig();
            lcConfig.RaiseExceptions = ARaise;
            lcConfig.WriteAppEventLog = true;
            ILogServerDispatcher llLog = TCoLogServer.CreateLogServer(lcConfig);

            llLog.AddLog(new TLogEntry_Internal("Fehlschlag", TLogTypes.Failure));
            TLogEntry leError = new TLogEntry_Internal("Fehler", TLogTypes.Error);
            // Record.Exception captures whatever AddLog throws for the Error entry, so both
            // branches can check the result. The Failure entry above is expected never to throw.
            Exception leThrown = Record.Exception(() => llLog.AddLog(leError));

            if (ARaise)
                Assert.Same(leError, Assert.IsType<TLogErrorException>(leThrown).LogErrorEntry);
            else
                Assert.Null(leThrown);
            // In both cases the entry is counted and kept as the last failure, so the failure is
            // recorded whether or not the exception is raised.
            Assert.Equal(2, llLog.GetLogFailureCounter());
            Assert.Same(leError, llLog.GetLastFailure());
        }

        /// <summary>
        /// Records the entry and signals Done from ProcessLogEntryAsync, so the test can wait for
        /// the background call.
        /// </summary>
        private class TAsyncProbe : TLogActionAsync
        {
            public TLogEntry Entry;
            public ManualResetEvent Done = new ManualResetEvent(false);
            protected override void ProcessLogEntryAsync(TLogEntry ALogEntry) { Entry = ALogEntry; Done.Set(); }
        }

        [Fact]
        public void G1_AsyncActionProcessesTheEntry()
        {
            TAsyncProbe lapProbe = new TAsyncProbe();
            TLogEntry leEntry = new TLogEntry_Internal("asynchron", TLogTypes.Info);
            // ProcessLogEntry is expected to return null at once; the override runs later, and the
            // test waits up to 10 s for its signal.
            Assert.Null(lapProbe.ProcessLogEntry(leEntry));
            Assert.True(lapProbe.Done.WaitOne(10000));
            Assert.Same(leEntry, lapProbe.Entry);
        }

        [Fact]
        public void G1_TextFile_FailedWriteKeepsTheEntries()
        {
            string lsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            Directory.CreateDirectory(lsFile);   // ein Ordner steht, wo die Datei hin soll
            try
            {
                // The directory at the file path makes the first flush fail: it returns 0 entries
                // written and no exception, since RaiseExceptions is off.
                ILogServerDispatcher llLog = TCoLogServer.CreateTxtLogServer(lsFile, NewConfig());
                llLog.AddLog(new TLogEntry_Internal("bleibt", TLogTypes.Info));
                Assert.Equal(0, llLog.UpdateLogDaten());
                Directory.Delete(lsFile);
                // The second flush succeeds only if the failed one kept the entry pending, which
                // the file content then confirms.
                Assert.NotEqual(0, llLog.UpdateLogDaten());
                Assert.Contains("bleibt", File.ReadAllText(lsFile));
            }
            finally
            {
                // Cleanup covers both outcomes: the directory is still there if the test stopped
                // early, the file if it ran through. File.Delete does not throw on a missing file.
                if (Directory.Exists(lsFile))
                    Directory.Delete(lsFile);
                File.Delete(lsFile);
            }
        }

        [Fact]
        public void G1_TextFile_UpdateAndUpdateAsyncAppend()
        {
            string lsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            try
            {
                TLogConfig lcConfig = NewConfig();
                // With UpdateToNewFile off, both flushes go to the same file, so the first line
                // must survive the second write.
                lcConfig.UpdateToNewFile = false;
                ILogServerDispatcher llLog = TCoLogServer.CreateTxtLogServer(lsFile, lcConfig);
                // The format argument fills {0}, so the text written is "erste Zeile";
                // UpdateLogDaten returns the count written, here 1.
                llLog.AddLog(new TLogEntry_Internal("erste {0}", TLogTypes.Info, "Zeile"));
                Assert.Equal(1, llLog.UpdateLogDaten());
                llLog.AddLog(new TLogEntry_Internal("zweite Zeile", TLogTypes.Info));
                // The async flush returns without waiting, so the test polls for the second line,
                // using the file name itself as the search pattern.
                llLog.UpdateLogDatenAsync();

                Assert.NotNull(WaitForFile(Path.GetDirectoryName(lsFile), Path.GetFileName(lsFile), "zweite Zeile"));
                Assert.Contains("erste Zeile", File.ReadAllText(lsFile));
                llLog.Close();
            }
            finally
            {
                File.Delete(lsFile);
            }
        }

        [Theory]
        [InlineData(".xml")]
        [InlineData(".log")]
        public void G1_DefaultSettings_EachFlushOfAnOldLogGoesToTheNextSuffix(string AExtension)
        {
            string lsDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string lsFile = Path.Combine(lsDir, "log" + AExtension);
            try
            {
                // Under default settings, each flush after the first goes to a new file with the
                // next suffix. For example, flush i = 1 of "log.xml" lands in "log_1.xml", and i =
                // 2 in "log_2.xml".
                ILogServerDispatcher llLog = AExtension == ".xml" ? TCoLogServer.CreateXMLLogServer(lsFile, NewConfig()) : TCoLogServer.CreateTxtLogServer(lsFile, NewConfig());
                for (int i = 0; i < 3; i++)
                {
                    llLog.AddLog(new TLogEntry_Internal("Flush {0}", TLogTypes.Info, i.ToString()));
                    Assert.Equal(1, llLog.UpdateLogDaten());
                }
                Assert.Contains("Flush 0", File.ReadAllText(lsFile));
                Assert.Contains("Flush 1", File.ReadAllText(Path.Combine(lsDir, "log_1" + AExtension)));
                Assert.Contains("Flush 2", File.ReadAllText(Path.Combine(lsDir, "log_2" + AExtension)));
                Assert.Equal(0, llLog.GetLogFailureCounter());
            }
            finally
            {
                // A recursive delete removes the base file and every suffixed file the flushes
                // created.
                Directory.Delete(lsDir, true);
            }
        }

        [Fact]
        public void G1_XmlFile_DropsOldAndSurplusEntries()
        {
            string lsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            DateTime ldtOld = DateTime.Now.AddDays(-1);
            // Builds an entry in the layout the server writes, dated one day back, with long date
            // and time strings as attributes; three copies seed the file.
            string lsOld = "<LogEntry><TLogEntry LogType=\"Info\" Date=\"" + ldtOld.ToLongDateString() + "\" Time=\"" + ldtOld.ToLongTimeString() + "\"><Msg>alt</Msg></TLogEntry></LogEntry>";
            File.WriteAllText(lsFile, "<LogDaten>" + lsOld + lsOld + lsOld + "</LogDaten>");
            try
            {
                TLogConfig lcConfig = NewConfig();
                lcConfig.UpdateToNewFile = false;
                // After the first flush, only the new entry remains, so entries older than the
                // DeleteEntryTime limit are dropped on write.
                lcConfig.DeleteEntryTime = 60;
                ILogServerDispatcher llLog = TCoLogServer.CreateXMLLogServer(lsFile, lcConfig);
                llLog.AddLog(new TLogEntry_Internal("m0", TLogTypes.Info));
                Assert.Equal(1, llLog.UpdateLogDaten());
                Assert.Equal(1, TXMLManager.LoadDocument(llLog, lsFile).Read.SearchNodes(null, "LogEntry").Count);

                // Set after the server was created, yet it takes effect on the next flush, so the
                // server reads the same config object.
                lcConfig.DeleteEntryCount = 3;
                for (int i = 1; i < 8; i++)
                    llLog.AddLog(new TLogEntry_Internal("m{0}", TLogTypes.Info, i.ToString()));
                // Seven entries m1..m7 are flushed; with the limit of 3, the file keeps only the
                // newest three of m0..m7, oldest first: m5, m6, m7.
                Assert.Equal(7, llLog.UpdateLogDaten());
                Assert.Equal(0, llLog.GetLogFailureCounter());

                IXMLDoc ldLog = TXMLManager.LoadDocument(llLog, lsFile);
                IXMLNodeLst lnlMessages = ldLog.Read.SearchNodes(null, "LogEntry/TLogEntry/Msg");
                Assert.Equal(3, lnlMessages.Count);
                Assert.Equal("m5", ldLog.Read.GetNodeText(lnlMessages.GetByIndex(0), ""));
                Assert.Equal("m7", ldLog.Read.GetNodeText(lnlMessages.GetByIndex(2), ""));
            }
            finally
            {
                File.Delete(lsFile);
            }
        }

        [Fact]
        public void G1_PoolOverflowGoesToADumpFile()
        {
            // A pool limit of 2 means the third AddLog overflows: the pool is emptied and its
            // contents go to a LogDump_*.dmp file beside the main module.
            TLogConfig lcConfig = NewConfig();
            lcConfig.MaxLogPoolSize = 2;
            ILogServerDispatcher llLog = TCoLogServer.CreateLogServer(lcConfig);
            // The GUID marker tells this run's dump apart from other dump files in the same
            // directory.
            string lsMarker = Guid.NewGuid().ToString();
            for (int i = 0; i < 3; i++)
                llLog.AddLog(new TLogEntry_Internal(lsMarker + " {0}", TLogTypes.Info, i.ToString()));
            Assert.Empty(llLog.SearchLogPool(typeof(TLogEntry_Internal)));

            string lsDump = WaitForFile(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "LogDump_*.dmp", lsMarker + " 2");
            try
            {
                Assert.NotNull(lsDump);
                // The dump holds entry 0 as well as entry 2, so the whole pool and the overflowing
                // entry are written together.
                Assert.Contains(lsMarker + " 0", File.ReadAllText(lsDump));
            }
            finally
            {
                if (lsDump != null)
                    File.Delete(lsDump);
            }
        }

        [Fact]
        public void G2_ConfigIsSavedBesideTheMainModuleAndLoadedByNewServers()
        {
            // The config file is the main module path plus ".XMLLogServer.config". Any existing
            // file is kept as bytes and restored in finally.
            string lsFile = Process.GetCurrentProcess().MainModule.FileName + ".XMLLogServer.config";
            byte[] lbFound = File.Exists(lsFile) ? File.ReadAllBytes(lsFile) : null;
            string lsEventLog = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + lsEventLog);   // Monos Datei-EventLog
            try
            {
                // A server created with a null config exposes its config; NewConfig resets it to
                // defaults before the test changes three values.
                ILogConfig lcConfig = TCoLogServer.CreateLogServer(null).LogConfig;
                lcConfig.NewConfig();
                lcConfig.MaxLogPoolSize = 1234;
                lcConfig.DeleteEntryCount = 7;
                lcConfig.WriteAppEventLog = true;
                // SaveConfig returns null on success and creates the file.
                Assert.Null(lcConfig.SaveConfig());
                Assert.True(File.Exists(lsFile));

                // A second server created with a null config picks up the saved values.
                // RaiseExceptions is true here because it kept its default after NewConfig.
                ILogServerDispatcher llLoaded = TCoLogServer.CreateLogServer(null);
                ILogConfig lcLoaded = llLoaded.LogConfig;
                Assert.Equal(1234, lcLoaded.MaxLogPoolSize);
                Assert.Equal(7, lcLoaded.DeleteEntryCount);
                Assert.True(lcLoaded.RaiseExceptions);
                // die Aktionen folgen der geladenen Einstellung: der Eintrag steht im EventLog
                llLoaded.AddLog(new TLogEntry_Internal("aus der Einstellungsdatei", TLogTypes.Info));
                // The event log entry lands in Application/1.log under the temp directory that the
                // environment variable points to.
                Assert.Contains("aus der Einstellungsdatei", File.ReadAllText(Path.Combine(lsEventLog, "Application", "1.log")));
                // NewConfig restores the defaults, here a MaxLogPoolSize of 500000, replacing the
                // loaded 1234.
                lcLoaded.NewConfig();
                Assert.Equal(500000, lcLoaded.MaxLogPoolSize);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
                if (Directory.Exists(lsEventLog))
                    Directory.Delete(lsEventLog, true);
                if (lbFound == null)
                    File.Delete(lsFile);
                else
                    File.WriteAllBytes(lsFile, lbFound);
            }
        }

        [Fact]
        public void G3_EntriesKnowTheirSenderAndSerialize()
        {
            // An entry captures the class, method and assembly of the code that created it, which
            // the following asserts check against this test.
            TLogEntry_Internal leEntry = new TLogEntry_Internal("Wert {0} von {1}", TLogTypes.ERROR, "a", "b");
            TLogXMLServer_User leUser = new TLogXMLServer_User("Benutzer", TLogTypes.Warning, 5);
            Assert.Equal(nameof(LogServerTests), leEntry.LogClass);
            Assert.Equal(nameof(G3_EntriesKnowTheirSenderAndSerialize), leEntry.LogFunction);
            Assert.Equal(typeof(LogServerTests).Assembly.FullName, leEntry.LogModul);
            Assert.Equal(nameof(LogServerTests), leUser.LogClass);

            // CreateStringLog opens with the log type in brackets, and the {0}/{1} placeholders
            // are filled from the arguments.
            Assert.StartsWith("[ Error", leEntry.CreateStringLog());
            Assert.Contains("Wert a von b", leEntry.CreateStringLog());
            Assert.Contains("LogGruppen-ID [5]", leUser.CreateStringLog());
            // A format referencing {1} with only one argument does not throw; the text instead
            // contains a message saying it can't be formatted with the given parameters.
            Assert.Contains("kann nicht mit den übergebenen Parametern", new TLogEntry_Internal("{1}", TLogTypes.Info, "x").CreateStringLog());

            // The XML document needs a log server, which it is handed here, to be created.
            IXMLDoc ldDoc = TXMLManager.CreateNewDocument(TCoLogServer.CreateLogServer(NewConfig()));
            // Each class level writes its own element: TLogEntry with LogType and Msg,
            // TLogEntry_Internal with Methode, and TLogXMLServer_User with GrpID.
            leUser.CreateXMLLog(ldDoc.Write, ldDoc.Write.CreateNode(null, "LogEntry"));
            Assert.Equal("Warning", ldDoc.Read.GetAttributeValue(null, "TLogEntry", "LogType"));
            Assert.Equal("Benutzer", ldDoc.Read.GetNodeText(null, "TLogEntry\\Msg"));
            Assert.Equal(nameof(G3_EntriesKnowTheirSenderAndSerialize), ldDoc.Read.GetNodeText(null, "TLogEntry_Internal\\Methode"));
            Assert.Equal("5", ldDoc.Read.GetAttributeValue(null, "TLogXMLServer_User", "GrpID"));
        }
    }
}
