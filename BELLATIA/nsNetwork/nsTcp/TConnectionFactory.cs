/*
 * Creates connection objects of a configurable type through reflection. The constructor checks
 * that the type derives from TTcpConnection, and CreateConnection finds a public constructor
 * taking (ILog, Socket) and invokes it for each accepted socket. Failures are logged and returned
 * as null, which TThreadManager passes on to its thread-pool callback.
 */
using System;
using System.Net.Sockets;
using System.Reflection;

using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsBELLATIA.nsNetwork.nsTcp
{
    public sealed class TConnectionFactory
    {
        //[PRIVATE] Objektvariable
        private ILog _lsLogServer;
        private Type _tTcpConnection;

        //[PUBLIC] Constructor / Destructor
        public TConnectionFactory(ILog ALogServer, Type ATcpConnectionTyp)
        {
            if (ALogServer == null)
            {
                throw new ArgumentNullException("ALogServer", "ALogServer darf nicht null sein");
            }

            if (ATcpConnectionTyp == null)
            {
                throw new ArgumentNullException("ATcpConnectionTyp", "ATcpConnectionTyp darf nicht null sein");
            }

            // Typ ableitung prüfen
            if (!typeof(TTcpConnection).IsAssignableFrom(ATcpConnectionTyp))
            {
                // Checking the type once here makes a wrong type fail at setup rather than on the
                // first client.
                throw new ArgumentException("ATcpConnectionTyp muß von TTcpConnection abgeleitet sein", "ATcpConnectionTyp");
            }

            _lsLogServer = ALogServer;
            _tTcpConnection = ATcpConnectionTyp;
        }

        //[PUBLIC] Methods
        public TTcpConnection CreateConnection(Socket ASocketClient)
        {
            // Looked up on every call. A derived type without a public (ILog, Socket) constructor
            // makes every call log an error and return null.
            ConstructorInfo cnConstructorInfo = _tTcpConnection.GetConstructor(new Type[] {typeof(ILog), typeof(Socket)});

            if (cnConstructorInfo == null)
            {
                _lsLogServer.AddLog(new TLogEntry_Internal("Constructor wurde nicht gefunden", TLogTypes.ERROR));
                return null;
            }

            // An exception thrown by the connection's constructor arrives wrapped in
            // TargetInvocationException and is not caught here.
            Object oConnection = cnConstructorInfo.Invoke(new Object[]{_lsLogServer, ASocketClient});

            if (oConnection is TTcpConnection) {
                return (TTcpConnection)oConnection;
            }
            _lsLogServer.AddLog(new TLogEntry_Internal("TTcpConnection wurde nicht erstellt", TLogTypes.ERROR));

            return null;
        }

    }

}
