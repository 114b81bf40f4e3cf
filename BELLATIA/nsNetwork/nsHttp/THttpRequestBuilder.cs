using System;

using System.Collections;

using System.Text;
using System.IO;
using System.Web;
using System.Net.Sockets;

using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsBELLATIA.nsNetwork.nsHttp
{
    /// <summary>
    /// Expected call order: SetRemoteIP, SetRequestLine, ClearRawHeader, AddRawHeaderLine for each
    /// line, ProcessRawHeader, filling PostParams, then ProcessParams.
    /// </summary>
    internal class THttpRequestBuilder : THttpRequestInfo
    {
        // private const
        private const string CONTENTTYPE_MULTIPART = "multipart/form-data"; 

        // Methode für den Param-Aufbau
        private void AddParamString(string AKey, string AValue)
        {
            // Leere Keys werden gleich verworfen
            if (AKey.Length == 0)
            {
                // Empty keys, as from "=x" or "&&", are dropped.
                return;
            }

            try
            {
                // An ArgumentException from adding is logged as a warning, the parameter is
                // dropped, and parsing continues.
                _lParams.Add(new THttpParam(AKey, AValue));
            }
            catch (ArgumentException ex)
            {
                _log.AddLog(new TLogEntry_Internal("Fehler [{1}] bei Param-Key [{0}]", TLogTypes.WARNING, AKey, ex.ToString()));
            } 
        }

        // Methode zum setzten der korrekten Encodings bei den Params
        private void UpdateEncoding()
        {
            // Runs after all GET and POST params are collected, so a REQUESTENCODING param from
            // either source applies to all of them. An unknown encoding name makes
            // Encoding.GetEncoding throw.
            Encoding encHttp = Encoding.GetEncoding(_sHttpEncoding);
            string sRequestEncoding = GetParamStringValue("REQUESTENCODING");

            if ((sRequestEncoding != null) && (sRequestEncoding.Length > 0))
            {
                encHttp = Encoding.GetEncoding(sRequestEncoding);
                _sHttpEncoding = sRequestEncoding;
            }

            foreach (THttpParam httpParam in _lParams)
            {
                httpParam.UpdateEncoding(encHttp);
            }
        }

        // FormData im Format Key / ByteArrayData 
        // Durch die Mehrere Formate die dieser PArser bedient
        // vorallem beim MultiParser wird hier ByteArrayData
        // und kein String verwendet
        private void AddFormData(string AKey, byte[] AValue)
        {
            // Leere Keys werden gleich verworfen
            if (AKey.Length == 0)
            {
                return;
            }

            try
            {
                // Any exception while adding is logged, and that form data is dropped.
                _hdFormData.Add(AKey, AValue);
            }
            catch (Exception ex)
            {
                _log.AddLog(new TLogEntry_Internal("Fehler [{1}] bei FormData-Key [{0}]", TLogTypes.WARNING, AKey, ex.ToString()));
            }
        }

        // Zum Parsen eines String von einem Array in die Params
        private void ParseParamString(string AValue)
        {
            // Example: "a=1&b&c=3" gives ("a","1"), ("b","") and ("c","3").
            while (AValue.Length > 0)
            {
                string sParam = TStringParser.ExtractNextValue(ref AValue, "&");
                string sRest = sParam;

                // Key von Value trennen
                string sKey = TStringParser.ExtractNextValue(ref sRest, "=");

                AddParamString(sKey, sRest );
            }
        }

        // ByteArray
        private void ParseMultiPartFormData()
        {
            // Boundary extrahieren
            string sRestBoundary = _sContentType;

            // Der eigentliche Wert der Hinter Boundary= ist ist Wert den wir brauchen
            TStringParser.ExtractNextValue(ref sRestBoundary, "boundary=");


            // Example: "multipart/form-data; boundary=XYZ" leaves "XYZ". The "--" that precedes
            // each boundary line is not part of this pattern.
            byte[] baBoundary = Encoding.GetEncoding(HTTP_DEFAULT_ENCODING).GetBytes(sRestBoundary);
            byte[] baDataSep = Encoding.GetEncoding(HTTP_DEFAULT_ENCODING).GetBytes("\r\n\r\n");
            // Each part's data ends with CR LF and the "--" that opens the next boundary line;
            // cutting at the last CR LF removes both.
            byte[] baSepCut = Encoding.GetEncoding(HTTP_DEFAULT_ENCODING).GetBytes("\r\n");
            // The closing boundary is followed by "--", which ends parsing.
            byte[] baEndSep = Encoding.GetEncoding(HTTP_DEFAULT_ENCODING).GetBytes("--");



            _msPostBuffer.Seek(0, SeekOrigin.Begin);
            // Skips the preamble up to and past the first boundary.
            TStringParser.ExtractNextValue(_msPostBuffer, baBoundary);

            while (_msPostBuffer.Position < _msPostBuffer.Length)
            {
                // Am Ende ist meistens noch ein `-- ` was hier aborfängt zu parsen
                long iEndPos = TStringParser.IndexOf(_msPostBuffer, baEndSep);
                // ist das ende Gefunden dann ist komplett schluß
                if (iEndPos == _msPostBuffer.Position)
                {
                    // Stops only when "--" starts exactly at the current position, which is right
                    // after the closing boundary.
                    return;
                }

                // Wir nehmen die erste Boundary und lesen sie aus
                byte[] bDispostion = TStringParser.ExtractNextValue(_msPostBuffer, baDataSep);

                // Boundary extrahieren
                byte[] bData = TStringParser.ExtractNextValue(_msPostBuffer, baBoundary);

                // Nicht sehr elegant aber braucht man .Net hat leider kein fertige Lösung von hinten an
                // Dem Ande eines Bytearay versuchen zu finden
                bData = TStringParser.ExtractCutLast(bData, baSepCut);

                // Inhalt extrahieren und durch Splitten und Werttrennung in die Values zerlegen
                string sValue = Encoding.GetEncoding(HTTP_DEFAULT_ENCODING).GetString(bDispostion);
                // Example: `Content-Disposition: form-data; name="f"; filename="a.txt"` gives seg1
                // `Content-Disposition: form-data`, seg2 `name="f"` and seg3 `filename="a.txt"`,
                // with any following Content-Type line attached to seg3.
                string sSeg1 = TStringParser.ExtractNextValue(ref sValue, ";").Trim();

                // Keys extrahieren
                string sSeg2 = TStringParser.ExtractNextValue(ref sValue, ";").Trim();

                // Werte extrahieren
                string sSeg3 = TStringParser.ExtractNextValue(ref sValue, ";").Trim();

                // Hat sich nur zu "empfehlen da durch name= und name = oder name ="  Übereinstimmungen
                // entstehen können wird hier nur der "name" Wert extrahiert.
                string sRestSeg2 = sSeg2;
                TStringParser.ExtractNextValue(ref sRestSeg2, "\"");
                // Takes the text between the first pair of quotes, so spacing around '=' does not
                // matter.
                string sParName = TStringParser.ExtractNextValue(ref sRestSeg2, "\"");

                // Handelt es sich um einen Form-Data-Wert oder um ein File?
                // Files haben zwei "; " zusätzlich
                if (sSeg3.Length == 0)
                {
                    // A plain field's bytes are URL-encoded, so the value takes the same form as
                    // query-string values in the params.
                    string sParValue = HttpUtility.UrlEncode(bData);
                    AddParamString(sParName, sParValue );
                }
                else
                {
                    sRestSeg2 = sSeg3;
                    TStringParser.ExtractNextValue( ref sRestSeg2, "\"");
                    string sParValue = TStringParser.ExtractNextValue(ref sRestSeg2, "\"");

                    // For a file, the param holds the file name and the bytes are stored as form
                    // data under the same key.
                    AddParamString(sParName, sParValue);
                    AddFormData(sParName, bData);
                }
            }
        }

        public THttpRequestBuilder(ILog ALog) : base(ALog) 
        {
        }

        // Build Methoden

        public void SetRemoteIP(string ARemoteIP)
        {
            if (ARemoteIP == null)
            {
                throw new ArgumentNullException("Remote-IP ist nicht vorhanden");
            }

            _sRemoteIP = ARemoteIP;
        }


        public void SetRequestLine(string ARawHTTPCommand, String ACommand, String ADocument, String AParams, string AVersion)
        {
            if (ARawHTTPCommand == null)
            {
                throw new ArgumentNullException("RawHTTPCommand ist nicht vorhanden");
            }

            if (ACommand == null)
            {
                throw new ArgumentNullException("HTTP-Command ist nicht vorhanden");
            }

            if (ADocument == null)
            {
                throw new ArgumentNullException("HTTP-Document ist nicht vorhanden");
            }

            if (AParams == null)
            {
                throw new ArgumentNullException("HTTP-Params ist nicht vorhanden");
            }

            if (AVersion == null)
            {
                throw new ArgumentNullException("HTTP-Version ist nicht vorhanden");
            }

            _sRawHTTPCommand = ARawHTTPCommand;
            // Upper-casing lets a lowercase "post" still match "POST" in ReadPostParams.
            _sCommand = ACommand.ToUpper();
            // Only the document is URL-decoded here; the params stay raw.
            _sDocument = HttpUtility.UrlDecode(ADocument);
            _sGetParams = AParams;
            _sVersion = AVersion;
        }

        public void ClearRawHeader()
        {
            // Keys are case-insensitive, so "content-length" is found as "Content-Length".
            _hdRawHeader = new Hashtable(StringComparer.OrdinalIgnoreCase);
            _sbRawHeader = new StringBuilder();
        }

        public void AddRawHeaderLine(string AHeaderLine)
        {
            // Hier noch die komplett tranze in den Buffer laden
            _sbRawHeader.Append(AHeaderLine + "\r\n");

            string sSegments = AHeaderLine;
            // Splits only at the first colon. Example: "Host: srv:8080" gives key "Host" and value
            // "srv:8080".
            string sKey = TStringParser.ExtractNextValue(ref sSegments, ":");
            sSegments = sSegments.Trim();

            try
            {
                // With a repeated header the first value wins, and later ones are logged and kept
                // only in the raw text.
                _hdRawHeader.Add(sKey, sSegments);
            }
            catch (ArgumentException ex)
            {
                _log.AddLog(new TLogEntry_Internal("Fehler [{1}] Header-Line [{0}] mit diesem Key ist bereits vorhanden und wird daher entfernt",
					 TLogTypes.WARNING, AHeaderLine , ex.ToString()));
            }
        }

        public void ProcessRawHeader()
        {
            _sAccept = GetStringListValue(_hdRawHeader, "Accept");
            _sAcceptCharSet = GetStringListValue(_hdRawHeader, "Accept-Charset");
            _sAcceptEncoding = GetStringListValue(_hdRawHeader, "Accept-Encoding");
            _sAcceptLanguage = GetStringListValue(_hdRawHeader, "Accept-Language");
            _sHost = GetStringListValue(_hdRawHeader, "Host");
            _sFrom = GetStringListValue(_hdRawHeader, "From");
            _sReferer = GetStringListValue(_hdRawHeader, "Referer");
            _sUserAgent = GetStringListValue(_hdRawHeader, "User-Agent");
            _sRange = GetStringListValue(_hdRawHeader, "Range");
            _sConnection = GetStringListValue(_hdRawHeader, "Connection");
            _sContentVersion = GetStringListValue(_hdRawHeader, "Content-Version");
            _sContentEncoding = GetStringListValue(_hdRawHeader, "Content-Encoding");
            _sContentLanguage = GetStringListValue(_hdRawHeader, "Content-Language");
            _sContentType = GetStringListValue(_hdRawHeader, "Content-Type");
            _sPragma = GetStringListValue(_hdRawHeader, "Pragma");
            _iContentLength = ParseIntValue(_hdRawHeader, "Content-Length");
            _dDate = ParseDateTimeValue(_hdRawHeader, "Date");
            _dLastModified = ParseDateTimeValue(_hdRawHeader, "Last-Modified");
            _dExpires = ParseDateTimeValue(_hdRawHeader, "Expires");
        }


        // Die Paramliste wird hier zerlegt
        public void ProcessParams()
        {
            // GET params are parsed before the body, so they come first in the list.
            ParseParamString(_sGetParams);
            // Rewinds because ReadPostParams leaves the position at the end of the buffer.
            _msPostBuffer.Seek(0, SeekOrigin.Begin);

            // The match is case-sensitive, and the marker may appear anywhere in the content type.
            if (_sContentType.IndexOf(CONTENTTYPE_MULTIPART) > -1)
            {
                ParseMultiPartFormData();
            }
            else
            {
                // Any other body is parsed like a query string, for example "a=1&b=2".
                StreamReader sr = new StreamReader(_msPostBuffer, Encoding.GetEncoding(HTTP_DEFAULT_ENCODING));
                ParseParamString(sr.ReadToEnd());
            }

            UpdateEncoding();
        }
    }
}
