/*
 * Provides a TCP server whose connections are HTTP connections: the only behaviour it adds is the
 * factory override, and its activation hooks simply defer to the base class.
 */
using System.Resources;
using System.Web;

using nsBELLATIA.nsNetwork.nsTcp;
using nsXMLLogServer.nsTypes;

namespace nsBELLATIA.nsNetwork.nsHttp {
        /// <summary>
        /// Summary description for THttpServer.
        /// </summary>
        public class THttpServer : TTcpServer {
                /// <summary>
                /// Passes the THttpConnection type to the factory, the one place where this server
                /// differs from its base.
                /// </summary>
                protected override TConnectionFactory InitConnectionFactory(ILogServer ALogServer) {
                        return new TConnectionFactory(ALogServer, typeof(THttpConnection));
                }

                protected override bool InternalActive() {
                        if(base.InternalActive() == true) {
                                return true;
                        }
                        return false;
                }

                protected override void InternalInActive() {
                        base.InternalInActive ();
                }

                public THttpServer(ILogServer ALogServer):base (ALogServer) {
                       
                }
        }
}
