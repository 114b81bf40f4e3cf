using System;
using System.Security.Principal;

namespace nsBELLATIA.nsFramework.ns20.nsSecurity
{
    /// <summary>
    /// This class represents an impersonation context to be used after check of user credentials.
    /// It provides a management for switching back and forth between the user's and to the original
    /// process context. 
    /// </summary>
    public class TImpersonationContext
    {
        #region Fields
        Object _oLock;

        WindowsIdentity _wiUserIdentity;
        WindowsImpersonationContext _wiContext;
        bool _bDoImpersionation;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the class. Initially setting the user identity to be used by the subsequent calls.
        /// </summary>
        /// <param name="AIUserIdentity">The user identity to be affected using Open</param>
        /// <param name="AIDoImpersionation">If the method Open and Close wont do any thing, set parameter to false.</param>
        internal TImpersonationContext(WindowsIdentity AIUserIdentity, bool AIDoImpersionation)
        {
            // An identity is required even when impersonation is disabled.
            if (AIUserIdentity == null)
            {
                throw new ArgumentNullException("AIUserIdentity");
            }

            _oLock = new Object();

            _wiUserIdentity = AIUserIdentity;

            // When false, Open and Close return at once and skip the open and closed checks.
            _bDoImpersionation = AIDoImpersionation;
        }
        #endregion
        #region Methods

        /// <summary>
        /// Opens the impersonation context by creating a new context of the user identity provided
        /// at construct time. The new context has to be closed using Close. Otherwise a call to Open
        /// will throw an exception.
        /// </summary>
        public void Open()
        {
            if (!_bDoImpersionation)
            {
                return;
            }

            // Only one context can be open at a time; calling Open twice without Close throws.
            if (_wiContext != null)
            {
                throw new InvalidOperationException(TImpersonationContextRES.Exception_ContextAlreadyOpen);
            }

            lock (_oLock)
            {
                // Impersonate switches the identity of the current thread. The returned context is
                // kept so Close can undo it.
                _wiContext = _wiUserIdentity.Impersonate();
            }
        }
        #endregion
        #region Properties

        /// <summary>
        /// The identity provided at construct-time.
        /// </summary>
        public WindowsIdentity Identity
        {
            get
            {
                WindowsIdentity lrRet;
                lock (_oLock)
                {
                    lrRet = _wiUserIdentity;
                }
                return lrRet;
            }
        }

        /// <summary>
        /// Closes the impersonation context by undoing the context of the user identity
        /// and switching back to the process context.
        /// </summary>
        public void Close()
        {
            if (!_bDoImpersionation)
            {
                return;
            }

            // Calling Close without a matching Open throws.
            if (_wiContext == null)
            {
                throw new InvalidOperationException(TImpersonationContextRES.Exception_ContextAlreadyClosed);
            }

            lock (_oLock)
            {
                // Undo runs before the field is cleared. If Undo throws, the field stays set, so
                // Close can be retried and Open keeps throwing.
                _wiContext.Undo();
                _wiContext = null;
            }
        }
        #endregion
    }
}
