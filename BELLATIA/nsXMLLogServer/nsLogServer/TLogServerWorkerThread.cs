/*
 * Runs a single log server job, either a data update or a dump write, on a dedicated thread that
 * the constructor starts immediately. The worker stores its result or any exception in a shared
 * state object. WaitForReady joins the thread and then rethrows that exception or returns the
 * result.
 */
using System;
using System.Threading;
using nsXMLLayer.nsConfig;
using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsXMLLogServer
{
namespace nsLogServer
{
/// <summary>
/// Aufzählung der Typen der erstellbaren LogServer
/// </summary>
internal enum TLogServerType {lstXML, lstText, lstMem};

internal enum TLogServerWorkerThreadJobs {lswjUpdate, lswjDump};
internal class TLogServerWorkerThread
    {
    private TLogServerWorkerThreadState _lswtsState;

    private void WorkerProc()
        {
        try
            {
            switch (_lswtsState.Job)
                {
                case TLogServerWorkerThreadJobs.lswjUpdate:
                    _lswtsState.Result = _lswtsState.LogServer.UpdateLogDatenIntern();
                    break;
                case TLogServerWorkerThreadJobs.lswjDump:
                    // For a dump job, Param must hold a TLogEntry[]; any other type fails this
                    // cast and is captured like any other exception.
                    TLogEntry[] aLogEntry = (TLogEntry[])_lswtsState.Param;
                    _lswtsState.LogServer.WriteDumpFileInternal(aLogEntry);
                    break;
                } // switch 
            } // try
        catch (Exception e)
            {
            // Catching here keeps the exception from ending the worker thread unobserved. It is
            // reported to whoever calls WaitForReady.
            _lswtsState.ExceptionObj = e;
            } // catch (Exception e)
        } // WorkerProc

    public TLogServerWorkerThread(TLogServer ALogServer, TLogServerWorkerThreadJobs AJob, object AParam)
        {
        _lswtsState = new TLogServerWorkerThreadState();

        _lswtsState.LogServer = ALogServer;
        _lswtsState.Job = AJob;
        _lswtsState.ExceptionObj = null;
        _lswtsState.Param = AParam;

        _lswtsState.WorkerThread = new Thread(new ThreadStart(WorkerProc));
        _lswtsState.WorkerThread.Priority = ThreadPriority.Highest;
        _lswtsState.WorkerThread.Start();
        } // TLogServerWorkerThread

    public int WaitForReady()
        {
        _lswtsState.WorkerThread.Join();
        if (_lswtsState.ExceptionObj != null)
            throw _lswtsState.ExceptionObj;
        // Result is assigned only by update jobs.
        return _lswtsState.Result;
        } // _WaitForReady

    public TLogServerWorkerThreadJobs GetJob()
        {
        return _lswtsState.Job;
        } // TLogServerWorkerThreadJobs
    }//TLogServerWorkerThread

}
}
