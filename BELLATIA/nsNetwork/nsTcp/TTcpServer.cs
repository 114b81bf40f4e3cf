/*
 * Runs a TCP accept loop on its own thread and hands each accepted socket to TThreadManager, which
 * builds a connection through the factory and runs it on the thread pool. Active binds a listener
 * on all local addresses at ServerPort, first stopping any running listener, and then starts
 * DoListen. InActive aborts the listener thread, opens a throwaway loopback connection to unblock
 * AcceptSocket, and joins the thread. The factory comes from the virtual InitConnectionFactory,
 * which subclasses override to supply their own TTcpConnection type.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsBELLATIA.nsNetwork.nsTcp
{
    public class TTcpServer
    {
        //[PRIVATE] Objektvariablen
        
        // Thread
        private Thread _thListener;
        /// <summary>
        /// Created once in the constructor and shared by every listener started later.
        /// </summary>
        private TThreadManager _tmThreadManager;

        // Verbindung
        private int _iPort;

        // ConnectionFactory
        private TConnectionFactory _cfConnectionFactory;

        // TcpListener
        private TcpListener _tcpListener;

        // LogServer
        protected ILogServer _lsLogServer;


        //[PRIVATE] Methods
        private IPEndPoint GetLocalIPEndPoint()
        {
            try
            {
                // Address 0 is IPAddress.Any, so the listener accepts on every local interface. A
                // port above 65535 makes this constructor throw, and the method then returns null.
                return new IPEndPoint(0, _iPort);
            }
            catch (Exception ex)
            {
                _lsLogServer.AddLog(new TLogEntry_Internal("Fehler [{0}] local IP-EndPoint konnten nicht ermittelt werden", TLogTypes.ERROR, ex.ToString()));
            }
            return null;
        }

        private void DoListen()
        {
            try
            {
                while(true)
                {
                    // Blocks until a client connects. The loopback connection from
                    // TerminateTcpClient makes it return, so a pending Thread.Abort can take
                    // effect.
                    Socket socket = _tcpListener.AcceptSocket();

                    // False means the work item could not be queued, so no connection owns the
                    // socket and it is closed here.
                    if (!_tmThreadManager.StartNextThread(socket))
                    {
                        _lsLogServer.AddLog(new TLogEntry_Internal("Client-Anfrage konnte nicht bearbeiten werden", 
                                TLogTypes.ERROR)); 
                        socket.Close();
                    }
                }
            }
            catch (SocketException ex)
            {
                // Any socket error ends listening; the server stays down until Active is called
                // again.
                _lsLogServer.AddLog(new TLogEntry_Internal("Fehler [{0}] ist im Tcp-Listener aufgetretten", 
                                                            TLogTypes.ERROR, 
                                                            ex.ToString()));
            }
            finally {
                // Runs on error and on abort alike, so the port is released before
                // InternalInActive's Join returns.
                _tcpListener.Stop();
                _tcpListener = null;
            }
        }

        private void TerminateTcpClient()
        {
            // AcceptSocket only returns on an incoming connection, so connecting to the server's
            // own port on the IPv4 loopback wakes the listener thread.
            IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Loopback, _iPort);
            TcpClient clSender = new TcpClient();
            
            try
            {
                clSender.Connect(localEndPoint);
                clSender.Close();
            }
            catch (Exception)
            {
                clSender.Close();
            }
        }

        //[Protected] Methoden zum überschreiben

        // ConnectionFactory kann hier überschrieben werden und auch softgecoded eingebunden werden
        protected virtual TConnectionFactory InitConnectionFactory(ILogServer ALogServer)
        {
            // The default builds connections of the base TTcpConnection type.
            return new TConnectionFactory(ALogServer, typeof(TTcpConnection));
        }


        // Activate / Deactivate kann überschrieben werden
        // Vorsicht immer wieder einbauen denn hier wird gestartet
        protected virtual bool InternalActive()
        {
            try
            {
                IPEndPoint localEndPoint = GetLocalIPEndPoint();

                _tcpListener = new TcpListener(localEndPoint);
                // Start must run before the thread calls AcceptSocket, which throws
                // InvalidOperationException on a listener that has not been started.
                _tcpListener.Start();

                _thListener = new Thread(new ThreadStart(this.DoListen)); 
                _thListener.Start();
                return true;
            }
            catch (SocketException ex)
            {
                _lsLogServer.AddLog(new TLogEntry_Internal("Fehler [{0}] ist im Tcp-Listener aufgetretten", 
                                                            TLogTypes.ERROR, 
                                                            ex.ToString()));
            }
            return false;
        }

        protected virtual void InternalInActive()
        {
            // Order matters. Abort is requested first, then the self-connection lets the blocked
            // AcceptSocket return so the abort fires, and Join waits until DoListen's finally has
            // stopped the listener.
            _thListener.Abort();
            TerminateTcpClient();
            _thListener.Join(); // Wichtig sonst gibt es Reicourcenkonflikt auf dem Serverport
            _thListener = null;
        }

        //[PUBLIC] Constructor / Destructor
        public TTcpServer(ILogServer ALogServer)
        {
            if (ALogServer == null)
            {
                throw new ArgumentNullException("ALogServer", "ALogServer darf nicht null sein");
            }

            // Default port. Change ServerPort before Active; a running listener keeps its old port
            // until Active restarts it.
            _iPort = 1024;
            _lsLogServer = ALogServer;

            // ConnectionFactory kann von der kindklasse abgeleitet werden deshalb keine Direkte
            // initialisierung sondern per Virtueller methode
            _cfConnectionFactory = InitConnectionFactory(ALogServer);
            _tmThreadManager = new TThreadManager(ALogServer, _cfConnectionFactory);

            _thListener = null;
        }

        //[PUBLIC] Methods
        public bool Active()
        {
            try
            {
                // On restart, the running listener is torn down first so the new one can bind the
                // same port.
                if (_thListener != null)
                {
                    InternalInActive();
                }                        
             
                return InternalActive();
            }
            catch (Exception ex)
            {
                _lsLogServer.AddLog(new TLogEntry_Internal("Fehler [{0}] beim aktivieren des Servers", TLogTypes.ERROR, ex.ToString()));
            } 
            return false;
        }

        public void InActive()
        {
            try
            {
                // If no listener was ever started, this throws inside InternalInActive; the
                // exception is logged and nothing else happens.
                InternalInActive();
            }
            catch (Exception ex)
            {
                _lsLogServer.AddLog(new TLogEntry_Internal("Fehler [{0}] beim deaktivieren des Servers", TLogTypes.ERROR, ex.ToString()));
            } 
        }

        public int ServerPort 
        {
            get 
            {
                return _iPort;
            }

            set 
            {
                // Zero and negative values are rejected. Values above 65535 pass here and fail
                // later in Active, which logs the error and returns false.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("ServerPort", "Das ServerPort muß größer 0 sein");
                }
                _iPort = value;
            }
        }

    }
}
