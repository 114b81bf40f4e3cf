using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;



namespace nsBELLATIA.nsFramework.ns35.nsJobTransaction
{
  #region Public Types

  /// <summary>
  /// This class creates a transaction context for jobs.
  /// It executes them on the thread where they came in.
  /// </summary>
  public class TJobTransactionContext
  {
    #region Member

    /// <summary>
    /// Holds the singleton instance.
    /// </summary>
    static private TJobTransactionContext _transactionContext = null;

    /// <summary>
    /// Holds the thread job transactions.
    /// </summary>
    private Dictionary<Thread, TJobTransaction> _dictThreadTransactions = null;

    #endregion

    #region Public Methods

    /// <summary>
    /// Gets the singleton instance.
    /// </summary>
    /// <returns>Singleton instance.</returns>
    public static TJobTransactionContext GetInstance()
    {
      // Lazy singleton. Racing threads may each construct an instance, but CompareExchange
      // publishes only the first, and the rest are discarded.
      if (_transactionContext == null)
      {
        Interlocked.CompareExchange(ref _transactionContext, new TJobTransactionContext(), null);
      }
      return _transactionContext;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Initializes a new instance of the TJobTransactionContext class.
    /// </summary>
    private TJobTransactionContext()
    {
      // One transaction per thread, keyed by the Thread object. Every access locks this
      // dictionary.
      _dictThreadTransactions = new Dictionary<Thread, TJobTransaction>();
    }

    /// <summary>
    /// Gets the job transaction of the given thread.
    /// If there is no transaction present, a new transaction is created.
    /// </summary>
    /// <param name="AIThread">The thread to get the transaction of.</param>
    /// <returns>The thread job transaction.</returns>
    private TJobTransaction GetJobTransactionInternal(Thread AIThread)
    {
      // Lookup and create happen under one lock, so the same thread's entry cannot be added twice.
      lock (_dictThreadTransactions)
      {
        if (!_dictThreadTransactions.ContainsKey(AIThread))
        {
          _dictThreadTransactions.Add(AIThread, new TJobTransaction());
        }
        return _dictThreadTransactions[AIThread];
      }
    }

    /// <summary>
    /// Tests if the given thread has a job transaction. 
    /// </summary>
    /// <param name="AIThread">The thread to test.</param>
    /// <returns>True if the thread has a job transaction.</returns>
    private bool ExistsThreadJobTransaction(Thread AIThread)
    {
      lock (_dictThreadTransactions)
      {
        return _dictThreadTransactions.ContainsKey(AIThread);
      }
    }

    /// <summary>
    /// Removes the job transaction from the transaction manager.
    /// </summary>
    /// <param name="AITransaction">The transaction to remove.</param>
    private void RemoveJobTransactionInternal(TJobTransaction AITransaction)
    {
      lock (_dictThreadTransactions)
      {
        // A missing entry is not an error, so removing twice does nothing.
        if (!_dictThreadTransactions.ContainsKey(AITransaction.ThreadContext))
        {
          return;
        }

        _dictThreadTransactions.Remove(AITransaction.ThreadContext);
      }
    }

    /// <summary>
    /// Commits all jobs of the given transaction and removes the transaction from the transaction manager.
    /// </summary>
    /// <param name="AITransaction">The transaction to commit.</param>
    private void CommitJobTransactionInternal(TJobTransaction AITransaction)
    {
      // Only a registered transaction can be committed. One that was already committed has been
      // removed and fails here.
      if (!ExistsThreadJobTransaction(AITransaction.ThreadContext))
      {
        throw new InvalidOperationException(TJobTransactionContextRES.Exception_CommitInvalidTransaction);
      }

      // A commit must run on the thread that owns the transaction.
      if (AITransaction.ThreadContext != System.Threading.Thread.CurrentThread)
      {
        throw new InvalidOperationException(TJobTransactionContextRES.Exception_WrongCommitThread);
      }

      // Jobs run before the entry is removed. During execution, ExecuteJob on this thread finds
      // the entry, so it does not commit again, and AddJob drops the job.
      AITransaction.Execute();
      RemoveJobTransactionInternal(AITransaction);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Performs a job in a job transaction. The job is only executed after all jobs were added to the transaction. 
    /// </summary>
    /// <param name="AIJob">The job to execute on the current thread context.</param>
    public void ExecuteJob(TJobBase AIJob)
    {
      
      if (AIJob == null)
      {
        throw new ArgumentNullException("AIJob");
      }

      try
      {
        Thread lCurrentThread = System.Threading.Thread.CurrentThread;
        if (lCurrentThread == null)
        {
          throw new Exception(TJobTransactionContextRES.Exception_CurrentThreadNull);
        }

        // This must be read before GetJobTransactionInternal creates an entry. With no open
        // transaction, this call owns a new one and commits it at once, so a lone job runs
        // immediately. With one already open, the job only queues until CommitJobTransaction.
        bool bCommitTransaction = (!ExistsThreadJobTransaction(lCurrentThread));


        TJobTransaction lTransaction = GetJobTransactionInternal(lCurrentThread);
        if (lTransaction == null)
        {
          throw new Exception(TJobTransactionContextRES.Exception_TransactionIsNull);
        }
        lTransaction.AddJob(AIJob);

        if (!bCommitTransaction)
        {
          return;
        }

        CommitJobTransactionInternal(lTransaction);
      }
      catch (Exception Ex)
      {
        // Failures, including a commit from the wrong thread, go to the exception policy.
        TExceptionPolicy.HandleException(Ex, TJobTransactionContextRES.Exception_PolicyName);
      }
    }

    /// <summary>
    /// Gets the manually created job transaction of the current thread.
    /// These transactions must be commited by an call to CommitJobTransaction.
    /// </summary>
    /// <returns>Current thread job transaction.</returns>
    public TJobTransaction GetCurrentThreadJobTransaction()
    {
      Thread lCurrentThread = System.Threading.Thread.CurrentThread;
      if (lCurrentThread == null)
      {
        throw new Exception(TJobTransactionContextRES.Exception_CurrentThreadNull);
      }

      // Creates the transaction if none exists. Until it is passed to CommitJobTransaction, every
      // ExecuteJob on this thread only queues.
      return GetJobTransactionInternal(lCurrentThread);
    }

    /// <summary>
    /// Commits all jobs of the transaction and removes the transaction from the transaction manager.
    /// </summary>
    /// <param name="AITransaction">The transaction to commit.</param>
    public void CommitJobTransaction(TJobTransaction AITransaction)
    {
      if (AITransaction == null)
      {
        throw new ArgumentNullException("AITransaction");
      }

      try
      {
        CommitJobTransactionInternal(AITransaction);
      }
      catch( Exception e )
      {
        TExceptionPolicy.HandleException(e, TJobTransactionContextRES.Exception_PolicyName);
      }
    }

    #endregion
  }
  #endregion
}
