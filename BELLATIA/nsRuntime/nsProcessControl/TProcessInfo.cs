/*
 * Measures how busy a process is and waits for it to become quiet: one method samples its user CPU
 * time twice, 100 ms apart, and the other repeats that check between pauses until it passes or a
 * time limit runs out.
 */
using System;
using System.Threading;
using System.Diagnostics;

namespace nsBELLATIA.nsRuntime.nsProcessControl {
  public class TProcessInfo {
    private Process _pInfo;
    public TProcessInfo(Process AInfoProcess) {
      if (AInfoProcess == null) throw new ArgumentNullException("AInfoProcess", "AInfoProcess darf nicht null sein");
      _pInfo = AInfoProcess;
    }

    public bool CheckIfProcessInIdleState(double AProcessorIdleLimitInPercent) {
      double iTicks1;
      double iTicks2;
      double dRelativTicksProcess;
      bool bRetValue;
      try {
        _pInfo.Refresh();
        iTicks1 = _pInfo.UserProcessorTime.TotalMilliseconds;
        Thread.Sleep(100);
        _pInfo.Refresh();
        iTicks2 = _pInfo.UserProcessorTime.TotalMilliseconds;
        // CPU milliseconds used in the 100 ms sample, spread over all cores: 50 ms on 4 processors
        // gives 50*100/400 = 12.5 percent.
        dRelativTicksProcess = (iTicks2 - iTicks1) * 100 / (100 * Environment.ProcessorCount);
        bRetValue = dRelativTicksProcess < AProcessorIdleLimitInPercent;
      }
      catch { bRetValue = true; }
      return bRetValue;
    }

    /// <summary>
    /// The interval and the timeout are in seconds; the method returns the same way on idle and on
    /// timeout.
    /// </summary>
    public void DynamicSleep(int AIdleCheckInterval, double AProcessorIdleLimitInPercent, int AWaitForTimeout) {
      DateTime dtStartTime = DateTime.Now;
      TimeSpan tsDifference;
      do {
        Thread.Sleep(AIdleCheckInterval * 1000);
        if (CheckIfProcessInIdleState(AProcessorIdleLimitInPercent)) return;
        tsDifference = DateTime.Now - dtStartTime;
      }
      while (tsDifference.TotalSeconds <= AWaitForTimeout);
    }
  }
}
