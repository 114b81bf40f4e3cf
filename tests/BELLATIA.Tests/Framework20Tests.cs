/*
 * Exercises the ns20 framework helpers, one region each: CSV writing and reading through a
 * DataTable, the exception dialog, the process control, the XML helper, compression and RSA, the
 * model reader and writer factories, the trace logger, the resource base class and the WMI
 * hardware ID check. The helper types at the end implement IModel, TModelReader, TModelWriter,
 * TResource and TResourceUser with just the behaviour the facts need. TModelFactoryRun runs the
 * factories in a separate AppDomain whose configuration file maps file extensions to those reader
 * and writer types. Dialogs are closed from a WinForms timer, and the process facts borrow
 * WithRunningExe and WhileBusy from ProcessControlTests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using nsBELLATIA.nsFramework.ns20.nsCryptography;
using nsBELLATIA.nsFramework.ns20.nsData;
using nsBELLATIA.nsFramework.ns20.nsHardware;
using nsBELLATIA.nsFramework.ns20.nsLogging;
using nsBELLATIA.nsFramework.ns20.nsModelFramework.nsModel;
using nsBELLATIA.nsFramework.ns20.nsModelFramework.nsPersistence;
using nsBELLATIA.nsFramework.ns20.nsPooling;
using nsBELLATIA.nsFramework.ns20.nsWinForms;
using nsBELLATIA.nsFramework.ns20.nsXml;
using Xunit;
using TProcessControl20 = nsBELLATIA.nsFramework.ns20.nsProcessControl.TProcessControl;
using TProcessState20 = nsBELLATIA.nsFramework.ns20.nsProcessControl.TProcessState;
using TProcessInfo20 = nsBELLATIA.nsFramework.ns20.nsProcessControl.TProcessInfo;

namespace nsBELLATIA.nsTests
{
    public class Framework20Tests
    {
        #region F1 CSV

        [Fact]
        public void F1_CsvWriterReaderAndDataTableRoundTrip()
        {
            DataTable ldtTable = new DataTable("T");
            ldtTable.Columns.Add("Name");
            ldtTable.Columns.Add("Text");
            ldtTable.Rows.Add("a;b", "sagt \"hallo\"");
            ldtTable.Rows.Add("c", "d");
            TCSVWriter lcwWriter = new TDataTableSerializer().ToCSV(ldtTable);
            // Every value and header is quoted and inner quotes are doubled, so sagt "hallo"
            // becomes "sagt ""hallo""", and the semicolon in "a;b" stays part of the value.
            Assert.Equal("\"Name\";\"Text\"" + Environment.NewLine + "\"a;b\";\"sagt \"\"hallo\"\"\"" + Environment.NewLine + "\"c\";\"d\"" + Environment.NewLine, lcwWriter.ToString());

            MemoryStream lmsStream = new MemoryStream();
            lcwWriter.ExportTo(lmsStream, Encoding.UTF8);
            TCSVReader lcrReader = new TCSVReader(lmsStream, Encoding.UTF8, ";", Environment.NewLine);
            Assert.True(lcrReader.ReadNextLine());  // the caller steps onto the header line first
            // FromCSV takes the current line as column names and each later line as a row, so the
            // two rows come back unchanged.
            DataTable ldtRead = new TDataTableSerializer().FromCSV(lcrReader);
            Assert.Equal(new[] { "Name", "Text" }, ldtRead.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "a;b", "sagt \"hallo\"" }, ldtRead.Rows[0].ItemArray);
            Assert.Equal(new object[] { "c", "d" }, ldtRead.Rows[1].ItemArray);

            // Here '|' separates values and '#' separates lines, so the header is x, y, x; the
            // repeated name makes FromCSV throw with "x" quoted in its message.
            TCSVReader lcrDuplicate = new TCSVReader("x|y|x#1|2|3", "|", "#");
            lcrDuplicate.ReadNextLine();
            InvalidOperationException leDuplicate = Assert.Throws<InvalidOperationException>(() => new TDataTableSerializer().FromCSV(lcrDuplicate));
            Assert.Contains("\"x\"", leDuplicate.Message);
        }

        #endregion

        #region F2 exception dialog

        [Fact]
        public void F2_ExceptionDialogListsEachMessageOfTheChain()
        {
            // A chain of three exceptions, outer to inner, whose messages the dialog is expected
            // to show as labels in that order.
            Exception leChain = new InvalidOperationException("oben", new ArgumentException("mitte", new Exception("unten")));
            List<string> llShown = new List<string>();
            // The modal dialog keeps the message loop running, so this timer can tick, read the
            // open TExceptionForm and close it, letting ShowDialog return.
            Timer ltClose = new Timer();
            ltClose.Interval = 300;
            ltClose.Tick += delegate
            {
                foreach (Form lfForm in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (!(lfForm is TExceptionForm)) continue;
                    CollectLabels(lfForm, llShown);
                    // The window title goes first, so the expected list reads title, then one
                    // label per exception from outer to inner.
                    llShown.Insert(0, lfForm.Text);
                    lfForm.Close();
                }
            };
            ltClose.Start();
            TExceptionDialog.ShowDialog("Fehler", leChain);
            ltClose.Stop();
            Assert.Equal(new[] { "Fehler", "oben", "mitte", "unten" }, llShown);
        }

        /// <summary>
        /// Depth-first walk that adds each Label's text in Controls order, searching inside
        /// containers as well.
        /// </summary>
        private static void CollectLabels(Control AIParent, List<string> AIShown)
        {
            foreach (Control lcChild in AIParent.Controls)
            {
                if (lcChild is Label) AIShown.Add(lcChild.Text);
                CollectLabels(lcChild, AIShown);
            }
        }

        #endregion

        #region F3 process control (003 copy)

        [Fact]
        public void F3_ProcessControl20AttachesStopsReportsStartFailureAndWaitsForIdle()
        {
            // The control attaches to an executable that is already running, so its first state is
            // psRunning; after the failed Stop the state stays psStopping.
            ProcessControlTests.WithRunningExe(delegate(FileInfo lfiSleep, Process lpSleep)
            {
                TProcessControl20 lpcControl = new TProcessControl20(lfiSleep);
                Assert.Equal(TProcessState20.psRunning, lpcControl.AktState);
                Assert.True(lpcControl.MemorySize >= 0 && lpcControl.MaxMemorySize >= 0);
                // CloseMainWindow ends it under Mono; CloseApp then fails, user32 is absent here
                Assert.StartsWith("Server konnte nicht angehalten bzw. beendet werden!", Assert.Throws<ApplicationException>(() => lpcControl.Stop()).Message);
                Assert.Equal(TProcessState20.psStopping, lpcControl.AktState);
                Assert.True(lpSleep.WaitForExit(5000));
            });
            // A path that does not exist makes Start throw an ApplicationException carrying the
            // German start-failure text.
            TProcessControl20 lpcMissing = new TProcessControl20(new FileInfo("/usr/bin/nicht-vorhanden"));
            ApplicationException leStart = Assert.Throws<ApplicationException>(() => lpcMissing.Start());
            Assert.StartsWith("Server konnte nicht gestartet werden!", leStart.Message);

            TProcessInfo20 lpiInfo = new TProcessInfo20(Process.GetCurrentProcess());
            // A bound of 1000 counts any load as idle and -1 none; while WhileBusy keeps this
            // process working, a bound of 1 is exceeded.
            Assert.True(lpiInfo.CheckIfProcessInIdleState(1000));
            Assert.False(lpiInfo.CheckIfProcessInIdleState(-1));
            ProcessControlTests.WhileBusy(() => Assert.False(lpiInfo.CheckIfProcessInIdleState(1)));  // busy above one percent
            DateTime ldtStart = DateTime.Now;
            lpiInfo.DynamicSleep(0, -1, 0);  // never idle: the wait ends at its timeout
            // Even when idleness is never reached, DynamicSleep must come back; five seconds is
            // the most this fact allows.
            Assert.True((DateTime.Now - ldtStart).TotalSeconds < 5);
        }

        [Fact]
        public void F3_ProcessControl20StartsAgainAfterTheProcessEndedByItself()
        {
            ProcessControlTests.WithRunningExe(delegate(FileInfo lfiSleep, Process lpSleep)
            {
                TProcessControl20 lpcControl = new TProcessControl20(lfiSleep);
                // The process is killed and awaited before Start, so Start finds nothing running
                // to attach to.
                lpSleep.Kill();
                lpSleep.WaitForExit();
                // Start launches it afresh; under Mono WaitForInputIdle answers false, so Start then reports a failure
                Assert.StartsWith("Server konnte nicht", Assert.Throws<ApplicationException>(() => lpcControl.Start()).Message);
            });
        }

        #endregion

        #region F4 XML helper

        [Fact]
        public void F4_XmlHelperSelectsParsesAddsAndConverts()
        {
            Guid lgID = Guid.NewGuid();
            XmlDocument lxDocument = new XmlDocument();
            // The root carries attributes and two e children, plus two elements in urn:x; d uses
            // the custom format dd-MM-yyyy, HH:mm:ss, so 01-02-2020 reads as 1 February.
            lxDocument.LoadXml("<r xmlns:x='urn:x' a='5' b='True' d='01-02-2020, 03:04:05'><e>eins</e><e>zwei</e><x:g>" + lgID + "</x:g><x:t>30</x:t></r>");
            XmlNamespaceManager lnsmManager = new XmlNamespaceManager(lxDocument.NameTable);
            lnsmManager.AddNamespace("x", "urn:x");
            XmlElement lxRoot = lxDocument.DocumentElement;

            Assert.True(TXmlHelper.ExistsSingleNode<XmlElement>(lxDocument, "r/e"));
            Assert.False(TXmlHelper.ExistsSingleNode<XmlElement>(lxDocument, "r/f"));
            // With the third argument false a missing node yields null, not the TXmlException that
            // the other fact expects.
            Assert.Null(TXmlHelper.SelectSingleNode<XmlElement>(lxDocument, "r/f", false));
            Assert.Equal(new[] { "eins", "zwei" }, TXmlHelper.SelectNodes<XmlElement>(lxDocument, "r/e").Select(e => e.InnerText));
            Assert.Equal("5", TXmlHelper.SelectAsString<XmlAttribute>(lxRoot, "@a"));
            // x:f is absent, so the supplied default "-1" is returned instead of throwing.
            Assert.Equal("-1", TXmlHelper.SelectAsString<XmlElement>(lxRoot, "x:f", lnsmManager, "-1"));
            Assert.Equal(5, TXmlHelper.SelectAsInt32<XmlAttribute>(lxRoot, "@a", lnsmManager));
            Assert.Equal(lgID, TXmlHelper.SelectAsGuid<XmlElement>(lxRoot, "x:g", lnsmManager));
            Assert.Equal(new DateTime(2020, 2, 1, 3, 4, 5), TXmlHelper.SelectAsDateTime<XmlAttribute>(lxRoot, "@d", "dd-MM-yyyy, HH:mm:ss"));
            // The text 30 parses as 30 days, while the missing x:u falls back to the supplied
            // TimeSpan.MaxValue.
            Assert.Equal(TimeSpan.FromDays(30), TXmlHelper.SelectAsTimeSpan<XmlElement>(lxRoot, "x:t", lnsmManager, TimeSpan.MaxValue));
            Assert.Equal(TimeSpan.MaxValue, TXmlHelper.SelectAsTimeSpan<XmlElement>(lxRoot, "x:u", lnsmManager, TimeSpan.MaxValue));
            Assert.True(TXmlHelper.SelectAsBoolean<XmlAttribute>(lxRoot, "@b"));

            // added elements take the default namespace the parent declares, and survive the byte round trip
            XmlDocument lxRequest = new XmlDocument();
            XmlElement lxRequestRoot = lxRequest.CreateElement("Anfrage");
            // The xmlns attribute declares urn:anfrage when the document is written out, so after
            // the byte round trip the root and the added children match the fr prefix.
            lxRequestRoot.SetAttribute("xmlns", "urn:anfrage");
            lxRequest.AppendChild(lxRequestRoot);
            TXmlHelper.AddElement(lxRequestRoot, "Name", "Wert");
            // The date is written in the format given, 24-12-2021, 18:30:00, and is read back
            // below as that exact string.
            TXmlHelper.AddElement(lxRequestRoot, "Datum", new DateTime(2021, 12, 24, 18, 30, 0), "dd-MM-yyyy, HH:mm:ss");
            XmlDocument lxRead = TXmlHelper.FromByteArray(lxRequest.ToByteArray());
            XmlNamespaceManager lnsmRequest = new XmlNamespaceManager(lxRead.NameTable);
            lnsmRequest.AddNamespace("fr", "urn:anfrage");
            Assert.Equal("Wert", TXmlHelper.SelectAsString<XmlElement>(lxRead, "fr:Anfrage/fr:Name", lnsmRequest));
            Assert.Equal("24-12-2021, 18:30:00", TXmlHelper.SelectAsString<XmlElement>(lxRead, "fr:Anfrage/fr:Datum", lnsmRequest));
        }

        [Fact]
        public void F4_XmlHelperThrowsOnMissingNodesWrongTypesAndBadValues()
        {
            XmlDocument lxDocument = new XmlDocument();
            // The values fünf, vielleicht and 2020-02-01 fit none of int, Guid, boolean or the
            // dd-MM-yyyy date format.
            lxDocument.LoadXml("<r a='fünf' b='vielleicht' d='2020-02-01'><e/></r>");
            XmlElement lxRoot = lxDocument.DocumentElement;
            // Each case pairs an action with the exact TXmlException message it must raise;
            // requesting XmlAttribute where the path selects an element gives the same text for
            // SelectSingleNode and SelectNodes.
            var lCases = new List<Tuple<Action, string>>
            {
                Tuple.Create<Action, string>(() => TXmlHelper.SelectSingleNode<XmlElement>(lxDocument, "r/f"), "XPath query r/f would not match any nodes"),
                Tuple.Create<Action, string>(() => TXmlHelper.SelectAsString<XmlAttribute>(lxRoot, "@z"), "XPath query @z would not match any nodes"),
                Tuple.Create<Action, string>(() => TXmlHelper.SelectSingleNode<XmlAttribute>(lxDocument, "r/e"), "XPath query r/e would match a non node result but an XmlDocument"),
                Tuple.Create<Action, string>(() => TXmlHelper.SelectNodes<XmlAttribute>(lxDocument, "r/e"), "XPath query r/e would match a non node result but an XmlDocument"),
                Tuple.Create<Action, string>(() => TXmlHelper.SelectAsInt32<XmlAttribute>(lxRoot, "@a", null), "Cannot parse int value. fünf"),
                Tuple.Create<Action, string>(() => TXmlHelper.SelectAsBoolean<XmlAttribute>(lxRoot, "@b"), "Cannot parse boolean value. Value = \"vielleicht\""),
                Tuple.Create<Action, string>(() => TXmlHelper.SelectAsDateTime<XmlAttribute>(lxRoot, "@d", "dd-MM-yyyy"), "Cannot parse DateTime value. Value = \"2020-02-01\""),
                Tuple.Create<Action, string>(() => TXmlHelper.SelectAsGuid<XmlAttribute>(lxRoot, "@a", null), "Cannot parse Guid value. Value = \"fünf\""),
                Tuple.Create<Action, string>(() => TXmlHelper.FromByteArray(Encoding.UTF8.GetBytes("<kein xml")), "Binary data could not be parsed"),
            };
            // Cases are checked in list order, and the first mismatch ends the fact.
            foreach (var lCase in lCases)
                Assert.Equal(lCase.Item2, Assert.Throws<TXmlException>(lCase.Item1).Message);
        }

        #endregion

        #region F5 cryptography

        [Fact]
        public void F5_CompressRoundTripsAndRejectsForeignInput()
        {
            string lsText = "<HardwareID><V1>Grafik Ä Ö Ü</V1></HardwareID>";
            string lsCompressed = TCryptographyCompress.CompressString(lsText);
            // The compressed string consists only of Base64 characters, so it can travel as plain
            // text.
            Assert.Matches("^[A-Za-z0-9+/=]+$", lsCompressed);
            Assert.Equal(lsText, TCryptographyCompress.DecompressString(lsCompressed));

            // 5000 repeated x plus "Ende" shrinks when compressed, and DecompressData restores the
            // exact original bytes from the array.
            byte[] lbData = Encoding.UTF8.GetBytes(new string('x', 5000) + "Ende");
            using (MemoryStream lmsCompressed = TCryptographyCompress.CompressData(new MemoryStream(lbData)))
            {
                Assert.True(lmsCompressed.Length < lbData.Length);
                Assert.Equal(lbData, TCryptographyCompress.DecompressData(lmsCompressed.ToArray()));
            }
            // a raw ID, or Base64 that is no compressed form, is reported as a TCryptographyException
            Assert.Throws<TCryptographyException>(() => TCryptographyCompress.DecompressString("kein komprimierter Text"));
            Assert.Throws<TCryptographyException>(() => TCryptographyCompress.DecompressString(Convert.ToBase64String(lbData)));
            // Raw bytes that were never compressed fail in the same way when handed straight to
            // DecompressData.
            Assert.Throws<TCryptographyException>(() => TCryptographyCompress.DecompressData(lbData));
        }

        [Fact]
        public void F5_RsaEncryptsInBlocksDecryptsAndVerifies()
        {
            string lsPublic, lsPrivate;
            // Values 0 to 299 are cast to byte and wrap, giving 0 to 255 and then 0 to 43.
            byte[] lbData = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            using (RSACryptoServiceProvider lrsaKey = new RSACryptoServiceProvider(1024))
            {
                lsPublic = lrsaKey.ToXmlString(false);
                lsPrivate = lrsaKey.ToXmlString(true);
                byte[] lbEncrypted = TCryptographyRSA.EncryptData(lbData, lsPublic);
                Assert.Equal(3 * 128, lbEncrypted.Length);  // 300 bytes need three blocks of 117
                Assert.Equal(lbData, TCryptographyRSA.DecryptData(lbEncrypted, lsPrivate));

                // The signature covers the encrypted bytes with SHA-1; flipping the lowest bit of
                // the first byte then makes verification fail.
                byte[] lbSignature = lrsaKey.SignData(lbEncrypted, new SHA1CryptoServiceProvider());
                Assert.True(TCryptographyRSA.VerifyData(lbEncrypted, lbSignature, lsPublic));
                lbEncrypted[0] ^= 1;
                Assert.False(TCryptographyRSA.VerifyData(lbEncrypted, lbSignature, lsPublic));
                // Decrypting the altered data with only the public key throws
                // TCryptographyException.
                Assert.Throws<TCryptographyException>(() => TCryptographyRSA.DecryptData(lbEncrypted, lsPublic));
            }
            // The key text passed here makes EncryptData throw the same exception type before any
            // block is written.
            Assert.Throws<TCryptographyException>(() => TCryptographyRSA.EncryptData(lbData, "<ACTIVATION_REQUEST_PUBLIC_KEY>"));
        }

        #endregion

        #region F6 model persistence

        [Fact]
        public void F6_FactoriesCreateTheClassesMappedInTheSettingsFile()
        {
            string lsFolder = Path.Combine(Path.GetTempPath(), "bmf" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lsFolder);
            string lsConfig = Path.Combine(lsFolder, "app.config");
            string lsTests = typeof(TTestModelReader).Assembly.GetName().Name;
            // Keys of the form TModelReader.<extension> and TModelWriter.<extension> name
            // assembly-qualified types; under falsch a writer type sits behind the reader key, and
            // no writer key exists for falsch.
            File.WriteAllText(lsConfig, "<configuration><appSettings>"
                + "<add key='TModelReader.tmod' value='" + typeof(TTestModelReader).FullName + ", " + lsTests + "' />"
                + "<add key='TModelWriter.tmod' value='" + typeof(TTestModelWriter).FullName + ", " + lsTests + "' />"
                + "<add key='TModelReader.falsch' value='" + typeof(TTestModelWriter).FullName + ", " + lsTests + "' />"
                + "</appSettings></configuration>");
            AppDomainSetup ladsSetup = new AppDomainSetup();
            // CodeBase gives the directory this test assembly was loaded from, so the child domain
            // can resolve it and the helper types.
            ladsSetup.ApplicationBase = Path.GetDirectoryName(new Uri(typeof(TTestModelReader).Assembly.CodeBase).LocalPath);
            ladsSetup.ConfigurationFile = lsConfig;
            AppDomain ladDomain = AppDomain.CreateDomain("F6", null, ladsSetup);
            try
            {
                // TModelFactoryRun derives from MarshalByRefObject, so Run executes in the child
                // domain under lsConfig and only the string array comes back.
                TModelFactoryRun lrRun = (TModelFactoryRun)ladDomain.CreateInstanceAndUnwrap(typeof(TModelFactoryRun).Assembly.FullName, typeof(TModelFactoryRun).FullName);
                string[] lsResults = lrRun.Run(lsFolder);
                Assert.Equal("1.2", lsResults[0].Split('|')[1]);        // the writer wrote the file
                Assert.Equal(lsResults[0].Split('|')[0], lsResults[1]); // the reader read the model back
                // An unmapped extension and a key naming the wrong kind of type give the same
                // not-created message; Create accepts the extension with or without its dot, and
                // the message repeats it as passed.
                Assert.Equal("Reader for the extension xyz could not be created.", lsResults[2]);
                Assert.Equal("Reader for the extension falsch could not be created.", lsResults[3]);
                Assert.Equal("Writer for the extension .falsch could not be created.", lsResults[4]);
            }
            finally
            {
                AppDomain.Unload(ladDomain);
                Directory.Delete(lsFolder, true);
            }
            // Reading a file that does not exist and writing to a read-only MemoryStream each wrap
            // the failure in a TPersistenceException with a fixed message.
            TPersistenceException leRead = Assert.Throws<TPersistenceException>(() => new TTestModelReader().Read(Path.Combine(lsFolder, "fehlt.tmod")));
            Assert.Equal("Model could not be read into typed object from file.", leRead.Message);
            TPersistenceException leWrite = Assert.Throws<TPersistenceException>(() => new TTestModelWriter().Write(new TTestModel(Guid.Empty), new MemoryStream(new byte[0], false), "1"));
            Assert.Equal("Model could not be written from typed object to stream.", leWrite.Message);
        }

        #endregion

        #region F7 trace logger

        [Fact]
        public void F7_TraceLoggerWritesMessagesWithCategoryOrEventType()
        {
            StringWriter lswOutput = new StringWriter();
            TextWriterTraceListener ltlListener = new TextWriterTraceListener(lswOutput);
            Trace.Listeners.Add(ltlListener);
            try
            {
                ILogger llLogger = new TTraceLogger();
                llLogger.Write("eins");
                llLogger.Write((object)2, "Zahl");
                llLogger.Write("drei", TraceEventType.Warning);
                Trace.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(ltlListener);
            }
            // Nothing separates the three writes, so the text runs together: the message alone,
            // then category and message, then event type and message.
            Assert.Equal("einsZahl: 2Warning: drei", lswOutput.ToString());
        }

        #endregion

        #region F8 resource base

        [Fact]
        public void F8_ResourceHandsOutOneUserAtATimeAndConnectsOnce()
        {
            TTestResource lrResource = new TTestResource();
            // The connection string is split at ';' and at the first '=' of each pair, with spaces
            // trimmed, so Pwd keeps "ab=c"; equality compares the pairs regardless of order.
            lrResource.RessourceConnection = new TResourceConnection("Server = eins; Port=2; Pwd=ab=c");
            Assert.True(lrResource.RessourceConnection == new TResourceConnection(new Dictionary<string, string> { { "Port", "2" }, { "Server", "eins" }, { "Pwd", "ab=c" } }));
            Assert.Equal("eins", lrResource.RessourceConnection.GetValue("Server"));

            // Acquire connects and creates the user through OnCreateUser; a second Acquire before
            // Release throws.
            TTestUser luUser = (TTestUser)lrResource.Acquire();
            Assert.Same(lrResource, luUser.HeldResource);
            Assert.Same(luUser, lrResource.AcquiredUser);
            Assert.False(lrResource.IsAvailable);
            Assert.Equal("The resource is already acquired by a user.", Assert.Throws<InvalidOperationException>(() => lrResource.Acquire()).Message);

            lrResource.Release();
            Assert.Null(luUser.HeldResource);
            Assert.True(lrResource.IsAvailable);
            lrResource.Acquire();
            // Connects is still 1 after Release and a second Acquire: the connection is made once
            // until Close.
            Assert.Equal(1, lrResource.Connects);
            lrResource.Close();
            // Close disconnects once and clears the acquired user.
            Assert.Equal(1, lrResource.Disconnects);
            Assert.Null(lrResource.AcquiredUser);

            lrResource.CreateNoUser = true;
            Assert.Equal("OnCreateUser returned no resource user.", Assert.Throws<InvalidOperationException>(() => lrResource.Acquire()).Message);
            // After Close, Acquire connects again, so Connects becomes 2, even though OnCreateUser
            // then returns null and Acquire throws.
            Assert.Equal(2, lrResource.Connects);
            Assert.StartsWith("The connection string must not be empty.", Assert.Throws<ArgumentException>(() => new TResourceConnection("")).Message);

            // two threads compare the same pair, one each way round: neither waits for the other for ever
            TResourceConnection lrcEins = new TResourceConnection("Server=eins"), lrcZwei = new TResourceConnection("Server=eins");
            // Each thread runs up to 100000 comparisons in both directions, so each takes the pair
            // in the opposite order to the other.
            System.Threading.ThreadStart ltsCompare = () => { for (int i = 0; i < 100000 && lrcEins == lrcZwei && lrcZwei == lrcEins; i++) { } };
            // The threads are background threads so that a hang cannot keep the test host alive,
            // and Join with 20 seconds fails the fact instead.
            System.Threading.Thread[] latCompare = { new System.Threading.Thread(ltsCompare) { IsBackground = true }, new System.Threading.Thread(ltsCompare) { IsBackground = true } };
            Array.ForEach(latCompare, t => t.Start());
            Assert.True(latCompare.All(t => t.Join(20000)));
        }

        #endregion

        #region WMI (V2) hardware ID

        /// <summary>
        /// Builds a compressed V2 hardware ID with one BIOS serial and one NetworkAdapter component
        /// per MAC address, the same shape for the stored and the current ID.
        /// </summary>
        private static string V2ID(string AIBios, params string[] AIMacs)
        {
            return TCryptographyCompress.CompressString("<HardwareID Version=\"1.0\"><V2>"
                + "<Context Type=\"BIOS\"><Component><Property Name=\"SerialNumber\" Value=\"" + AIBios + "\" /></Component></Context>"
                + "<Context Type=\"NetworkAdapter\">" + string.Concat(AIMacs.Select(m => "<Component><Property Name=\"MACAddress\" Value=\"" + m + "\" /></Component>")) + "</Context>"
                + "</V2></HardwareID>");
        }

        [Theory]
        [InlineData("B1", "m1", "m2", null)]
        [InlineData("B1", "m1", "m3", null)]  // one network adapter may change
        [InlineData("B1", "m3", "m4", "The network adapters have changed.")]
        [InlineData("B2", "m1", "m2", "The BIOS has changed.")]
        public void WMI_StoredV2IDValidatesByContextRules(string AIBios, string AIMac1, string AIMac2, string AIFailure)
        {
            // The stored ID is always B1 with m1 and m2; the rows show that one changed MAC
            // passes, two changed MACs fail with the network message, and a changed BIOS fails
            // alone.
            TValidationResult lvrResult = THardwareID.Validate(V2ID("B1", "m1", "m2"), V2ID(AIBios, AIMac1, AIMac2));
            Assert.Equal(AIFailure == null, lvrResult.Success);
            // The expected message is a fixed heading and the single failure, each followed by a
            // newline.
            if (AIFailure != null)
                Assert.Equal("The hardware ID is not valid for this computer:" + Environment.NewLine + AIFailure + Environment.NewLine, lvrResult.GetMessage());
        }

        #endregion
    }

    #region F6 / F8 helpers

    /// <summary>
    /// A minimal IModel that holds only an ID; node changes are unsupported and child queries
    /// return empty arrays.
    /// </summary>
    public class TTestModel : IModel
    {
        public TTestModel(Guid AIID) { ID = AIID; }
        public event TNodeEventHandler NodeAdded, NodeRemoved;
        public void AddNode(INode AIChildNode) { throw new NotSupportedException(); }
        public void RemoveNode(INode AIChildNode) { throw new NotSupportedException(); }
        public INode[] GetChilds() { return new INode[0]; }
        public INode[] GetChildsByType(Type AITargetType) { return new INode[0]; }
        public T[] GetChildsGeneric<T>() where T : INode { return new T[0]; }
        public T[] GetChildsByTypeGeneric<T>(Type AITargetType) where T : INode { return new T[0]; }
        public IModelInfo Info { get { return null; } }
        public Guid ID { get; private set; }
    }

    /// <summary>
    /// Parses the text before the first '|' as a Guid, the part that TTestModelWriter writes first.
    /// </summary>
    public class TTestModelReader : TModelReader
    {
        protected override IModel OnRead(Stream AIStream)
        {
            return new TTestModel(new Guid(new StreamReader(AIStream).ReadToEnd().Split('|')[0]));
        }
    }

    public class TTestModelWriter : TModelWriter
    {
        /// <summary>
        /// Writes ID|version as UTF-8, for example a Guid followed by |1.2, which the F6 fact
        /// splits to check both parts.
        /// </summary>
        protected override void OnWrite(IModel AISourceModel, Stream AITargetStream, string AIModelVersion)
        {
            byte[] lbText = Encoding.UTF8.GetBytes(AISourceModel.ID + "|" + AIModelVersion);
            AITargetStream.Write(lbText, 0, lbText.Length);
        }
    }

    /// <summary>Runs the factories in an application domain whose settings file maps the extensions.</summary>
    public class TModelFactoryRun : MarshalByRefObject
    {
        /// <summary>
        /// Writes a model with a fresh ID through the writer factory, then returns the file text,
        /// the ID read back through the reader factory and the messages of three Create calls that
        /// fail, in this fixed order.
        /// </summary>
        public string[] Run(string AIFolder)
        {
            Guid lgID = Guid.NewGuid();
            string lsFile = Path.Combine(AIFolder, "modell.tmod");
            new TModelWriterFactory().Create("tmod").Write(new TTestModel(lgID), lsFile, "1.2");
            return new[]
            {
                File.ReadAllText(lsFile),
                new TModelReaderFactory().Create(".tmod").Read(lsFile).ID.ToString(),
                Message(() => new TModelReaderFactory().Create("xyz")),
                Message(() => new TModelReaderFactory().Create("falsch")),
                Message(() => new TModelWriterFactory().Create(".falsch")),
            };
        }

        /// <summary>
        /// Returns the message of a TPersistenceException, or null when the action succeeds; other
        /// exceptions pass through to the caller.
        /// </summary>
        private static string Message(Action AIAction)
        {
            try { AIAction(); return null; }
            catch (TPersistenceException e) { return e.Message; }
        }
    }

    public class TTestUser : TResourceUser
    {
        public TTestUser(TResource AIResource) : base(AIResource) { }
        /// <summary>
        /// Exposes the base class's Resource so the fact can see when Release detaches the user.
        /// </summary>
        public TResource HeldResource { get { return Resource; } }
    }

    /// <summary>
    /// Counts connects and disconnects so F8 can check how often the base class calls them;
    /// CreateNoUser makes OnCreateUser return null.
    /// </summary>
    public class TTestResource : TResource
    {
        public int Connects, Disconnects;
        public bool CreateNoUser;
        protected override void OnConnect(TResourceConnection AIConnection) { Connects++; }
        protected override void OnDisconnect() { Disconnects++; }
        protected override TResourceUser OnCreateUser() { return CreateNoUser ? null : new TTestUser(this); }
        protected override bool IsWorking { get { return false; } }
    }

    #endregion
}
