/*
 * Runs a background work item and, when its execution ends, posts the completion notification onto
 * a WPF Dispatcher so that UI code runs on that dispatcher's thread. The base class calls
 * OnAfterWorkItemExecute, which queues the overridable OnCompleted hook first and then the
 * WorkItemUICompleted event, both through BeginInvoke, so the worker thread never waits for the
 * UI. Exceptions from queuing or from the callbacks are logged and never propagate to the worker.
 */
using System;
using System.Diagnostics;
using System.Windows.Threading;

using nsBELLATIA.nsFramework.ns35.nsLogging;
using nsBELLATIA.nsFramework.ns35.nsThreading;
using nsBELLATIA.nsFramework.ns35;

namespace nsBELLATIA.nsFramework.ns35.nsThreading
{
    //---------------------------------------------------------------------
    public abstract class TWorkItemUI<TypeState, TypeResult, TypeArguments> : TWorkItem<TypeState, TypeResult, TypeArguments>
        where TypeState: struct
    {
        /// <summary>
        /// Dispatcher that owns the thread every completion callback runs on; it is set once in a
        /// constructor and never changed.
        /// </summary>
        private Dispatcher _Dispatcher;

        //-----------------------------------------------------------------
        public TWorkItemUI()
        {
            // Captures the dispatcher of the constructing thread, so this constructor must be
            // called on the UI thread that should receive the callbacks.
            _Dispatcher = Dispatcher.CurrentDispatcher;
        }

        //-----------------------------------------------------------------
        public TWorkItemUI(Dispatcher AIDispatcher)
        {
            if(AIDispatcher == null)
                throw new ArgumentNullException("AIDispatcher");

            _Dispatcher = AIDispatcher;
        }

        // EVENT
        //-----------------------------------------------------------------
        public event EventHandler WorkItemUICompleted;

        // VIRTUAL METHODS
        //-----------------------------------------------------------------
        protected override void OnAfterWorkItemExecute()
        {
            RaiseCompleted();
        }

        //-----------------------------------------------------------------
        protected virtual void OnCompleted(){}

        //-----------------------------------------------------------------
        private void RaiseCompleted()
        {
            // Both calls queue at the default priority, so OnCompleted runs before the event
            // handlers on the dispatcher thread.
            InvokeOnCompletedTemplateMethod();
            InvokeOnCompletedEvent();
        }

        //-----------------------------------------------------------------
        private void InvokeOnCompletedTemplateMethod()
        {
            try
            {
                // BeginInvoke returns at once; OnCompleted runs later, after this method and the
                // worker's call have already returned.
                _Dispatcher.BeginInvoke(delegate
                    {
                        try
                        {
                            OnCompleted();
                        }
                        catch(Exception ex)
                        {
                            TLogger.Write(ex, TraceEventType.Error);
                        }
                    });
            }
            catch(Exception ex)
            {
                TLogger.Write(ex, TraceEventType.Error);
            }
        }

        //-----------------------------------------------------------------
        private void InvokeOnCompletedEvent()
        {
            try
            {
                // Copying the delegate fixes the subscriber list at completion time and keeps a
                // concurrent unsubscribe from nulling it between the check and the call.
                EventHandler tempHandler = WorkItemUICompleted;

                if(tempHandler == null)
                    return;


                _Dispatcher.BeginInvoke(delegate
                    {
                        try
                        {
                            tempHandler(this, EventArgs.Empty);
                        }
                        catch(Exception ex)
                        {
                            TLogger.Write(ex, TraceEventType.Error);
                        }
                    });
            }
            catch(Exception ex)
            {
                TLogger.Write(ex, TraceEventType.Error);
            }
        }
    }
}
