using System;
using nsBELLATIA.nsFramework.ns20.nsPooling;

namespace nsBELLATIA.nsFramework.ns35.nsThreading
{
    /// <summary>
    /// Base class for users of a work item.
    /// </summary>
	public abstract class TWorkItemUser<TypeState, TypeResult, TypeParam> : TResourceUser
        where TypeState : struct
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="TWorkItemUser"/> class.
        /// </summary>
        internal TWorkItemUser(TWorkItem<TypeState, TypeResult, TypeParam> AResource)
            :base(AResource)
        {
        }

        /// <summary>
        /// This method must be invoked to start the work item.
        /// </summary>
        public void Start(TypeParam AIParam)
        {
            ((TWorkItem<TypeState, TypeResult, TypeParam>)Resource).Start(AIParam);
        }
	
        /// <summary>
        /// Abort the work item.
        /// </summary>
        public void Abort()
        {
            ((TWorkItem<TypeState, TypeResult, TypeParam>)Resource).Abort();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is running.
        /// </summary>
        /// <value><c>true</c> if this instance is running; otherwise, <c>false</c>.</value>
        public bool IsRunning
        {
            get
            {
                // Every member casts Resource back to the TWorkItem passed to the constructor. The
                // handle forwards each call and keeps no state of its own.
                return ((TWorkItem<TypeState, TypeResult, TypeParam>)Resource).IsRunning;
            }
        }

        /// <summary>
        /// Gets the result exception.
        /// </summary>
        /// <value>The result exception.</value>
        public Exception ResultException
        {
            get
            {
                return ((TWorkItem<TypeState, TypeResult, TypeParam>)Resource).ResultException;
            }
        }

        /// <summary>
        /// Gets the result object.
        /// </summary>
        /// <value>The result object.</value>
        public TypeResult ResultObject
        {
            get
            {
                // ResultObject and ResultException are read straight from the work item. Nothing
                // here checks whether it has finished.
                return ((TWorkItem<TypeState, TypeResult, TypeParam>)Resource).ResultObject;
            }
        }

        /// <summary>
        /// Gets the current state.
        /// </summary>
        /// <value>The current state.</value>
        public TypeState CurrentState
        {
            get
            {
                return ((TWorkItem<TypeState, TypeResult, TypeParam>)Resource).CurrentState;
            }
        }

        /// <summary>
        /// Gets the thread id.
        /// </summary>
        /// <value>The thread id.</value>
        public string ThreadId
        {
            get
            {
                return ((TWorkItem<TypeState, TypeResult, TypeParam>)Resource).ThreadId;
            }
        }
	}
}
