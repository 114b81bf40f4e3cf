/*
 * Runs callbacks on their own threads, at most a fixed number at once, starting work items in
 * queue order. AddWorkitem gives each item an unstarted thread and a manual-reset event, enqueues
 * it and signals the auto-reset management event. A management thread then wakes and starts queued
 * items while the running count is below the limit. Each worker marks its item as processing, sets
 * the item's event, runs the callback and stores its result or exception, then decrements the
 * count and signals the management thread so another item can start. Item state is guarded by
 * locking the item and the queue by locking the queue; WaitForClose drains the manager before
 * Close tears it down.
 */
using System;
using System.Threading;
using System.Collections.Generic;

namespace nsBELLATIA.nsThreadManager
{
    /// <summary>
    /// The return value becomes the item's Result; an exception thrown by the callback is stored
    /// there instead.
    /// </summary>
    public delegate object TThreadManagerWorkitemCallback(object AParam);
 
    /// <summary>
    /// Items go from Queued to Processing to Processed, or from Queued to Cancel when aborted
    /// before starting; aborting a running item also sets Cancel, which the worker's finally block
    /// then overwrites with Processed.
    /// </summary>
    public enum TThreadManagerWorkitemState
    {
        tmwsQueued,
        tmwsCancel,
        tmwsProcessing,
        tmwsProcessed
    }

    //-------------------------------------------------------------------------
    public class TThreadManagerWorkitem
    {
        /// <summary>
        /// Manual reset, so once it is set by the worker starting or by a queued item being
        /// cancelled, it stays signalled for every later wait.
        /// </summary>
        internal EventWaitHandle _ewhWaitForProcessing;
        /// <summary>
        /// Created unstarted by AddWorkitem and started only by the management loop; Abort sets it
        /// to null.
        /// </summary>
        internal Thread _thWorkingThread;
        internal DateTime _dtStart = DateTime.MinValue;
        internal TThreadManagerWorkitemState _wiState;
        internal TThreadManagerWorkitemCallback _wiCallback;
        internal Object _oParam;
        internal Object _oResult;

        //---------------------------------------------------------------------
        public Boolean WaitForResult()
        {
            // The event only marks the start of processing, so the thread is joined afterwards to
            // wait for the callback's end; the field is copied first because Abort may null it,
            // and Join would throw on an unstarted thread.
            _ewhWaitForProcessing.WaitOne();
            Thread thWorkingThread = _thWorkingThread;

            // abgebrochene Workitems haben keinen (gestarteten) Thread mehr
            if (thWorkingThread != null && (thWorkingThread.ThreadState & ThreadState.Unstarted) == 0)
            {
                thWorkingThread.Join();
            }
            return true;
        }
        //---------------------------------------------------------------------
        public Boolean WaitForResult(Int32 ATimeout)
        {
            // A timeout of zero or less waits without limit; otherwise ATimeout is applied to the
            // event and again to the join, so 500 ms can take up to about 1000 ms.
            if (ATimeout > 0)
            {
                Thread thWorkingThread = _thWorkingThread;
                return _ewhWaitForProcessing.WaitOne(ATimeout) && (thWorkingThread == null || (thWorkingThread.ThreadState & ThreadState.Unstarted) != 0 || thWorkingThread.Join(ATimeout));
            }
            else
            {
                return WaitForResult();
            }
        }
        //---------------------------------------------------------------------
        public Boolean WaitForProcessing(Int32 ATimeout)
        {
            // Returns once processing has started or the item was cancelled, not when the callback
            // has finished.
            return _ewhWaitForProcessing.WaitOne(ATimeout, true);
        }

        //---------------------------------------------------------------------
        public void Abort()
        {
            try
            {
                // A still-queued item is only marked cancelled and its waiters released; the
                // management loop checks the state under the same lock before starting the thread,
                // so the item never runs.
                lock (this)
                {
                    if (_wiState == TThreadManagerWorkitemState.tmwsQueued)
                    {
                        _wiState = TThreadManagerWorkitemState.tmwsCancel;
                        _ewhWaitForProcessing.Set();
                        return;
                    }
                }

                // The item is already processing or processed here; an exception such as a null
                // thread after an earlier Abort is swallowed by the empty catch.
                _wiState = TThreadManagerWorkitemState.tmwsCancel;
                _thWorkingThread.Abort();
                _thWorkingThread = null;
            }
            catch 
            {
            }
        }

