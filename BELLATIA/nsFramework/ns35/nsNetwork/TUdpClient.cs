namespace nsBELLATIA.nsFramework.ns35.nsNetwork {
    /// <summary>
    /// TUdpClient is a User Datagram Protocol (UDP) client and provides
    /// connectionless, unreliable communication over a network using UDP.
    /// </summary>
    internal class TUdpClient {
        /// <summary>
        /// One socket per instance. Send and Close report socket and disposal errors as a logged
        /// warning instead of throwing.
        /// </summary>
        private System.Net.Sockets.UdpClient _client = null;

        #region private methods
        /// <summary>
        /// Führt eine Aktion in einem Exception - Gate aus.
        /// </summary>
        /// <param name="AIAction">Die Aktion, welche ausgeführt werden soll.</param>
        private void ExecuteThroughExceptionGate(System.Action AIAction) {
            // Only ObjectDisposedException and SocketException are absorbed. Any other exception
            // reaches the caller.
            try {
                AIAction();
            } catch (System.Threading.ThreadAbortException) {
                // Rethrown so that aborting the thread is not swallowed here.
                throw;
            } catch (System.ObjectDisposedException AIException) {
                nsFramework.ns35.nsLogging.TLogger.Write(AIException, System.Diagnostics.TraceEventType.Warning);
            } catch (System.Net.Sockets.SocketException AIException) {
                nsFramework.ns35.nsLogging.TLogger.Write(AIException, System.Diagnostics.TraceEventType.Warning);
            }
        }
        
        /// <summary>
        /// Führt eine Aktion in einem Execption - Gate aus.
        /// </summary>
        /// <param name="AIAction">Die Aktion, welche ausgeführt werden soll.</param>
        /// <returns>Ergebnis der Aktion; false, falls ein Fehler auftrat.</returns>
        private bool ExecuteThroughExceptionGate(System.Func<bool> AIAction) {
            // A caught error yields false, the same result as an action that itself returns false.
            try {
                return AIAction();
            } catch (System.Threading.ThreadAbortException) {
                throw;
            } catch (System.ObjectDisposedException AIException) {
                nsFramework.ns35.nsLogging.TLogger.Write(AIException, System.Diagnostics.TraceEventType.Warning);
                return false;
            } catch (System.Net.Sockets.SocketException AIException) {
                nsFramework.ns35.nsLogging.TLogger.Write(AIException, System.Diagnostics.TraceEventType.Warning);
                return false;
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Initializes a new instance of the TUdpClient.
        /// </summary>
        public TUdpClient() {
            // No local port is bound yet. The socket gets one from the system on the first send.
            _client = new System.Net.Sockets.UdpClient();
        }
        
        /// <summary>
        /// Initializes a new instance of the TUdpClient.
        /// </summary>
        /// <param name="AIPort">The local port number.</param>
        public TUdpClient(int AIPort) {
            // Binds the given local port. UdpClient throws SocketException here if the port cannot
            // be bound, because this is outside the exception gate.
            _client = new System.Net.Sockets.UdpClient(AIPort);
        }
        
        /// <summary>
        /// Sends a datagram to a remote destination on several subnets.
        /// </summary>
        /// <param name="AIDatagram">The bytes to be sent.</param>
        /// <param name="AIBroadcastRemotePort">The port number of the remote destination.</param>
        /// <returns>true if data was send; otherwise, false.</returns>
        public bool Broadcast(byte[] AIDatagram, int AIBroadcastRemotePort) {
            if (AIDatagram == null) throw new System.ArgumentNullException("AIDatagram");
            nsFramework.ns35.nsLogging.TLogger.Write(System.String.Format(nsNetwork.TUdpClientRES.Logger_Info_SendRequest, AIBroadcastRemotePort), System.Diagnostics.TraceEventType.Information);
            // IPAddress.Broadcast is the limited broadcast address 255.255.255.255.
            System.Net.IPEndPoint mvBroadcastEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Broadcast, AIBroadcastRemotePort);
            return this.Send(AIDatagram, mvBroadcastEndPoint);
        }
        
        /// <summary>
        /// Sends a datagram to a remote destination on several subnets.
        /// </summary>
        /// <typeparam name="TypeDatagram">The type of the datagram to send.</typeparam>
        /// <param name="AIDatagram">The datagram to send.</param>
        /// <param name="AIBroadcastRemotePort">The port number of the remote destination.</param>
        /// <returns>true if data was send; otherwise, false.</returns>
        public bool Broadcast<TypeDatagram>(TypeDatagram AIDatagram, int AIBroadcastRemotePort) where TypeDatagram : nsBELLATIA.nsFramework.ns35.nsNetwork.TDatagram {
            if (AIDatagram == null) throw new System.ArgumentNullException("AIDatagram");
            nsNetwork.TDatagramSerializer<TypeDatagram> mvSerializer = new nsNetwork.TDatagramSerializer<TypeDatagram>();
            byte[] mvDatagram = mvSerializer.Serialize(AIDatagram);
            // The serializer has already logged the failure, so here it is reported only as false.
            if (mvDatagram == null) return false;
            return this.Broadcast(mvDatagram, AIBroadcastRemotePort);
        }
        
        /// <summary>
        /// The Send method sends a datagram to a remote destination.
        /// </summary>
        /// <typeparam name="TypeDatagram">The type of the datagram to send.</typeparam>
        /// <param name="AIDatagram">The datagram to send.</param>
        /// <param name="AIEndpoint">The IPEndPoint that represents the host and port to which you intend to send your datagram.</param>
        /// <returns>true if data was send; otherwise, false.</returns>
        public bool Send<TypeDatagram>(TypeDatagram AIDatagram, System.Net.IPEndPoint AIEndpoint) where TypeDatagram : nsBELLATIA.nsFramework.ns35.nsNetwork.TDatagram {
            // Null arguments throw, while socket errors only return false.
            if (AIDatagram == null) throw new System.ArgumentNullException("AIDatagram");
            if (AIEndpoint == null) throw new System.ArgumentNullException("AIEndpoint");
            nsNetwork.TDatagramSerializer<TypeDatagram> mvSerializer = new nsNetwork.TDatagramSerializer<TypeDatagram>();
            byte[] mvDatagram = mvSerializer.Serialize(AIDatagram);
            if (mvDatagram == null) return false;
            return this.Send(mvDatagram, AIEndpoint);
        }
        
        /// <summary>
        /// The Send method sends a datagram to a remote destination.
        /// </summary>
        /// <param name="AIDatagram">A array of type Byte that specifies the data you intend to send in the form of a datagram.</param>
        /// <param name="AIEndpoint">A IPEndPoint that represents the host and port to which you intend to send your datagram.</param>
        /// <returns>true if data was send; otherwise, false.</returns>
        public bool Send(byte[] AIDatagram, System.Net.IPEndPoint AIEndpoint) {
            if (AIDatagram == null) throw new System.ArgumentNullException("AIDatagram");
            if (AIEndpoint == null) throw new System.ArgumentNullException("AIEndpoint");
            return ExecuteThroughExceptionGate(() => {
                // The whole array goes out as one datagram. If it is too large for one datagram,
                // Send throws SocketException, which the gate turns into false.
                this._client.Send(AIDatagram, AIDatagram.Length, AIEndpoint);
                return true;
            });
        }
        
        /// <summary>
        /// The Receive method returns a UDP datagram that was sent by a remote host.
        /// </summary>
        /// <param name="AISender"> A Reference to an EndPoint object that will be populated with the send IP address and send port. </param>
        /// <returns>UDP datagram that was sent by a remote host</returns>
        public byte[] Receive(ref System.Net.IPEndPoint AISender) {
            // Blocks until a datagram arrives. This call is not wrapped by the gate, so socket and
            // disposal errors reach the caller. AISender is overwritten with the remote endpoint.
            return this._client.Receive(ref AISender);
        }
        
        /// <summary>
        /// Closes the UDP connection.
        /// </summary>
        public void Close() {
            // Errors while closing are logged, not thrown.
            ExecuteThroughExceptionGate(() => _client.Close());
        }
        #endregion
    }
}
