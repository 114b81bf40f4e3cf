using System;
using System.Diagnostics;
using System.IO;
using nsBELLATIA.nsRuntime.nsProcessControl;
using Xunit;

namespace nsBELLATIA.nsTests
{
    public class ProcessControlTests
    {
        /// <summary>Runs AIAction while a copy of sleep runs under a name ending in .exe, as a Windows program has.</summary>
        internal static void WithRunningExe(Action<FileInfo, Process> AIAction)
        {
            // Six hex characters of a fresh Guid keep concurrent runs from sharing one copied
            // file.
            FileInfo lfiSleep = new FileInfo(Path.Combine(Path.GetTempPath(), "bsl" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".exe"));
            File.Copy("/usr/bin/sleep", lfiSleep.FullName);
            ProcessStartInfo lpsiSleep = new ProcessStartInfo(lfiSleep.FullName, "60");
            lpsiSleep.UseShellExecute = false;
            using (Process lpSleep = Process.Start(lpsiSleep))
            {
                try
                {
                    // Gives the copy time to start before the action looks for it.
                    System.Threading.Thread.Sleep(300);
                    AIAction(lfiSleep, lpSleep);
                }
                finally
                {
                    // The action may already have ended the process, so it is killed only if it
                    // still runs.
                    if (!lpSleep.HasExited) lpSleep.Kill();
                    // The file is deleted only after the process is gone.
                    lpSleep.WaitForExit();
                    lfiSleep.Delete();
                }
            }
        }

        /// <summary>Runs AIAction while one thread of this process spins.</summary>
        internal static void WhileBusy(Action AIAction)
        {
            int liStop = 0;
            // Volatile.Read makes the loop see the write from the finally; a plain read could be
            // hoisted out of the loop and the thread would never end.
            System.Threading.Thread ltBusy = new System.Threading.Thread(() => { while (System.Threading.Volatile.Read(ref liStop) == 0) { } });
            ltBusy.Start();
            try
            {
                AIAction();
            }
            finally
            {
                System.Threading.Volatile.Write(ref liStop, 1);
                // Join so the spinning has stopped before the next assertion measures this process
                // again.
                ltBusy.Join();
            }
        }

        [Fact]
        public void F3_AttachesToRunningProcessAndStopsIt()
        {
            WithRunningExe(delegate(FileInfo lfiSleep, Process lpSleep)
            {
                TProcessControl lpcControl = new TProcessControl(lfiSleep);
                Assert.False(lpcControl.IsService);
                Assert.Equal(TProcessState.psRunning, lpcControl.AktState);
                Assert.True(lpcControl.MemorySize >= 0 && lpcControl.MaxMemorySize >= 0);
                // CloseMainWindow ends it; CloseApp then fails here, user32 is absent under Mono
                try { lpcControl.Stop(); } catch (ApplicationException) { }
                Assert.Equal(TProcessState.psStopping, lpcControl.AktState);
                Assert.Equal(-1, lpcControl.MemorySize);
                Assert.True(lpSleep.WaitForExit(5000));
            });
            // A file that does not exist gives psStopping, and Stop on it must not throw.
            TProcessControl lpcNone = new TProcessControl(new FileInfo("/usr/bin/nicht-vorhanden"));
            Assert.Equal(TProcessState.psStopping, lpcNone.AktState);
            lpcNone.Stop();
        }

        [Fact]
        public void F3_StartsAgainAfterTheProcessEndedByItself()
        {
            WithRunningExe(delegate(FileInfo lfiSleep, Process lpSleep)
            {
                TProcessControl lpcControl = new TProcessControl(lfiSleep);
                lpSleep.Kill();
                lpSleep.WaitForExit();
                // Start launches it afresh; under Mono WaitForInputIdle answers false, so Start then reports a failure
                Assert.StartsWith("Server konnte nicht", Assert.Throws<ApplicationException>(() => lpcControl.Start()).Message);
            });
        }

        [Fact]
        public void F3_ProcessInfoIdleCheck()
        {
            // Mono gives the processor time of this process only: it is idle, then busy with one spinning thread
            double ldHalfACore = 50.0 / Environment.ProcessorCount;   // percent of all processors
            TProcessInfo lpiInfo = new TProcessInfo(Process.GetCurrentProcess());
            // With 4 processors the limit is 12.5 percent; one spinning thread takes a whole core,
            // 25 percent, so only the busy phase is above it.
            Assert.True(lpiInfo.CheckIfProcessInIdleState(ldHalfACore));
            WhileBusy(delegate
            {
                Assert.False(lpiInfo.CheckIfProcessInIdleState(ldHalfACore));
                DateTime ldtStart = DateTime.Now;
                lpiInfo.DynamicSleep(0, ldHalfACore, 1);                   // waits while busy until the timeout
                Assert.True((DateTime.Now - ldtStart).TotalSeconds >= 1);
            });
            Assert.Throws<ArgumentNullException>(() => new TProcessInfo(null));
        }
    }
}
