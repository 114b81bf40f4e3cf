/*
 * Collects jobs and runs them as one batch. AddJob queues a job or replaces a queued one of the
 * same name. Execute runs every job not marked last in list order, then the ones marked last, and
 * starts a new empty list. The _isExecuting flag ties the two together: Execute refuses to be
 * re-entered, and AddJob ignores jobs while a run is in progress.
 */
using System;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;

using nsBELLATIA.nsFramework.ns35.nsLogging;
using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;



namespace nsBELLATIA.nsFramework.ns35.nsJobTransaction
{
  /// <summary>
  /// Job-Transaktion für die Verwaltung von Jobs.
  /// </summary>
  public class TJobTransaction
  {
    #region private fields

    private List<TJobBase>                              _listJobs;
    private bool                                        _isExecuting;
    /// <summary>
    /// Thread that constructed the transaction, captured once and exposed through ThreadContext.
    /// </summary>
    private System.Threading.Thread                     _threadContext;

    #endregion private fields


    #region const

    /// <summary>
    /// Because of the Conditional attribute, calls to this method are removed from builds without
    /// the DEBUG symbol.
    /// </summary>
    [Conditional("DEBUG")]
    private void LogRefusedJob(TJobBase AIJob)
    {
      TLogger.Write(string.Format(TJobTransactionRES.Logger_RefusedJobText, AIJob.ToString()), TraceEventType.Warning);
    }

    #endregion const


    #region .private.



    #endregion


    #region .internal.

    /// <summary>
    /// Instanziiert die Klasse.
    /// </summary>
    internal TJobTransaction()
    {
      _listJobs = new List<TJobBase>();
      _threadContext = Thread.CurrentThread;
    }



    /// <summary>
    /// Führt alle Jobs zur Erhaltung der Datenkonsistenz aus.
    /// </summary>
    internal void Execute()
    {
      if(_isExecuting)
      {
        throw new InvalidOperationException(TJobTransactionRES.Exception_AlreadyExecuting);
      }

      try
      {
        _isExecuting = true;

        // The query is deferred and reads _listJobs while ExecuteJobsInternal iterates it; AddJob
        // leaves the list untouched while _isExecuting is set, which keeps that enumeration valid.
        IEnumerable<TJobBase> iecol_RegularEntries = from job in _listJobs
                                                     where job.IsLastJob == false
                                                     select job;
        if(iecol_RegularEntries != null)
        {
          ExecuteJobsInternal(iecol_RegularEntries);
        }

        IEnumerable<TJobBase> iecol_LastEntries = from job in _listJobs
                                                  where job.IsLastJob == true
                                                  select job;
        if(iecol_LastEntries != null)
        {
          ExecuteJobsInternal(iecol_LastEntries);
        }

        // The list is replaced only after both phases, so when an exception reaches the outer
        // catch the queued jobs are kept rather than discarded.
        _listJobs = new List<TJobBase>();
      }
      catch(Exception exc)
      {
        TExceptionPolicy.HandleException(exc, TJobTransactionRES.Exception_PolicyName);
      }

      _isExecuting = false;
    }

    private void ExecuteJobsInternal(IEnumerable<TJobBase> AIJobs)
    {
      foreach(TJobBase job in AIJobs)
      {
        // Each job gets its own try, so one job's exception goes to the policy and the remaining
        // jobs still run.
        try
        {
          job.Execute();
        }
        catch(Exception exc)
        {
          TExceptionPolicy.HandleException(exc, TJobTransactionRES.Exception_PolicyName);
        }
      }
    }

    #endregion


    #region .public.

    /// <summary>
    /// Fügt der Job-Transaktion einen Job hinzu.
    /// </summary>
    /// <param name="AIJob">Der hinzuzufügende Job.</param>
    public void AddJob(TJobBase AIJob)
    {
      if (AIJob == null)
      {
        throw new ArgumentNullException("AIJob");
      }

      try
      {
        // Jobs added during Execute, for example by a running job, are dropped.
        if (_isExecuting)
        {
          return;
        }

        // Names are unique in the list: a job with an existing name takes the old job's place, so
        // [A, B, C] plus a new B gives [A, new B, C] and B keeps its run position.
        for (int i = 0; i < _listJobs.Count; i++)
        {
          if (_listJobs[i].Name == AIJob.Name)
          {
            _listJobs.RemoveAt(i);
            _listJobs.Insert(i, AIJob);
            return;
          }
        }

        _listJobs.Add(AIJob);
      }
      catch (Exception exc)
      {
        TExceptionPolicy.HandleException(exc, TJobTransactionRES.Exception_PolicyName);
      }
    }

    /// <summary>
    /// Gibt den verwendeten <see cref="Thread"/> für die Ausführung der Jobs zurück.
    /// </summary>
    public Thread ThreadContext
    {
      get
      {
        return _threadContext;
      }
    }

    #endregion
  }
}
