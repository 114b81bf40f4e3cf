/*
 * Wraps one accepted client socket and runs a single processing pass over it, after which the
 * socket is shut down and closed. Derived classes supply the work by overriding DoProcessing.
 */
using System;
using System.Net.Sockets;
using System.Threading;

using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsBELLATIA.nsNetwork.nsTcp
{
	public class TTcpConnection
	{
    protected Socket _soClient;
    protected ILog _log;
		private int _iAvailableWorkerThreads = -1;
		private int _iAvailableCompletionThreads = -1;

    public TTcpConnection(ILog ALog, Socket ASocketClient)
		{
			if(ALog == null) {
				throw new ArgumentNullException("ALog", "ALog darf nicht null sein");
			}

			if(ASocketClient == null) {
				throw new ArgumentNullException("ASocketClient", "ASocketClient darf nicht null sein");
			}

      _log = ALog;
			_soClient = ASocketClient;
			
			// Records a snapshot of the thread pool's free worker and completion threads at
			// construction time; later reads of the properties do not refresh it.
			ThreadPool.GetAvailableThreads(out _iAvailableWorkerThreads, out _iAvailableCompletionThreads);
		}

    /// <summary>
    /// The base version reports failure, so a connection that does not override it always logs the
    /// warning in DoProcess.
    /// </summary>
    protected virtual bool DoProcessing() {
      return false;
    }

		public void DoProcess() {
			try {
				try {
					if(this.DoProcessing() == false) {
						_log.AddLog(new TLogEntry_Internal("Die Anfrage konnte nicht erfolgreich bearbeitet werden", TLogTypes.WARNING));
					}
				} finally {
					// The nested finally blocks make Close run even when Shutdown throws, and shut
					// down sending whether or not processing succeeded.
					_soClient.Shutdown(SocketShutdown.Send);
				}
			} finally {
				_soClient.Close();
			}
		}

		public int AvailableWorkerThreads {
			get {
				return _iAvailableWorkerThreads;
			}
		}

		public int AvailableCompletionThreads {
			get {
				return _iAvailableCompletionThreads;
			}
		}
	}
}
