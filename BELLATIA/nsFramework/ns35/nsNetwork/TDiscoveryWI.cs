/*
 * Listens on a UDP port and collects every received request datagram in a list that it sets as the
 * work item's result.
 */
using System.Collections.Generic;
using System.Net;

namespace nsBELLATIA.nsFramework.ns35.nsNetwork
{
	internal class TDiscoveryWI<TypeRequest> : TUdpListenerWI<IEnumerable<TypeRequest>, TypeRequest>
		where TypeRequest : TDatagram
	{
		private object _oLock_This;
		private List<TypeRequest> _lResponses;

		protected override void OnWorkItemExecute()
		{
			SetResult(_lResponses);

			base.OnWorkItemExecute();
		}

		protected override void OnDatagramReceived(TypeRequest AIResponse, IPEndPoint AISender)
		{
			base.OnDatagramReceived(AIResponse, AISender);

			// Each response is added under the lock, after the base class has logged the sender.
			lock (_oLock_This)
			{
				_lResponses.Add(AIResponse);
			}
		}

		public TDiscoveryWI(int AIListenPort)
			: base(AIListenPort)
		{
            _oLock_This = new object();
			_lResponses = new List<TypeRequest>();
		}
	}
}
