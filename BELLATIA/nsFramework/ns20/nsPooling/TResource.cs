using System;

namespace nsBELLATIA.nsFramework.ns20.nsPooling
{
    /// <summary>
    /// A management resource like a mdi connection can be pooled in order to save lead times for repeatedly used connections.
    /// The pool is managed by a TResourcePool object. Expensive resource connections will be connected only if they are really used.
    /// Connections that are not acquired will be automatically disconnected when there have not been used for 5 Minutes (default).
    /// This value can be overridden in the INI file to every application for resources declared class specific of the sub class of TResource.
    /// Please look into the sub classes to find out how to work with them (for example the connection parameters have to be given vendor specific for MDI or DB connection).
    /// </summary>
    public abstract class TResource
    {
        private TResourceConnection _rcConnection;
        private TResourceUser _ruAcquired;
        private bool _bIsConnected;
        private object _oLock;

        /// <summary>
        /// Handles the connection of the including instance while using an overridable AConnection object.
        /// The descendent instance has to realize the vendor specific connection while using the information from this parameter.
        /// Exceptions occurring here will lead to a recreation of new instances of the descendent unless this resource class
        /// is to be configured with alternative user defined resources.
        /// NOTE: That this method will only be called internally by the Acquire instance method.
        /// </summary>
        /// <param name="AIConnection">Provides the other component with information about the connection to be established</param>
        protected abstract void OnConnect(TResourceConnection AIConnection);

        /// <summary>
        /// Disconnects the connection while using the vendor specific disconnection code in the descendent class instance.
        /// NOTE: That this method will only be called internally by the Close instance method.
        /// </summary>
        protected abstract void OnDisconnect();

        /// <summary>
        /// A resource component provides means for handling the vendor specific acquisition of interne resources.
        /// The requesting components can use these resources for a limited time and free them afterwards using the Release method.
        /// Creates a new instance of a TResourceUser child from within the resource component.
        /// </summary>
        /// <returns>The user instance to be returned to the client.</returns>
        protected abstract TResourceUser OnCreateUser();

        /// <summary>
        /// Indication if resource component is in use by an external caller. Components in use will not be available for
        /// further use. Normally there aren't resources to be dedicated at their creation.
        /// </summary>
        protected abstract bool IsWorking { get; }


        /// <summary>
        /// Connects lazily, at most once until Disconnect runs. If OnConnect throws, the flag stays
        /// false, so the next Acquire tries again.
        /// </summary>
        private void ConnectCheck()
        {
            if (this._bIsConnected == true)
            {
                return;
            }

            OnConnect(this._rcConnection);

            _bIsConnected = true;
        }

        /// <summary>
        /// OnDisconnect runs even if the resource never connected, so overrides must cope with
        /// that. The finally block clears the flag even when OnDisconnect throws, so a later
        /// Acquire reconnects.
        /// </summary>
        private void Disconnect()
        {
            try
            {
                OnDisconnect();
            }
            finally
            {
                _bIsConnected = false;
            }
        }


        /// <summary>
        /// Callers hold _oLock.
        /// </summary>
        private void ReleaseInternal()
        {
            // Skip release if no resource user is acquired.
            if (_ruAcquired == null)
            {
                return;
            }

            try
            {
                _ruAcquired.Close();
            }
            finally
            {
                // Cleared even if Close throws, so the resource can be acquired again.
                _ruAcquired = null;
            }
        }

        /// <summary>
        /// Only one user at a time; a second Acquire before Release throws.
        /// </summary>
        internal TResourceUser Acquire()
        {
            if (_ruAcquired != null)
            {
                throw new InvalidOperationException(TResourceRES.Exception_ResourceAcquired);
            }

            TResourceUser ldRet;

            lock (_oLock)
            {
                // Check it is connected.
                ConnectCheck();

                // If this returns null, _ruAcquired stays null and the resource stays free. The
                // connection made above stays open.
                _ruAcquired = OnCreateUser();
                if (_ruAcquired == null)
                {
                    throw new InvalidOperationException(TResourceRES.Exception_OnCreateUser_Null);
                }
                ldRet = _ruAcquired;
            }

            // Return the resource user object.
            return ldRet;
        }

        internal void Release()
        {
            lock (_oLock)
            {
                ReleaseInternal();
            }
        }

        /// <summary>
        /// The user is closed before disconnecting, so it still has a live connection while it
        /// closes. The finally block disconnects even if closing the user throws.
        /// </summary>
        internal void Close()
        {
            lock (_oLock)
            {
                try
                {
                    ReleaseInternal();
                }
                finally
                {
                    Disconnect();
                }
            }
        }

        #region properties_internal
        internal TResourceConnection RessourceConnection
        {
            get
            {
                TResourceConnection ldRet;
                lock (_oLock)
                {
                    ldRet = _rcConnection;
                }
                return ldRet;
            }
            set
            {
                lock (_oLock)
                {
                    // A new connection is only passed to OnConnect on the next connect. An already
                    // connected resource keeps its current link.
                    if (value == null)
                    {
                        throw new ArgumentNullException("RessourceConnection");
                    }
                    _rcConnection = value;
                }
            }
        }

        /// <summary>
        /// Gets the currecntly acquired user or null, if none acquired.
        /// </summary>
        internal TResourceUser AcquiredUser
        {
            get
            {
                TResourceUser ldRet;
                lock (_oLock)
                {
                    ldRet = _ruAcquired;
                }
                return ldRet;
            }
        }

        internal bool IsAvailable
        {
            get
            {
                bool lbRet;
                lock (_oLock)
                {
                    // Available only when the subclass reports no work and no user is held.
                    // IsWorking is evaluated while _oLock is held.
                    lbRet = (IsWorking == false) && (_ruAcquired == null);
                }
                return lbRet;
            }
        }

        #endregion

        #region ctor

        /// <summary>
        /// The connection stays null until RessourceConnection is set. Without it, OnConnect
        /// receives null.
        /// </summary>
        protected TResource()
        {
            _oLock = new Object();
        }

        #endregion
    }
}
