/*
 * Runs delegates as work items through TThreadManager and checks how many run at once, their
 * results and states, cancelling, exceptions and closing. Each AddWorkitem returns a
 * TThreadManagerWorkitem whose WaitForResult, State, Result and Abort are used from the test
 * thread while the delegates run elsewhere. The tests expect at most Environment.ProcessorCount
 * items to run at once, so filling that many slots with blocking items leaves later items queued.
 * After WaitForClose the manager refuses new items, and Close cancels the items still queued.
 */
using System;
using System.Threading;
using nsBELLATIA.nsThreadManager;
using Xunit;

namespace nsBELLATIA.nsTests
{
    public class ThreadManagerTests
    {
        [Fact]
        public void T1_RunsItemsWithinTheLimitAndDeliversResults()
        {
            // The tests treat ProcessorCount as the number of items that may run at once.
            int liLimit = Environment.ProcessorCount;
            int liRunning = 0;
            int liMaxRunning = 0;
            TThreadManager ltmManager = new TThreadManager(1);
            // 2 × limit + 1 items, for example 9 with 4 processors, so the last item has to stay
            // queued until slots free up.
            TThreadManagerWorkitem[] lwiItems = new TThreadManagerWorkitem[liLimit * 2 + 1];
            for (int i = 0; i < lwiItems.Length; i++)
            {
                lwiItems[i] = ltmManager.AddWorkitem(delegate(object AParam)
                {
                    // The increment returns the count including this item. The maximum is updated
                    // under a lock because two items may compare and write it at the same moment.
                    int liNow = Interlocked.Increment(ref liRunning);
                    lock (lwiItems) { liMaxRunning = Math.Max(liMaxRunning, liNow); }
                    Thread.Sleep(200);
                    Interlocked.Decrement(ref liRunning);
                    // Each item returns its parameter times 10, so item 3 must deliver 30.
                    return (int)AParam * 10;
                }, i);
            }
            // the last item is still queued here: waiting for it must wait until it has run
            Assert.True(lwiItems[lwiItems.Length - 1].WaitForResult());
            for (int i = 0; i < lwiItems.Length; i++)
            {
                Assert.True(lwiItems[i].WaitForResult(5000));
                Assert.Equal(i * 10, lwiItems[i].Result);
                Assert.Equal(TThreadManagerWorkitemState.tmwsProcessed, lwiItems[i].State);
            }
            Assert.True(liMaxRunning <= liLimit, "running at once: " + liMaxRunning);
            Assert.True(ltmManager.WaitForClose(5));
            // After WaitForClose the manager accepts no more items and AddWorkitem returns null.
            Assert.Null(ltmManager.AddWorkitem(delegate(object AParam) { return null; }, null));
            ltmManager.Close();

            // WaitForClose also waits for the items that are still queued
            TThreadManager ltmFresh = new TThreadManager(1);
            TThreadManagerWorkitem lwiQueued = ltmFresh.AddWorkitem(delegate(object AParam) { Thread.Sleep(50); return null; }, null);
            Assert.True(ltmFresh.WaitForClose(10));
            Assert.Equal(TThreadManagerWorkitemState.tmwsProcessed, lwiQueued.State);
            ltmFresh.Close();
        }

        [Fact]
        public void T1_CancelExceptionAndArguments()
        {
            TThreadManager ltmManager = new TThreadManager(1);
            ManualResetEvent lmreRelease = new ManualResetEvent(false);
            bool lbCancelledRan = false;
            TThreadManagerWorkitem[] lwiBlockers = new TThreadManagerWorkitem[Environment.ProcessorCount];
            for (int i = 0; i < lwiBlockers.Length; i++)
            {
                // These blockers occupy every running slot until lmreRelease is set, so the next
                // two items stay queued.
                lwiBlockers[i] = ltmManager.AddWorkitem(delegate(object AParam) { lmreRelease.WaitOne(); return null; }, null);
            }
            TThreadManagerWorkitem lwiQueued = ltmManager.AddWorkitem(delegate(object AParam) { lbCancelledRan = true; return null; }, null);
            TThreadManagerWorkitem lwiFailing = ltmManager.AddWorkitem(delegate(object AParam) { throw new InvalidOperationException("kaputt"); }, null);

            // Waiting until the first blocker runs makes sure the queue has been served before
            // lwiQueued's state is checked.
            Assert.True(lwiBlockers[0].WaitForProcessing(5000));
            Assert.Equal(TThreadManagerWorkitemState.tmwsQueued, lwiQueued.State);
            lwiQueued.Abort();
            Assert.Equal(TThreadManagerWorkitemState.tmwsCancel, lwiQueued.State);
            // waiting for a cancelled item ends at once, with or without a timeout
            bool lbWaited = false;
            // The wait runs on a background thread with a 10 s Join, so a wait that never ends
            // fails the test without keeping the process alive.
            Thread lthWaiter = new Thread(delegate() { lbWaited = lwiQueued.WaitForResult(); });
            lthWaiter.IsBackground = true;
            lthWaiter.Start();
            Assert.True(lthWaiter.Join(10000) && lbWaited);
            Assert.True(lwiQueued.WaitForResult(5000));
            // and so does waiting for a running item that was aborted
            lwiBlockers[0].Abort();
            // Aborting a running item also ends WaitForResult, even though its delegate is still
            // blocked on lmreRelease.
            Assert.True(lwiBlockers[0].WaitForResult());
            // Releasing the blockers frees the slots the failing item is waiting for.
            lmreRelease.Set();

            Assert.True(lwiFailing.WaitForResult(5000));
            // An exception thrown by the delegate becomes the item's Result instead of reaching
            // the caller.
            Assert.IsType<InvalidOperationException>(lwiFailing.Result);
            Assert.False(lbCancelledRan);
            Assert.Throws<ArgumentNullException>(() => ltmManager.AddWorkitem(null, null));
            ltmManager.Close();

            // Close cancels the items still queued, their waits end
            TThreadManager ltmClosing = new TThreadManager(1);
            ManualResetEvent lmreHold = new ManualResetEvent(false);
            for (int i = 0; i < Environment.ProcessorCount; i++)
                ltmClosing.AddWorkitem(delegate(object AParam) { lmreHold.WaitOne(); return null; }, null);
            TThreadManagerWorkitem lwiLeft = ltmClosing.AddWorkitem(delegate(object AParam) { return null; }, null);
            // Close is called while the blockers still hold every slot, so lwiLeft is still queued
            // and must end as cancelled.
            ltmClosing.Close();
            lmreHold.Set();
            Assert.True(lwiLeft.WaitForResult(5000));
            Assert.Equal(TThreadManagerWorkitemState.tmwsCancel, lwiLeft.State);
        }
    }
}
