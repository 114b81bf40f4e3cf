using System;
using System.Collections.Generic;

namespace nsBELLATIA.nsFramework.ns35.nsWindowManagement.nsBase
{
    /// <summary>
    /// Abstract base class to define internals to be able to communicate with window instance
    /// </summary>
    public abstract class TWindowEntityBase
    {
        /// <summary>
        /// Each content instance appears at most once here, because Append rejects a duplicate.
        /// </summary>
        List<TWindowContent> _lContents;
        TWindowContext _wxWindowContext;
        string _sInstanceName = string.Empty;
        /// <summary>
        /// Gates DispatchMessage: a message qualifies when its runtime type is assignable to any
        /// entry, so listing a base type also admits its subclasses.
        /// </summary>
        readonly List<Type> _lAcceptMessageTypes;

        /// <summary>
        /// Dispatches the message.
        /// </summary>
        /// <param name="AIMessage">The AI message.</param>
        protected abstract void DispatchMessage(TWindowContentMessage AIMessage);

        /// <summary>
        /// Appends the specified AI window content base.
        /// </summary>
        /// <param name="AIWindowContentBase">The AI window content base.</param>
        internal void Append(TWindowContent AIWindowContentBase)
        {
            if (AIWindowContentBase == null)
            {
                throw new ArgumentNullException("AIWindowContentBase");
            }

            // A duplicate append throws, whereas Remove(TWindowContent) silently ignores unknown
            // content.
            if (_lContents.Contains(AIWindowContentBase))
            {
                throw new InvalidOperationException(TWindowEntityBaseRES.Exception_TryAddExistingContent);
            }

            _lContents.Add(AIWindowContentBase);
        }

        /// <summary>
        /// Removes the specified AI window content base.
        /// </summary>
        /// <param name="AIWindowContentBase">The AI window content base.</param>
        internal void Remove(TWindowContent AIWindowContentBase)
        {
            if (AIWindowContentBase == null)
            {
                throw new ArgumentNullException("AIWindowContentBase");
            }

            // Removing content that is not held is a no-op, so repeated calls are harmless.
            if (!_lContents.Contains(AIWindowContentBase))
            {
                return;
            }

            _lContents.Remove(AIWindowContentBase);
        }

        /// <summary>
        /// Gets the accept message types.
        /// </summary>
        /// <value>The accept message types.</value>
        protected List<Type> AcceptMessageTypes
        {
            get { return _lAcceptMessageTypes; }
        }

        /// <summary>
        /// Gets the contents.
        /// </summary>
        /// <value>The contents.</value>
        protected List<TWindowContent> Contents
        {
            get { return _lContents; }
        }

        public TWindowEntityBase(string AIInstanceName, TWindowContext AIWindowContext)
        {
            if (string.IsNullOrEmpty(AIInstanceName))
            {
                throw new ArgumentNullException("AIInstanceName");
            }

            if (AIWindowContext == null)
            {
                throw new ArgumentNullException("AIWindowContext");
            }

            _lContents = new List<TWindowContent>();
            _sInstanceName = AIInstanceName;
            _wxWindowContext = AIWindowContext;
            _lAcceptMessageTypes = new List<Type>();

            // Registration comes last, so the context only ever receives an entity whose lists,
            // name and context are already set.
            _wxWindowContext.Append(this);
        }

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <param name="AIId">The AI id.</param>
        /// <returns></returns>
        public TWindowContent GetContent(Guid AIId)
        {
            // Guid.Empty is treated as a missing id and reported as ArgumentNullException.
            if (AIId == Guid.Empty)
            {
                throw new ArgumentNullException("AIId");
            }

            foreach (TWindowContent cx in _lContents)
            {
                if (cx.ID == AIId)
                {
                    return cx;
                }
            }

            // Never returns null; an id that no content carries throws instead.
            throw new InvalidOperationException(TWindowEntityBaseRES.Exception_WindowContentIDNotFound);
        }

        /// <summary>
        /// Removes this instance.
        /// </summary>
        public void Remove()
        {
            // Only unregisters this entity from its context; the content list is left as it is.
            _wxWindowContext.Remove(this);
        }

        /// <summary>
        /// Dispatches the specified AI message.
        /// </summary>
        /// <param name="AIMessage">The AI message.</param>
        public void Dispatch(TWindowContentMessage AIMessage)
        {
            if (AIMessage == null)
            {
                throw new ArgumentNullException("AIMessage");
            }

            // Every content receives the message whatever AcceptMessageTypes holds; the entity's
            // own handler runs afterwards, and only for accepted types.
            foreach (TWindowContent cx in this._lContents)
            {
                cx.Dispatch(AIMessage);
            }

            Type tMessage = AIMessage.GetType();
            foreach (Type tAccepted in this._lAcceptMessageTypes)
            {
                if (tAccepted.IsAssignableFrom(tMessage))
                {
                    DispatchMessage(AIMessage);
                    // Stopping at the first match keeps DispatchMessage to one call even when
                    // several accepted types match.
                    break;
                }
            }
        }

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <value>The context.</value>
        public TWindowContext Context
        {
            get
            {
                return _wxWindowContext;
            }
        }

        /// <summary>
        /// Gets the name of the instance.
        /// </summary>
        /// <value>The name of the instance.</value>
        public string InstanceName
        {
            get
            {
                return _sInstanceName;
            }
        }
    }
}
