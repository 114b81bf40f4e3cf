using System.Collections.Generic;
using System;
using System.Diagnostics;
using nsBELLATIA.nsFramework.ns20.nsLogging;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
    /// <summary>
    /// Class which represents an license client.
    /// </summary>
    public class TLicenseClient
    {
        /// <summary>
        /// Passed to the heartbeat work item along with _dLockedLicenses.
        /// </summary>
        private readonly object _oLock_This;
        private ILicenseServer _licenseServer;
        /// <summary>
        /// Non-null exactly while the client is open. AssertOpened and AssertClosed test this
        /// field.
        /// </summary>
        private Dictionary<Guid, TLicenseLease> _dLockedLicenses;
        private ILogger _logger;
        private TLicenseClientHeartbeatWI _wiHeartbeat;
        /// <summary>
        /// True only if Open found the server closed and opened it itself. Close then closes it
        /// again, and a server opened elsewhere stays open.
        /// </summary>
        private bool _bServerOpened;

        /// <summary>
        /// Determines if this instance is unopened.
        /// </summary>
        /// <exception cref="InvalidOperationException">If this instance is unopened.</exception>
        private void AssertOpened()
        {
            if (_dLockedLicenses == null)
            {
                throw new InvalidOperationException(TLicenseClientRES.Exception_NotOpen);
            }
        }

        /// <summary>
        /// Determines if this instance is already opened.
        /// </summary>
        /// <exception cref="InvalidOperationException">If this instance is already opened.</exception>
        private void AssertClosed()
        {
            if (_dLockedLicenses != null)
            {
                throw new InvalidOperationException(TLicenseClientRES.Exception_NotClosed);
            }
        }

        /// <summary>
        /// Unlocks all obtained licenses.
        /// </summary>
        private void UnlockLicenses()
        {
            // Unlock all locked licenses without taking care of exceptions.
            // It does not matter if unlocking a license will produce an exception.
            // Here we were only interessted in unlocking all locked licenses.
            foreach (var lease in _dLockedLicenses.Values)
            {
                try
                {
                    // Each unlock has its own try, so one failure is logged and the remaining
                    // leases are still released.
                    _licenseServer.UnlockLicense(lease);
                }
                catch (Exception e)
                {
                    _logger.Write(e, TraceEventType.Error);
                }

            }
        }

        public event TOnLostLeaseEventHandler LostLease;

        private void OnLostLease(Object AISender, TOnLostLeaseEventArgs AIEventArgs)
        {
            // Taking a local copy means a handler removed after the null check is not invoked on
            // null. Handler exceptions are logged, not passed back to the caller.
            var localLostLease = LostLease;
            if (localLostLease == null)
            {
                return;
            }

            try
            {
                localLostLease(AISender, AIEventArgs);
            }
            catch (Exception e)
            {
                _logger.Write(e, TraceEventType.Error);
            }
        }

        private void StopHeartbeat()
        {
            try
            {
                try
                {
                    // The field is cleared even if Abort throws, and that exception is only
                    // logged.
                    _wiHeartbeat.Abort();
                }
                finally
                {
                    _wiHeartbeat = null;
                }
            }
            catch (Exception e)
            {
                _logger.Write(e, TraceEventType.Error);
            }
        }

        private void _wiHeartbeat_LostLease(object AISender, TOnLostLeaseEventArgs AIEventArgs)
        {
            foreach (TLicenseLease lease in AIEventArgs.LostLeases)
            {
                // Lost leases leave the dictionary before subscribers are told, so they see the
                // remaining set.
                _dLockedLicenses.Remove(lease.ID);
            }

            OnLostLease(AISender, AIEventArgs);
        }

        /// <summary>
        /// Creates a <see cref="TLicenseClient"/>.
        /// </summary>
        /// <param name="AIServer">The license server to use.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="AIServer"/> is null.</exception>
        public TLicenseClient(ILicenseServer AIServer)
        {
            if (AIServer == null)
            {
                throw new ArgumentNullException("AIServer");
            }

            _licenseServer = AIServer;            

            _oLock_This = new object();

            // This default logger is replaced by SetLogger, which works only while the client is
            // closed.
            _logger = new TTraceLogger();        
        }

        /// <summary>
        /// Opens the license client.
        /// </summary>
        public void Open()
        {
            AssertClosed();

            lock (_oLock_This)
            {
                // If this client is opening the server, be kind and close it.
                _bServerOpened = !_licenseServer.IsOpen;
                if (_bServerOpened)
                {
                    _licenseServer.Open();
                }

                _dLockedLicenses = new Dictionary<Guid, TLicenseLease>();

                // The heartbeat receives the live dictionary, lock, server and logger. A logger
                // set later does not reach it.
                _wiHeartbeat = new TLicenseClientHeartbeatWI(_oLock_This, _dLockedLicenses, _licenseServer, _logger);
                _wiHeartbeat.Start();
                _wiHeartbeat.LostLease += new TOnLostLeaseEventHandler(_wiHeartbeat_LostLease);
            }
        }

        /// <summary>
        /// Closes the license client.
        /// </summary>
        public void Close()
        {
            try
            {
                lock (_oLock_This)
                {
                    // Close on a closed client does nothing. Errors during Close are logged, never
                    // thrown.
                    if (_dLockedLicenses == null)
                    {
                        return;
                    }

                    try
                    {
                        // The heartbeat is stopped before leases are released. The finally still
                        // marks the client closed and closes the server if either step fails.
                        StopHeartbeat();
                        UnlockLicenses();
                    }
                    finally
                    {
                        _dLockedLicenses = null;
                        if (_bServerOpened)
                        {
                            _licenseServer.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Write(e, TraceEventType.Error);
            }
        }

        /// <summary>
        /// Gets a list of available licenses as depending on the used licenses.
        /// </summary>
        /// <returns>List of licenses.</returns>
        public IEnumerable<TLicense> GetAvailableLicenses()
        {
            AssertOpened();

            IEnumerable<TLicense> licenses;
            try
            {
                lock (_oLock_This)
                {
                    licenses = _licenseServer.GetAvailableLicenses();
                }
            }
            catch (Exception e)
            {
                throw new TLicenseClientException(TLicenseClientRES.Exception_GetLicensesFailed, e);
            }

            return licenses;
        }

        /// <summary>
        /// Gets a list of available licenses for a product's application as depending on the used licenses.
        /// </summary>
        /// <returns>List of licenses.</returns>
        public IEnumerable<TLicense> GetAvailableLicensesForProductApplication(TProduct AIProduct, string AIApplicationName)
        {
            AssertOpened();

            IEnumerable<TLicense> licenses;
            try
            {
                lock (_oLock_This)
                {
                    licenses = _licenseServer.GetAvailableLicensesForProductApplication(AIProduct, AIApplicationName);
                }
            }
            catch (Exception e)
            {
                throw new TLicenseClientException(TLicenseClientRES.Exception_GetLicensesFailed, e);
            }

            return licenses;
        }

        /// <summary>
        /// Locks the next available license depending on the used licenses.
        /// </summary>
        /// <returns>Locked license.</returns>
        public TLicenseLease LockLicense(TLicense AILicense)
        {
            AssertOpened();

            try
            {
                lock (_oLock_This)
                {
                    TLicenseLease retLease = _licenseServer.LockLicense(AILicense);
                    // A null lease counts as failure. Like any error here, it is rethrown wrapped
                    // as LockLicenseFailed.
                    if (retLease == null)
                    {
                        throw new TLicenseClientException(TLicenseClientRES.Exception_LicenseNotLocked);
                    }

                    // Tracked so the heartbeat and Close cover this lease.
                    _dLockedLicenses.Add(retLease.ID, retLease);

                    return retLease;
                }
            }
            catch (Exception e)
            {
                throw new TLicenseClientException(TLicenseClientRES.Exception_LockLicenseFailed, e);
            }
        }

        /// <summary>
        /// Unlocks a previously locked license.
        /// <see cref="LockLicense(TLicense)"/>.
        /// </summary>
        /// <param name="AILease">License to be unlocked.</param>
        public void UnlockLicense(TLicenseLease AILease)
        {
            AssertOpened();

            if (AILease == null)
            {
                throw new ArgumentNullException("AILease");
            }

            try
            {
                lock (_oLock_This)
                {
                    try
                    {
                        _licenseServer.UnlockLicense(AILease);
                    }
                    finally
                    {
                        // Removed from tracking even if the server call fails, so Close will not
                        // try it again.
                        _dLockedLicenses.Remove(AILease.ID);
                    }
                }
            }
            catch (Exception e)
            {
                throw new TLicenseClientException(TLicenseClientRES.Exception_UnlockLicenseFailed, e);
            }
        }

        /// <summary>
        /// Sets a logger to be used by this instance.
        /// </summary>
        /// <param name="AILogger">Logger to use.</param>
        /// <exception cref="InvalidOperationException">if client is already open</exception>        
        /// <exception cref="ArgumentNullException">if <paramref name="AILogger"/> is null</exception>        
        public void SetLogger(ILogger AILogger)
        {
            // Only allowed while closed, since Open hands the current logger to the heartbeat.
            AssertClosed();

            if (AILogger == null)
            {
                throw new ArgumentNullException("AILogger");
            }

            lock (_oLock_This)
            {
                _logger = AILogger;
            }
        }
    }
}
