using System.Collections.Generic;
using System;
using System.Linq;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  /// <summary>
  /// The <see cref="TLeasePool"/> class represents a pool assigned to a certain client.
  /// </summary>
  /// <remarks>
  /// The pool holds all <see cref="TLicenseLease"/> objects which were acquired from <see cref="TLicenseAgent"/>.
  /// </remarks>
  internal class TLeasePool
  {
    #region Member

    /// <summary>
    /// The owner <see cref="TLeasePoolCollection"/> of current lease.
    /// </summary>
    private TLeasePoolCollection _parentPoolCollection = null;

    /// <summary>
    /// String representing the identifier of the client assigned to this <see cref="TLeasePool"/> object.
    /// </summary>
    private string _clientKey = null;

    /// <summary>
    /// Remembers expiration time after acquisition.
    /// </summary>
    private TimeSpan _leaseExpiration = TimeSpan.Zero;

    /// <summary>
    /// Dictionary containing the issued licenses.
    /// Use license id as dictionary key.
    /// </summary>
    private Dictionary<Guid, TLicenseLease> _assignedLeases = null;

    /// <summary>
    /// A generic object used to synchronize access to a certain member.
    /// </summary>
    private object _thisLock = null;

    #endregion

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="TLeasePool"/> class.
    /// </summary>
    /// <param name="AIParentPoolCollection">
    /// Parent <see cref="TLeasePoolCollection"/> of pool to create.
    /// </param>
    /// <param name="AIClientKey">
    /// Unique identifier of the client.
    /// </param>
    /// <param name="AILeaseExpiration">
    /// Global expiration simulation of all children.
    /// </param>
    internal TLeasePool(TLeasePoolCollection AIParentPoolCollection, string AIClientKey, TimeSpan AILeaseExpiration)
    {
      if (AIParentPoolCollection == null)
      {
        throw new ArgumentNullException("AIParentPoolCollection");
      }

      if (string.IsNullOrEmpty(AIClientKey))
      {
        throw new ArgumentNullException("AIClientKey");
      }

      // A lease expiration must be positive. TLicenseLease rejects zero or negative spans when
      // each lease is created.
      if (AILeaseExpiration <= TimeSpan.Zero)
      {
        throw new ArgumentOutOfRangeException("AILeaseExpiration");
      }

      _parentPoolCollection = AIParentPoolCollection;
      _clientKey = AIClientKey;
      _leaseExpiration = AILeaseExpiration;

      _assignedLeases = new Dictionary<Guid, TLicenseLease>();

      _thisLock = new object();
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Tries to allocate a <see cref="TLicenseLease"/> from the specified license.
    /// </summary>
    /// <param name="AILicenseToLock">
    /// License to lock
    /// </param>
    /// <returns>
    /// null, when number off all granted and instantiated licenses are equal to user count licenses.
    /// A new <see cref="TLicenseLease"/> when there ist at least one free license.
    /// </returns>
    internal TLicenseLease TryObtainLease(TLicense AILicenseToLock)
    {
      // Check preconditions
      if (AILicenseToLock == null)
      {
        throw new ArgumentNullException("AILicenseToLock");
      }

      // The count and the add run under this pool's lock. Two callers on this pool therefore
      // cannot both pass the check for the last free slot.
      lock (_thisLock)
      {
        // Count how often this licence has been leased
        int iLeasedLicenses = _parentPoolCollection.CountLeasesForLicense(AILicenseToLock, _clientKey);

        // Smart locking:
        // Check if there are leases left
        if (iLeasedLicenses >= AILicenseToLock.UserCount)
        {
          // Example: with UserCount 5 and 5 leases counted, no lease is issued. A UserCount of 0
          // or less never yields a lease.
          return null;
        }

        // The lease times out after the configured expiration.
        TLicenseLease ILease = new TLicenseLease(AILicenseToLock, _leaseExpiration, _clientKey);

        // Each lease gets a fresh Guid in its constructor, so this Add does not hit an existing
        // key.
        _assignedLeases.Add(ILease.ID, ILease);

        return ILease;
      }
    }

    /// <summary>
    /// Clears the license lease pool.
    /// </summary>
    internal void Clear()
    {
      // Check for concurrent read access
      lock (_thisLock)
      {
        // This replaces the dictionary instead of clearing it. A Values collection taken earlier
        // from Leases still shows the old entries.
        _assignedLeases = new Dictionary<Guid, TLicenseLease>();
      }
    }

    /// <summary>
    /// Removes an license lease from the lease pool.
    /// </summary>
    /// <param name="AILease">
    /// Lease to remove.
    /// </param>
    internal void RemoveLease(TLicenseLease AILease)
    {
      // Check for concurrent read access
      lock (_thisLock)
      {
        if (AILease == null)
        {
          throw new ArgumentNullException("AILease");
        }

        _assignedLeases.Remove(AILease.ID);
      }
    }

    /// <summary>
    /// Removes all licences that are timed out.
    /// </summary>
    internal void RemoveExpiredLeases()
    {
      // Check for concurrent read access
      lock (_thisLock)
      {
        IEnumerable<TLicenseLease> LeasesToRemove = _assignedLeases.Values.Where(lease => lease.IsTimedOut);
        // ToArray takes a snapshot first. Removing entries while the lazy Where still enumerates
        // Values would throw InvalidOperationException.
        foreach (TLicenseLease ILease in LeasesToRemove.ToArray())
        {
          // RemoveLease takes _thisLock again. Monitor locks are re-entrant on the same thread, so
          // this does not block.
          RemoveLease(ILease);
        }
      }
    }

    /// <summary>
    /// Determines whether the dictionary contains a specific value.
    /// </summary>
    /// <param name="AILeaseToFind">
    /// A <see cref="TLicenseLease"/> with the current id.
    /// </param>
    /// <returns>
    /// Returns <c>true</c> when the dictionary contains a
    /// <see cref="TLicenseLease"/> that matches; <c>false</c> otherwise.
    /// </returns>
    internal bool ContainsLease(TLicenseLease AILeaseToFind)
    {
      // No lock is taken here. A null argument throws NullReferenceException, not
      // ArgumentNullException.
      return _assignedLeases.ContainsKey(AILeaseToFind.ID);
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Refresh the lease info when user edit a license.
    /// </summary>
    /// <param name="AILicense"> Editing License.</param>
    internal void RefreshLease(System.Guid AILeaseID, TLicense AILicense)
    {
      // An ID that is not in this pool is ignored without error.
      if (!this._assignedLeases.ContainsKey(AILeaseID))
      {
        return;
      }

      // Refresh also resets the acquisition time, so the lease's timeout starts over.
      _assignedLeases[AILeaseID].Refresh(AILicense);
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Returns all currently managed leases.
    /// </summary>
    internal IEnumerable<TLicenseLease> Leases
    {
      get
      {
        // This is a live view of the dictionary, not a copy. Enumerating it while another thread
        // adds or removes leases can throw.
        return this._assignedLeases.Values;
      }
    }

    /// <summary>
    /// Returns <see cref="_clientKey"/>.
    /// </summary>
    internal string ClientKey
    {
      get
      {
        return this._clientKey;
      }
    }

    #endregion
  }
}
