/*
 * Samples a process's user CPU time to judge whether it is idle, and waits until it is idle or a
 * timeout passes; DynamicSleep polls CheckIfProcessInIdleState in a loop.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace nsBELLATIA.nsFramework.ns20.nsProcessControl
{
    public class TProcessInfo
    {
        Process _pInfo;

        public TProcessInfo(Process AIInfoProcess)
        {
            if (AIInfoProcess == null)
            {
                throw new ArgumentNullException("AInfoProcess");
            }

            _pInfo = AIInfoProcess;
        }

        #region Public Methods

        public Boolean CheckIfProcessInIdleState(double AIProcessorIdleLimitInPercent)
        {
            bool lbResult;
            try
            {
                _pInfo.Refresh();
                var ldTime1 = _pInfo.UserProcessorTime.TotalMilliseconds;
                Thread.Sleep(100);

                _pInfo.Refresh();
                var ldTime2 = _pInfo.UserProcessorTime.TotalMilliseconds;

                // Delta over the 100 ms window spread across all cores, e.g. 40 ms used on 4 cores
                // gives 40*100/400 = 10 percent.
                var ldCurrentProcessorTimePercentage = (ldTime2 - ldTime1) * 100 / (100 * Environment.ProcessorCount);

                lbResult = ldCurrentProcessorTimePercentage < AIProcessorIdleLimitInPercent;
            }
            catch
            {
                // Any failure, such as the process having exited, counts as idle, which ends
                // DynamicSleep's wait.
                lbResult = true;
            }

            return lbResult;
        }

        public void DynamicSleep(int AIdleCheckInterval, double AIProcessorIdleLimitInPercent, int AIWaitForTimeout)
        {
            if (AIdleCheckInterval < 0)
            {
                throw new ArgumentOutOfRangeException("AIdleCheckInterval");
            }

            DateTime ldtWaitTimeBegin = DateTime.Now;

            do
            {
                // Interval is in seconds; the first idle check comes only after one full interval.
                Thread.Sleep(AIdleCheckInterval * 1000);

                if (CheckIfProcessInIdleState(AIProcessorIdleLimitInPercent) == true)
                {
                    break;
                }

                var loTimeSpan = DateTime.Now - ldtWaitTimeBegin;

                // Timeout is in seconds and checked only after a non-idle sample, so the wait can
                // overrun it by up to one interval plus 100 ms.
                if (loTimeSpan.TotalSeconds > AIWaitForTimeout)
                {
                    break;
                }
            }
            while (true);
        }
        #endregion
    }
}
