/*
 * Background work item that keeps license leases alive. About once a second, under a lock shared
 * with its creator, it refreshes every lease in the shared dictionary that has passed three
 * quarters of its lifetime, storing each renewed lease under its ID. Leases the server drops, or
 * that fail to refresh, are reported through LostLease afterwards. A thread abort is rethrown to
 * end the loop, while other errors are logged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using nsBELLATIA.nsFramework.ns20.nsLogging;
using nsBELLATIA.nsFramework.ns20.nsPooling;
using nsBELLATIA.nsFramework.ns35.nsThreading;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  internal class TLicenseClientHeartbeatWI: TWorkItem<TWorkItemState, object, object>
  {
    private object _oLock_Client;
    private Dictionary<Guid, TLicenseLease> _dLockedLeases;
    private ILicenseServer _licenseServer;
    private ILogger _logger;
    private TOnLostLeaseEventHandler _event_LostLease;

    /// <summary>
    /// Example: a lease acquired at 10:00:00 with a 60-second expiration has a threshold of
    /// 10:00:45, so a check at 10:00:46 returns true; Acquired must use the same local clock.
    /// </summary>
    private bool NeedRefresh(TLicenseLease AILease)
    {
      var _currentTime = DateTime.Now;
      var _leaseEndTime = AILease.Acquired.AddMilliseconds(AILease.Expiration.TotalMilliseconds * 0.75);
      return _currentTime > _leaseEndTime;
    }

    protected override void OnBeforeWorkItemExecute()
    {
    }

    protected override void OnWorkItemExecute()
    {
      while(true)
      {
        try
        {
          List<TLicenseLease> _lostLeases = new List<TLicenseLease>();
          lock(_oLock_Client)
          {
            if(null == _dLockedLeases)
            {
              continue;
            }
            // The values are copied first because the loop writes to the dictionary through its
            // indexer, which would invalidate an enumeration of Values.
            TLicenseLease[] _leases = new TLicenseLease[_dLockedLeases.Count];
            _dLockedLeases.Values.CopyTo(_leases, 0);
            foreach(TLicenseLease _leaseEnumerator in _leases)
            {
              if(NeedRefresh(_leaseEnumerator))
              {
                try
                {
                  TLicenseLease _lease = _leaseEnumerator;
                  _licenseServer.RefreshLease(ref _lease);
                  // A null result counts as a lost lease; this loop leaves its dictionary entry in
                  // place.
                  if(null == _lease)
                  {
                    _lostLeases.Add(_leaseEnumerator);
                  }
                  else
                  {
                    _dLockedLeases[_lease.ID] = _lease;
                  }
                }
                catch(ThreadAbortException)
                {
                  throw;
                }
                catch(Exception ex)
                {
                  _logger.Write(ex, TraceEventType.Error);
                  _lostLeases.Add(_leaseEnumerator);
                }
              }
            }
          }
          // The event is raised after the lock is released, so handlers run without holding the
          // shared lock.
          if(_lostLeases.Count > 0)
          {
            OnLostLease(_lostLeases);
          }
          Thread.Sleep(1000);
        }
        catch(ThreadAbortException)
        {
          throw;
        }
        catch(Exception ex)
        {
          _logger.Write(ex, TraceEventType.Error);
        }
      }
    }

    protected void OnLostLease(List<TLicenseLease> AILostLeases)
    {
      // Copying the delegate first keeps a concurrent removal from nulling it between the check
      // and the call; handler exceptions are logged and swallowed.
      TOnLostLeaseEventHandler _eventHandler = _event_LostLease;
      if(_eventHandler == null)
      {
        return;
      }
      var _eventArgs = new TOnLostLeaseEventArgs(AILostLeases);
      try
      {
        _eventHandler(this, _eventArgs);
      }
      catch(Exception ex)
      {
        _logger.Write(ex, TraceEventType.Error);
      }
    }

    protected override void OnAfterWorkItemExecute()
    {
    }

    protected override void OnConnect(TResourceConnection AIConnection)
    {
    }

    protected override TResourceUser OnCreateUser()
    {
      return null;
    }

    /// <summary>
    /// The lock and the dictionary are used by reference, so the creator must hold this same lock
    /// whenever it touches the dictionary.
    /// </summary>
    public TLicenseClientHeartbeatWI(object AILock, Dictionary<Guid, TLicenseLease> AILockedLeases, ILicenseServer AIServer, ILogger AILogger)
    {
      if(null == AILock)
      {
        throw new ArgumentNullException("AILock");
      }
      if(null == AILockedLeases)
      {
        throw new ArgumentNullException("AILockedLeases");
      }
      if(null == AIServer)
      {
        throw new ArgumentNullException("AIServer");
      }
      if(null == AILogger)
      {
        throw new ArgumentNullException("AILogger");
      }
      _oLock_Client = AILock;
      _dLockedLeases = AILockedLeases;
      _licenseServer = AIServer;
      _logger = AILogger;
    }

    public event TOnLostLeaseEventHandler LostLease
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add
      {
        _event_LostLease += value;
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove
      {
        _event_LostLease -= value;
      }
    }
  }
}
