/*
 * Runs one unit of work on a dedicated thread through three hooks: before, execute, and after,
 * with after always running. It records the result, the state and any exception under one lock so
 * other threads can poll them. Start holds the lock until the worker signals that it has begun;
 * the worker's first locked step then waits for Start to mark the item as started, so the hooks
 * always see it running. When the worker ends, it clears the started flag under the same lock;
 * only then can the result and exception be read.
 */
using System.Threading;
using System;

using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;
using nsBELLATIA.nsFramework.ns20.nsPooling;

namespace nsBELLATIA.nsFramework.ns35.nsThreading
{
	public abstract class TWorkItem<TypeState, TypeResult, TypeParam> : TResource
		where TypeState : struct
	{
		private Thread _thread = null;
		private bool _isStarted = false;
		private Exception _threadException = null;
		private String _threadName = String.Empty;
		private TypeResult _result = default(TypeResult);
		private TypeState _state = default(TypeState);
		private TypeParam _param = default(TypeParam);
		private Object _lock = null;
		/// <summary>
		/// The worker sets this handshake signal as its first action, and Start waits on it.
		/// </summary>
		private AutoResetEvent _threadWorkingSignal = null;
		/// <summary>
		/// Set when the worker finishes, after the started flag has been cleared.
		/// </summary>
		private AutoResetEvent _threadAbortedSignal = null;

		protected abstract void OnBeforeWorkItemExecute();
		protected abstract void OnWorkItemExecute();
		protected abstract void OnAfterWorkItemExecute();

		private void ThreadInnerExecute()
		{
			try
			{
				OnBeforeWorkItemExecute();
				OnWorkItemExecute();
			}
			finally
			{
				// Runs even when the before or execute hook throws, so cleanup such as closing
				// windows always happens.
				OnAfterWorkItemExecute();
			}
		}

		private void ThreadInternalExecute()
		{
			try
			{
				_threadWorkingSignal.Set();
				InitWorkItem();
				ThreadInnerExecute();
			}
			catch (ThreadAbortException te)
			{
				// The abort is recorded so IsAborted can report it, then rethrown.
				SetWorkItemException(te);
				throw;
			}
			catch (Exception e)
			{
				SetWorkItemException(e);
				// Other exceptions are recorded and passed to the policy but not rethrown; callers
				// find them through ResultException.
				TExceptionPolicy.HandleException(e, TWorkItemRES.Exception_PolicyName);
			}
		}

		private void SetWorkItemException(Exception AIException)
		{
			lock (_lock)
			{
				_threadException = AIException;
			}
		}

		private void InitWorkItem()
		{
			lock (_lock)
			{
				// Clears the outcome of any earlier run so a restart does not report a stale
				// result or exception.
				_result = default(TypeResult);
				_threadException = null;
			}
		}

		private void DeInitWorkItem()
		{
			lock (_lock)
			{
				_isStarted = false;
				_threadAbortedSignal.Set();
			}
		}

		private void OnThreadExecute()
		{
			try
			{
				ThreadInternalExecute();
			}
			finally
			{
				DeInitWorkItem();
			}
		}

		private void Construct(string AIThreadName)
		{
			if (string.IsNullOrEmpty(AIThreadName))
			{
				throw new ArgumentNullException("AIThreadName");
			}
			_lock = new Object();
			_threadName = AIThreadName;

			_threadWorkingSignal = new AutoResetEvent(false);
			_threadAbortedSignal = new AutoResetEvent(false);
		}

		private bool IsAbortedInternal()
		{
			return (_threadException as ThreadAbortException != null);
		}

		protected TypeParam GetStartParam()
		{
			lock (_lock)
			{
				if (!_isStarted)
				{
					throw new InvalidOperationException(TWorkItemRES.Exception_IsNotRunning);
				}
				return _param;
			}
		}

		protected void SetResult(TypeResult AIResult)
		{
			lock (_lock)
			{
				_result = AIResult;
			}
		}

		protected void SetState(TypeState AIState)
		{
			lock (_lock)
			{
				_state = AIState;
			}
		}

		protected override void OnDisconnect()
		{
			lock (_lock)
			{
				if (!_isStarted)
				{
					return;
				}
			}
			// Abort is called outside the lock because the aborted thread runs DeInitWorkItem,
			// which needs that lock.
			_thread.Abort();
		}

		protected sealed override Boolean IsWorking
		{
			get
			{
				lock (_lock)
				{
					return _isStarted;
				}
			}
		}

		public TWorkItem()
		{
			Construct(GetType().ToString());
		}

		public TWorkItem(String AIThreadName)
		{
			Construct(AIThreadName);
		}

		public void Start(TypeParam AIParam)
		{
			lock (_lock)
			{
				if (_isStarted)
				{
					throw new InvalidOperationException(TWorkItemRES.Exception_AlreadyRunning);
				}
				_param = AIParam;
				_thread = new Thread(new ThreadStart(OnThreadExecute));
				// Names the thread with the configured name plus its managed id, for example
				// "MyItem - 12".
				_thread.Name = _threadName + " - " + _thread.ManagedThreadId.ToString();
				_thread.Start();
				// Waiting while holding the lock means InitWorkItem on the worker blocks until
				// _isStarted is true, and DeInitWorkItem cannot clear the flag before it is set.
				_threadWorkingSignal.WaitOne();
				_isStarted = true;
			}
		}

		public void Start()
		{
			Start(default(TypeParam));
		}

		[System.Obsolete("Use Join(AITimeSpan)")]
		public bool WaitForStopped(TimeSpan AITimeSpan)
		{
			return Join(AITimeSpan);
		}

		public void Abort()
		{
			OnDisconnect();
		}

		/// <summary>
		/// Returns only after the worker thread has ended; the join is done without the lock.
		/// </summary>
		public void AbortAndWaitForTermination()
		{
			Abort();
			if (_thread != null)
			{
				_thread.Join();
			}
		}

		public void Join()
		{
			lock (_lock)
			{
				if (_thread == null)
				{
					throw new InvalidOperationException(TWorkItemRES.Exception_ThreadIsNotStarted);
				}
			}
			// Joins outside the lock, since holding it would block the worker's final
			// DeInitWorkItem and never finish.
			_thread.Join();
		}

		public bool Join(TimeSpan AITimeOut)
		{
			lock (_lock)
			{
				if (_thread == null)
				{
					throw new InvalidOperationException(TWorkItemRES.Exception_ThreadIsNotStarted);
				}
			}
			return _thread.Join(AITimeOut);
		}

		/// <summary>
		/// Abort does not wait, so the thread may still be running when this returns.
		/// </summary>
		public void JoinOrAbort(TimeSpan AITimeOut)
		{
			bool isJoined = Join(AITimeOut);
			if (isJoined)
			{
				return;
			}
			Abort();
		}

		public Boolean IsRunning
		{
			get
			{
				lock (_lock)
				{
					return _isStarted;
				}
			}
		}

		/// <summary>
		/// Reports false while running, and true only when the last recorded exception was a
		/// ThreadAbortException.
		/// </summary>
		public Boolean IsAborted
		{
			get
			{
				lock (_lock)
				{
					if (_isStarted)
					{
						return false;
					}

					return IsAbortedInternal();
				}
			}
		}

		public Exception ResultException
		{
			get
			{
				lock (_lock)
				{
					if (_isStarted)
					{
						throw new InvalidOperationException(TWorkItemRES.Exception_IsRunning);
					}
					return _threadException;
				}
			}
		}

		public TypeResult ResultObject
		{
			get
			{
				lock (_lock)
				{
					if (_isStarted)
					{
						throw new InvalidOperationException(TWorkItemRES.Exception_IsRunning);
					}
					return _result;
				}
			}
		}

		public TypeState CurrentState
		{
			get
			{
				lock (_lock)
				{
					return _state;
				}
			}
		}

		public String ThreadId
		{
			get
			{
				lock (_lock)
				{
					if (!_isStarted)
					{
						throw new InvalidOperationException(TWorkItemRES.Exception_IsNotRunning);
					}
					return _thread.ManagedThreadId.ToString();
				}
			}
		}
	}
}
