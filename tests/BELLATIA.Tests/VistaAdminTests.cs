/*
 * Checks that VistaAdmin.exe starts the program named in its first argument with the remaining
 * arguments. The test compiles a tiny target beside the test assembly, runs the launcher with a
 * quoted argument string, then reads the file the target wrote. Under Mono the launcher is run
 * through the mono host. The test waits for the launcher's exit and then polls separately for the
 * output file. The output file is deleted in every case.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.CSharp;
using Xunit;

namespace nsBELLATIA.nsTests
{
    public class VistaAdminTests
    {
        [Fact]
        public void P1_StartsTheProgramBesideItWithItsArguments()
        {
            string lsBase = AppDomain.CurrentDomain.BaseDirectory;
            string lsTarget = "VistaAdminTarget.exe";
            // The "N" format gives 32 hex digits without hyphens, so repeated runs never share an
            // output file.
            string lsOutput = Path.Combine(Path.GetTempPath(), "VistaAdminTarget" + Guid.NewGuid().ToString("N") + ".txt");
            CompilerParameters lcpParameters = new CompilerParameters();
            lcpParameters.GenerateExecutable = true;
            lcpParameters.OutputAssembly = Path.Combine(lsBase, lsTarget);
            // The target writes all its arguments joined by "|" into the file named by a[0]. With
            // arguments "<output>" and "zweites" the file holds "<output>|zweites".
            CompilerResults lcrResults = new CSharpCodeProvider().CompileAssemblyFromSource(lcpParameters,
                "class P { static void Main(string[] a) { System.IO.File.WriteAllText(a[0], string.Join(\"|\", a)); } }");
            Assert.False(lcrResults.Errors.HasErrors);
            try
            {
                // Type.GetType("Mono.Runtime") is non-null only on Mono, where an .exe is started
                // through the mono host instead of directly.
                ProcessStartInfo lpsiInfo = new ProcessStartInfo(Type.GetType("Mono.Runtime") != null ? "mono" : Path.Combine(lsBase, "VistaAdmin.exe"));
                // The launcher gets the target name and one quoted argument containing the
                // escaped-quoted output path plus zweites. The expected file content requires the
                // target to receive exactly those two arguments.
                lpsiInfo.Arguments = (lpsiInfo.FileName == "mono" ? "\"" + Path.Combine(lsBase, "VistaAdmin.exe") + "\" " : "")
                    + lsTarget + " \"\\\"" + lsOutput + "\\\" zweites\"";
                lpsiInfo.UseShellExecute = false;
                lpsiInfo.WorkingDirectory = Path.GetTempPath();
                using (Process lpVistaAdmin = Process.Start(lpsiInfo))
                {
                    // WaitForExit returns false once the 30 s timeout passes, and that fails the
                    // test.
                    Assert.True(lpVistaAdmin.WaitForExit(30000));
                }
                // Polls at most 300 × 100 ms = 30 s for the target's file.
                for (int i = 0; i < 300 && !File.Exists(lsOutput); i++)
                {
                    Thread.Sleep(100);
                }
                // File.Exists can already be true while the target's WriteAllText is still
                // writing, so the test pauses briefly before reading.
                Thread.Sleep(200);
                Assert.Equal(lsOutput + "|zweites", File.ReadAllText(lsOutput));
            }
            finally
            {
                File.Delete(lsOutput);
            }
        }
    }
}
