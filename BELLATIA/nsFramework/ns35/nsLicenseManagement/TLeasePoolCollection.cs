/*
 * Keeps one lease pool per client key, all sharing a single expiration span, and guards every
 * access to the pool dictionary with one lock. Pools are created on first request and never
 * removed by this class; counting, clearing and expiry collection walk all pools while holding
 * that lock, so none of them overlaps a pool creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
////////////////////////////////////////////////////////////////////////////////
namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
    internal class TLeasePoolCollection
    {
        private Dictionary<string, TLeasePool> _leasePools;
        private object _thisLock;
        private TimeSpan _leaseExpiration = TimeSpan.Zero;

        internal TLeasePoolCollection(TimeSpan AILeaseExpiration)
        {
            // Zero or negative spans are rejected, so every pool is handed a positive expiration.
            if (AILeaseExpiration <= TimeSpan.Zero)
                throw new ArgumentOutOfRangeException("AILeaseExpiration");
            this._leaseExpiration = AILeaseExpiration;
            this._leasePools = new Dictionary<string, TLeasePool>();
            this._thisLock = new object();
        }
        internal TLeasePool AcquireClientPool(string AIClientKey)
        {
            TLeasePool lResult;
            lock (_thisLock)
            {
                if (string.IsNullOrEmpty(AIClientKey))
                    throw new ArgumentNullException("AIClientKey");
                // Repeated calls with the same key return the same pool instance; keys use the
                // default case-sensitive string comparison, so "A" and "a" get separate pools.
                if (!_leasePools.ContainsKey(AIClientKey)) {
                    _leasePools[AIClientKey] = new TLeasePool(this, AIClientKey, this._leaseExpiration);
                }//if
                lResult = _leasePools[AIClientKey];
            }//lock
            return lResult;
        }
        internal void Clear()
        {
            lock (_thisLock)
            {
                foreach (TLeasePool pool in this._leasePools.Values)
                {
                    pool.Clear();
                }//foreach
            }//lock
        }
        /// <summary>
        /// Counts leases whose license ID equals the given license's ID across every pool except
        /// the one whose ClientKey equals AIExcludingClientKey. Example: pool A holds 2 matching
        /// leases and pool B holds 1; excluding A yields 1, excluding nothing that exists yields 3.
        /// </summary>
        internal int CountLeasesForLicense(TLicense AILicense, string AIExcludingClientKey)
        {
            int lResult;
            lock (_thisLock)
            {
                lResult = 0;
                var lLeasePools = from pool in this._leasePools.Values 
                                 where pool.ClientKey != AIExcludingClientKey 
                                 select pool;
                foreach (TLeasePool pool in lLeasePools) {
                    lResult = lResult + (from lease in pool.Leases where lease.License.ID == AILicense.ID select lease).Count();
                }//foreach
            }//lock
            return lResult;
        }
        /// <summary>
        /// Expiry is delegated to each pool in turn, and the whole sweep runs under the collection
        /// lock.
        /// </summary>
        internal void CollectExpiredLeases()
        {
            lock (_thisLock)
            {
                foreach (TLeasePool pool in this._leasePools.Values)
                {
                    pool.RemoveExpiredLeases();
                }//foreach
            }//lock
        }
    }//TLeasePoolCollection
//------------------------------------------------------------------------------
}//nsBELLATIA.nsFramework.ns35.nsLicenseManagement
