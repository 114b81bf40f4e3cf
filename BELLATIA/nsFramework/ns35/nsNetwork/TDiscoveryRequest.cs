/*
 * Datagram subclass that adds a callback port and a remote port.
 */
namespace nsBELLATIA.nsFramework.ns35.nsNetwork {
	public class TDiscoveryRequest : TDatagram {

		public int CallBackPort { get; set; }
		public int RemotePort { get; set; }

		public TDiscoveryRequest() : base() {
			
		}
	}
}
