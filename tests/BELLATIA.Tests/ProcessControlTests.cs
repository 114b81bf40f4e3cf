using System;
using System.Diagnostics;
using System.IO;
using nsBELLATIA.nsRuntime.nsProcessControl;
using Xunit;

namespace nsBELLATIA.nsTests
{
    public class ProcessControlTests
    {
        [Fact]
        public void F3_AttachesToRunningProcessAndStopsIt()
        {
            FileInfo lfiSleep = new FileInfo(Path.Combine(Path.GetTempPath(), "bsl" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".exe"));
            File.Copy("/usr/bin/sleep", lfiSleep.FullName);
            ProcessStartInfo lpsiSleep = new ProcessStartInfo(lfiSleep.FullName, "60");
            lpsiSleep.UseShellExecute = false;
            using (Process lpSleep = Process.Start(lpsiSleep))
            {
                try
                {
                    System.Threading.Thread.Sleep(300);
                    TProcessControl lpcControl = new TProcessControl(lfiSleep);
                    Assert.False(lpcControl.IsService);
                    Assert.Equal(TProcessState.psRunning, lpcControl.AktState);
                    Assert.True(lpcControl.MemorySize >= 0 && lpcControl.MaxMemorySize >= 0);
                    // CloseMainWindow ends it; CloseApp then fails here, user32 is absent under Mono
                    try { lpcControl.Stop(); } catch (ApplicationException) { }
                    Assert.Equal(TProcessState.psStopping, lpcControl.AktState);
                    Assert.Equal(-1, lpcControl.MemorySize);
                    Assert.True(lpSleep.WaitForExit(5000));
                }
                finally
                {
                    if (!lpSleep.HasExited) lpSleep.Kill();
                    lpSleep.WaitForExit();
                    lfiSleep.Delete();
                }
            }
            TProcessControl lpcNone = new TProcessControl(new FileInfo("/usr/bin/nicht-vorhanden"));
            Assert.Equal(TProcessState.psStopping, lpcNone.AktState);
            lpcNone.Stop();
        }

        [Fact]
        public void F3_ProcessInfoIdleCheck()
        {
            TProcessInfo lpiInfo = new TProcessInfo(Process.GetCurrentProcess());
            Assert.True(lpiInfo.CheckIfProcessInIdleState(1000));
            DateTime ldtStart = DateTime.Now;
            lpiInfo.DynamicSleep(0, 1000, 5);
            Assert.True((DateTime.Now - ldtStart).TotalSeconds < 5);
            Assert.Throws<ArgumentNullException>(() => new TProcessInfo(null));
        }
    }
}