        //---------------------------------------------------------------------
        public TThreadManagerWorkitemState State
        {
            get { return _wiState; }
        }

        //---------------------------------------------------------------------
        public Object Result
        {
            get { return _oResult; }
        }

        //---------------------------------------------------------------------
        public DateTime Start
        {
            get { return _dtStart; }
        }
    }

    //-------------------------------------------------------------------------
    public class TThreadManager
    {
        private Queue<TThreadManagerWorkitem> _qWorkitems;
        private Int32 _iMaxThreads = 1;
        /// <summary>
        /// Counts started workers plus a slot the management loop reserves while dequeuing; changed
        /// only through Interlocked.
        /// </summary>
        private Int32 _iRunningThreads;
        private Thread _thManagement;
        private EventWaitHandle _ewhManagement;
        private Boolean _bClosed;
        private Boolean _bWaitForClose;

        //---------------------------------------------------------------------
        private TThreadManagerWorkitem GetNextWorkitem()
        {
            // Returns null when the queue is empty; Close relies on this to end its loop.
            lock (_qWorkitems)
            {
                if (_qWorkitems.Count > 0)
                {
                   return _qWorkitems.Dequeue();
                }
                else
                {
                    return null;
                }
            }
        }

        //---------------------------------------------------------------------
        private void ExecuteThreadWorkitem(Object AParam)
        {
            TThreadManagerWorkitem oWorkitem = AParam as TThreadManagerWorkitem;

            if (oWorkitem == null)
            {
                return;
            }

            // Returning for a cancelled item still runs the finally block, so the count drops and
            // the state ends as Processed.
            try
            {
                try
                {
                    lock (oWorkitem)
                    {
                        if (oWorkitem._wiState == TThreadManagerWorkitemState.tmwsCancel)
                        {
                            return;
                        }
                        else
                        {
                            oWorkitem._wiState = TThreadManagerWorkitemState.tmwsProcessing;
                        }
                    }

                    // Set before the callback runs, so WaitForProcessing returns at the start
                    // while WaitForResult joins the thread as well.
                    oWorkitem._ewhWaitForProcessing.Set();
                    oWorkitem._oResult = oWorkitem._wiCallback(oWorkitem._oParam);
                }
                catch (Exception ex)
                {
                    // Every exception, including the abort raised by Abort, becomes the Result, so
                    // callers tell failure apart by Result's type.
                    oWorkitem._oResult = ex;
                }
            }
            finally
            {
                oWorkitem._wiState = TThreadManagerWorkitemState.tmwsProcessed;
                Interlocked.Decrement(ref _iRunningThreads);

                try 
                {
                    // Wakes the management loop to fill the freed slot; guarded because Close may
                    // already have closed and nulled the event.
                    _ewhManagement.Set();
                }
                catch
                { 
                }
            }
        }
        //---------------------------------------------------------------------
        private void ExecuteThreadManagment()
        {
            // Close aborts this thread, which ends the endless loop through the empty catch.
            try
            {
                while (true)
                {
                    // Auto-reset collapses several Sets into one wake, so the inner loop fills
                    // every free slot: with a limit of 4, 2 running and 5 queued, it starts 2 and
                    // stops at 4.
                    _ewhManagement.WaitOne();

                    while (_iRunningThreads < _iMaxThreads)
                    {
                        // vor dem Entnehmen zählen, damit WaitForClose kein Workitem zwischen Queue und Thread übersieht
                        Interlocked.Increment(ref _iRunningThreads);
                        TThreadManagerWorkitem oWorkitem = GetNextWorkitem();

                        if (oWorkitem == null)
                        {
                            Interlocked.Decrement(ref _iRunningThreads);
                            break;
                        }

                        lock (oWorkitem)
                        {
                            if (oWorkitem.State == TThreadManagerWorkitemState.tmwsCancel)
                            {
                                Interlocked.Decrement(ref _iRunningThreads);
                                // The cancelled item is dropped, its reserved slot released, and
                                // the loop moves on to the next item.
                                continue;
                            }
                            else
                            {
                                // Started inside the item lock so Abort cannot cancel the item
                                // between the state check and the start.
                                oWorkitem._thWorkingThread.Start(oWorkitem);
                            }
                        }
                    }
                }
            }
            catch
            { 
            }
        }

