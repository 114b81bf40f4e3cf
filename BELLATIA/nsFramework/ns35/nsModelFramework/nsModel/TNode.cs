/*
 * Models a tree node that stores its children grouped by type, gives itself a fresh Guid at
 * construction, and registers every child it adopts or drops with the shared model before updating
 * its own list. Each add or remove first calls a virtual hook for subclasses, then raises the
 * public event. The parent reference is fixed by the constructor, and adding a child does not
 * change the child's Parent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

using nsBELLATIA.nsFramework.ns20.nsModelFramework.nsModel;

namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsModel
{
	[Serializable]
	public class TNode : INode
	{
		private TStackedByTypeCollection<INode> _stcChildNodes = null;

		private Guid _gID = Guid.Empty;
		private IModel _mModel = null;
		private INode _nParent = null;

		/// <summary>
		/// The event fields are excluded from serialization, so subscribers are not serialized and
		/// a deserialized node starts with no handlers.
		/// </summary>
		[field: NonSerialized]
		public event TNodeEventHandler NodeAdded;
		[field: NonSerialized]
		public event TNodeEventHandler NodeRemoved;

		private void RaiseNodeAdded(INode AINode)
		{
			if (AINode == null)
			{
				throw new ArgumentNullException("AINode");
			}
			// The subclass hook runs before external handlers see the event.
			OnNodeAdded(AINode);

			// Copying the delegate first means a handler unsubscribing between the null check and
			// the call cannot cause a null invocation.
			TNodeEventHandler nodeAdded = NodeAdded;
			if (nodeAdded != null)
			{
				nodeAdded(this, new TNodeEventArgs(TNodeEventType.Added, AINode));
			}
		}

		private void RaiseNodeRemoved(INode AINode)
		{
			if (AINode == null)
			{
				throw new ArgumentNullException("AINode");
			}
			OnNodeRemoved(AINode);

			TNodeEventHandler nodeRemoved = NodeRemoved;
			if (nodeRemoved != null)
			{
				nodeRemoved(this, new TNodeEventArgs(TNodeEventType.Removed, AINode));
			}
		}

		protected virtual void OnNodeAdded(INode AINode)
		{ }

		protected virtual void OnNodeRemoved(INode AINode)
		{ }

		public TNode(IModel AIModel, INode AIParent)
		{
			if (AIModel == null)
			{
				throw new ArgumentNullException("AIModel");
			}

			_mModel = AIModel;

			// A null parent is accepted, which marks a root node.
			_nParent = AIParent;
			_stcChildNodes = new TStackedByTypeCollection<INode>();
			_gID = Guid.NewGuid();
		}

		public void AddNode(INode AIChildNode)
		{
			if (AIChildNode == null)
			{
				throw new ArgumentNullException("AIChildNode");
			}
			if (object.Equals(this, AIChildNode))
			{
				throw new InvalidOperationException(TNodeRES.Exception_TryAddHimself);
			}
			if (_stcChildNodes.Contains(AIChildNode))
			{
				throw new InvalidOperationException(TNodeRES.Exception_TryAddExistingNode);
			}
			// The model is updated before the local list, so if the model rejects the child, this
			// node does not record it and no event is raised.
			_mModel.AddNode(AIChildNode);
			_stcChildNodes.Add(AIChildNode);
			RaiseNodeAdded(AIChildNode);
		}

		public void RemoveNode(INode AIChildNode)
		{
			if (AIChildNode == null)
			{
				throw new ArgumentNullException("AIChildNode");
			}
			// Removing a node that is not a child is silently ignored, not treated as an error.
			if (!_stcChildNodes.Contains(AIChildNode))
			{
				return;
			}
			_mModel.RemoveNode(AIChildNode);
			_stcChildNodes.Remove(AIChildNode);
			RaiseNodeRemoved(AIChildNode);
		}

		public INode[] GetChilds()
		{
			return _stcChildNodes.GetElements();
		}

		public INode[] GetChilds(Type AIType)
		{
			return _stcChildNodes.GetElementsByType(AIType);
		}
		public TypeNode[] GetChilds<TypeNode>()
			where TypeNode : INode
		{
			return _stcChildNodes.GetElementsGeneric<TypeNode>();
		}

		public TypeNode[] GetChilds<TypeNode>(Type AIType)
			where TypeNode : INode
		{
			return _stcChildNodes.GetElementsByTypeGeneric<TypeNode>(AIType);
		}

		public INode Parent
		{
			get
			{
				return _nParent;
			}
		}

		public IModel Model
		{
			get
			{
				return _mModel;
			}
		}

		public Guid ID
		{
			get
			{
				return _gID;
			}
		}

		/// <summary>
		/// Replaces the identity and returns the new value, so anything keyed by the old ID no
		/// longer matches.
		/// </summary>
		public Guid UpdateID()
		{
			_gID = Guid.NewGuid();
			return _gID;
		}
	}
}
