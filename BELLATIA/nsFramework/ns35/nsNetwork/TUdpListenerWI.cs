/*
 * Runs a UDP listening loop on a work-item thread. OnWorkItemExecute opens a TUdpClient on the
 * configured port, and ListenForResponses then blocks on Receive, deserializes each datagram into
 * a TypeRequest and passes it to the overridable OnDatagramReceived. Stop, called from another
 * thread, sets a locked cancellation flag, sends a shutdown datagram to the port on the loopback
 * address so that the blocking Receive returns, and then joins the thread.
 * WaitUntilReadyForListening lets a caller poll until the client exists.
 */
using System;
using System.Threading;
using System.Net;
using System.Diagnostics;
using nsBELLATIA.nsFramework.ns20.nsPooling;
using nsBELLATIA.nsFramework.ns35.nsThreading;
using nsBELLATIA.nsFramework.ns35.nsLogging;

using System.Net.Sockets;

namespace nsBELLATIA.nsFramework.ns35.nsNetwork
{
    internal abstract class TUdpListenerWI<TypeResult, TypeRequest> : TWorkItem<TWorkItemState, TypeResult, TimeSpan>
        where TypeRequest : TDatagram
    {
        private object _oLock_This;
        private TUdpClient _listener;
        private int _iListenPort;
        private TDatagramSerializer<TypeRequest> _requestSerializer;
        private TDatagramSerializer<TShutdownDatagram> _shutdownDatagramSerializer;
        private bool _cancelationPending;

        /// <summary>
        /// returned ob cancelation angefordert wurde 
        /// </summary>
        /// <returns>cancelation angefordert</returns>
        private bool IsCancelationPending()
        {
            // The flag is written by the thread that calls Stop and read by the listening thread,
            // so both sides use the same lock.
            lock (_oLock_This)
            {
                return _cancelationPending;
            }
        }

        private void SendShutdownDatagram()
        {
            // The datagram goes out through a separate short-lived client, which the finally block
            // closes even if serializing or sending throws.
            UdpClient client = new UdpClient();			
            
            try
            {
                byte[] baSerializedDatagram = _shutdownDatagramSerializer.Serialize(new TShutdownDatagram());

                IPEndPoint epListenerEndPoint = new IPEndPoint(IPAddress.Loopback, _iListenPort);
				
                client.Send(baSerializedDatagram, baSerializedDatagram.Length, epListenerEndPoint);
            }
            finally
            {
                client.Close();
            }
        }

        private void ListenForResponses()
        {
            TLogger.Write(string.Format(TUdpListenerWIRES.Logger_Info_StartListening, _iListenPort), TraceEventType.Information.ToString());

            try
            {
                // The flag is checked only between datagrams. Because Receive blocks, cancellation
                // alone cannot end the loop until some datagram arrives, and the shutdown datagram
                // sent by Stop provides one.
                while (!IsCancelationPending())
                {
                    try
                    {
                        IPEndPoint epSender = null;

                        byte[] baSerializedDatagram = _listener.Receive(ref epSender);

                        TLogger.Write(TUdpListenerWIRES.Logger_Info_DataRecieved);

                        //check if recived datagram is the shutdown datagram
                        if (IsShutdownDatagram(baSerializedDatagram))
                            return;

                        // Only datagrams that the shutdown serializer rejects reach this line; a
                        // null here means the bytes are not a TypeRequest, so they are skipped and
                        // no one is notified.
                        TypeRequest dgRequest = _requestSerializer.Deserialize(baSerializedDatagram);

                        if (dgRequest == null)
                            continue;

                        OnDatagramReceived(dgRequest, epSender);
                    }
                    catch (ThreadAbortException)
                    {
                        //abort requested. leave here!
                        throw;
                    }
                }
            }
            finally
            {
                TLogger.Write(string.Format(TUdpListenerWIRES.Logger_Info_StopListening, _iListenPort), TraceEventType.Information.ToString());
            }
        }

        private bool IsShutdownDatagram(byte[] a_bData)
        {
            // A datagram counts as a shutdown datagram exactly when the shutdown serializer turns
            // it into a non-null object.
            if (_shutdownDatagramSerializer.Deserialize(a_bData) != null)
                return true;

            return false;
        }

        private void RequestCancelation()
        {
            lock (_oLock_This)
            {
                _cancelationPending = true;
            }
        }
		
        protected override void OnBeforeWorkItemExecute()
        {
        }

        protected override void OnWorkItemExecute()
        {
            try
            {
                TLogger.Write(string.Format(TUdpListenerWIRES.Logger_Info_Opened, _iListenPort));
                
                // Once this assignment runs, WaitUntilReadyForListening sees a non-null _listener
                // and returns true.
                _listener = new TUdpClient(_iListenPort);
                
                try
                {
                    ListenForResponses();
                }
                finally
                {
                    // Closing here releases the port whether the loop ended through the shutdown
                    // datagram, through cancellation or through an exception.
                    _listener.Close();

                    TLogger.Write(string.Format(TUdpListenerWIRES.Logger_Info_Closed, _iListenPort));
                }
            }
            catch (ThreadAbortException)
            {
                throw;
               
            }
        }

        protected override void OnAfterWorkItemExecute()
        {
        }

        protected override void OnConnect(TResourceConnection AIConnection)
        {
            throw new NotImplementedException("OnConnect");
        }

        protected override TResourceUser OnCreateUser()
        {
            throw new NotImplementedException("OnCreateUser");
        }

        protected virtual void OnDatagramReceived(TypeRequest AIRequest, IPEndPoint AISender)
        {
            TLogger.Write(string.Format(TUdpListenerWIRES.Logger_Info_AppendingResponse, AISender), TraceEventType.Information);
        }

        internal void Stop()
        {
            // The flag is set before the datagram is sent, so the loop still stops at its next
            // check if another datagram wakes Receive first.
            RequestCancelation();

            SendShutdownDatagram();

            Join();
        }

        public TUdpListenerWI(int AIListenPort)
        {
            // Only positive ports are accepted, because Stop must send its shutdown datagram to
            // this same port.
            if (AIListenPort <= 0)
            {
                throw new ArgumentOutOfRangeException("AIListenPort");
            }

            _iListenPort = AIListenPort;

            _requestSerializer = new TDatagramSerializer<TypeRequest>();

            _shutdownDatagramSerializer = new TDatagramSerializer<TShutdownDatagram>();
			
            _oLock_This = new object();
        }

        /// <summary>
        /// this method waits until the workitem is ready for listening
        /// </summary>
        /// <returns>true if sucessful, false if there is a timeout
        /// or the work item thread is not running anymore</returns>
        public bool WaitUntilReadyForListening(TimeSpan AITimeOut)
        {
            // Polls every 10 ms, so a one-second timeout gives about 100 checks. It also returns
            // false as soon as the work item stops running.
            Stopwatch iStopwatch = new Stopwatch();

            iStopwatch.Start();

            while (true)
            {
                // analyze timeout
                if (iStopwatch.ElapsedMilliseconds > AITimeOut.TotalMilliseconds)
                {
                    return false;
                }
                
                // analyze if workitem is running, if not => return false;
                if (!IsRunning)
                {
                    return false;
                }
				
                lock (_oLock_This)
                {
                    if (_listener != null)
                    {
                        return true;
                    }
                }

                Thread.Sleep(10);
            }
        }
    }
}
