/*
 * Base state for parsed HTTP headers. It holds a required logger, a closed flag, and the general
 * and entity header fields that THttpRequestInfo exposes and THttpRequestBuilder fills from the
 * raw header.
 */
using System;

using nsXMLLogServer.nsTypes;

namespace nsBELLATIA.nsNetwork.nsHttp
{
    /// <summary>
    /// Surrogat für THttpRequestInfo und THttpResponseInfo
    /// </summary>
    public abstract class THeaderInfo
    {
        // Logger
        protected ILog _log;

        /// <summary>
        /// Set by THttpRequestInfo.Close. Once it is true, the lookup helpers and Close throw
        /// ObjectDisposedException.
        /// </summary>
        protected bool _bClosed;

        protected string _sConnection = String.Empty;
        protected string _sContentVersion = String.Empty;
        protected string _sContentEncoding = String.Empty;
        protected string _sContentLanguage = String.Empty;
        protected string _sContentType = String.Empty;
        protected string _sPragma = String.Empty;
        protected long _iContentLength;
        /// <summary>
        /// DateTime.MinValue in these date fields means the header was missing.
        /// </summary>
        protected DateTime _dDate;
        protected DateTime _dLastModified;
        protected DateTime _dExpires;


        public THeaderInfo(ILog ALog) 
        {
            if (ALog == null) {
                throw new ArgumentNullException("ALog", "ALog darf nicht null sein");
            }
            _log = ALog;
        }
    }
}
