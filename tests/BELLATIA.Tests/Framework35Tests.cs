/*
 * Exercises the framework's 3.5 layer with xUnit facts covering work items and cyclic work items
 * on their own threads, buffered storage that hands objects to an adapter, a fast binary formatter
 * that writes shared objects once, zip packages, configured logging and exception policies,
 * per-thread job transactions, error-code exceptions, string helpers, XInclude loading and
 * resource import and export. Three helpers are shared by the facts. NewTempDir gives a fact a
 * fresh folder, which the fact deletes in its finally block. RunConfigured runs a static callback
 * in a throwaway AppDomain with a generated configuration file and exchanges data through the
 * domain's "dir" and "result" slots. CaptureTrace collects what Trace listeners receive during an
 * action.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.CSharp;
using nsBELLATIA.nsFramework.ns20.nsPooling;
using nsBELLATIA.nsFramework.ns20.nsWinForms;
using nsBELLATIA.nsFramework.ns35;
using nsBELLATIA.nsFramework.ns35.nsData;
using nsBELLATIA.nsFramework.ns35.nsELExtension;
using nsBELLATIA.nsFramework.ns35.nsELExtension.nsWinForms;
using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;
using nsBELLATIA.nsFramework.ns35.nsFastSerializer;
using nsBELLATIA.nsFramework.ns35.nsJobTransaction;
using nsBELLATIA.nsFramework.ns35.nsLogging;
using nsBELLATIA.nsFramework.ns35.nsPackage;
using nsBELLATIA.nsFramework.ns35.nsResourceHandling;
using nsBELLATIA.nsFramework.ns35.nsString;
using nsBELLATIA.nsFramework.ns35.nsThreading;
using nsBELLATIA.nsFramework.ns35.nsXml;
using Xunit;

namespace nsBELLATIA.nsTests
{
    /// <summary>
    /// Facts are grouped in regions N1 to N11, one per framework area; every fact that uses the
    /// file system deletes its temporary folder recursively in finally, so a failing assertion
    /// still cleans up.
    /// </summary>
    public class Framework35Tests
    {
        #region helpers

        /// <summary>
        /// The name is the temp path plus "f35" and the first eight hex digits of a new Guid ("N"
        /// format has no dashes); the folder exists on return, so callers can write into it at
        /// once.
        /// </summary>
        private static string NewTempDir()
        {
            string lsDir = Path.Combine(Path.GetTempPath(), "f35" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(lsDir);
            return lsDir;
        }

        /// <summary>Runs ACallback in a new AppDomain whose configuration file holds AIConfigSections; returns its "result".</summary>
        private static string RunConfigured(string AIConfigSections, string AIDir, CrossAppDomainDelegate ACallback)
        {
            // The configuration file lives in AIDir and so is removed with the test folder; it
            // always declares both the exceptionHandling and loggingConfiguration sections, so
            // AIConfigSections may hold either element, or be empty to give a domain with neither
            // configured.
            string lsConfig = Path.Combine(AIDir, "app.config");
            File.WriteAllText(lsConfig, "<?xml version=\"1.0\"?><configuration><configSections>"
                + "<section name=\"exceptionHandling\" type=\"Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration.ExceptionHandlingSettings, Microsoft.Practices.EnterpriseLibrary.ExceptionHandling\" />"
                + "<section name=\"loggingConfiguration\" type=\"Microsoft.Practices.EnterpriseLibrary.Logging.Configuration.LoggingSettings, Microsoft.Practices.EnterpriseLibrary.Logging\" />"
                + "</configSections>" + AIConfigSections + "</configuration>");
            // ApplicationBase is the current base directory so the new domain can load the test
            // and framework assemblies; only the configuration file differs, and since statics are
            // per domain, framework singletons such as the logger start fresh under each
            // configuration.
            AppDomainSetup lSetup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = lsConfig };
            // A Guid in the name keeps domains from separate calls apart.
            AppDomain lDomain = AppDomain.CreateDomain("f35" + Guid.NewGuid().ToString("N"), null, lSetup);
            try
            {
                // Callback code runs inside the other domain and shares no locals with the caller,
                // so it gets the folder from the "dir" slot and answers through "result".
                lDomain.SetData("dir", AIDir);
                lDomain.DoCallBack(ACallback);
                // If the callback never sets "result" the cast yields null.
                return (string)lDomain.GetData("result");
            }
            finally
            {
                // Unloading in finally discards the domain and its configured statics even when
                // the callback throws; the exception still reaches the fact.
                AppDomain.Unload(lDomain);
            }
        }

        /// <summary>
        /// The listener writes into a StringWriter only while AIAction runs; removal in finally
        /// stops later facts writing into it. Trace is process-wide, so output of other threads
        /// during the action is captured too.
        /// </summary>
        private static string CaptureTrace(Action AIAction)
        {
            StringWriter lWriter = new StringWriter();
            TextWriterTraceListener lListener = new TextWriterTraceListener(lWriter);
            Trace.Listeners.Add(lListener);
            try
            {
                AIAction();
            }
            finally
            {
                Trace.Listeners.Remove(lListener);
            }
            return lWriter.ToString();
        }

        #endregion

        #region N1 work items

        /// <summary>
        /// Doubles its int start parameter, which also picks the path: negative throws, zero blocks
        /// forever so the run can end only by abort, positive sets the result. The state is set
        /// before the check, so every run reports 50 percent and "halb".
        /// </summary>
        private class TDoubler : TWorkItem<TWorkItemState, int, int>
        {
            protected override void OnBeforeWorkItemExecute() { }
            protected override void OnWorkItemExecute()
            {
                SetState(new TWorkItemState { Percent = 50, Message = "halb" });
                int liParam = GetStartParam();
                if (liParam < 0) throw new InvalidOperationException("negativ");
                // An infinite sleep lets N1 test JoinOrAbort and IsAborted on a run that cannot
                // finish by itself.
                if (liParam == 0) Thread.Sleep(Timeout.Infinite);
                SetResult(liParam * 2);
            }
            protected override void OnAfterWorkItemExecute() { if (GetStartParam() == 0) Thread.Sleep(200); }   // an aborted run ends slowly
            /// <summary>
            /// No resource connection is used, so OnConnect does nothing and OnCreateUser returns
            /// null.
            /// </summary>
            protected override void OnConnect(TResourceConnection AIConnection) { }
            protected override TResourceUser OnCreateUser() { return null; }
        }

        /// <summary>
        /// Cyclic work item whose first cycle comes 20 ms after Start and then every 5 ms; Count is
        /// incremented with Interlocked because the test thread reads it while the work item's
        /// thread writes it.
        /// </summary>
        private class TCounterCycle : TWorkItemCycle<TWorkItemState, int, int>
        {
            public int Count;
            protected override DateTime OnGetFirstCycle() { return DateTime.Now.AddMilliseconds(20); }
            protected override TimeSpan OnGetRestartCycle() { return TimeSpan.FromMilliseconds(5); }
            protected override void OnWorkItemExecuteCycle() { Interlocked.Increment(ref Count); }
            protected override void OnBeforeWorkItemExecute() { }
            protected override void OnAfterWorkItemExecute() { }
            protected override void OnConnect(TResourceConnection AIConnection) { }
            protected override TResourceUser OnCreateUser() { return null; }
        }

        [Fact]
        public void N1_WorkItemsRunJoinAbortAndReport()
        {
            TDoubler lWorkItem = new TDoubler();
            // Join before any Start throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => lWorkItem.Join());
            // Running the call on a Task with a 10 s wait turns a hang into a failed assertion
            // instead of a stalled test run.
            Assert.True(System.Threading.Tasks.Task.Run(() => lWorkItem.AbortAndWaitForTermination()).Wait(10000));   // never started: returns at once

            // 21 doubles to 42; Join blocks until the run ends, and the state set during the run
            // stays readable afterwards.
            lWorkItem.Start(21);
            lWorkItem.Join();
            Assert.False(lWorkItem.IsRunning);
            Assert.Equal(42, lWorkItem.ResultObject);
            Assert.Null(lWorkItem.ResultException);
            Assert.Equal("halb", lWorkItem.CurrentState.Message);

            // A failing run still ends for Join: the exception is kept in ResultException and
            // ResultObject is the int default 0, not the previous 42.
            lWorkItem.Start(-1);
            Assert.True(lWorkItem.Join(TimeSpan.FromSeconds(10)));
            Assert.Equal("negativ", lWorkItem.ResultException.Message);
            Assert.Equal(0, lWorkItem.ResultObject);

            // Start(0) blocks in OnWorkItemExecute, so while it runs both reading ResultObject and
            // a second Start throw InvalidOperationException.
            lWorkItem.Start(0);
            Assert.True(lWorkItem.IsRunning);
            Assert.Throws<InvalidOperationException>(() => lWorkItem.ResultObject);
            Assert.Throws<InvalidOperationException>(() => lWorkItem.Start(1));
            // JoinOrAbort gives the blocked run 50 ms before aborting it; OnAfterWorkItemExecute
            // then sleeps 200 ms, which is why the abort outcome is checked only after
            // AbortAndWaitForTermination.
            lWorkItem.JoinOrAbort(TimeSpan.FromMilliseconds(50));
            lWorkItem.AbortAndWaitForTermination();   // the finished runs before must not let it return early
            Assert.False(lWorkItem.IsRunning);
            Assert.True(lWorkItem.IsAborted);
            // The abort shows up as a ThreadAbortException in ResultException.
            Assert.IsType<ThreadAbortException>(lWorkItem.ResultException);

            // Waits up to 10 s for at least three cycles (first after 20 ms, then every 5 ms),
            // then aborts the cycle loop.
            TCounterCycle lCycle = new TCounterCycle();
            lCycle.Start();
            Assert.True(SpinWait.SpinUntil(() => lCycle.Count >= 3, 10000));
            lCycle.AbortAndWaitForTermination();
            Assert.True(lCycle.IsAborted);
        }

        #endregion

        #region N2 buffered object storage

        /// <summary>
        /// Adapter asking for a queue size of 2 and a check interval of 10 ms; it records each
        /// batch under a lock on Stored, counts batches and notes CloseStorage, and the test thread
        /// reads Stored under the same lock.
        /// </summary>
        private class TListAdapter : IObjectStorageAdapter<string>
        {
            public List<string> Stored = new List<string>();
            public int Batches;
            public bool Closed;
            public void OpenStorage(out int AOMaxQueueSize, out TimeSpan AOCheckStorageIntervall)
            {
                AOMaxQueueSize = 2;
                AOCheckStorageIntervall = TimeSpan.FromMilliseconds(10);
            }
            public void ProcessStorage(string[] AObjectStorageList)
            {
                lock (Stored) { Stored.AddRange(AObjectStorageList); Batches++; }
            }
            public void CloseStorage() { Closed = true; }
        }

        [Fact]
        public void N2_BufferedStorageHandsAppendedObjectsToTheAdapter()
        {
            // Append before Start throws, as no adapter is attached yet.
            TWorkItemBufferedObjectStorage<string> lStorage = new TWorkItemBufferedObjectStorage<string>();
            Assert.Throws<InvalidOperationException>(() => lStorage.Append("zu früh"));
            TListAdapter lAdapter = new TListAdapter();

            // "a" and "b" are appended immediately after Start, so objects queued before the first
            // storage check must still arrive.
            lStorage.Start(lAdapter);
            lStorage.Append("a");   // right after Start
            lStorage.Append("b");
            Assert.Throws<ArgumentNullException>(() => lStorage.Append(null));
            Assert.True(lStorage.Executing);
            // Waits up to 10 s for both objects to be delivered, reading under the adapter's lock.
            Assert.True(SpinWait.SpinUntil(() => { lock (lAdapter.Stored) return lAdapter.Stored.Count == 2; }, 10000));
            lStorage.Append("c");
            Assert.Equal("c", lStorage.GetLast());
            // After termination the assertions show that "c", appended after the first delivery,
            // was still stored, all in append order, and that CloseStorage ran.
            lStorage.AbortAndWaitForTermination();

            Assert.Equal(new[] { "a", "b", "c" }, lAdapter.Stored);
            Assert.True(lAdapter.Closed);
            Assert.False(lStorage.Executing);
            // After termination GetLast throws again, as before Start.
            Assert.Throws<InvalidOperationException>(() => lStorage.GetLast());
        }

        #endregion

        #region N3 fast binary formatter

        /// <summary>
        /// Node type used in the formatter's lists and index arrays, which are typed as
        /// IFastSerializable.
        /// </summary>
        [Serializable]
        public class TKnoten : IFastSerializable
        {
            public string Name;
            public int Index { get; set; }
        }

        /// <summary>
        /// Graph that writes its node and edge arrays as int index arrays obtained from the
        /// serializer context rather than as objects, so an edge repeating a node costs only an
        /// index.
        /// </summary>
        [Serializable]
        public class TGraph : ISerializable
        {
            public TKnoten[] Knoten;
            public IFastSerializable[] Kanten;

            public TGraph() { }

            /// <summary>
            /// The streaming context carries a TFastDeserializerContext; nodes are resolved from
            /// their indices at once, while edges are resolved in a post-deserializer that receives
            /// the same SerializationInfo.
            /// </summary>
            protected TGraph(SerializationInfo AIInfo, StreamingContext AIContext)
            {
                TFastDeserializerContext lContext = (TFastDeserializerContext)AIContext.Context;
                Knoten = lContext.GetFastSerializable((int[])AIInfo.GetValue("knoten", typeof(int[]))).Cast<TKnoten>().ToArray();
                lContext.AddPostDeserializer(OnPostDeserialize, AIInfo);
            }

            private void OnPostDeserialize(SerializationInfo AIInfo, TFastDeserializerContext AIContext)
            {
                Kanten = AIContext.GetFastSerializable((int[])AIInfo.GetValue("kanten", typeof(int[])));
            }

            /// <summary>
            /// GetFastSerializableIndexArray maps each element to its index; an element outside the
            /// formatter's list makes serialization fail, as N3_ObjectsOutsideTheListAreRejected
            /// checks.
            /// </summary>
            public void GetObjectData(SerializationInfo AIInfo, StreamingContext AIContext)
            {
                TFastSerializerContext lContext = (TFastSerializerContext)AIContext.Context;
                AIInfo.AddValue("knoten", lContext.GetFastSerializableIndexArray(Knoten));
                AIInfo.AddValue("kanten", lContext.GetFastSerializableIndexArray(Kanten));
            }
        }

        /// <summary>
        /// The formatter's object list for a graph is its Knoten array, so Kanten may only
        /// reference nodes that are in Knoten.
        /// </summary>
        private class TGraphFormatter : TFastBinaryFormatter
        {
            protected override IFastSerializable[] GetFastSerializableList(object AIInstance)
            {
                return ((TGraph)AIInstance).Knoten;
            }
        }

        [Fact]
        public void N3_FastBinaryFormatterWritesSharedObjectsOnce()
        {
            TKnoten lA = new TKnoten { Name = "Knoten-Alpha" };
            TKnoten lB = new TKnoten { Name = "Knoten-Beta" };
            TGraph lGraph = new TGraph { Knoten = new[] { lA, lB }, Kanten = new IFastSerializable[] { lA, lB, lA } };

            MemoryStream lStream = new MemoryStream();
            new TGraphFormatter().Serialize(lStream, lGraph);
            // The UTF-8 view is only for searching: "Knoten-Alpha" must occur once although lA is
            // in Knoten and twice in Kanten.
            string lsBytes = Encoding.UTF8.GetString(lStream.ToArray());
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(lsBytes, "Knoten-Alpha").Cast<object>());

            lStream.Position = 0;
            // Identity is restored: Kanten[0] and Kanten[2] are one object, and it is the same as
            // Knoten[0].
            TGraph lCopy = (TGraph)new TGraphFormatter().Deserialize(lStream);
            Assert.Equal(3, lCopy.Kanten.Length);
            Assert.Equal("Knoten-Alpha", ((TKnoten)lCopy.Kanten[0]).Name);
            Assert.Same(lCopy.Kanten[0], lCopy.Kanten[2]);
            Assert.Same(lCopy.Knoten[0], lCopy.Kanten[0]);
            Assert.Equal("Knoten-Beta", ((TKnoten)lCopy.Kanten[1]).Name);
        }

        [Fact]
        public void N3_ObjectsOutsideTheListAreRejected()
        {
            // The edge node "fremd" is not in Knoten, so Serialize throws a plain Exception
            // carrying the resource message.
            TKnoten lA = new TKnoten { Name = "a" };
            TGraph lGraph = new TGraph { Knoten = new[] { lA }, Kanten = new IFastSerializable[] { new TKnoten { Name = "fremd" } } };
            Assert.Equal(TFastSerializerContextRES.Exception_InstanceFromListNotInArrayList,
                Assert.Throws<Exception>(() => new TGraphFormatter().Serialize(new MemoryStream(), lGraph)).Message);
        }

        #endregion

        #region N4 packages

        [Fact]
        public void N4_PackagesOfAFolderAndOfFilesExtract()
        {
            string lsDir = NewTempDir();
            try
            {
                // A text file plus a binary file in a subfolder, with bytes 0 and 255, check both
                // folder recursion and byte-exact content.
                string lsSource = Path.Combine(lsDir, "quelle");
                Directory.CreateDirectory(Path.Combine(lsSource, "unter"));
                File.WriteAllText(Path.Combine(lsSource, "a.txt"), "Inhalt A");
                File.WriteAllBytes(Path.Combine(lsSource, "unter", "b.bin"), new byte[] { 1, 2, 3, 0, 255 });

                string lsPackage = Path.Combine(lsDir, "paket.zip");
                // The folder overload keeps the subfolder layout, so b.bin comes back under unter.
                TPackageManager.GeneratePackage(lsPackage, lsSource);
                TPackageManager.ExtractPackage(lsPackage, Path.Combine(lsDir, "aus1"));
                Assert.Equal("Inhalt A", File.ReadAllText(Path.Combine(lsDir, "aus1", "a.txt")));
                Assert.Equal(new byte[] { 1, 2, 3, 0, 255 }, File.ReadAllBytes(Path.Combine(lsDir, "aus1", "unter", "b.bin")));

                // The file-list overload returns the package as bytes and stores files by name
                // only, so b.bin lands at the top of aus2.
                byte[] lPackage = TPackageManager.GeneratePackage(new[] { Path.Combine(lsSource, "a.txt"), Path.Combine(lsSource, "unter", "b.bin") });
                TPackageManager.ExtractPackage(lPackage, Path.Combine(lsDir, "aus2"));
                Assert.Equal("Inhalt A", File.ReadAllText(Path.Combine(lsDir, "aus2", "a.txt")));
                Assert.Equal(5, File.ReadAllBytes(Path.Combine(lsDir, "aus2", "b.bin")).Length);

                // A missing package file raises InvalidOperationException whose message names the
                // file.
                InvalidOperationException lError = Assert.Throws<InvalidOperationException>(() => TPackageManager.ExtractPackage(Path.Combine(lsDir, "fehlt.zip"), lsDir));
                Assert.Contains("fehlt.zip", lError.Message);
            }
            finally
            {
                Directory.Delete(lsDir, true);
            }
        }

        #endregion

        #region N5 logging

        /// <summary>
        /// Runs in the configured domain: writes a warning and an object under category "Zahl",
        /// then returns the log file read from the folder in the "dir" slot.
        /// </summary>
        private static void LogConfigured()
        {
            TLogger.Write("Nachricht", TraceEventType.Warning);
            TLogger.Write((object)42, "Zahl");
            AppDomain.CurrentDomain.SetData("result", File.ReadAllText(Path.Combine((string)AppDomain.CurrentDomain.GetData("dir"), "log.txt")));
        }

        /// <summary>
        /// Runs in a domain without logging configuration, where output is expected in Trace.
        /// </summary>
        private static void LogUnconfigured()
        {
            AppDomain.CurrentDomain.SetData("result", CaptureTrace(() => TLogger.Write("Nachricht", "Kategorie")));
        }

        [Fact]
        public void N5_LoggerWritesWhereConfiguredElseToTrace()
        {
            string lsDir = NewTempDir();
            try
            {
                // The element sets the default category and a log file in the temp folder; the
                // expected lines use the form "[category] text", with the warning level as
                // category of the first write and an initialization line under General.
                string lsLog = RunConfigured("<loggingConfiguration defaultCategory=\"General\" fileName=\"" + Path.Combine(lsDir, "log.txt") + "\" />", lsDir, LogConfigured);
                Assert.Contains("[General] EnterpriseLogger Initialized", lsLog);
                Assert.Contains("[Warning] Nachricht", lsLog);
                Assert.Contains("[Zahl] 42", lsLog);

                // With no section the logger fails to initialize, reports that to Trace and writes
                // "category: message" there instead.
                string lsTrace = RunConfigured("", lsDir, LogUnconfigured);
                Assert.Contains("EnterpriseLogger could not be initialized", lsTrace);
                Assert.Contains("Kategorie: Nachricht", lsTrace);
            }
            finally
            {
                Directory.Delete(lsDir, true);
            }
        }

        #endregion

        #region N6 exception policy

        /// <summary>
        /// ResetErrorList clears earlier entries; the result joins both return values and all
        /// collected messages with "|".
        /// </summary>
        private static void HandleWithPolicies()
        {
            TCollectingExceptionHandler.ResetErrorList();
            bool lbConfigured = TExceptionPolicy.HandleException(new Exception("eins"), "Sammeln");
            bool lbUnknown = TExceptionPolicy.HandleException(new Exception("zwei"), "Unbekannt");
            AppDomain.CurrentDomain.SetData("result", lbConfigured + "|" + lbUnknown + "|" + string.Join("|", TCollectingExceptionHandler.GetErrorList()));
        }

        [Fact]
        public void N6_ExceptionPolicyConfiguredDefaultAndTrace()
        {
            string lsDir = NewTempDir();
            try
            {
                // The handler is named by its assembly-qualified type so the configured domain can
                // load it.
                string lsHandler = "<handler type=\"" + typeof(TCollectingExceptionHandler).AssemblyQualifiedName + "\" />";
                // "Sammeln" does not rethrow; "Default Policy" rethrows and handles the unknown
                // policy name.
                string lsResult = RunConfigured("<exceptionHandling><policy name=\"Sammeln\" rethrow=\"false\">" + lsHandler + "</policy>"
                    + "<policy name=\"Default Policy\" rethrow=\"true\">" + lsHandler + "</policy></exceptionHandling>", lsDir, HandleWithPolicies);
                string[] lsParts = lsResult.Split('|');
                // Expected in order: False from Sammeln, True from the default policy, then "eins"
                // and "zwei"; a fifth part concerns the unknown policy "Unbekannt".
                Assert.Equal(new[] { "False", "True", "eins", "zwei" }, lsParts.Take(4));
                Assert.Contains("Unbekannt", lsParts[4]);   // the configuration error went to the default policy too
            }
            finally
            {
                Directory.Delete(lsDir, true);
            }

            // Without a configured policy the call still returns true, telling the caller to
            // rethrow, and writes the exception to Trace.
            bool lbRethrow = true;
            string lsTrace = CaptureTrace(() => lbRethrow = TExceptionPolicy.HandleException(new Exception("ohne Konfiguration"), "Unbekannt"));
            Assert.True(lbRethrow);
            Assert.Contains("ohne Konfiguration", lsTrace);
        }

        [Fact]
        public void N6_MessageBoxHandlerShowsTheExceptionForm()
        {
            // A WinForms timer on this thread closes each open TExceptionForm every 100 ms and
            // records its caption, so the form shown by HandleException does not wait for a user.
            List<string> lsCaptions = new List<string>();
            System.Windows.Forms.Timer lTimer = new System.Windows.Forms.Timer { Interval = 100 };
            lTimer.Tick += (s, e) =>
            {
                // ToList copies the matches first, because closing a form changes
                // Application.OpenForms during enumeration.
                foreach (Form lForm in Application.OpenForms.Cast<Form>().Where(f => f is TExceptionForm).ToList())
                {
                    lsCaptions.Add(lForm.Text);
                    lForm.Close();
                }
            };
            lTimer.Start();
            try
            {
                InvalidOperationException lDetail = new InvalidOperationException("im Detail");
                // For a FaultException<T> the handler returns the fault's detail, lDetail, not the
                // fault itself.
                Exception lShown = new TMessageBoxExceptionHandler(null).HandleException(
                    new System.ServiceModel.FaultException<InvalidOperationException>(lDetail), Guid.NewGuid());
                Assert.Same(lDetail, lShown);
            }
            finally
            {
                lTimer.Dispose();
            }
            // Exactly one form was shown and closed.
            Assert.Single(lsCaptions);
        }

        #endregion

        #region N7 job transactions

        /// <summary>
        /// Job that appends its text to a shared log or throws when the text is null; jobs with
        /// equal names merge in a transaction, as N7 shows.
        /// </summary>
        private class TJob : TJobBase
        {
            private readonly List<string> _lsLog;
            private readonly string _sText;
            public TJob(string AIName, string AIText, List<string> AILog) : base(AIName) { _sText = AIText; _lsLog = AILog; }
            public override void Execute()
            {
                if (_sText == null) throw new InvalidOperationException("Job fehlgeschlagen");
                _lsLog.Add(_sText);
            }
        }

        [Fact]
        public void N7_JobTransactionsQueueMergeAndOrderJobs()
        {
            // The context instance is shared by the facts; outside a transaction ExecuteJob runs
            // the job at once.
            TJobTransactionContext lContext = TJobTransactionContext.GetInstance();
            List<string> lsLog = new List<string>();

            lContext.ExecuteJob(new TJob("sofort", "sofort", lsLog));
            Assert.Equal(new[] { "sofort" }, lsLog);

            // Opening a transaction for this thread makes its later ExecuteJob calls queue instead
            // of run.
            TJobTransaction lTransaction = lContext.GetCurrentThreadJobTransaction();
            // Queued in order: A1, Zuletzt marked as last job, B, the failing F, then A2 with the
            // same name as A1.
            lContext.ExecuteJob(new TJob("A", "A1", lsLog));
            lContext.ExecuteJob(new TJob("Z", "Zuletzt", lsLog) { IsLastJob = true });
            lContext.ExecuteJob(new TJob("B", "B", lsLog));
            lContext.ExecuteJob(new TJob("F", null, lsLog));
            lContext.ExecuteJob(new TJob("A", "A2", lsLog));
            Assert.Single(lsLog);

            // The second thread is joined before the check, so any effect of its commit would
            // already be visible.
            Thread lOther = new Thread(() => lContext.CommitJobTransaction(lTransaction));
            lOther.Start();
            lOther.Join();
            Assert.Single(lsLog);   // a commit from another thread is refused

            // The commit on the owning thread runs the queue: A2 takes A1's earlier place, Zuletzt
            // moves behind B because it is marked last, and F adds nothing without the commit
            // throwing.
            lContext.CommitJobTransaction(lTransaction);
            Assert.Equal(new[] { "sofort", "A2", "B", "Zuletzt" }, lsLog);
            // After the commit this thread has no open transaction, so the next job runs at once.
            lContext.ExecuteJob(new TJob("danach", "danach", lsLog));
            Assert.Equal("danach", lsLog.Last());
        }

        [Fact]
        public void N7_JobTransactionsOfSeveralThreadsAtOnce()
        {
            TJobTransactionContext lContext = TJobTransactionContext.GetInstance();
            // Four threads, each with its own unsynchronized list, run 100000 jobs through the
            // shared context; background threads and a one-minute Join limit keep a hang from
            // stalling the run, and a lost or misrouted job changes a count.
            List<string>[] lLogs = Enumerable.Range(0, 4).Select(i => new List<string>()).ToArray();
            Thread[] lThreads = lLogs.Select(lsLog => new Thread(() =>
            {
                for (int i = 0; i < 100000; i++) lContext.ExecuteJob(new TJob("J", "j", lsLog));
            }) { IsBackground = true }).ToArray();
            Array.ForEach(lThreads, lThread => lThread.Start());
            Assert.All(lThreads, lThread => Assert.True(lThread.Join(TimeSpan.FromMinutes(1))));
            Assert.All(lLogs, lsLog => Assert.Equal(100000, lsLog.Count));   // each thread ran every one of its jobs
        }

        #endregion

        #region N8 error code exceptions

        /// <summary>
        /// Serializable subclass exposing both base constructors and the serialization constructor
        /// BinaryFormatter needs to rebuild it.
        /// </summary>
        [Serializable]
        private class TCodeException : TErrorCodeException
        {
            internal TCodeException(uint AIExceptionCode, uint AIClassCode, uint AIInstanceCode, string AIMessage, Exception AIInner)
                : base(AIExceptionCode, AIClassCode, AIInstanceCode, AIMessage, AIInner) { }
            internal TCodeException(uint AIExceptionCode, uint AIClassCode, uint AIInstanceCode)
                : base(AIExceptionCode, AIClassCode, AIInstanceCode) { }
            protected TCodeException(SerializationInfo AIInfo, StreamingContext AIContext) : base(AIInfo, AIContext) { }
        }

        [Fact]
        public void N8_ErrorCodeExceptionCodeMessageAndSerialization()
        {
            // The code is built from the three numbers: exception 3, class 12 and instance 7 give
            // 31207, and 1, 0, 0 give 10000, so class and instance take two digits each; the text
            // follows in brackets and ToString appends the inner message after an arrow.
            TCodeException lException = new TCodeException(3, 12, 7, "Fehler", new IOException("innen"));
            Assert.Equal("31207 [Fehler]", lException.Message);
            Assert.Equal("31207 [Fehler] ---> innen", lException.ToString());
            Assert.Equal("10000", new TCodeException(1, 0, 0).Message);

            MemoryStream lStream = new MemoryStream();
            // A BinaryFormatter round trip keeps the coded message and the inner exception.
            new BinaryFormatter().Serialize(lStream, lException);
            lStream.Position = 0;
            TCodeException lCopy = (TCodeException)new BinaryFormatter().Deserialize(lStream);
            Assert.Equal("31207 [Fehler]", lCopy.Message);
            Assert.Equal("innen", lCopy.InnerException.Message);
        }

        #endregion

        #region N9 string extensions

        [Fact]
        public void N9_StringExtensions()
        {
            // Extension methods accept a null receiver. NullAs replaces only null, so "" stays "",
            // while NullOrEmptyAs also replaces "" and returns a non-empty string unchanged.
            string lsNull = null;
            Assert.Equal("x", lsNull.NullAs("x"));
            Assert.Equal("", lsNull.NullAsEmpty());
            Assert.Equal("d", "".NullOrEmptyAs("d"));
            Assert.Equal("", "".NullAs("x"));
            Assert.Equal("w", "w".NullOrEmptyAs("d"));
        }

        #endregion

        #region N10 XInclude

        [Fact]
        public void N10_XIncludeLoadsIncludedXmlTextAndFallbacks()
        {
            string lsDir = NewTempDir();
            try
            {
                // Three include kinds: nested XML (teil.xml includes innen.xml), a text include,
                // and a missing file with a fallback.
                Directory.CreateDirectory(Path.Combine(lsDir, "teil"));
                const string cXI = "xmlns:xi=\"http://www.w3.org/2001/XInclude\"";
                File.WriteAllText(Path.Combine(lsDir, "haupt.xml"), "<haupt " + cXI + "><xi:include href=\"teil/teil.xml\" />"
                    + "<text><xi:include href=\"teil/text.txt\" parse=\"text\" /></text>"
                    + "<xi:include href=\"fehlt.xml\"><xi:fallback><ersatz /></xi:fallback></xi:include></haupt>");
                File.WriteAllText(Path.Combine(lsDir, "teil", "teil.xml"), "<teil " + cXI + "><xi:include href=\"innen.xml\" /></teil>");
                File.WriteAllText(Path.Combine(lsDir, "teil", "innen.xml"), "<innen wert=\"1\" />");
                // The text holds '<', which parse="text" must take as character data, not markup.
                File.WriteAllText(Path.Combine(lsDir, "teil", "text.txt"), "a < b");

                XmlDocument lDocument = new XmlDocument();
                lDocument.LoadXIncluding(Path.Combine(lsDir, "haupt.xml"));
                // innen.xml was resolved against teil/, the folder of the including file, not that
                // of haupt.xml.
                Assert.Equal("1", lDocument.SelectSingleNode("/haupt/teil/innen/@wert").Value);
                Assert.Equal("a < b", lDocument.SelectSingleNode("/haupt/text").InnerText);
                Assert.NotNull(lDocument.SelectSingleNode("/haupt/ersatz"));
                // The included element keeps an xml:base naming its source; the xml prefix is
                // predefined, so an empty namespace manager is enough.
                Assert.EndsWith("teil/teil.xml", lDocument.SelectSingleNode("/haupt/teil/@xml:base", new XmlNamespaceManager(lDocument.NameTable)).Value);

                XmlDocument lStreamed = new XmlDocument();
                // A stream has no base location, so the href is an absolute file URI; this variant
                // also strips xml:base attributes from the result.
                string lsXml = "<s " + cXI + "><xi:include href=\"" + new Uri(Path.Combine(lsDir, "teil", "teil.xml")).AbsoluteUri + "\" /></s>";
                lStreamed.LoadXIncludingAndRemoveXmlBaseAttributes(new MemoryStream(Encoding.UTF8.GetBytes(lsXml)));
                Assert.NotNull(lStreamed.SelectSingleNode("/s/teil/innen"));
                Assert.DoesNotContain("xml:base", lStreamed.OuterXml);

                // Without a fallback a missing include surfaces as an IOException or a subclass.
                File.WriteAllText(Path.Combine(lsDir, "ohne.xml"), "<o " + cXI + "><xi:include href=\"fehlt.xml\" /></o>");
                Assert.ThrowsAny<IOException>(() => new XmlDocument().LoadXIncluding(Path.Combine(lsDir, "ohne.xml")));
            }
            finally
            {
                Directory.Delete(lsDir, true);
            }
        }

        #endregion

        #region N11 localisation

        [Fact]
        public void N11_ImportStringsAndExportASatelliteAssembly()
        {
            string lsDir = NewTempDir();
            try
            {
                // Two strings and a byte array go into a .resources file, which is embedded into a
                // compiled Texte.dll that serves as the neutral assembly to import from.
                string lsResources = Path.Combine(lsDir, "Texte.Strings.resources");
                using (ResourceWriter lWriter = new ResourceWriter(lsResources))
                {
                    lWriter.AddResource("Gruss", "Hallo {0}");
                    lWriter.AddResource("Ende", "Tschuess");
                    lWriter.AddResource("Bild", new byte[] { 1, 2, 3 });
                }
                CompilerParameters lParameters = new CompilerParameters { OutputAssembly = Path.Combine(lsDir, "Texte.dll") };
                lParameters.EmbeddedResources.Add(lsResources);
                CompilerResults lResults = new CSharpCodeProvider().CompileAssemblyFromSource(lParameters, "public class TTexte { }");
                Assert.False(lResults.Errors.HasErrors);

                TResourceDataTable lTable = new TResourceDataTable();
                TResourceSettingNetImport lImport = new TResourceSettingNetImport { BaseDirectory = lsDir, SourceFile = "Texte.dll" };
                lImport.CreateResourceHandler().Import(lTable);
                // Keys combine assembly name, resource file and entry name; neutral values land in
                // the invariant column.
                const string cKEY = "net://./Texte/Texte.Strings.resources/";
                Assert.Equal("Hallo {0}", lTable.GetRowValueForCulture(cKEY + "Gruss", CultureInfo.InvariantCulture));
                Assert.Equal("Tschuess", lTable.GetRowValueForCulture(cKEY + "Ende", CultureInfo.InvariantCulture));

                CultureInfo lEnglish = new CultureInfo("en");
                lTable.AddRowValueForCulture(cKEY + "Gruss", "Hello {0}", lEnglish);
                lTable.AddRowValueForCulture(cKEY + "Ende", "Bye {0}", lEnglish);   // more placeholders than the original: not exported
                Directory.CreateDirectory(Path.Combine(lsDir, "en"));
                // The export writes the English satellite Texte.resources.dll into en/, the
                // subfolder where the runtime probes for it next to Texte.dll.
                TResourceSettingNetExport lExport = new TResourceSettingNetExport { BaseDirectory = lsDir, SourceFile = "Texte.dll", TargetDirectory = Path.Combine(lsDir, "en"), TargetCulture = lEnglish, ExportEmptyStrings = true };
                lExport.CreateResourceHandler().Export(lTable);
                Assert.True(File.Exists(Path.Combine(lsDir, "en", "Texte.resources.dll")));

                // Reading through ResourceManager shows the satellite as the runtime sees it:
                // Gruss is translated, Ende falls back to the neutral text, and the non-string
                // Bild is still found for English.
                ResourceManager lManager = new ResourceManager("Texte.Strings", System.Reflection.Assembly.LoadFrom(Path.Combine(lsDir, "Texte.dll")));
                Assert.Equal("Hello {0}", lManager.GetString("Gruss", lEnglish));
                Assert.Equal("Tschuess", lManager.GetString("Ende", lEnglish));
                Assert.Equal("Hallo {0}", lManager.GetString("Gruss", CultureInfo.InvariantCulture));
                Assert.Equal(new byte[] { 1, 2, 3 }, lManager.GetObject("Bild", lEnglish));
            }
            finally
            {
                Directory.Delete(lsDir, true);
            }
        }

        [Fact]
        public void N11_ResourceDataTableColumnsAndValues()
        {
            // A plain DataTable without the expected structure is rejected by the copy
            // constructor.
            DataTable lForeign = new DataTable();
            lForeign.Columns.Add("Schluessel");
            lForeign.Columns.Add("Invariant");
            Assert.Throws<ArgumentException>(() => new TResourceDataTable(lForeign));

            TResourceDataTable lTable = new TResourceDataTable();
            // Adding a "de" value creates its column; the copy returns the line break as the two
            // characters backslash and n.
            lTable.AddRowValueForCulture("k", "Zeile1" + Environment.NewLine + "Zeile2", new CultureInfo("de"));
            TResourceDataTable lCopy = new TResourceDataTable(lTable);
            Assert.Equal("Zeile1\\nZeile2", lCopy.GetRowValueForCulture("k", new CultureInfo("de")));
            // A never-set invariant value reads as "", while a culture without a column gives
            // null.
            Assert.Equal("", lCopy.GetRowValueForCulture("k", CultureInfo.InvariantCulture));
            Assert.Null(lCopy.GetRowValueForCulture("k", new CultureInfo("fr")));
            // With true the invariant column is listed too, before de.
            Assert.Equal(new[] { CultureInfo.InvariantCulture, new CultureInfo("de") }, lCopy.GetDefinedCultureColumns(true));
            // The invariant column cannot be removed; removing de a second time throws because the
            // column is gone.
            Assert.Throws<ArgumentException>(() => lCopy.RemoveCultureColumn(CultureInfo.InvariantCulture));
            lCopy.RemoveCultureColumn(new CultureInfo("de"));
            Assert.Throws<ArgumentException>(() => lCopy.RemoveCultureColumn(new CultureInfo("de")));
        }

        #endregion
    }
}