        //---------------------------------------------------------------------
        public TThreadManager(Int32 AMaxWorkingThreads)
        {
            // The limit is raised to at least the processor count: 2 on an 8-core machine becomes
            // 8, while 16 stays 16.
            if (AMaxWorkingThreads < System.Environment.ProcessorCount)
            {
                AMaxWorkingThreads = System.Environment.ProcessorCount;
            }

            _qWorkitems = new Queue<TThreadManagerWorkitem>();
            _iMaxThreads = AMaxWorkingThreads;
            _ewhManagement = new EventWaitHandle(false, EventResetMode.AutoReset);

            _thManagement = new Thread(new ThreadStart(ExecuteThreadManagment));
            _thManagement.Start();
        }

        //---------------------------------------------------------------------
        public TThreadManagerWorkitem AddWorkitem(TThreadManagerWorkitemCallback ACallback, Object AParam)
        {
            if (ACallback == null)
            {
                throw new ArgumentNullException("ACallback", "ACallback darf nicht null sein");
            }
        
            // After Close or once WaitForClose has been called, null is returned instead of
            // throwing, so callers must check the result.
            if (_bClosed == true)
            {
                return null;
            }

            if (_bWaitForClose == true)
            {
                return null; 
            }


            TThreadManagerWorkitem oWorkitem = new TThreadManagerWorkitem();

            oWorkitem._oParam = AParam;
            oWorkitem._wiCallback = ACallback;
            oWorkitem._thWorkingThread = new Thread(new ParameterizedThreadStart(ExecuteThreadWorkitem));
            oWorkitem._ewhWaitForProcessing = new EventWaitHandle(false, EventResetMode.ManualReset);

            oWorkitem._wiState = TThreadManagerWorkitemState.tmwsQueued;
            oWorkitem._dtStart = DateTime.Now;

            lock (_qWorkitems)
            {
                _qWorkitems.Enqueue(oWorkitem);
            }

            // Signalled after enqueuing so the woken management loop finds the item.
            _ewhManagement.Set();
            return oWorkitem;
        }

        //---------------------------------------------------------------------
        public Boolean WaitForClose(Int32 ATimeout)
        {
            // Blocks new items for good, since the flag is never reset, then polls every 100 ms;
            // ATimeout is in seconds here, so 5 returns false after about 5.1 s of pending work.
            _bWaitForClose = true;
            DateTime oStart = DateTime.Now;

            while (_qWorkitems.Count > 0 || _iRunningThreads > 0)
            {
                Thread.Sleep(100);

                if ((DateTime.Now - oStart).TotalSeconds > ATimeout)
                {
                    return false;
                }
            }

            return true;
        }

        //---------------------------------------------------------------------
        public void Close()
        {
            // A second call does nothing.
            if (_bClosed)
            {
                return;
            }

            _bClosed = true;

            try
            {
                // The management thread is stopped first so nothing new starts; each still-queued
                // item is then cancelled and its unstarted thread aborted and joined, while items
                // already handed to a worker are no longer in the queue and are not touched.
                _thManagement.Abort();
                TThreadManagerWorkitem oWorkitem = GetNextWorkitem();

                while (oWorkitem != null)
                {
                    try 
                    {
                        oWorkitem.Abort();
                        oWorkitem._thWorkingThread.Abort();
                        oWorkitem._thWorkingThread.Join();
                    }
                    catch 
                    { 
                    }

                    oWorkitem = GetNextWorkitem();
                }
            }
            finally
            {
                // After this, AddWorkitem returns null because of the closed flag, and a worker
                // finishing later hits the guarded Set in ExecuteThreadWorkitem.
                _ewhManagement.Close();
                _ewhManagement = null;
                _qWorkitems = null;
                _thManagement = null;
            }
        }
    }
}
