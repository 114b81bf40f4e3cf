/*
 * Drives the activation wizard's request and response pages in a separate AppDomain and checks the
 * message boxes and status texts they produce; a third test checks that the program keeps running
 * when started directly or through VistaAdmin.exe. RunWizard copies the program's config into a
 * fresh temp folder, with LicenseConnection set to that folder's name, and creates a domain that
 * reads the copy. It then calls RequestPath or ResponsePath on a proxy of this class living in
 * that domain. Those methods step through the pages with Click and SetText and join every shown
 * message with '|', so each fact can split the result and index it. Click runs a form handler
 * while a WinForms timer closes any form that has a private msgbox_text field and records that
 * text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using nsBELLATIA.nsActivation.nsForms;
using nsBELLATIA.nsFramework.ns35.nsLicenseManagement;
using Xunit;

namespace nsBELLATIA.nsTests
{
    /// <summary>
    /// The activation wizard (P2): its pages run in an AppDomain with the program's own App.config,
    /// pointed at a licence connection of the test's own.
    /// </summary>
    public class ActivationTests : MarshalByRefObject
    {
        /// <summary>
        /// Reflection reaches the wizard forms' private handlers, controls and fields with these
        /// flags; static members are not found with them.
        /// </summary>
        private const BindingFlags cPRIVATE = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Returns whatever the named public method returns in the child domain; the "{dir}" token
        /// in AIArgument becomes the temp folder path, so the child knows where to put its files.
        /// </summary>
        private static string RunWizard(string AIMethod, string AIArgument)
        {
            string lsBase = AppDomain.CurrentDomain.BaseDirectory;
            // A random eight-hex-digit suffix keeps concurrent runs apart, giving a folder such as
            // /tmp/act1a2b3c4d.
            string lsDir = Path.Combine(Path.GetTempPath(), "act" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(lsDir);
            XmlDocument lxdConfig = new XmlDocument();
            lxdConfig.Load(Path.Combine(lsBase, "Activation.exe.config"));
            ((XmlElement)lxdConfig.SelectSingleNode("//add[@key='LicenseConnection']")).SetAttribute("value", Path.GetFileName(lsDir));
            // Only the folder's file name goes into LicenseConnection; ResponsePath opens a
            // TLicenseInfo under that same name.
            lxdConfig.Save(Path.Combine(lsDir, "Activation.exe.config"));
            // The licence data kept under that connection name lies below CommonApplicationData,
            // so this folder is deleted as well at the end if it exists.
            string lsLicensePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Path.GetFileName(lsDir));
            // The child domain loads assemblies from the test's base directory but reads
            // configuration from the edited copy; statics such as TStartup's forms are per domain,
            // so each run starts with its own.
            AppDomain ladDomain = AppDomain.CreateDomain("P2", null, new AppDomainSetup { ApplicationBase = lsBase, ConfigurationFile = Path.Combine(lsDir, "Activation.exe.config") });
            try
            {
                // Because the class derives from MarshalByRefObject, the instance comes back as a
                // proxy, and the invoked method executes inside the child domain; only the
                // returned string crosses back.
                ActivationTests latRun = (ActivationTests)ladDomain.CreateInstanceAndUnwrap(typeof(ActivationTests).Assembly.FullName, typeof(ActivationTests).FullName);
                return (string)typeof(ActivationTests).GetMethod(AIMethod).Invoke(latRun, new object[] { AIArgument.Replace("{dir}", lsDir) });
            }
            finally
            {
                // The domain is unloaded before its files are deleted; the finally block also runs
                // when an assertion inside the child failed.
                AppDomain.Unload(ladDomain);
                Directory.Delete(lsDir, true);
                if (Directory.Exists(lsLicensePath)) Directory.Delete(lsLicensePath, true);
            }
        }

        /// <summary>Runs the click handler AIHandler of the wizard page and returns the text of the message box it shows, or "" if none.</summary>
        private static string Click(Form AIPage, string AIHandler)
        {
            string lsShown = "";
            // A WinForms timer is used because its ticks arrive through the message loop, and the
            // modal message box shown by the handler keeps that loop pumping while Invoke below is
            // blocked.
            System.Windows.Forms.Timer ltClose = new System.Windows.Forms.Timer();
            ltClose.Interval = 100;
            ltClose.Tick += delegate
            {
                // ToArray snapshots the open forms because closing one changes
                // Application.OpenForms. Forms without msgbox_text, such as the wizard pages, are
                // skipped; if several boxes appear during one handler, only the last text is kept.
                foreach (Form lfForm in Application.OpenForms.Cast<Form>().ToArray())
                {
                    FieldInfo lfiText = lfForm.GetType().GetField("msgbox_text", cPRIVATE);
                    if (lfiText == null) continue;
                    lsShown = (string)lfiText.GetValue(lfForm);
                    lfForm.Close();
                }
            };
            ltClose.Start();
            // Handlers get a null sender and empty EventArgs; stopping the timer afterwards keeps
            // it from closing boxes that belong to a later click.
            AIPage.GetType().GetMethod(AIHandler, cPRIVATE).Invoke(AIPage, new object[] { null, EventArgs.Empty });
            ltClose.Stop();
            return lsShown;
        }

        /// <summary>
        /// Sets the Text of the private TextBox field AIField, as if the user had typed it; a
        /// missing field or one that is not a TextBox makes the call throw.
        /// </summary>
        private static void SetText(Form AIPage, string AIField, string AIText)
        {
            ((TextBox)AIPage.GetType().GetField(AIField, cPRIVATE).GetValue(AIPage)).Text = AIText;
        }

        /// <summary>
        /// Looks up a page by its key in TStartup.htForms, asserts it is showing and reads the
        /// private lStatus label; GetValue needs the page to be a TActivation_4_2_0 or derived from
        /// it, or reflection throws.
        /// </summary>
        private static string StatusOf(string AIPage)
        {
            Form lfPage = (Form)TStartup.htForms[AIPage];
            Assert.True(lfPage.Visible);
            return ((Label)typeof(TActivation_4_2_0).GetField("lStatus", cPRIVATE).GetValue(lfPage)).Text;
        }

        /// <summary>
        /// Clicks Weiter on page frm_3_2_1 four times: with no number, a malformed number, a valid
        /// number but no file, and with a file. The status of frm_4_2_1 is then appended, giving
        /// five '|' fields.
        /// </summary>
        public string RequestPath(string AIDir)
        {
            Form lfMain = TStartup.CreateForms();
            lfMain.Show();
            Click(lfMain, "bWeiter_Click");
            Form lfPage = (Form)TStartup.htForms["frm_3_2_1"];
            Assert.True(lfPage.Visible);
            Assert.True(((Label)lfPage.GetType().GetField("label1", cPRIVATE).GetValue(lfPage)).Visible);   // Titel neben dem Produktbild
            string lsMessages = Click(lfPage, "bWeiter_Click_1");
            SetText(lfPage, "tbLieferNr", "12-34");
            lsMessages += "|" + Click(lfPage, "bWeiter_Click_1");
            SetText(lfPage, "tbLieferNr", "1234-5678-9012");
            lsMessages += "|" + Click(lfPage, "bWeiter_Click_1");
            SetText(lfPage, "tbDatei", Path.Combine(AIDir, "anfrage.xsfreigabe"));
            lsMessages += "|" + Click(lfPage, "bWeiter_Click_1");
            // The number accepted by the third click is kept in the shared TStartup.fdDaten.
            Assert.Equal("1234-5678-9012", TStartup.fdDaten.DeliveryID);
            lfMain.Close();
            return lsMessages + "|" + StatusOf("frm_4_2_1");
        }

        /// <summary>
        /// On frm_3_2_2 it clicks once with no file and once with a well-formed response file, then
        /// reads the product ID from the licence store and appends the status of frm_4_2_2, giving
        /// four fields.
        /// </summary>
        public string ResponsePath(string AIDir)
        {
            TStartup.CreateForms();
            Form lfPage = (Form)TStartup.htForms["frm_3_2_2"];
            string lsMessages = Click(lfPage, "bWeiter_Click");
            string lsResponse = Path.Combine(AIDir, "antwort.xsfreigabe");
            // wohlgeformt: Trennzeile, Base64-Signatur, Base64-Daten, Trennzeile
            File.WriteAllText(lsResponse, "========================================\nQUJD\nREVG\n========================================\n");
            SetText(lfPage, "tbDatei", lsResponse);
            lsMessages += "|" + Click(lfPage, "bWeiter_Click");
            // The store is opened under the same connection name RunWizard wrote into
            // LicenseConnection, so it sees what the wizard saved in this run.
            TLicenseInfo lliInfo = new TLicenseInfo(TStartup.GetStoreType(), Path.GetFileName(AIDir));
            lliInfo.Open();
            lsMessages += "|" + lliInfo.GetLicenseContainer().Product.ID;
            lliInfo.Close();
            return lsMessages + "|" + StatusOf("frm_4_2_2");
        }

        /// <summary>
        /// Field 3 is empty because the click with number and file shows no box; field 4 is the
        /// final page's status, whose text names ACTIVATION_REQUEST_PUBLIC_KEY.
        /// </summary>
        [Fact]
        public void P2_RequestPathChecksItsInputAndEndsAtTheLicenceKey()
        {
            string[] lsShown = RunWizard("RequestPath", "{dir}").Split('|');
            Assert.Equal("Es wurde keine Lizenznummer angegeben!", lsShown[0]);
            Assert.Equal("Die von Ihnen eingegebenen Lizenznummer entspricht nicht dem gültigen Format.", lsShown[1]);
            Assert.Equal("Es wurde keine Datei angegeben!", lsShown[2]);
            Assert.Equal("", lsShown[3]);
            Assert.StartsWith("Die Freigabeanfrage-Datei konnte nicht erzeugt werden.", lsShown[4]);
            Assert.True(lsShown[4].Contains("ACTIVATION_REQUEST_PUBLIC_KEY"), lsShown[4]);
        }

        /// <summary>
        /// The licence store read after the second click holds product BELLATIA, while the final
        /// page reports that the response could not be read and names RESPONSE_VERIFY_KEY.
        /// </summary>
        [Fact]
        public void P2_ResponsePathSetsTheProductAndEndsInTheRefusal()
        {
            string[] lsShown = RunWizard("ResponsePath", "{dir}").Split('|');
            Assert.Equal("Es wurde keine Datei angegeben!", lsShown[0]);
            Assert.Equal("", lsShown[1]);
            Assert.True(lsShown[2] == "BELLATIA", string.Join("|", lsShown));
            Assert.StartsWith("Die Freigabeantwort-Datei konnte nicht eingelesen werden.", lsShown[3]);
            Assert.True(lsShown[3].Contains("RESPONSE_VERIFY_KEY"), lsShown[3]);
        }

        /// <summary>
        /// A random BELLATIA_P2_RUN value put into the environment marks this run, so the wizard
        /// started by VistaAdmin can be found by the variable it inherits.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void P2_ProgramStartsDirectlyAndThroughVistaAdmin(bool AIThroughVistaAdmin)
        {
            string lsBase = AppDomain.CurrentDomain.BaseDirectory;
            string lsActivation = Path.Combine(lsBase, "Activation.exe");
            // Via VistaAdmin the command is mono "<base>/VistaAdmin.exe" Activation.exe; directly
            // it is mono "<base>/Activation.exe".
            ProcessStartInfo lpsiInfo = new ProcessStartInfo("mono", "\"" + (AIThroughVistaAdmin ? Path.Combine(lsBase, "VistaAdmin.exe") + "\" Activation.exe" : lsActivation + "\""));
            lpsiInfo.UseShellExecute = false;
            string lsRun = Guid.NewGuid().ToString("N");
            lpsiInfo.EnvironmentVariables["BELLATIA_P2_RUN"] = lsRun;
            Process lpWizard = Process.Start(lpsiInfo);
            if (AIThroughVistaAdmin)
            {
                // The launcher must end within 30 seconds; the wizard it started is searched for
                // afterwards.
                Assert.True(lpWizard.WaitForExit(30000));
                // the child of the VistaAdmin process started here: it inherits this run's marker
                int liPid = 0;
                // Polls /proc up to 100 times at 100 ms, about ten seconds, for a numeric process
                // directory other than the launcher whose NUL-separated environ holds the marker.
                // Processes that vanish or cannot be read count as no match.
                for (int i = 0; i < 100 && liPid == 0; i++)
                {
                    Thread.Sleep(100);
                    liPid = Directory.GetDirectories("/proc").Select(d => Path.GetFileName(d)).Where(d => d.All(char.IsDigit)).Select(int.Parse)
                        .FirstOrDefault(p => { try { return p != lpWizard.Id && File.ReadAllText("/proc/" + p + "/environ").Split('\0').Contains("BELLATIA_P2_RUN=" + lsRun); } catch { return false; } });
                }
                // 0 means no such process appeared; otherwise the found process takes the
                // launcher's place, so the check below treats both starts alike.
                Assert.NotEqual(0, liPid);
                lpWizard = Process.GetProcessById(liPid);
            }
            // the wizard keeps running with its main form open
            Assert.False(lpWizard.WaitForExit(5000));
            lpWizard.Kill();
        }
    }
}
