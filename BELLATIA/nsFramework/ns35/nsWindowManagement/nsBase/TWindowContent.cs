/*
 * Base class for a piece of window content that joins one window entity and receives the messages
 * it asks for. Setting Entity links the two in both directions by calling the entity's Append, and
 * Remove calls the entity's Remove. Subclasses add message types to AcceptMessageTypes and handle
 * the delivered messages in DispatchMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace nsBELLATIA.nsFramework.ns35.nsWindowManagement.nsBase
{
    public abstract class TWindowContent
    {
        #region Class Attributes

        private TWindowEntityBase _entity;
        private String _title = String.Empty;
        private Guid _id = Guid.Empty;
        private List<Type> _acceptMessageTypes;

        #endregion

        #region Constructors
        public TWindowContent()
        {
            _acceptMessageTypes = new List<Type>();
            _id = Guid.NewGuid();
        }
        #endregion

        #region Private Protected Methods

        /// <summary>
        /// Called by Dispatch only for a message whose type matches an accepted type.
        /// </summary>
        protected abstract void DispatchMessage(TWindowContentMessage AIMessage);

        protected void AsserEntitySet()
        {
            if (_entity == null)
            {
                throw new InvalidOperationException(TWindowContentRES.Exception_EntityIsNotSet);
            }
        }

        /// <summary>
        /// The list itself is returned, so subclasses add to or remove from it directly. While it
        /// is empty, every message is dropped.
        /// </summary>
        protected List<Type> AcceptMessageTypes
        {
            get { return _acceptMessageTypes; }
        }
        #endregion

        #region Public Methods

        public virtual void Remove()
        {
            AsserEntitySet();

            _entity.Remove(this);
        }

        public void Dispatch(TWindowContentMessage AIMessage)
        {
            if (AIMessage == null)
            {
                throw new ArgumentNullException("AIMessage");
            }

            Type lMessageType = AIMessage.GetType();

            // Types are matched with IsAssignableFrom, so accepting a base message type also
            // accepts every message derived from it. The break makes sure DispatchMessage runs
            // once even when several listed types match.
            foreach (Type lType in _acceptMessageTypes)
            {
                if (lType.IsAssignableFrom(lMessageType))
                {
                    DispatchMessage(AIMessage);
                    break;
                }
            }
        }

        #endregion

        #region Public Properties

        public TWindowEntityBase Entity 
        {
            get { return _entity; }
            // An entity can be set only once, and a later assignment throws even if it is the same
            // entity. The field is set before Append runs, so the entity already sees the link
            // when Append is called.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Entity");
                }

                if (_entity != null)
                {
                    throw new InvalidOperationException(TWindowContentRES.Exception_EntityAlreadySet);
                }

                _entity = value;

                _entity.Append(this);
            }
        }

        public Guid ID 
        {
            get { return _id; }
        }

        public String Title
        {
            get { return _title; }
            // Null or empty titles are rejected, so the empty default can only be replaced by text
            // that is not empty.
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Title");
                }
                _title = value;
            }
        }

        #endregion
    }
}
