/*
 * Event data that carries a node and the kind of event reported for it; the node is required, and
 * both values are fixed once the object is built.
 */
using System;

namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsModel
{
	public class TNodeEventArgs : EventArgs
	{
		private INode _nNode;
		private TNodeEventType _netEventType;

		public TNodeEventArgs(TNodeEventType AIEventType, INode AINode)
		{
			if (AINode == null) throw new ArgumentNullException("AINode");
			_netEventType = AIEventType;
			_nNode = AINode;
		}

		public INode Node
		{
			get { return _nNode; }
		}

		public TNodeEventType EventType
		{
			get { return _netEventType; }
		}
	}
}
