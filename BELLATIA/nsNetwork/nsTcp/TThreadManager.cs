/*
 * Runs each accepted connection on the .NET thread pool. StartNextThread asks the factory for a
 * TTcpConnection and queues ThreadProc with it, and ThreadProc calls DoProcess and logs whatever
 * it throws. Socket errors are logged as warnings, or as info when the connection was aborted, and
 * a thread abort ends quietly.
 */
using System;
using System.Net.Sockets;
using System.Threading;

using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsBELLATIA.nsNetwork.nsTcp
{
    internal sealed class TThreadManager
    {
        //[PRIVATE] Objektvariablen    
        private ILog _lsLogServer;
        private TConnectionFactory _cfConnectionFactory;

        //[PRIVATE] Methods
        private void ThreadProc(Object stateInfo)
        {
            // A null from the factory ends up here too, since null is not a TTcpConnection, and
            // the request is dropped after logging.
            if (!(stateInfo is TTcpConnection)) {
                _lsLogServer.AddLog(new TLogEntry_Internal("StateInfo ist keine TTcpConnection", TLogTypes.ERROR));
                return;
            }

            try {
                TTcpConnection tcn = (TTcpConnection)stateInfo;
                tcn.DoProcess();
            }
            catch (SocketException ex) {
                TLogTypes lt = TLogTypes.WARNING;

                // ErrorCode carries the native socket code, so comparing it with
                // SocketError.ConnectionAborted logs aborted connections at info level.
                if (ex.ErrorCode == (int)SocketError.ConnectionAborted) lt = TLogTypes.INFO;

                _lsLogServer.AddLog(new TLogEntry_Internal("Socket-Meldung [{0}] und Socket-ErrorCode [{1}] ",
                                            lt,
                                            ex.ToString(),
                                            ex.ErrorCode.ToString()));
            }
            catch (Exception ex) {
                // An abort is an expected stop signal and is not logged; the runtime raises it
                // again when this catch block ends.
                if (ex is ThreadAbortException) return;
                  
                _lsLogServer.AddLog(new TLogEntry_Internal("Fehler [{0}] Anfrage konnte nicht erfolgreich bearbeitet werden", TLogTypes.ERROR, ex.ToString()));
            }
        }

        //[PUBLIC] Constructor / Destructor
        public TThreadManager(ILog ALogServer, TConnectionFactory AConnectionFactory)
        {
            if (ALogServer == null)
            {
                throw new ArgumentNullException("ALogServer", "ALogServer darf nicht null sein");
            }

            if (AConnectionFactory == null)
            {
                throw new ArgumentNullException("AConnectionFactory", "AConnectionFactory darf nicht null sein");
            }


            _lsLogServer = ALogServer;
            _cfConnectionFactory = AConnectionFactory;
        }

        //[PUBLIC] Methods
        public bool StartNextThread(Socket ASocketClient)
        {
            // A null connection is still queued; the caller sees false only when QueueUserWorkItem
            // fails.
            TTcpConnection tcn = _cfConnectionFactory.CreateConnection(ASocketClient);

            // StartConnection
            return ThreadPool.QueueUserWorkItem(new WaitCallback(this.ThreadProc), tcn);
        }

    }
}
