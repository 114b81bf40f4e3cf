using System;
using System.Threading;

namespace nsBELLATIA.nsFramework.ns35.nsThreading
{
    #region .Documentation

    /// <summary>
    /// Basistyp fuer alle Work-Items, die in kuerzeren oder laengeren Zeitintervallen immer wieder
    /// "aufwachen" muessen.
    /// </summary>
    #endregion .Documentation
    public abstract class TWorkItemCycle<TypeState, TypeResult, TypeParam> : TWorkItem<TypeState, TypeResult, TypeParam> 
        where TypeState : struct
    {
        #region .Members method


        /// <summary>
        /// Der Zeitpunkt, an dem die Methode OnWorkItemExecuteCycle zum ersten Mal aufgerufen wird.
        /// </summary>
        protected abstract DateTime OnGetFirstCycle();
        /// <summary>
        /// Das Zeitintervall, nach dem die Methode OnWorkItemExecuteCycle erneut aufgerufen wird.
        /// </summary>
        protected abstract TimeSpan OnGetRestartCycle();


        #endregion .Members method

        protected abstract void OnWorkItemExecuteCycle();

        /// <summary>
        /// The loop never returns, so OnAfterWorkItemExecute runs only when a cycle throws or the
        /// thread is aborted.
        /// </summary>
        protected sealed override void OnWorkItemExecute()
        {
            DateTime dtStart = this.OnGetFirstCycle();

            DateTime dtNow = DateTime.Now;
            // A first cycle time that is now or in the past starts the first cycle at once.
            if (dtStart > dtNow)
            {
                TimeSpan tsToWait = dtStart - dtNow;
                Thread.Sleep(tsToWait);
            }

            while (true)
            {
                this.OnWorkItemExecuteCycle();
                // The interval counts from the end of each cycle, so the schedule drifts. With a
                // 10 s interval and a 2 s cycle, the cycles start 12 s apart.
                Thread.Sleep(this.OnGetRestartCycle());
            }
        }

        protected TWorkItemCycle()
        {

        }
    }
}
