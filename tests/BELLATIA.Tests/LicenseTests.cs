using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using nsBELLATIA.nsFramework.ns35.nsLicenseManagement;
using Xunit;

namespace BELLATIA.Tests
{
    // The activation keys are placeholders: L1-L3 end in the TLicenseException the code throws there.
    // Tests with licences begin behind the activation check: they put licences into the container through
    // the library's internal API. Each test uses its own licence connection (a folder below CommonApplicationData).
    public class LicenseTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance gives each test its own connection folder, so Dispose
        /// deletes only this test's licences.
        /// </summary>
        private readonly string _sConnection = "BELLATIA.Tests.License." + Guid.NewGuid().ToString("N");
        private readonly string _sTemp = Path.Combine(Path.GetTempPath(), "BELLATIA.Tests." + Guid.NewGuid().ToString("N"));

        private string LicensePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _sConnection); }
        }

        public LicenseTests()
        {
            Directory.CreateDirectory(_sTemp);
        }

        public void Dispose()
        {
            // The licence folder exists only once Request or ActivationManager has created it; the
            // temp folder always exists from the constructor.
            if (Directory.Exists(LicensePath)) Directory.Delete(LicensePath, true);
            Directory.Delete(_sTemp, true);
        }

        private TRequestSettings Request(string AProductID = "P", string AVersion = "1.0", string ASchemaLocation = "")
        {
            // Creates the connection folder before the settings name it as their connection.
            Directory.CreateDirectory(LicensePath);
            return new TRequestSettings(Guid.NewGuid(), DateTime.Now.AddMinutes(-1), _sConnection, AProductID, AVersion, "App", "D1", "urn:test", ASchemaLocation);
        }

        private TLicense License(string AType, string AKind, int AUserCount = 1, TimeSpan? AExpiration = null, string AProductID = "P", string AVersion = "1.0")
        {
            // A null expiration becomes TimeSpan.MaxValue; the time-limited tests pass hours or
            // seconds.
            TResponseSettings rsResponse = new TResponseSettings(AUserCount, "Name", "", AType, AKind, "Pkg", "Cat", AExpiration ?? TimeSpan.MaxValue);
            return TLicenseFactory.Create(new TActivationSettings(Request(AProductID, AVersion), rsResponse), "Corp");
        }

        // An open manager on a container reset to product P 1.0, holding the given licences.
        private TLicenseManager Manager(params TLicense[] ALicenses)
        {
            TLicenseManager lmManager = new TLicenseManager(TLicenseContainerStoreType.FileIO, _sConnection);
            lmManager.Open();
            // Reset drops whatever an earlier Manager call stored under this connection, so the
            // container holds exactly the given licences.
            lmManager.Reset("P", "1.0");
            // Licences go straight into the store here, with no activation involved.
            foreach (TLicense lLicense in ALicenses) lmManager.LicenseStore.AddLicense(lLicense);
            return lmManager;
        }

        private TActivationManager ActivationManager()
        {
            Directory.CreateDirectory(LicensePath);
            return new TActivationManager(TLicenseContainerStoreType.FileIO, _sConnection, "P", "1.0", "App", "D1", "urn:test", null, "Corp");
        }

        private static Guid[] IDs(IEnumerable<TLicense> ALicenses)
        {
            // Sorting makes two sets of licences compare equal whatever order the container keeps.
            return ALicenses.Select(l => l.ID).OrderBy(g => g).ToArray();
        }

        // The chain of error codes (Message up to " [") from the outer exception inwards, down to the first non-licence exception's type.
        private static string Codes(Exception AException)
        {
            List<string> lCodes = new List<string>();
            for (Exception e = AException; e != null; e = e.InnerException)
            {
                // A TErrorCodeException with the message "102708 [..." adds "102708". The first
                // other exception adds only its type name, e.g. "FileNotFoundException", and ends
                // the chain.
                lCodes.Add(e is nsBELLATIA.nsFramework.ns35.TErrorCodeException ? e.Message.Split(' ')[0] : e.GetType().Name);
                if (!(e is nsBELLATIA.nsFramework.ns35.TErrorCodeException)) break;
            }
            return string.Join(">", lCodes);
        }

        #region L1-L3 activation

        // L1: the request is built, then its encryption needs the request key, which is a placeholder.
        [Fact]
        public void GenerateRequest_EndsAtTheMissingRequestKey()
        {
            string sFile = Path.Combine(_sTemp, "request.txt");
            TLicenseException ex = Assert.Throws<TLicenseException>(() => ActivationManager().GenerateRequest(sFile));
            // Reads outer to inner: 102708 from GenerateRequest, 102502 from the request, 152101
            // innermost.
            Assert.Equal("102708>102502>152101", Codes(ex));
            Assert.Contains("<ACTIVATION_REQUEST_PUBLIC_KEY>", ex.InnerException.InnerException.Message);
        }

        // The request's content up to the encryption.
        [Fact]
        public void RequestDocument_HoldsTheRequestSettings()
        {
            TRequestSettings rsRequest = Request(ASchemaLocation: "urn:test test.xsd");
            object oRequest = new TActivationRequest(rsRequest);
            // CreateRequestDocument is non-public, so reflection reaches it. The document is
            // checked before any encryption takes place.
            XmlDocument xDocument = (XmlDocument)typeof(TActivationRequest).GetMethod("CreateRequestDocument", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oRequest, null);
            XmlDocument xReloaded = new XmlDocument();
            // Reloading from OuterXml checks the document as serialized text, so namespaces and
            // attributes have to survive the round trip.
            xReloaded.LoadXml(xDocument.OuterXml);
            XmlNamespaceManager nsManager = new XmlNamespaceManager(xReloaded.NameTable);
            nsManager.AddNamespace("fr", "urn:test");
            // Every element is in the urn:test namespace given to Request. The "fr" prefix exists
            // only in this test.
            Func<string, string> Value = AName => xReloaded.SelectSingleNode("/fr:ActivationRequest/fr:" + AName, nsManager).InnerText;
            Assert.Equal("1.0", xReloaded.DocumentElement.GetAttribute("Version"));
            // schemaLocation is read in the XML Schema instance namespace.
            Assert.Equal("urn:test test.xsd", xReloaded.DocumentElement.GetAttribute("schemaLocation", "http://www.w3.org/2001/XMLSchema-instance"));
            Assert.Equal(rsRequest.ID.ToString(), Value("RequestGuid"));
            // The date is written day first, with a 24-hour clock and seconds.
            Assert.Equal(rsRequest.Requested.ToString("dd-MM-yyyy, HH:mm:ss"), Value("DatumUhrzeit"));
            Assert.Equal("P|1.0|App|D1", Value("ProduktGuid") + "|" + Value("ProduktVersion") + "|" + Value("XMLAnwendung") + "|" + Value("Liefernummer"));
            Assert.Equal(rsRequest.HardwareID, Value("HardwareId"));
        }

        // L2: a well-formed response file needs the response key to be verified; a malformed or missing one fails before.
        [Theory]
        [InlineData("========================================\nQUJD\nREVG\n========================================\n", "102710>102603>152101")]
        [InlineData("QUJD\nREVG\n", "102710>102603>101606")]
        [InlineData(null, "102710>FileNotFoundException")]
        public void ProcessResponse_EndsAtTheMissingResponseKeyOrTheFormatError(string AContent, string AExpected)
        {
            string sFile = Path.Combine(_sTemp, "response.txt");
            // A null content leaves the file absent, which gives the FileNotFoundException row.
            if (AContent != null) File.WriteAllText(sFile, AContent);
            TActivationManager amManager = ActivationManager();
            amManager.Open();
            // The first row, framed by lines of "=", reaches the response key (152101). Without
            // the frame, the failure comes earlier with 101606.
            Assert.Equal(AExpected, Codes(Assert.Throws<TLicenseException>(() => amManager.ProcessResponse(sFile))));
        }

        // L3: the request is built before any network call, so the online activation ends at the request key too.
        [Fact]
        public void OnlineActivation_EndsAtTheMissingRequestKeyBeforeAnyCall()
        {
            TActivationManager amManager = ActivationManager();
            // The request fails before any connection, so the loopback address on port 9 is never
            // reached. Both the direct and the proxy variant end in the same chain.
            Assert.Equal("112713>102502>152101", Codes(Assert.Throws<TLicenseException>(() => amManager.OnlineActivation("http://127.0.0.1:9/activate"))));
            Assert.Equal("112713>102502>152101", Codes(Assert.Throws<TLicenseException>(() => amManager.OnlineActivationOverProxy("http://127.0.0.1:9/activate", null))));
        }

        [Theory]
        [InlineData(0, "102706>152009")]          // no licence folder for the request's hardware ID
        [InlineData(1, "112707")]                 // request file
        [InlineData(2, "112709")]                 // response file
        [InlineData(3, "112712")]                 // activation URL
        public void ActivationManager_ChecksItsArguments(int ACase, string AExpected)
        {
            // Case 0 builds the manager directly, without creating the connection folder first;
            // that absence is what gives 152009. The other cases use the helper, which creates the
            // folder.
            Action[] aActions =
            {
                () => new TActivationManager(TLicenseContainerStoreType.FileIO, _sConnection, "P", "1.0", "App", "D1", "urn:test", null, "Corp"),
                () => ActivationManager().GenerateRequest(""),
                () => ActivationManager().ProcessResponse(null),
                () => ActivationManager().OnlineActivation(""),
            };
            Assert.Equal(AExpected, Codes(Assert.Throws<TLicenseException>(aActions[ACase])));
        }

        #endregion

        #region L4 container maintenance

        // L4: Reset empties the container; a backup restored into an empty container brings back all licences.
        [Fact]
        public void ResetBackupRestore_FullIntoAnEmptyContainer()
        {
            string sBackup = Path.Combine(_sTemp, "lc.bak");
            // Two licence kinds, so the restore is shown to bring back evaluation licences when
            // the container is empty.
            TLicenseManager lmManager = Manager(License("NORMAL", "A"), License("EVALUATION", "B", 1, TimeSpan.FromHours(1)));
            Guid[] aBefore = IDs(lmManager.LicenseStore.GetLicenseContainer().GetLicenses());
            lmManager.CreateBackup(sBackup);
            lmManager.Reset("P", "1.0");
            Assert.Empty(lmManager.LicenseStore.GetLicenseContainer().GetLicenses());
            // The container is empty here, so this is the full restore.
            lmManager.RestoreBackup(sBackup);
            Assert.Equal(aBefore, IDs(lmManager.LicenseStore.GetLicenseContainer().GetLicenses()));
            lmManager.Close();
        }

        // A partial restore (the container holds licences) replaces the ordinary licences by the backup's
        // and keeps the container's evaluation and trial licences: their time is not restored from a backup.
        [Fact]
        public void RestoreBackup_PartialKeepsEvaluationAndTrialLicences()
        {
            string sBackup = Path.Combine(_sTemp, "lc.bak");
            TLicense lNormal = License("NORMAL", "A"), lOpen = License("OPEN", "B");
            TLicense lEvaluation = License("EVALUATION", "C", 1, TimeSpan.FromHours(1)), lTrial = License("TRIAL", "D", 1, TimeSpan.FromHours(1));
            TLicenseManager lmManager = Manager(lNormal, lEvaluation, lTrial);
            lmManager.CreateBackup(sBackup);
            // After these three steps the container holds the trial and the open licence. The
            // restore brings back the normal one, keeps the trial, and drops the open one. The
            // evaluation licence comes back from neither side.
            lmManager.LicenseStore.RemoveLicense(lNormal);
            lmManager.LicenseStore.RemoveLicense(lEvaluation);
            lmManager.LicenseStore.AddLicense(lOpen);
            lmManager.RestoreBackup(sBackup);
            Assert.Equal(IDs(new[] { lNormal, lTrial }), IDs(lmManager.LicenseStore.GetLicenseContainer().GetLicenses()));
            lmManager.Close();
        }

        [Theory]
        [InlineData(0, "111810")]                 // no backup path
        [InlineData(1, "101815>101827")]          // backup file missing (read as a destroyed container)
        [InlineData(2, "142901")]                 // manager not open
        public void LicenseManager_ErrorPaths(int ACase, string AExpected)
        {
            // Case 2 needs a manager that was never opened; the other cases use an open one.
            TLicenseManager lmManager = ACase == 2 ? new TLicenseManager(TLicenseContainerStoreType.FileIO, _sConnection) : Manager();
            Action[] aActions =
            {
                () => lmManager.CreateBackup(""),
                () => lmManager.RestoreBackup(Path.Combine(_sTemp, "missing.bak")),
                () => lmManager.Reset("P", "1.0"),
            };
            Assert.Equal(AExpected, Codes(Assert.Throws<TLicenseException>(aActions[ACase])));
        }

        #endregion

        #region L5 licence state

        // L5: the licences are validated against the container's product (ID in any case) and this machine's hardware ID;
        // a failing licence marks the container destroyed, and a destroyed container refuses a restore.
        [Theory]
        [InlineData("P", "1.0", false)]
        [InlineData("p", "1.0", false)]
        [InlineData("Q", "1.0", true)]   // TLicense.Validate: the ID comparison
        [InlineData("P", "2.0", true)]   // TLicense.Validate: the separate version comparison
        public void GetLicenseContainer_ValidatesLicences(string AProductID, string AVersion, bool ADestroyed)
        {
            // The licence carries its own product and version, but the container is reset to P
            // 1.0. The mismatch shows only when TLicenseInfo reads the container back.
            Manager(License("NORMAL", "A", 1, null, AProductID, AVersion)).Close();
            TLicenseInfo liInfo = new TLicenseInfo(TLicenseContainerStoreType.FileIO, _sConnection);
            liInfo.Open();
            TLicenseContainer lcContainer = liInfo.GetLicenseContainer();
            Assert.Equal(ADestroyed, lcContainer.IsDestroyed);
            // A container that is not destroyed reports an empty reason, not null.
            Assert.Equal(ADestroyed ? TLicenseRES.Failure_ProductChanged : "", lcContainer.ReasonForDestroy);
            // The failing licence stays in the container; only the container is marked destroyed.
            Assert.Single(lcContainer.GetLicenses());
            liInfo.Close();
            if (!ADestroyed) return;
            TLicenseManager lmManager = new TLicenseManager(TLicenseContainerStoreType.FileIO, _sConnection);
            lmManager.Open();
            // The backup file does not exist, yet the result is 102903 rather than the
            // missing-file chain 101815>101827. The destroyed check therefore runs first.
            Assert.Equal("102903", Codes(Assert.Throws<TLicenseException>(() => lmManager.RestoreBackup(Path.Combine(_sTemp, "lc.bak")))));
        }

        // The evaluation time runs down from the first use; used up, the licence is locked and no longer available.
        [Fact]
        public void GetLicenseContainer_EvaluationTimeRunsDown()
        {
            Manager(License("EVALUATION", "A", 1, TimeSpan.FromSeconds(3))).Close();
            TLicenseInfo liInfo = new TLicenseInfo(TLicenseContainerStoreType.FileIO, _sConnection);
            liInfo.Open();
            TLicenseEvaluation leFirst = (TLicenseEvaluation)liInfo.GetLicenseContainer().GetLicenses()[0];
            // The range allows for time passing between the first use and this read.
            Assert.InRange(leFirst.Available, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(3));
            Assert.False(leFirst.IsLocked);
            // 3.2 s is past the 3 s total, so the next read finds the time used up.
            Thread.Sleep(3200);
            TLicenseContainer lcContainer = liInfo.GetLicenseContainer();
            TLicenseEvaluation leUsedUp = (TLicenseEvaluation)lcContainer.GetLicenses()[0];
            Assert.Equal(TimeSpan.Zero, leUsedUp.Available);
            Assert.True(leUsedUp.IsLocked);
            Assert.Empty(lcContainer.GetLicensesAvailable());
            liInfo.Close();
        }

        // A trial licence is locked once its expiration total has passed since its activation.
        [Fact]
        public void GetLicenseContainer_TrialLicenceExpires()
        {
            TLicense lShort = License("TRIAL", "A", 1, TimeSpan.FromSeconds(1)), lLong = License("TRIAL", "B", 1, TimeSpan.FromHours(1));
            Manager(lShort, lLong).Close();
            // 1.1 s is past the short licence's 1 s but well inside the long one's hour.
            Thread.Sleep(1100);
            TLicenseInfo liInfo = new TLicenseInfo(TLicenseContainerStoreType.FileIO, _sConnection);
            liInfo.Open();
            // ToDictionary throws on duplicate keys; each licence here has its own ID.
            Dictionary<Guid, bool> dLocked = liInfo.GetLicenseContainer().GetLicenses().ToDictionary(l => l.ID, l => l.IsLocked);
            Assert.True(dLocked[lShort.ID]);
            Assert.False(dLocked[lLong.ID]);
            liInfo.Close();
        }

        #endregion

        #region L6 local lease server

        private TLicenseServerLocal Server(TimeSpan ALeaseExpiration)
        {
            return new TLicenseServerLocal(TLicenseContainerStoreType.FileIO, _sConnection, ALeaseExpiration);
        }

        // L6: the Opening event may cancel the opening (with its reason) or fail it; an open server can't be opened again.
        [Fact]
        public void Open_RaisesTheCancellableOpeningEvent()
        {
            // Leaves a reset, closed container behind for the server to open.
            Manager().Close();
            TLicenseServerLocal lsServer = Server(TimeSpan.FromMinutes(1));
            TLicenseServerOpeningEventHandler[] aHandlers =
            {
                (s, e) => { e.Cancel = true; e.Reason = "no"; },
                (s, e) => { throw new ArgumentException("fails"); },
            };
            lsServer.Opening += aHandlers[0];
            // The reason set by the handler becomes the exception's message.
            Assert.Equal("no", Assert.Throws<OperationCanceledException>(() => lsServer.Open()).Message);
            lsServer.Opening -= aHandlers[0];
            lsServer.Opening += aHandlers[1];
            Assert.Equal("fails", Assert.Throws<ArgumentException>(() => lsServer.Open()).Message);
            // A throwing handler leaves the server closed, so the later Open still succeeds.
            Assert.False(lsServer.IsOpen);
            lsServer.Opening -= aHandlers[1];
            lsServer.Open();
            Assert.True(lsServer.IsOpen);
            Assert.Throws<InvalidOperationException>(() => lsServer.Open());
            lsServer.Close();
            Assert.False(lsServer.IsOpen);
        }

        // Leases of a licence are granted to other clients up to its user count; unlocking frees one, refreshing keeps one.
        [Fact]
        public void LockLicense_UpToUserCount()
        {
            // lLicense allows two users. lOther is for product Q, so the product filter below
            // leaves it out.
            TLicense lLicense = License("NORMAL", "A", 2), lOther = License("NORMAL", "B", 1, null, "Q");
            Manager(lLicense, lOther).Close();
            TLicenseServerLocal lsServer = Server(TimeSpan.FromMinutes(1));
            lsServer.Open();
            Assert.Equal(IDs(new[] { lLicense, lOther }), IDs(lsServer.GetAvailableLicenses("c1")));
            // Product "p" and application "APP" still select lLicense, which was made for P and
            // App, so this filter ignores case.
            Assert.Equal(new[] { lLicense.ID }, IDs(lsServer.GetAvailableLicensesForProductApplication(new TProduct("p", "1.0"), "APP", "c1")));
            TLicenseLease llFirst = lsServer.LockLicense(lLicense, "c1");
            TLicenseLease llSecond = lsServer.LockLicense(lLicense, "c2");
            Assert.NotNull(llFirst);
            Assert.NotNull(llSecond);
            Assert.Null(lsServer.LockLicense(lLicense, "c3"));
            // Both leases of lLicense are taken by c1 and c2, so c3 sees only lOther.
            Assert.Equal(new[] { lOther.ID }, IDs(lsServer.GetAvailableLicenses("c3")));
            Assert.Equal(2, lsServer.GetAvailableLicenses("c1").Count());          // a client's own leases don't count against it
            DateTime dtAcquired = llFirst.Acquired;
            // The pause makes the refreshed Acquired measurably later than the first one.
            Thread.Sleep(20);
            TLicenseLease llRefreshed = llFirst;
            lsServer.RefreshLease(ref llRefreshed);
            // RefreshLease keeps the same lease object and moves its Acquired forward.
            Assert.Same(llFirst, llRefreshed);
            Assert.True(llFirst.Acquired > dtAcquired);
            lsServer.UnlockLicense(llSecond);
            TLicenseLease llUnlocked = llSecond;
            lsServer.RefreshLease(ref llUnlocked);
            // Refreshing a lease that was unlocked sets the reference to null.
            Assert.Null(llUnlocked);
            Assert.NotNull(lsServer.LockLicense(lLicense, "c3"));
            lsServer.Close();
        }

        // Expired leases are freed; when lc.dat changes, the server reloads the container and drops all leases.
        [Fact]
        public void Leases_ExpireAndAreDroppedWhenTheContainerChanges()
        {
            TLicense lLicense = License("NORMAL", "A", 1), lAdded = License("NORMAL", "B", 1);
            Manager(lLicense).Close();
            TLicenseServerLocal lsServer = Server(TimeSpan.FromSeconds(1));
            lsServer.Open();
            Assert.NotNull(lsServer.LockLicense(lLicense, "c1"));
            Assert.Null(lsServer.LockLicense(lLicense, "c2"));
            // 1.2 s is past the 1 s lease, so c1's lease has expired and c2 can take the licence.
            Thread.Sleep(1200);
            TLicenseLease llLease = lsServer.LockLicense(lLicense, "c2");
            Assert.NotNull(llLease);
            // Writing through a manager changes lc.dat while the server is open.
            TLicenseManager lmManager = new TLicenseManager(TLicenseContainerStoreType.FileIO, _sConnection);
            lmManager.Open();
            lmManager.LicenseStore.AddLicense(lAdded);
            lmManager.Close();
            lsServer.RefreshLease(ref llLease);
            Assert.Null(llLease);
            // After the reload the server sees the added licence, and the licence c2 held is free
            // again.
            Assert.Equal(IDs(new[] { lLicense, lAdded }), IDs(lsServer.GetAvailableLicenses("c3")));
            Assert.NotNull(lsServer.LockLicense(lLicense, "c3"));
            lsServer.Close();
        }

        #endregion

        #region L7 licence client

        // L7: the client's heartbeat refreshes its leases before they expire and reports a lease the server dropped.
        [Fact]
        public void Client_HeartbeatRefreshesLeasesAndReportsLostOnes()
        {
            TLicense lLicense = License("NORMAL", "A", 3);
            Manager(lLicense).Close();
            // The 8 s lease forces at least one heartbeat refresh inside the 15 s wait below.
            TLicenseServerLocal lsServer = Server(TimeSpan.FromSeconds(8));
            TLicenseClient lcClient = new TLicenseClient(lsServer);
            // Locking before Open throws.
            Assert.Throws<InvalidOperationException>(() => lcClient.LockLicense(lLicense));
            List<TLicenseLease> lLost = new List<TLicenseLease>();
            ManualResetEvent mreLost = new ManualResetEvent(false);
            lcClient.LostLease += (s, e) => { lLost.AddRange(e.LostLeases); mreLost.Set(); };
            lcClient.Open();
            // The client opens the server it was given when it was closed, and closes it again in
            // Close.
            Assert.True(lsServer.IsOpen);
            TLicenseLease llKept = lcClient.LockLicense(lLicense);
            TLicenseLease llDropped = lcClient.LockLicense(lLicense);
            DateTime dtAcquired = llKept.Acquired;
            // Unlocking on the server side drops the lease without the client knowing. The next
            // heartbeat finds it gone and raises LostLease.
            lsServer.UnlockLicense(llDropped);
            Assert.True(mreLost.WaitOne(TimeSpan.FromSeconds(15)));
            Assert.Equal(new[] { llDropped }, lLost);
            // The same heartbeat refreshed the lease the server still holds.
            Assert.True(llKept.Acquired > dtAcquired);
            lcClient.UnlockLicense(llKept);
            lcClient.Close();
            Assert.False(lsServer.IsOpen);
        }

        // A licence without a lease left can't be locked.
        [Fact]
        public void Client_LockLicenseFailsWithoutLease()
        {
            TLicense lLicense = License("NORMAL", "A", 1);
            Manager(lLicense).Close();
            TLicenseServerLocal lsServer = Server(TimeSpan.FromMinutes(1));
            lsServer.Open();
            // "other" takes the licence's only lease.
            lsServer.LockLicense(lLicense, "other");
            TLicenseClient lcClient = new TLicenseClient(lsServer);
            lcClient.Open();
            TLicenseClientException ex = Assert.Throws<TLicenseClientException>(() => lcClient.LockLicense(lLicense));
            // The cause is carried in the inner exception's message.
            Assert.Equal(TLicenseClientRES.Exception_LicenseNotLocked, ex.InnerException.Message);
            lcClient.Close();
            Assert.True(lsServer.IsOpen);                                    // the application opened it, so it stays open
        }

        #endregion
    }
}
