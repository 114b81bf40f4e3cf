using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using nsBELLATIA.nsFramework.ns35.nsThreading;
using nsBELLATIA.nsFramework.ns20.nsPooling;
using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;

namespace nsBELLATIA.nsFramework.ns35.nsData
{
    /// <summary>
    /// The Class TWorkItemBufferedObjectStorage defines a class to build up a buffered object storage to store objects from a 
    /// producer over a intermediate storage to a underlying consumer storage.
    /// Producer -> Append() -> List in Delegate -> Underlying Storage Adapter TWorkItemBufferedObjectStorageUser&lt;TObjectStorage&gt;
    /// </summary>
    public class TWorkItemBufferedObjectStorage<TypeObjectStorage> : TWorkItem<TWorkItemState, TypeObjectStorage, IObjectStorageAdapter<TypeObjectStorage>>
    {
        /// <summary>
        /// Both this and the check interval are filled in by the adapter in OpenStorage on every
        /// start, not by the caller.
        /// </summary>
        int _iMaxBufferedStorageLstSize;
        TimeSpan _tsCheckStorageIntervall;
        List<TypeObjectStorage> _lObjectStorageList;
        /// <summary>
        /// Reset to default on each start, so GetLast returns default until the first Append of
        /// that run.
        /// </summary>
        TypeObjectStorage _osLast = default(TypeObjectStorage);
        object _oLock;
        bool _bIsExecuting;

        ///<summary>
        ///<see cref="TWorkItemBufferedObjectStorage{TypeObjectStorage}"/>
        ///</summary>
        public TWorkItemBufferedObjectStorage() : base()
        {
            _oLock = new object();
        }

        /// <summary>
        /// See <see cref="TWorkItem.OnBeforeWorkItemExecute()"/>
        /// </summary>
        protected override void OnBeforeWorkItemExecute()
        {
            // A fresh list on each start keeps items of an earlier run from being flushed into a
            // reopened storage.
            _lObjectStorageList = new List<TypeObjectStorage>();
            _osLast = default(TypeObjectStorage);
            IObjectStorageAdapter<TypeObjectStorage> adapter = GetStartParam();
            if (adapter == null)
            {
                throw new ArgumentNullException(TWorkItemBufferedObjectStorageRES.Exception_StorageAdapterIsNull);
            }

            // Open the underlying storage to get special buffer count and check intervall
            adapter.OpenStorage(out _iMaxBufferedStorageLstSize, out _tsCheckStorageIntervall);

            // Set only after OpenStorage has returned, so Append (which spins on Executing) never
            // adds before the storage is open. If OpenStorage throws, the flag stays false.
            _bIsExecuting = true;            
        }

        /// <summary>
        /// See <see cref="TWorkItem.OnWorkItemExecute()"/>
        /// </summary>
        protected override void OnWorkItemExecute()
        {
            IObjectStorageAdapter<TypeObjectStorage> adapter = GetStartParam();

            // Check if storage is ripe for storing in storage
            while (true)
            {
                // Sleep a little time.
                Thread.Sleep(_tsCheckStorageIntervall);

                // Stays null unless the threshold was reached. ProcessStorage runs outside the
                // lock, so producers are not blocked while the adapter writes.
                TypeObjectStorage[] lCopy = null;

                // Check if list has enough elements to be store in boundary
                lock (_oLock)
                {
                    // With a threshold of 0 or below, this is always true, so the adapter gets an
                    // array on every interval, even an empty one.
                    if (_lObjectStorageList.Count >= _iMaxBufferedStorageLstSize)
                    {
                        // Copy content from buffer list and clear it afterwards.
                        lCopy = _lObjectStorageList.ToArray();
                        // The snapshot is already an array copy. Appends made from here on go into
                        // the new list and wait for the next flush.
                        _lObjectStorageList = new List<TypeObjectStorage>();
                    }
                }

                // Was the buffer full enough
                if (lCopy != null)
                {                    
                    // Process copy of buffer
                    adapter.ProcessStorage(lCopy);
                }
            }
        }

