/*
 * Carries a discovery request to event handlers, which may answer it by setting Response.
 */
using System;

namespace nsBELLATIA.nsFramework.ns35.nsNetwork
{
	public class TOnDiscoverEventArgs<TypeRequest, TypeResponse> : EventArgs
		where TypeRequest : TDiscoveryRequest
		where TypeResponse :TDatagram
	{
		internal TOnDiscoverEventArgs(TypeRequest AIRequest)
		{
			if (AIRequest == null)
			{
				throw new ArgumentNullException("AIRequest");
			}
			Request = AIRequest;
		}

		public TypeRequest Request
		{
			get;
			private set;
		}

		public TypeResponse Response
		{
			get;
			set;
		}
	}
}
