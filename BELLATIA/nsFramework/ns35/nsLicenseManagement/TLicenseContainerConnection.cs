/*
 * Holds a store type and a connection string and manages a license container store's lifetime:
 * Open creates the store through the factory and initializes it with the connection string, and
 * Close de-initializes it and drops it. The LicenseStore property and AssertNotDestroyed work only
 * while a store is open, and failures in Open and Close are wrapped in TLicenseException with the
 * original as inner exception.
 */
using System;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
    public abstract class TLicenseContainerConnection
    {
        #region Attributes

        /// <summary>
        /// Type of License Container Store.
        /// </summary>
        private TLicenseContainerStoreType _lcstStoreType;

        /// <summary>
        /// License container store.
        /// </summary>
        private ILicenseContainerStore _lcsLicenseStore;

        /// <summary>
        /// String which represented the connection to the license container,
        /// </summary>
        private string _sLicenseConnection = string.Empty;

        #endregion
        #region Helper Assertion Methods

        private void AssertInitialized()
        {
            // A store that exists but reports itself not initialized counts as closed, just as a
            // null store does.
            if(_lcsLicenseStore == null || !_lcsLicenseStore.IsInitialized())
            {
                throw new TLicenseException(14u, 29u, 1u);
            }
        }
        private void AssertNotInitialized()
        {
            // No store means it was never opened or has already been closed, so opening is
            // allowed.
            if (_lcsLicenseStore == null)
                return;

            if (_lcsLicenseStore.IsInitialized())
            {
                throw new TLicenseException(14u, 29u, 2u);
            }
        }

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="AIStoreType">Container store type.</param>
        /// <param name="AILicenseConnection">Container connection string.</param>
        protected TLicenseContainerConnection(TLicenseContainerStoreType AIStoreType, string AILicenseConnection)
        {
            // The connection string is checked once here, so Open can pass it to Init without
            // checking it again.
            if (string.IsNullOrEmpty(AILicenseConnection))
            {
                throw new TLicenseException(11u, 17u, 2u);
            }

            try
            {
                _lcstStoreType = AIStoreType;

                _sLicenseConnection = AILicenseConnection;
            }
            catch (Exception iException)
            {
                throw new TLicenseException(10u, 17u, 1u, iException);
            }
        }

        /// <summary>
        /// Asserts that the license container is not destroyed and returns it.
        /// </summary>
        /// <returns>The license container.</returns>
        protected TLicenseContainer AssertNotDestroyed()
        {
            AssertInitialized();

            TLicenseContainer lcTmpLicenseContainer = _lcsLicenseStore.GetLicenseContainer();

            // An initialized store can still hold a destroyed container, and the exception then
            // carries the container's ReasonForDestroy.
            if (lcTmpLicenseContainer.IsDestroyed)
            {
                throw new TLicenseException(10u, 29u, 3u, lcTmpLicenseContainer.ReasonForDestroy);
            }

            return lcTmpLicenseContainer;
        }

        #region Properties

        internal ILicenseContainerStore LicenseStore
        {
            get
            {
                AssertInitialized();

                return _lcsLicenseStore;
            }
        }

        #endregion

        #region Public Methods.

        public void Open()
        {
            AssertNotInitialized();

            try
            {
                // A new store object is created on every Open, from the store type given to the
                // constructor.
                _lcsLicenseStore = TLicenseContainerStoreFactory.Create(_lcstStoreType);

                _lcsLicenseStore.Init(_sLicenseConnection);
            }
            catch (Exception iException)
            {
                throw new TLicenseException(10u, 17u, 4u, iException);
            }
        }

        public void Close()
        {
            AssertInitialized();

            try
            {
                _lcsLicenseStore.DeInit();

                // Clearing the field after DeInit lets AssertNotInitialized pass again, so the
                // same connection can be reopened with Open.
                _lcsLicenseStore = null;
            }
            catch (Exception iException)
            {
                throw new TLicenseException(10u, 17u, 6u, iException);
            }
        }

        #endregion
    }
}