        /// <summary>
        /// See <see cref="TWorkItem.OnAfterWorkItemExecute()"/>
        /// </summary>
        protected override void OnAfterWorkItemExecute()
        {
            IObjectStorageAdapter<TypeObjectStorage> adapter = GetStartParam();
            lock (_oLock)
            {
                // Cleared under the same lock as the final flush, so no Append can slip in between
                // the last ProcessStorage and the list being set to null. Later Appends throw
                // AppendNotAllowed.
                _bIsExecuting = false;

                // The lock is held during the final flush and close, so Append, GetLast and
                // Executing block until both finish. CloseStorage is in finally and runs even if
                // the final ProcessStorage throws.
                try
                {
                    // Process the rest of the buffer
                    adapter.ProcessStorage(_lObjectStorageList.ToArray());
                }
                finally
                {
                    // Append never reaches the null list, because _bIsExecuting is already false.
                    _lObjectStorageList = null;

                    // Close storage
                    adapter.CloseStorage();
                }            
            }

            // Collect the garbage manually to make sure we are freeing ressources belonging to other 
            // Components that we do not maintain like Data manager
            GC.Collect();
        }

        /// <summary>
        /// See <see cref="TWorkItem.OnConnect(TResourceConnection)"/>
        /// </summary>
        /// <param name="AIConnection">See <see cref="TWorkItem.OnConnect(TResourceConnection)"/></param>
        protected override void OnConnect(TResourceConnection AIConnection)
        {
        }

        /// <summary>
        /// See <see cref="TWorkItem.OnCreateUser()"/>
        /// </summary>
        /// <returns>See <see cref="TWorkItem.OnCreateUser()"/></returns>
        protected override TResourceUser OnCreateUser()
        {
            return new TWorkItemBufferedObjectStorageUser<TypeObjectStorage>(this);
        }

        /// <summary>
        /// Gets the last object from the buffer
        /// </summary>
        /// <returns>See <see cref="TypeObjectStorage"/></returns>
        /// <exception cref="InvalidOperationException">If <see cref="nsBELLATIA.nsFramework.ns35.nsThreading.TWorkItemResource.IsRunning"/> is false.</exception>
        public TypeObjectStorage GetLast()
        {
            lock (_oLock)
            {
                // Throws whenever the work item is not running, even though a last value may still
                // be held.
                if (!IsRunning)
                {
                    throw new InvalidOperationException(TWorkItemBufferedObjectStorageRES.Exception_NotStarted);
                }

                return _osLast;
            }
        }

        /// <summary>
        /// Appends the given value to list to be stored in mass storage.
        /// Synchronization done with monitor, so a producer could call this method
        /// while a new storage is running async at the same time.
        /// </summary>
        /// <param name="AValue">Value to be append.</param>
        /// <exception cref="InvalidOperationException">If <see cref="nsBELLATIA.nsFramework.ns35.nsThreading.TWorkItemResource.IsRunning"/> is false.</exception>
        /// <exception cref="InvalidOperationException">If <see cref="Executing"/> is false.</exception>
        /// <exception cref="ArgumentNullException">If <paramref name="AValue"/> is null and if value type is class.</exception>
        public void Append(TypeObjectStorage AValue)
        {
            // Waits outside the lock until the storage is open. It stops waiting when the item is
            // not running, so the checks below throw instead of spinning forever.
            SpinWait.SpinUntil(() => Executing || !IsRunning);
            lock (_oLock)
            {
                if (!IsRunning)
                {
                    throw new InvalidOperationException(TWorkItemBufferedObjectStorageRES.Exception_NotStarted);
                }

                if (!_bIsExecuting)
                {
                    throw new InvalidOperationException(TWorkItemBufferedObjectStorageRES.Exception_AppendNotAllowed);
                }

                // Only reference types are checked. Nullable<T> is a struct, so IsClass is false
                // and a null int? is accepted and stored.
                if (typeof(TypeObjectStorage).IsClass)
                {
                    if (AValue == null)
                    {
                        throw new ArgumentNullException(nameof(AValue));
                    }
                }
                   
                _lObjectStorageList.Add(AValue);
                _osLast = AValue;
            }
        }

        /// <summary>
        /// Returns if this storage is executing the work item methods after the storage was opened and becore it will be closed.
        /// If this flag is true, the storage accept new items to process in <see cref="Append"/>
        /// </summary>
        public bool Executing
        {
            get
            {
                bool bRet;
                lock (_oLock)
                {
                    // Read under the lock so the value matches what Append sees.
                    bRet = _bIsExecuting;
                }
                return bRet;
            }
        }
    }
}
