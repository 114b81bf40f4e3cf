/*
 * Runs as a UDP listener work item that answers discovery requests. Each received request is
 * passed to Discover handlers, which may set a response. That response goes out over a separate
 * UDP client to the sender's address at the callback port named in the request. The client is
 * closed once the work item has finished.
 */
using System;
using System.Net;

namespace nsBELLATIA.nsFramework.ns35.nsNetwork
{
    //TypeResponse = The type of the object that is sent over the network
    //TypeRequest = The type of the DiscoveryRequest that is received
    internal class TDiscoverableEndpointWI<TypeResponse, TypeRequest> : TUdpListenerWI<object, TypeRequest>
        where TypeResponse : TDatagram
        where TypeRequest : TDiscoveryRequest
    {
        #region .Members

        TUdpClient _answeringClient;

        public event EventHandler<TOnDiscoverEventArgs<TypeRequest, TypeResponse>> Discover;

        #endregion

        protected override void OnDatagramReceived(TypeRequest AIRequest, IPEndPoint AISender)
        {
            base.OnDatagramReceived(AIRequest, AISender);

            TOnDiscoverEventArgs<TypeRequest, TypeResponse> eventArgs = new TOnDiscoverEventArgs<TypeRequest, TypeResponse>(AIRequest);

            OnDiscover(eventArgs);

            // A handler leaving Response null means no reply is sent; this is logged and the
            // method returns.
            if (eventArgs.Response == null)
            {
                // There are cases where no response has to be sent
                nsBELLATIA.nsFramework.ns35.nsLogging.TLogger.Write(TDiscoverableEndpointWIRES.Logger_Info_NoResponse, System.Diagnostics.TraceEventType.Information);
                return;
            }

            // The reply port comes from the request's CallBackPort, not from the port the datagram
            // arrived from.
            IPEndPoint constructedAnswer = new IPEndPoint(AISender.Address, AIRequest.CallBackPort);
            this._answeringClient.Send<TypeResponse>(eventArgs.Response, constructedAnswer);
        }

        #region .OnEvents

        protected void OnDiscover(TOnDiscoverEventArgs<TypeRequest,TypeResponse> AIEventArgs)
        {
            EventHandler<TOnDiscoverEventArgs<TypeRequest, TypeResponse>> eventObj = Discover;

            if (eventObj != null)
                eventObj(this, AIEventArgs);
        }

        #endregion

        protected override void OnAfterWorkItemExecute()
        {
            base.OnAfterWorkItemExecute();
            // Closes the answering client after the base class has finished its own cleanup.
            _answeringClient.Close();
        }

        #region .Ctor

        public TDiscoverableEndpointWI(int AIListenPort) 
            : base(AIListenPort)
        {
            // Replies go out through this client rather than through the listening socket.
            _answeringClient = new TUdpClient();
        }
        #endregion .Ctor
    }
}
