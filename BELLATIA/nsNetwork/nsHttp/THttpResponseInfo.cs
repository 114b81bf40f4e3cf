/*
 * Holds an HTTP response being built: a status code with its reason text, header values and a body
 * buffer, with defaults that start as a 500 response using HTTP/1.1, connection "close" and the
 * current time as Date. Setting ResponseCode or calling Redirect goes through SetResponse, which
 * looks up the reason text in a resource table shared by all instances. WriteContentText replaces
 * the body stream, and Close releases the body and the custom headers. ToString and ContentLength
 * read the body stream, so they must not be called after Close.
 */
using System;
using System.IO;
using System.Resources;
using System.Collections.Specialized;
using System.Text;
using System.Net.Sockets;
using System.Web;

using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsBELLATIA.nsNetwork.nsHttp {
	/// <summary>
	/// Summary description for THttpResponseInfo.
	/// </summary>
	public class THttpResponseInfo : THeaderInfo {
		public const string HTTP_RSSTR_INTERNALSERVERERROR = "Interner Server-Fehler";

		public const int HTTP_RSCODE_CONTINUE = 100;
		public const int HTTP_RSCODE_OK = 200;
		public const int HTTP_RSCODE_CREATED = 201;
		public const int HTTP_RSCODE_ACCEPTED = 202;
		public const int HTTP_RSCODE_NOCONTENT = 204;
		public const int HTTP_RSCODE_RESETCONTENT = 205;
		public const int HTTP_RSCODE_PARTIALCONTENT = 206;
		public const int HTTP_RSCODE_MOVEDPERMANENTLY = 301;
		public const int HTTP_RSCODE_MOVEDTEMPORARILY = 302;
		public const int HTTP_RSCODE_SEEOTHER = 303;
		public const int HTTP_RSCODE_NOTMODIFIED = 304;
		public const int HTTP_RSCODE_USEPROXY = 305;
		public const int HTTP_RSCODE_BADREQUEST = 400;
		public const int HTTP_RSCODE_UNAUTHORIZED = 401;
		public const int HTTP_RSCODE_FORBIDDEN = 403;
		public const int HTTP_RSCODE_NOTFOUND = 404;
		public const int HTTP_RSCODE_METHODNOTALLOWED = 405;
		public const int HTTP_RSCODE_NOTACCEPTABLE = 406;
		public const int HTTP_RSCODE_CONFLICT = 409;
		public const int HTTP_RSCODE_GONE = 410;
		public const int HTTP_RSCODE_LENGTHREQUIRED = 411;
		public const int HTTP_RSCODE_PRECONDITIONFAILED = 412;
		public const int HTTP_RSCODE_REQUESTURITOOLONG = 414;
		public const int HTTP_RSCODE_UNSUPPORTMEDIATYPE = 415;
		public const int HTTP_RSCODE_INTERNALSERVERERROR = 500;
		public const int HTTP_RSCODE_NOTIMPLEMENTED = 501;
		public const int HTTP_RSCODE_BADGATEWAY = 502;
		public const int HTTP_RSCODE_SERVICEUNAVAILABLE = 503;
		public const int HTTP_RSCODE_GATETIMEOUT = 504;
		public const int HTTP_RSCODE_HTTPVERSIONNOTSUPPORTED = 505;

		/// <summary>
		/// Until ResponseCode is set or Redirect is called, the response reports 500 with the
		/// matching German text.
		/// </summary>
		private int _iResponseNo = HTTP_RSCODE_INTERNALSERVERERROR;
		private string _sResponseText = HTTP_RSSTR_INTERNALSERVERERROR;

		private string _sHTTPVersion = string.Empty;
		private string _sLocation = string.Empty;
		private string _sServer = string.Empty;
		private string _sCacheControl = string.Empty;
		private string _sAcceptRanges = string.Empty;

		private MemoryStream _msContent;
		private HybridDictionary _hdCustomHeader;

		/// <summary>
		/// Static and created by the first constructor call, so every later instance reuses the
		/// same resource table.
		/// </summary>
		private static ResourceManager _resManager;
		
		#region Private
		/// <summary>
		/// Sets the code first and then looks up its reason text under the code's decimal string,
		/// so code 404 reads the resource entry named "404".
		/// </summary>
		private void SetResponse(int AResponseCode) {
			_iResponseNo = AResponseCode;
			
			//ResponseText ermitteln
			_sResponseText = string.Empty;
			try {
				_sResponseText = _resManager.GetString(_iResponseNo.ToString());
				// An unknown code is not an error: the code is kept and the text becomes empty.
				if(_sResponseText == null) {
					_sResponseText = string.Empty;
				}
			} catch(Exception E) {
				_log.AddLog(new TLogEntry_Internal("Response-Text zu Response-Code [{0}] Ermittlung verursachte den folgenden Fehler [{1}]", TLogTypes.ERROR, new string[] {_iResponseNo.ToString(), E.ToString()}));
				_iResponseNo = HTTP_RSCODE_INTERNALSERVERERROR;
				_sResponseText = HTTP_RSSTR_INTERNALSERVERERROR;
			}
		}
		#endregion
		
		#region Public
		public THttpResponseInfo(ILog ALog) : base (ALog) {
			if(_resManager == null) {
				// The resource base name must match the embedded resource in this assembly, or
				// every later SetResponse call falls into the catch branch and reports 500.
				_resManager = new System.Resources.ResourceManager("nsBELLATIA.nsNetwork.RESSOURCEN.HTTPRessource", this.GetType().Assembly);
			}
			_msContent = new MemoryStream();
			_hdCustomHeader = new HybridDictionary();
			
			_sHTTPVersion = "HTTP/1.1";
			_sServer = "HTTPServer 3.0";
			_dDate = System.DateTime.Now;
			_sAcceptRanges = "bytes";
			_sConnection = "close";
    }

		/// <summary>
		/// The location is stored even if SetResponse fell back to 500, so the Location value does
		/// not prove a 302 was set.
		/// </summary>
		public void Redirect(string AUrl) {
			SetResponse(HTTP_RSCODE_MOVEDTEMPORARILY);
			_sLocation = AUrl;
		}

		public void SetKeepAlive() {
			_sConnection = "Keep-Alive";
		}

		/// <summary>
		/// Closes and replaces the body stream, so a ContentStream reference taken earlier is left
		/// pointing at a closed stream.
		/// </summary>
		public void WriteContentText(string AContent) {
			_msContent.Close();
			_msContent = new MemoryStream();
			// The writer is flushed but not disposed, because disposing it would also close
			// _msContent; it uses the StreamWriter default UTF-8 encoding.
			StreamWriter oSWrite = new StreamWriter(_msContent);
			
			try {
				oSWrite.AutoFlush = false;
				oSWrite.Write(AContent);
			} finally {
				// After the flush the stream position sits at the end of the written bytes, so a
				// reader of ContentStream must rewind it first.
				oSWrite.Flush();
				oSWrite = null;
			}
		}

		/// <summary>
		/// Sets both references to null, so ToString, ContentLength and the other body uses must
		/// come before this call.
		/// </summary>
		public void Close() {
			if(_msContent != null) {
				_msContent.Close();
				_msContent = null;
			}

			_hdCustomHeader = null;
		}

		public override string ToString() {
			StringBuilder oSBuilder = new StringBuilder();

			oSBuilder.Append("Response-Code: " + _iResponseNo.ToString() + "\r\n");
			oSBuilder.Append("Response-Text: " + _sResponseText + "\r\n");
			oSBuilder.Append("Content-Type: " + _sContentType + "\r\n");
			oSBuilder.Append("Content-Encoding: " + _sContentEncoding + "\r\n");
			oSBuilder.Append("Content-Length: " + _msContent.Length.ToString() + "\r\n");

			// The summary is HTML-encoded so it can be embedded in a page or log as text.
			return HttpUtility.HtmlEncode(oSBuilder.ToString());
		}

		public string AcceptRanges {
			get {
				return _sAcceptRanges;
			}
			set {
				_sAcceptRanges = value;
			}
		}

		public string HTTPVersion {
			get {
				return _sHTTPVersion;
			}
		}

		/// <summary>
		/// The setter goes through SetResponse, so assigning a code can also change ResponseText or
		/// fall back to 500.
		/// </summary>
		public int ResponseCode {
			get {
				return _iResponseNo;
			}
			set {
				SetResponse(value);
			}
		}

		public string ResponseText {
			get {
				return _sResponseText;
			}
		}
		
		public MemoryStream ContentStream {
			get {
				return _msContent;
			}
		}

		public long ContentLength {
			get {
				return _msContent.Length;
			}
		}

		public string Connection {
			get {
				return _sConnection;
			}
			set {
				_sConnection = value;
			}
		}

		public string ContentVersion {
			get {
				return _sContentVersion;
			}
			set {
				_sContentVersion = value;
			}
		}

		public string ContentEncoding {
			get {
				return _sContentEncoding;
			}
			set {
				_sContentEncoding = value;
			}
		}
		
		public string ContentLanguage {
			get {
				return _sContentLanguage;
			}
			set {
				_sContentLanguage = value;
			}
		}
		
		public string ContentType {
			get {
				return _sContentType;
			}
			set {
				_sContentType = value;
			}
		}
		
		public string CacheControl {
			get {
				return _sCacheControl;
			}
			set {
				_sCacheControl = value;
			}
		}
		
		public DateTime Date {
			get {
				return _dDate;
			}
			set {
				_dDate = value;
			}
		}

		public DateTime Expires {
			get {
				return _dExpires;
			}
			set {
				_dExpires = value;
			}
		}

		public DateTime LastModified {
			get {
				return _dLastModified;
			}
			set {
				_dLastModified = value;
			}
		}

		public string Pragma {
			get {
				return _sPragma;
			}
			set {
				_sPragma = value;
			}
		}

		public string Server {
			get {
				return _sServer;
			}
			set {
				_sServer = value;
			}
		}

		public string Location {
			get {
				return _sLocation;
			}
			set {
				_sLocation = value;
			}
		}

		public HybridDictionary CustomHeader {
			get {
				return _hdCustomHeader;
			}
		}
		#endregion
	}
}
