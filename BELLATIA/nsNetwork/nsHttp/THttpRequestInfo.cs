/*
 * Describes one parsed HTTP request: the request line, the raw header lines in a case-insensitive
 * table, selected header values copied into fields, the query and body parameters, uploaded file
 * bytes, and the body stream. THttpRequestBuilder fills it in order: SetRequestLine and
 * AddRawHeaderLine first, then ProcessRawHeader copies the known headers into fields, then
 * ProcessParams splits the query and body into THttpParam entries and URL-decodes them. The lookup
 * helpers return String.Empty, 0 or DateTime.MinValue for missing keys, and they log and rethrow
 * badly formatted values. Close releases the body stream and drops the collections.
 */
using System;
using System.Net.Sockets;

using System.Collections;
using System.Collections.Generic;

using System.Text;
using System.IO;
using System.Web;
using System.Globalization;

using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsBELLATIA.nsNetwork.nsHttp
{
    /// <summary>
    /// Abstract, so instances come from derived classes such as THttpRequestBuilder.
    /// </summary>
    public abstract class THttpRequestInfo : THeaderInfo
    {
        // Public Const
        public const int KEEPALIVE_TIMEOUT = 300;

        // Public const
        public const string HTTP_DEFAULT_ENCODING = "ISO-8859-1";


        // Protected member
        protected string _sRemoteIP = String.Empty;
        /// <summary>
        /// The whole first request line as received; ToString reproduces it verbatim.
        /// </summary>
        protected string _sRawHTTPCommand = String.Empty;
        /// <summary>
        /// Upper-cased by the builder, so "get" is stored as "GET".
        /// </summary>
        protected string _sCommand = String.Empty;
        /// <summary>
        /// URL-decoded by the builder, so "/a%20b" is stored as "/a b".
        /// </summary>
        protected string _sDocument = String.Empty;
        /// <summary>
        /// Compared literally with "HTTP/1.1" in CheckConnectionKeepAlive, so any other spelling
        /// gets the HTTP/1.0 keep-alive rule.
        /// </summary>
        protected string _sVersion = String.Empty;
        
        // Raw Request Header
        protected StringBuilder _sbRawHeader;
        /// <summary>
        /// Maps each header name to its trimmed value. Keys are case-insensitive, so "content-type"
        /// and "Content-Type" hit the same entry. When a header name repeats, only its first line
        /// is kept and the later one is logged.
        /// </summary>
        protected Hashtable     _hdRawHeader;



        /// <summary>
        /// ProcessRawHeader copies these request-only header fields from _hdRawHeader; each stays
        /// String.Empty when its header is absent.
        /// </summary>
        protected string _sAccept = String.Empty;      
        protected string _sAcceptCharSet = String.Empty;
        protected string _sAcceptEncoding = String.Empty;      
        protected string _sAcceptLanguage = String.Empty;
        protected string _sHost = String.Empty;
        protected string _sFrom = String.Empty;
        protected string _sReferer = String.Empty;
        protected string _sUserAgent = String.Empty;
        protected string _sRange = String.Empty;



        // Getparams
        protected string _sGetParams = String.Empty;
        /// <summary>
        /// Query parameters come first, then body parameters, each in arrival order. Repeated keys
        /// are all kept, but GetParamStringValue returns only the first match.
        /// </summary>
        protected List<THttpParam> _lParams;

        // FormData im Format FelderName / Daten
        // wichtig bei DateiUploads
        protected Hashtable _hdFormData;

        // Postbuffer
        protected MemoryStream _msPostBuffer;


        // Encoding
        protected string _sHttpEncoding = HTTP_DEFAULT_ENCODING;

        // Protected method

        // Internal helper
        protected string GetStringListValue(Hashtable ADictionary, string AKey)
        {
            // After Close the tables are null, so this guard makes every lookup fail early with
            // ObjectDisposedException rather than failing somewhere inside the lookup.
            if (_bClosed)
            {
                throw new ObjectDisposedException("Request-Objekt ist bereits geschlossen");
            }

            // A Hashtable indexer returns null for a missing key instead of throwing, and that
            // null becomes String.Empty below.
            string sStringValue = (string)ADictionary[AKey];

            if (sStringValue == null)
            {
                return String.Empty;
            }
                
            return sStringValue;
        }

        /// <summary>
        /// A missing or empty header gives 0. For example, "Content-Length: 12" gives 12, while
        /// "12kb" is logged with its key and value and the FormatException is rethrown. A value
        /// beyond int range raises OverflowException, which is not caught or logged here.
        /// </summary>
        protected int ParseIntValue(Hashtable ADictionary, string AKey)
        {
            if (_bClosed)
            {
                throw new ObjectDisposedException("Request-Objekt ist bereits geschlossen");
            }

            string sSourceStringValue = String.Empty;

            try 
            {
                 sSourceStringValue = GetStringListValue(ADictionary, AKey);

                if (sSourceStringValue.Length == 0)
                {
                    return 0;
                }
                    
                // int.Parse uses the current culture here.
                return int.Parse(sSourceStringValue );
            }
            catch (FormatException ex)
            {
                _log.AddLog(new TLogEntry_Internal("Fehler [{0}] beim Parsen des Key [{2}] als Integer-Value [{1}]", 
                                                    TLogTypes.ERROR, 
                                                    ex.ToString(), 
                                                    sSourceStringValue, 
                                                    AKey));
                throw ex;
            }
        }

        /// <summary>
        /// A missing or empty header gives DateTime.MinValue. Only the invariant RFC1123 pattern is
        /// accepted: day name, day, month name, year, time and a literal GMT. Anything else is
        /// logged and its FormatException rethrown.
        /// </summary>
        protected DateTime ParseDateTimeValue(Hashtable ADictionary, string AKey)
        {
            if (_bClosed)
            {
                throw new ObjectDisposedException("Request-Objekt ist bereits geschlossen");
            }

            string sSourceStringValue = String.Empty;

            try 
            {
                sSourceStringValue = GetStringListValue(ADictionary, AKey);
                if (sSourceStringValue.Length == 0)
                {
                    return DateTime.MinValue;
                }

                DateTimeFormatInfo dtfmt = CultureInfo.InvariantCulture.DateTimeFormat;
                // 'GMT' in the pattern is literal text, so the clock time is taken as written,
                // without a time-zone conversion.
                return DateTime.ParseExact(sSourceStringValue, dtfmt.RFC1123Pattern, dtfmt);
            }
            catch (FormatException ex)
            {
                _log.AddLog(new TLogEntry_Internal("Fehler [{0}] beim Parsen des Key [{2}] als DateTime-Value [{1}]", 
                                                    TLogTypes.ERROR, 
                                                    ex.ToString(), 
                                                    sSourceStringValue,
                                                    AKey));
                throw ex;
            }
        }

        // Constructor
        public THttpRequestInfo(ILog ALog) : base(ALog) 
        {
            // Uses the same case-insensitive comparer as ClearRawHeader, so header lookups do not
            // depend on how the client capitalized the name.
            _hdRawHeader = new Hashtable(StringComparer.OrdinalIgnoreCase); 
            _lParams = new List<THttpParam>();
            _hdFormData = new Hashtable(); 
            _msPostBuffer = new MemoryStream();
            _sbRawHeader = new StringBuilder();
        }


        // Public Methoden

        // Calback für StringWerte aus der RawList
        public string GetHeaderStringValue(string AKey)
        {
            if (_bClosed)
            {
                throw new ObjectDisposedException("Request-Objekt ist bereits geschlossen");
            }

            if (AKey == null)
            {
                throw new ArgumentNullException("AKey", "AKey darf nicht null sein");
            }
            // Unlike the copied fields, this reads any header by name, including custom ones.
            return GetStringListValue(_hdRawHeader, AKey);
        }

        // Calback für IntValue
        public int GetHeaderIntValue(string AKey)
        {
            if (_bClosed)
            {
                throw new ObjectDisposedException("Request-Objekt ist bereits geschlossen");
            }

            if (AKey == null)
            {
                throw new ArgumentNullException("AKey", "AKey darf nicht null sein");
            }
            // An empty or absent header yields 0, so 0 does not distinguish a missing header from
            // a real zero.
            return ParseIntValue(_hdRawHeader, AKey);
        }

        // Callback für DateTime
        public DateTime GetHeaderDateTimeValue(string AKey)
        {
            if (_bClosed)
            {
                throw new ObjectDisposedException("Request-Objekt ist bereits geschlossen");
            }

            if (AKey == null)
            {
                throw new ArgumentNullException("AKey", "AKey darf nicht null sein");
            }
            return ParseDateTimeValue(_hdRawHeader, AKey);
        }

        // Callback für Param-StringName
        public string GetParamStringValue(string AKey)
        {
            if (_bClosed)
            {
                throw new ObjectDisposedException("Request-Objekt ist bereits geschlossen");
            }

            if (AKey == null)
            {
                throw new ArgumentNullException("AKey", "AKey darf nicht null sein");
            }

            // A linear scan with ordinal, case-sensitive equality, so "id" does not match "ID".
            // The first match wins, which is the query-string value when the body repeats the
            // name.
            foreach (THttpParam httpParam in _lParams)
            {
                if (httpParam.Key == AKey)
                {
                    return httpParam.Value;
                }
            }
            // Returns null here, unlike the header lookups' String.Empty, when no parameter has
            // this key.
            return null;
        }

        // Schließt das Objekt ab
        public void Close()
        {
            // A second Close throws, so each request object must be closed exactly once.
            if (_bClosed)
            {
                throw new ObjectDisposedException("Request-Objekt ist bereits geschlossen");
            }

            // After these assignments, RawHeader, Params, FormData and PostParams return null.
            // ToString must not be called after Close because it seeks the body stream.
            _msPostBuffer.Close();

            _hdRawHeader=null;
            _lParams=null;
            _hdFormData=null;
            _msPostBuffer=null;

            _bClosed = true;
        }

        // verbindung vom Client kann sich am Keepalived werden
        public bool CheckConnectionKeepAlive()
        {
            // Tricky HTTP10 kennt kein echtes Keepalive deshalb wird hier auf dem Client gesteuert
            // und Keepalive mit den Server simuliert
            string sConnection = _sConnection.ToUpper();

            // HTTP/1.1 is persistent unless Connection contains CLOSE. Any other version, such as
            // HTTP/1.0, persists only when Connection contains KEEP-ALIVE. The check is a
            // substring test on the upper-cased value, so "keep-alive, Upgrade" counts.
            if (_sVersion == "HTTP/1.1")
            {
                if (sConnection.IndexOf("CLOSE") > -1)
                {
                    return false;
                }
                return true;
            }


            if (sConnection.IndexOf("KEEP-ALIVE") > -1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a dump with the client IP, the request line, the raw header lines, a blank line
        /// and the body. The result is HTML-encoded, so any markup in the request displays as text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sbRequest = new StringBuilder();
            sbRequest.Append("Request from IP: " + _sRemoteIP + "\r\n");
            sbRequest.Append(_sRawHTTPCommand + "\r\n");
            sbRequest.Append(_sbRawHeader.ToString() + "\r\n");

            // Rewinds first, since earlier reads may have left the position at the end. The
            // StreamReader here uses its default UTF-8 decoding, not HTTP_DEFAULT_ENCODING, and it
            // leaves the position at the end.
            _msPostBuffer.Seek(0, SeekOrigin.Begin);
            StreamReader sr = new StreamReader(_msPostBuffer);

            sbRequest.Append(sr.ReadToEnd());

            return HttpUtility.HtmlEncode(sbRequest.ToString());
        }

        // Properties
        public string RemoteIP
        {
            get { return _sRemoteIP; }
        }

        public string RawHTTPCommand
        {
            get { return _sRawHTTPCommand; }
        }

        public string Command
        {
            get { return _sCommand; }
        }

        public string Document
        {
            get { return _sDocument; }
        }

        public string Version
        {
            get { return _sVersion; }
        }

        /// <summary>
        /// Returns the live table, not a copy, so changes made through it are seen by the header
        /// lookup methods.
        /// </summary>
        public Hashtable RawHeader
        {
            get { return _hdRawHeader; }
        }

        public List<THttpParam> Params
        {
            get { return _lParams; }
        }

        /// <summary>
        /// Maps a field name to its raw uploaded bytes. Filled only for multipart parts whose
        /// disposition has a third segment, such as a filename.
        /// </summary>
        public Hashtable FormData
        {
            get { return _hdFormData; }
        }

        public string Accept
        {
            get { return _sAccept; }
        }

        public string AcceptCharSet
        {
            get { return _sAcceptCharSet; }
        }

        public string AcceptEncoding
        {
            get { return _sAcceptEncoding; }
        }

        public string AcceptLanguage
        {
            get { return _sAcceptLanguage; }
        }

        public string Host
        {
            get { return _sHost; }
        }

        public string From
        {
            get { return _sFrom; }
        }

        public string Referer
        {
            get { return _sReferer; }
        }

        public string UserAgent
        {
            get { return _sUserAgent; }
        }

        public string Range
        {
            get { return _sRange; }
        }

        public string Connection
        {
            get { return _sConnection; }
        }

        public string ContentVersion
        {
            get { return _sContentVersion; }
        }

        public string ContentEncoding
        {
            get { return _sContentEncoding; }
        }

        public string ContentLanguage
        {
            get { return _sContentLanguage; }
        }

        public string ContentType
        {
            get { return _sContentType; }
        }

        public long ContentLength
        {
            get { return _iContentLength; }
        }

        public DateTime Date
        {
            get { return _dDate; }
        }

        public DateTime LastModified
        {
            get { return _dLastModified; }
        }

        public DateTime Expires
        {
            get { return _dExpires; }
        }

        public string Pragma
        {
            get { return _sPragma; }
        }

        /// <summary>
        /// Raw body bytes. ProcessParams rewinds this stream before parsing, so the position it had
        /// beforehand does not affect parsing.
        /// </summary>
        public MemoryStream PostParams
        {
            get { return _msPostBuffer; }
        }

        public string GetParams
        {
            get { return _sGetParams; }
        }

        /// <summary>
        /// Starts as ISO-8859-1. ProcessParams passes it to Encoding.GetEncoding unless a
        /// REQUESTENCODING parameter overrides it, so an unknown encoding name makes ProcessParams
        /// throw.
        /// </summary>
        public string HttpEncoding
        {
            get { return _sHttpEncoding; }
            set { _sHttpEncoding = value; }
        }
    }
}
