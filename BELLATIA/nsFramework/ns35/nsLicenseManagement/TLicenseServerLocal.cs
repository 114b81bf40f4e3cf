/*
 * Serves licenses from a container store that is created and loaded on Open, and tracks which
 * clients hold leases so that a license is offered only while its lease count is below its user
 * count. Each query and lease operation first requires the server to be open. Then, under one
 * lock, it drops expired leases and checks whether the store has changed. If it has, the container
 * is reloaded, all lease pools are emptied, and the operation returns early with a reload-specific
 * result. Leases are grouped into per-client pools addressed by a client key string, and the
 * keyless overloads supply a new random GUID string as that key on every call.
 */
using System.Collections.Generic;
using System.Linq;
using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;
using nsBELLATIA.nsFramework.ns35.nsString;
using System;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
    /// <summary>
    ///     Class which represents the license server.
    /// </summary>
    public class TLicenseServerLocal : IClientKeyedLicenseServer
    {
        /// <summary>
        /// Guards the store, container and lease pools inside the public operations; the open and
        /// closed asserts read the store without taking it.
        /// </summary>
        private readonly object _oLock_This;
        private TLicenseContainerStoreType _lcsType;
        private string _sLicenseConnection;
        /// <summary>
        /// Non-null exactly while the server is open; AssertOpened, AssertClosed and IsOpen all
        /// decide openness from this field alone.
        /// </summary>
        private ILicenseContainerStore _lcStore;
        /// <summary>
        /// Licenses loaded at Open and replaced whenever the store reports a change; Close leaves
        /// it assigned.
        /// </summary>
        private TLicenseContainer _lcContainer;
        /// <summary>
        /// Created once in the constructor with the lease expiration and never replaced, so Open
        /// and Close keep existing pools; only a detected store change clears it.
        /// </summary>
        private TLeasePoolCollection _leasePoolCollection;

        private void AssertClosed()
        {
            if (_lcStore != null)
            {
                throw new InvalidOperationException(TLicenseServerLocalRES.Exception_NotClosed);
            }
        }

        private void AssertOpened()
        {
            if (_lcStore == null)
            {
                throw new InvalidOperationException(TLicenseServerLocalRES.Exception_NotOpened);
            }
        }

        /// <summary>
        /// Returns true after reloading the container and clearing every pool, which voids all
        /// outstanding leases at once; callers then stop, since any lease or count they were about
        /// to use belongs to the discarded container. It runs only under the lock.
        /// </summary>
        private bool LicenseContainerChangedAndWasReloaded()
        {
            if (!_lcStore.HasChanged())
            {
                return false;
            }

            _lcContainer = _lcStore.GetLicenseContainer();
            _leasePoolCollection.Clear();
            return true;
        }

        /// <summary>
        ///     Raises the "Opening" event safely.
        /// </summary>
        /// <param name="cancelArgs">Event arg.</param>
        private void RaiseOpening(TLicenseServerOpeningEventArgs cancelArgs)
        {
            // Copying the delegate means a handler detaching on another thread cannot null it
            // between the check and the call.
            var localOpening = Opening;
            if (localOpening == null)
            {
                return;
            }

            try
            {
                localOpening(this, cancelArgs);
            }
            catch (Exception e)
            {
                // The exception policy decides: when it returns true the handler's exception
                // propagates out of Open, otherwise it is swallowed and opening continues.
                if (TExceptionPolicy.HandleException(e, TLicenseServerLocalRES.Exception_PolicyName))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Called at the start of each locked operation so that counts and pool lookups work only
        /// on leases that have not expired.
        /// </summary>
        private void FreeExpiredLeases()
        {
            _leasePoolCollection.CollectExpiredLeases();
        }

        private IEnumerable<TLicense> GetProductApplicationSpecificLicenses(IEnumerable<TLicense> AIAllLicenses,
            TProduct AIProduct, string AIAppName)
        {
            if (AIProduct == null)
            {
                throw new ArgumentNullException(nameof(AIProduct));
            }

            // product and application name, version have to be seen case insensitive
            var sAppName = AIAppName.NullAsEmpty().ToLower();
            var sProductID = AIProduct.ID.NullAsEmpty().ToLower();
            var sProductVersion = AIProduct.Version.NullAsEmpty().ToLower();

            // The query is deferred, so the filter runs when the caller enumerates the result,
            // after the lock in GetAvailableLicenses has been released, against whatever sequence
            // that call returned. Both sides are lowered, so product ID "ABC" with version "1.0"
            // matches a license for "abc" and "1.0".
            var result = from license in AIAllLicenses
                let sLicenseAppName = license.ApplicationName.ToLower()
                let sLicenseProductID = license.Product.ID.ToLower()
                let sLicenseProductVersion = license.Product.Version.ToLower()
                where sLicenseAppName == sAppName &&
                      sLicenseProductID == sProductID &&
                      sLicenseProductVersion == sProductVersion
                select license;

            return result;
        }

        /// <summary>
        /// Hands out the live pool collection within the assembly; access through it does not take
        /// _oLock_This.
        /// </summary>
        internal TLeasePoolCollection LeasePoolCollection => _leasePoolCollection;

        #region Constructor

        /// <summary>
        ///     Creates a <see cref="TLicenseServerLocal" />.
        /// </summary>
        public TLicenseServerLocal(TLicenseContainerStoreType AIType, string AILicenseConnection,
            TimeSpan AILeaseExpiration)
        {
            // Only the connection string is checked here; the store type is not used until Open
            // passes it to the factory.
            if (string.IsNullOrEmpty(AILicenseConnection))
            {
                throw new ArgumentNullException(nameof(AILicenseConnection));
            }

            _lcsType = AIType;
            _sLicenseConnection = AILicenseConnection;

            _leasePoolCollection = new TLeasePoolCollection(AILeaseExpiration);

            _oLock_This = new object();
        }

        #endregion

        #region ILicenseServer Members

        /// <summary>
        ///     Occures when the license server is opening.
        /// </summary>
        public event TLicenseServerOpeningEventHandler Opening;

        /// <summary>
        /// Does the same ass 
        /// <see cref="GetAvailableLicenses(string)"/>
        /// .
        /// </summary>
        /// <returns>See 
        /// <see cref="GetAvailableLicenses(string)"/>
        /// .</returns>
        public IEnumerable<TLicense> GetAvailableLicenses()
        {
            // A fresh GUID string is used as the client key, so no two calls share a key and the
            // caller never learns which key was used.
            return GetAvailableLicenses(Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Do the same as
        /// <see cref="GetAvailableLicensesForProductApplication(TProduct, string, string)"/>
        /// </summary>
        /// <param name="AIProduct">See 
        /// <see cref="GetAvailableLicensesForProductApplication(TProduct, string, string)"/>
        /// .</param>
        /// <param name="AIApplicationName">See 
        /// <see cref="GetAvailableLicensesForProductApplication(TProduct, string, string)"/>
        /// </param>
        /// <returns>See 
        /// <see cref="GetAvailableLicensesForProductApplication(TProduct, string, string)"/>
        /// .</returns>
        public IEnumerable<TLicense> GetAvailableLicensesForProductApplication(TProduct AIProduct, string AIApplicationName)
        {
            return GetAvailableLicensesForProductApplication(AIProduct, AIApplicationName, Guid.NewGuid().ToString());
        }

        /// <summary>
        ///     See <see cref="LockLicense(nsBELLATIA.nsFramework.ns35.nsLicenseManagement.TLicense,string)" />.
        /// </summary>
        /// <returns></returns>
        public TLicenseLease LockLicense(TLicense AILicense)
        {
            // Each lease obtained here sits in a pool under a one-off GUID key; UnlockLicense and
            // RefreshLease locate that pool again through the lease's ClientKey.
            return LockLicense(AILicense, Guid.NewGuid().ToString());
        }

        /// <summary>
        ///     Unlocks a previously locked license See
        ///     <see cref="LockLicense(nsBELLATIA.nsFramework.ns35.nsLicenseManagement.TLicense)" />.
        /// </summary>
        /// <param name="AILease">Lease to be unlocked.</param>
        public void UnlockLicense(TLicenseLease AILease)
        {
            AssertOpened();

            lock (_oLock_This)
            {
                FreeExpiredLeases();

                // After a reload the pools are already empty, so there is nothing left to remove
                // and the call just returns.
                if (LicenseContainerChangedAndWasReloaded())
                {
                    return;
                }

                var pool = _leasePoolCollection.AcquireClientPool(AILease.ClientKey);
                pool.RemoveLease(AILease);
            }
        }

        /// <summary>
        ///     Refreshes the given lease. If the given license supports a refresh. An refreshed lease will count refreshes and expire
        ///     the original licence maximum amount of refreshes. After every refresh you should use the returned lease instance for
        ///     upadte.
        /// </summary>
        /// <param name="ARLease">Lease instance to refresh.</param>
        /// <exception cref="ArgumentNullException">If 
        /// <paramref name="ARLease"/>
        /// is null.</exception>
        public void RefreshLease(ref TLicenseLease ARLease)
        {
            // Null is rejected before the open check, so a null lease on a closed server reports
            // ArgumentNullException.
            if (ARLease == null)
            {
                throw new ArgumentNullException(nameof(ARLease));
            }

            AssertOpened();

            lock (_oLock_This)
            {
                FreeExpiredLeases();

                // A null lease on return tells the caller the refresh failed: here because a
                // reload discarded the lease, below because its pool no longer holds it or its
                // license is gone from the container.
                if (LicenseContainerChangedAndWasReloaded())
                {
                    ARLease = null;
                    return;
                }

                var pool = _leasePoolCollection.AcquireClientPool(ARLease.ClientKey);

                if (!pool.ContainsLease(ARLease))
                {
                    ARLease = null;
                    return;
                }

                // The license is looked up again by ID so that the pool and the lease are
                // refreshed with the container's current instance rather than the one captured
                // when the lease was made.
                var requestedLicenseID = ARLease.License.ID;

                var licenses = _lcContainer.GetLicensesAvailable();
                var requestedLicense =
                    licenses.Where(l => l.ID == requestedLicenseID).FirstOrDefault();

                if (requestedLicense == null)
                {
                    ARLease = null;
                    return;
                }
                // The pool entry is updated first, then the caller's instance, which the ref
                // parameter hands back for further calls.
                pool.RefreshLease(ARLease.ID, requestedLicense);
                ARLease.Refresh(requestedLicense);
            }
        }

        /// <summary>
        ///     Opens the license manager.
        /// </summary>
        public void Open()
        {
            // The Opening event runs before the lock is taken and before any store exists; a
            // handler that sets Cancel stops Open with an OperationCanceledException carrying its
            // Reason and leaves the server closed.
            AssertClosed();

            var args = new TLicenseServerOpeningEventArgs(false);
            RaiseOpening(args);
            if (args.Cancel)
            {
                throw new OperationCanceledException(args.Reason);
            }

            lock (_oLock_This)
            {
                // The factory picks the store implementation from the type given to the
                // constructor, Init receives the connection string, and the first container load
                // follows.
                _lcStore = TLicenseContainerStoreFactory.Create(_lcsType);
                _lcStore.Init(_sLicenseConnection);

                _lcContainer = _lcStore.GetLicenseContainer();
            }
        }

        /// <summary>
        ///     Closes the license manager.
        /// </summary>
        public void Close()
        {
            lock (_oLock_This)
            {
                // Closing a server that is already closed does nothing.
                if (_lcStore == null)
                {
                    return;
                }

                // The finally clears the store even when DeInit throws, so the server reports
                // closed and can be opened again while the exception still propagates.
                try
                {
                    _lcStore.DeInit();
                }
                finally
                {
                    _lcStore = null;
                }
            }
        }

        /// <summary>
        ///     Indicates if the license manager was opened.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                bool isOpen;
                // Read under the lock so the result matches the state seen by operations running
                // on other threads.
                lock (_oLock_This)
                {
                    isOpen = _lcStore != null;
                }

                return isOpen;
            }
        }

        /// <summary>
        ///     Gets a list of available licenses depending on the used licenses.
        /// </summary>
        /// <returns>List of licenses.</returns>
        public IEnumerable<TLicense> GetAvailableLicenses(string AIClientKey)
        {
            // This rejects an empty key too, while the product overload only rejects null and
            // relies on this check for empty keys.
            if (string.IsNullOrEmpty(AIClientKey))
            {
                throw new ArgumentNullException(nameof(AIClientKey));
            }

            AssertOpened();

            IEnumerable<TLicense> availableLicenses;

            lock (_oLock_This)
            {
                FreeExpiredLeases();

                // After a reload the pools are empty, so the container's list is returned as is,
                // without the per-license count check below.
                if (LicenseContainerChangedAndWasReloaded())
                {
                    availableLicenses =
                        _lcContainer.GetLicensesAvailable();
                }
                else
                {
                    var licenses = new List<TLicense>();

                    foreach (var license in _lcContainer.GetLicensesAvailable())
                    {
                        // For example, a license with UserCount 3 and two counted leases is
                        // offered; with three counted leases it is not. A UserCount of zero is
                        // never offered here.
                        var lockLicenseCounter = _leasePoolCollection.CountLeasesForLicense(license, AIClientKey);
                        var licenseUandlockLicenseCounterIndicateToUse =
                            lockLicenseCounter < license.UserCount;

                        if (licenseUandlockLicenseCounterIndicateToUse)
                        {
                            licenses.Add(license);
                        }
                    }

                    availableLicenses = licenses;
                }
            }

            return availableLicenses;
        }

        /// <summary>
        ///     Gets a list of available licenses depending on the used licenses.
        /// </summary>
        /// <returns>List of licenses.</returns>
        public IEnumerable<TLicense> GetAvailableLicensesForProductApplication(TProduct AIProduct,
            string AIApplicationName, string AIClientKey)
        {
            if (AIClientKey == null)
            {
                throw new ArgumentNullException(nameof(AIClientKey));
            }

            if (AIProduct == null)
            {
                throw new ArgumentNullException(nameof(AIProduct));
            }

            // Licenses are filtered by lease count first, then by product and application name.
            var allLicenses = GetAvailableLicenses(AIClientKey);

            var productSpecificLicenses =
                GetProductApplicationSpecificLicenses(allLicenses, AIProduct, AIApplicationName);

            return productSpecificLicenses;
        }

        /// <summary>
        ///     Locks the next available license for the given client key depending on the used licenses.
        /// </summary>
        /// <param name="AIClientKey">Client key to identify client who wants to lock a license.</param>
        /// <returns>Locked license.</returns>
        public TLicenseLease LockLicense(TLicense AILicenseToLock, string AIClientKey)
        {
            if (AILicenseToLock == null)
            {
                throw new ArgumentNullException(nameof(AILicenseToLock));
            }

            if (string.IsNullOrEmpty(AIClientKey))
            {
                throw new ArgumentNullException(nameof(AIClientKey));
            }

            AssertOpened();

            TLicenseLease leaseToReturn;

            lock (_oLock_This)
            {
                FreeExpiredLeases();

                // A reload yields null instead of a lease, even when the license still exists in
                // the new container.
                if (LicenseContainerChangedAndWasReloaded())
                {
                    leaseToReturn = null;
                }
                else
                {
                    var pool = _leasePoolCollection.AcquireClientPool(AIClientKey);

                    // Whether a lease is granted is decided by the client's pool, and its result
                    // is returned unchanged.
                    leaseToReturn = pool.TryObtainLease(AILicenseToLock);
                }
            }

            return leaseToReturn;
        }

        #endregion
    }
}
