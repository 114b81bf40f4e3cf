/*
 * Serves HTTP requests on one accepted socket, looping in DoProcessing for as long as each request
 * asks for keep-alive. Each request goes through ProcessClient. ProcessRequest reads the header
 * bytes up to the blank line into a memory buffer, parses the request line and header lines from
 * it, then reads the body into the builder's PostParams. The PreHTTPSettings and DoHTTPExecute
 * hooks let a subclass fill the response, and ProcessResponse writes the status line, the headers
 * and, only for code 200, the content. _bKeepAlive is set per request in ProcessClient and read by
 * DoProcessing; socket and thread-abort exceptions are rethrown at every level, while other errors
 * are logged and become a 400 or 500 response.
 */
namespace nsBELLATIA.nsNetwork.nsHttp
{
  using System;
  using System.IO;
  using System.Net;
  using System.Net.Sockets;
  using System.Threading;
  using System.Web;
  using System.Globalization;
  using System.Text;
  using System.Collections;
  using System.Collections.Specialized;
  using nsXMLLogServer.nsTypes;
  using nsXMLLogServer.nsLogEntrys;

  /// <summary>
  /// Implementierung eines Serverclients
  /// </summary> 
  public class THttpConnection : nsTcp.TTcpConnection
  {
    /// <summary>
    /// Size of every chunk buffer used here, for socket reads of header and body and for sending a
    /// stream, so a single read or send moves at most this many bytes.
    /// </summary>
    private const int  NETWORKSTREAM_READBUFFER_SIZE = 1024;
    /// <summary>
    /// Set afresh for each request in ProcessClient and stays false until the parsed request asks
    /// for keep-alive; DoProcessing ends the connection when it is false after a request.
    /// </summary>
    private          bool     _bKeepAlive             = false;
    /// <summary>
    /// Multiplied by 1000 to get the microseconds Socket.Poll expects, so it is read as
    /// milliseconds; a value of 15000 would mean a first wait of 15 s.
    /// </summary>
    private          int      _iKeepAliveTimeout      = THttpRequestInfo.KEEPALIVE_TIMEOUT;

    public THttpConnection(ILog ALog, Socket ASocketClient)
      : base(ALog, ASocketClient)
    {
    }

    private void ReadRemoteIP(THttpRequestBuilder ARequestBuilder)
    {
      // Only an IP endpoint yields an address; for any other endpoint type the builder's remote IP
      // is left unset.
      if (_soClient.RemoteEndPoint is System.Net.IPEndPoint)
      {
        System.Net.IPEndPoint ipEndPoint = (System.Net.IPEndPoint)(_soClient.RemoteEndPoint);
        ARequestBuilder.SetRemoteIP(ipEndPoint.Address.ToString());
      }
    }

    private void ReadRequestLine(StreamReader AStreamReader, THttpRequestBuilder ARequestBuilder)
    {
      string     sRequestLine = AStreamReader.ReadLine();
      // Keeps the full line, because sRequestLine is passed by ref to the extraction calls below
      // and may be changed by them.
      string     sRequestLine_Copy = sRequestLine;

      // "GET /function.html HTTP/1.1" auslesen
      //---------------------------------------------
      string     sCommand = TStringParser.ExtractNextValue(ref sRequestLine, " ");
      string     sRemainingCommand = TStringParser.ExtractNextValue(ref sRequestLine, " ");
      string     sHTTPVersion = TStringParser.ExtractNextValue(ref sRequestLine, " ");

      // Die verbliebenden Daten auf Params und Anchor aufsplitten
      //----------------------------------------------------------
      string     sCalledURL = TStringParser.ExtractNextValue(ref sRemainingCommand, "?");
      string     sParams = TStringParser.ExtractNextValue(ref sRemainingCommand, "#");

      ARequestBuilder.SetRequestLine(sRequestLine_Copy, sCommand, sCalledURL, sParams, sHTTPVersion);
    }

    /// <summary>
    /// Reads header lines until the empty one, which comes from the lone CR that ReadRawHeader
    /// leaves at the end of the buffer: for "GET / HTTP/1.1\r\nHost: a\r\n\r\n" the buffer holds
    /// "...Host: a\r\n\r", and ReadLine returns "Host: a" and then "" from that CR.
    /// </summary>
    private void ReadRequestHeader(StreamReader AStreamReader, THttpRequestBuilder ARequestBuilder)
    {
      string      sInputLine;

      ARequestBuilder.ClearRawHeader();

      // HTTP-Request-Header auslesen bis eine Leerzeile auftritt
      // (leere Zeile wird beim auslesen des Headers nicht mit gelesen)
      //-----------------------------------------------------------------
      while (true)
      {
        sInputLine = AStreamReader.ReadLine();
        
        if (sInputLine.Length == 0)
          break;

        // Einzelne Zeilen im Raw-Header ablegen
        //--------------------------------------
        ARequestBuilder.AddRawHeaderLine(sInputLine);
      }

      // The builder processes the collected lines once, after the whole header is in.
      ARequestBuilder.ProcessRawHeader();
    }

    /// <summary>
    /// Fills PostParams from position 0, first with the bytes ReadRawHeader already received past
    /// the blank line. With a positive Content-Length it reads on until the stream is at least that
    /// long. Without one it drains only bytes already waiting on the socket, and only for POST;
    /// other commands keep just those first bytes.
    /// </summary>
    private void ReadPostParams(byte[] AFirstBodyBuffer, THttpRequestBuilder ARequestBuilder)
    {
      // PostParams immer im MemoryStream ablegen
      // (auch Seek funktioniert)...
      //-----------------------------------------------------------------
      MemoryStream  msTarget = ARequestBuilder.PostParams;

      // Bereits mit dem Header gelesene Body-Daten zuerst ablegen
      //----------------------------------------------------------------------
      msTarget.Seek(0, SeekOrigin.Begin);
      msTarget.Write(AFirstBodyBuffer, 0, AFirstBodyBuffer.Length);

      if (ARequestBuilder.ContentLength > 0)
      {
        int           iChunkSize = NETWORKSTREAM_READBUFFER_SIZE;
        int           iBytesRead = 0;
        byte[]        iChunkBuffer = new byte[iChunkSize];
        // Start of the overall 600 s limit for the body read.
        DateTime      dtStart = DateTime.Now;

        // The stream length, not a count of new bytes, is compared, so bytes from the header read
        // count toward Content-Length; Content-Length 3000 with 500 early bytes needs 2500 more
        // from the socket.
        while (ARequestBuilder.ContentLength > msTarget.Length)
        {
          // Receive is called only when data is waiting, so it does not block; otherwise 0 bytes
          // are written, which adds nothing.
          iBytesRead = (_soClient.Available > 0) ? _soClient.Receive(iChunkBuffer, 0, iChunkSize, SocketFlags.None) : 0;
          msTarget.Write(iChunkBuffer, 0, iBytesRead);
          if (iBytesRead <= 0)
          {
            // When nothing is waiting, WaitForRequestBytes blocks for the keep-alive timeout and
            // then up to another 10 s; a result of 0, which it also gives on any socket error,
            // aborts with a ConnectionAborted SocketException.
            if (WaitForRequestBytes() <= 0)
            {
              _log.AddLog(new TLogEntry_Internal("Server WaitForPostData-Timeout von [10] Sekunden wurde überschritten, Verbindung wird getrennt", TLogTypes.Error));
              throw new SocketException((int)SocketError.ConnectionAborted);
            }

            // Caps the whole body read at 600 s from its start, however often the single waits
            // succeed.
            if ((DateTime.Now - dtStart).TotalSeconds > 600)
            {
              _log.AddLog(new TLogEntry_Internal("Server WaitForPostRead-Timeout von [600] Sekunden wurde überschritten, Verbindung wird getrennt", TLogTypes.Error));
              throw new SocketException((int)SocketError.ConnectionAborted);
            }
            Thread.Sleep(1);
          }
        }
      }
      else
      if (ARequestBuilder.Command.Equals("POST"))
      {
        int           iChunkSize = NETWORKSTREAM_READBUFFER_SIZE;
        int           iBytesRead = 0;
        byte[]        iChunkBuffer = new byte[iChunkSize];

        // With no Content-Length nothing is awaited here, so body bytes that arrive after this
        // loop ends are not read.
        while (_soClient.Available > 0)
        {
          iBytesRead = _soClient.Receive(iChunkBuffer, 0, iChunkSize, SocketFlags.None);
          msTarget.Write(iChunkBuffer, 0, iBytesRead);
        }
      }
    }

    /// <summary>
    /// Copies socket bytes into ATargetStream until CR LF CR LF is seen and returns the bytes after
    /// it in the same chunk as the start of the body. iHeaderMatchVector counts the bytes of that
    /// sequence matched so far, so a sequence split over two chunks is still found. The final LF is
    /// not written, which leaves the trailing CR that ReadRequestHeader reads as the empty end
    /// line.
    /// </summary>
    private byte[] ReadRawHeader(Stream ATargetStream)
    {
      // ISO-8859-1 gives one byte per character, the same encoding ProcessRequest uses to parse
      // the header.
      byte[]        CR_LF_CR_LF = Encoding.GetEncoding("ISO-8859-1").GetBytes("\r\n\r\n");
      int           iHeaderMatchVector = 0;
      // Both 30 s checks below measure from this one start, so the whole header must arrive within
      // about 30 s, not each chunk.
      DateTime      dtStart = DateTime.Now;
      int           iChunkSize = NETWORKSTREAM_READBUFFER_SIZE;
      byte[]        iChunkBuffer = new byte[iChunkSize];
      int           iBytesRead = 0;

      try
      {
        while (true)
        {
          // Auf Daten vom Client warten
          //------------------------------
          while (_soClient.Available <= 0)
          {
            if ((DateTime.Now - dtStart).TotalSeconds > 30)
            {
              _log.AddLog(new TLogEntry_Internal("Server WaitForRead-Timeout von [30] Sekunden wurde überschritten, Verbindung wird getrennt", TLogTypes.Error));
              throw new SocketException((int)SocketError.ConnectionAborted);
            }
            Thread.Sleep(1);
          }

          iBytesRead = _soClient.Receive(iChunkBuffer, 0, iChunkSize, SocketFlags.None);

          for (int i=0; i < iBytesRead; i++)
          {
            // A chunk ending in "...\r\n\r" leaves the count at 3, and a next chunk starting with
            // "\n" completes the match at i = 0.
            if (CR_LF_CR_LF[iHeaderMatchVector] == iChunkBuffer[i])
            {
              iHeaderMatchVector++;
              if (iHeaderMatchVector >= CR_LF_CR_LF.Length)
              {
                // Writes bytes 0 to i-1, so the match's last LF at i is left out; the earlier part
                // of a split match was already written with the previous chunk.
                ATargetStream.Write(iChunkBuffer, 0, i);
                // Counts the bytes after the LF: 1024 read with the LF at i = 99 leaves 924 body
                // bytes to copy out.
                int iRemainLength = iBytesRead - i - 1;
                if (iRemainLength > 0)
                {
                  byte[] iFirstBodyBuffer = new byte[iRemainLength];
                  Array.Copy(iChunkBuffer, i+1, iFirstBodyBuffer, 0, iRemainLength);
                  return iFirstBodyBuffer;
                }

                // An empty array, not null, so ReadPostParams can write it without a check.
                return new byte[0];
              }
            }
            else
              iHeaderMatchVector = 0;
          }

          // No terminator in this chunk, so all of it is header, including any partial match whose
          // count carries into the next chunk.
          ATargetStream.Write(iChunkBuffer, 0, iBytesRead);

          if ((DateTime.Now - dtStart).TotalSeconds > 30)
          {
            _log.AddLog(new TLogEntry_Internal("Server Read-Timeout von [30] Sekunden wurde überschritten, Verbindung wird getrennt", TLogTypes.Error));
            throw new SocketException((int)SocketError.ConnectionAborted);
          }
        }
      }
      finally
      {
        // Rewinding on every exit lets the StreamReader in ProcessRequest read the header from its
        // first byte.
        ATargetStream.Seek(0, SeekOrigin.Begin);
      }
    }

    /// <summary>
    /// Returns the number of waiting bytes, blocking first if there are none. Poll waits up to the
    /// keep-alive timeout, then, if still nothing is waiting and the socket reports connected, up
    /// to another 10,000,000 µs (10 s). Poll also returns when the peer closes, with Available
    /// still 0, and exceptions are swallowed, so callers see 0 for closed, idle and failing sockets
    /// alike.
    /// </summary>
    private int WaitForRequestBytes()
    {
      int  iResult = 0;

      try
      {
        if (_soClient.Available == 0)
        {
          // Wartezeit bis Server Socket für eine weitere Verwendung aufgibt
          //-----------------------------------------------------------------
          _soClient.Poll(_iKeepAliveTimeout * 1000, SelectMode.SelectRead);
          if ((_soClient.Available == 0) && (_soClient.Connected))
          {
            _soClient.Poll(10000000, SelectMode.SelectRead);
          }
        }
        iResult = _soClient.Available;
      }
      catch {}

      return iResult;
    }

    /// <summary>
    /// Skips the header when the value is null or empty, so unset string fields produce no line;
    /// lines are written as "Name:Value" with no space after the colon.
    /// </summary>
    private void WriteResponseHeaderLine(StreamWriter AStreamWriter, string AName, string AValue)
    {
      if (AValue == null)
        return;

      if (AValue.Length == 0)
        return;

      AStreamWriter.WriteLine(AName + ":" + AValue);
    }

    /// <summary>
    /// Numeric values are always written, including 0.
    /// </summary>
    private void WriteResponseHeaderLine(StreamWriter AStreamWriter, string AName, int AValue)
    {
      AStreamWriter.WriteLine(AName + ":" + AValue.ToString());
    }

    private void WriteResponseHeaderLine(StreamWriter AStreamWriter, string AName, long AValue)
    {
      AStreamWriter.WriteLine(AName + ":" + AValue.ToString());
    }


    /// <summary>
    /// DateTime.MinValue marks an unset date and writes nothing; other values are converted to UTC
    /// and formatted with the invariant RFC 1123 pattern, which ends in "GMT".
    /// </summary>
    private void WriteResponseHeaderLine(StreamWriter AStreamWriter, string AName, DateTime AValue)
    {
      if (AValue.Equals(DateTime.MinValue))
        return;

      DateTimeFormatInfo dtfi = CultureInfo.InvariantCulture.DateTimeFormat;
      string             rfcDate =  AValue.ToUniversalTime().ToString(dtfi.RFC1123Pattern, dtfi);

      AStreamWriter.WriteLine(AName + ":" + rfcDate);
    }

    /// <summary>
    /// A null ResponseText replaces the whole status line with code 500 and a fixed text, whatever
    /// ResponseCode holds.
    /// </summary>
    private void WriteResponseHeaderHeadLine(StreamWriter AStreamWriter, THttpResponseInfo AResponseBuilder)
    {
      if (AResponseBuilder.ResponseText == null)
        AStreamWriter.WriteLine(AResponseBuilder.HTTPVersion + " " + THttpResponseInfo.HTTP_RSCODE_INTERNALSERVERERROR + " Interner Server-Fehler");
      else
        AStreamWriter.WriteLine(AResponseBuilder.HTTPVersion + " " + AResponseBuilder.ResponseCode + " " +
                                AResponseBuilder.ResponseText);
    }

    /// <summary>
    /// Each entry goes through the string overload, so empty values are skipped; keys and values
    /// must be strings, because the casts throw InvalidCastException otherwise.
    /// </summary>
    private void WriteResponseHeaderLine(StreamWriter AStreamWriter, HybridDictionary ACustomHeader)
    {
      IDictionaryEnumerator en = ACustomHeader.GetEnumerator();

      while (en.MoveNext())
      {
        WriteResponseHeaderLine(AStreamWriter, (string)en.Key, (string)en.Value);
      }
    }

    /// <summary>
    /// Sends the whole stream from position 0, whatever its current position, in chunks of up to
    /// 1024 bytes until Read returns 0.
    /// </summary>
    private void WriteResponseToSocket(Stream AStream)
    {
      int             iChunkSize = NETWORKSTREAM_READBUFFER_SIZE;
      int             iBytesRead = 0;
      byte[]          iChunkBuffer = new byte[iChunkSize];

      AStream.Seek(0, SeekOrigin.Begin);
      while ((iBytesRead = AStream.Read(iChunkBuffer, 0, iChunkSize)) > 0)
      {
        _soClient.Send(iChunkBuffer, 0, iBytesRead, SocketFlags.None);
      }
    }

    /// <summary>
    /// Builds the complete header in a memory buffer and sends it in one pass, so nothing is sent
    /// if building fails partway; with ANoContent the Content-Length line says 0 regardless of
    /// ContentLength.
    /// </summary>
    private void WriteResponseHeader(THttpResponseInfo AResponseBuilder, bool ANoContent)
    {
      StreamWriter            swTarget = new StreamWriter(new MemoryStream(), System.Text.Encoding.GetEncoding("ISO-8859-1"));

      try
      {
        // With AutoFlush off nothing reaches the memory stream until the Flush below, which must
        // come before BaseStream is sent.
        swTarget.AutoFlush = false;
        swTarget.NewLine = "\r\n"; // HTTP verlangt CRLF, auch wo Environment.NewLine nur LF ist
        
        // Response - Header
        //------------------
        WriteResponseHeaderHeadLine(swTarget, AResponseBuilder);
        WriteResponseHeaderLine(swTarget, "Date", AResponseBuilder.Date);
        WriteResponseHeaderLine(swTarget, "Last-Modified", AResponseBuilder.LastModified);
        WriteResponseHeaderLine(swTarget, "Server", AResponseBuilder.Server);
        WriteResponseHeaderLine(swTarget, "Accept-Ranges", AResponseBuilder.AcceptRanges);
        WriteResponseHeaderLine(swTarget, "Connection", AResponseBuilder.Connection);
        WriteResponseHeaderLine(swTarget, "Location", AResponseBuilder.Location);

        WriteResponseHeaderLine(swTarget, "Content-Version", AResponseBuilder.ContentVersion);
        WriteResponseHeaderLine(swTarget, "Content-Encoding", AResponseBuilder.ContentEncoding);
        WriteResponseHeaderLine(swTarget, "Content-Language", AResponseBuilder.ContentLanguage);
        WriteResponseHeaderLine(swTarget, "Content-Type", AResponseBuilder.ContentType);
        // Content-Length is always written, because the int and long overloads never skip.
        if (ANoContent)
          WriteResponseHeaderLine(swTarget, "Content-Length", 0);
        else
          WriteResponseHeaderLine(swTarget, "Content-Length", AResponseBuilder.ContentLength);

        WriteResponseHeaderLine(swTarget, "Cache-Control", AResponseBuilder.CacheControl);
        WriteResponseHeaderLine(swTarget, "Expires", AResponseBuilder.Expires);
        WriteResponseHeaderLine(swTarget, "Pragma", AResponseBuilder.Pragma);

        WriteResponseHeaderLine(swTarget, AResponseBuilder.CustomHeader);

        // The empty CRLF line ends the header, and any content follows directly.
        swTarget.WriteLine();

        // Write Header to browser
        //--------------------------
        swTarget.Flush();
        WriteResponseToSocket(swTarget.BaseStream);
      }
      finally
      {
        // Closing the writer also closes its memory stream.
        swTarget.Close();
      }
    }
    
    /// <summary>
    /// Sends nothing when the content stream is empty, while the header still carries
    /// ContentLength.
    /// </summary>
    private void WriteResponseContent(THttpResponseInfo AResponseBuilder)
    {
      // Content an Browser senden
      //--------------------------
      if (AResponseBuilder.ContentStream.Length > 0)
        WriteResponseToSocket(AResponseBuilder.ContentStream);
    }

    /// <summary>
    /// Parses the whole request into ARequest. Errors other than socket and thread-abort exceptions
    /// are logged, set ResponseCode to 400 and return false; the two rethrown kinds propagate out
    /// of DoProcessing.
    /// </summary>
    private bool ProcessRequest(THttpRequestBuilder ARequest, THttpResponseInfo AResponse)
    {
      try
      {
        ReadRemoteIP(ARequest);
        MemoryStream msBuffer = new MemoryStream();
        try
        {
          byte[] iFirstBodyBuffer = ReadRawHeader(msBuffer);
          // The request line and the header lines come from this one reader in order, so
          // ReadRequestLine must run before ReadRequestHeader.
          StreamReader srSource = new StreamReader(msBuffer, System.Text.Encoding.GetEncoding("ISO-8859-1"));
          ReadRequestLine(srSource, ARequest);
          ReadRequestHeader(srSource, ARequest);
          // The body is read last because ReadPostParams needs the Content-Length and command
          // parsed from the header.
          ReadPostParams(iFirstBodyBuffer, ARequest);
          return true;
        }
        finally
        {
          msBuffer.Close();
        }
      }
      catch (Exception E)
      {
        if (E is ThreadAbortException)
          throw (E);
        else
        if (E is SocketException)
          throw (E);

        _log.AddLog(new TLogEntry_Internal("Fehler [{0}] beim bearbeiten des Requests", TLogTypes.Error, E.ToString()));
        AResponse.ResponseCode = THttpResponseInfo.HTTP_RSCODE_BADREQUEST;
      }

      return false;
    }

    /// <summary>
    /// Runs the subclass handler; any exception other than a socket or thread-abort exception is
    /// logged, sets code 500 and returns false.
    /// </summary>
    private bool ProcessExecute(THttpRequestBuilder ARequest, THttpResponseInfo AResponse)
    {
      try
      {
        DoHTTPExecute(ARequest, AResponse, _log);
        return true;
      }
      catch (Exception E)
      {
        if (E is ThreadAbortException)
          throw (E);
        else
        if (E is SocketException)
          throw (E);

        _log.AddLog(new TLogEntry_Internal("Fehler [{0}] beim bearbeiten des Requests", TLogTypes.Error, E.ToString()));

        AResponse.ResponseCode = THttpResponseInfo.HTTP_RSCODE_INTERNALSERVERERROR;
      }

      return false;
    }

    /// <summary>
    /// Only code 200 sends the content; every other code sends the header alone with Content-Length
    /// 0. A failure while writing is logged and returns false.
    /// </summary>
    private bool ProcessResponse(THttpResponseInfo AResponse)
    {
      try
      {
        if (AResponse.ResponseCode == THttpResponseInfo.HTTP_RSCODE_OK)
        {
          WriteResponseHeader(AResponse, false);
          WriteResponseContent(AResponse);
        }
        else
          WriteResponseHeader(AResponse, true);

        return true;
      }
      catch (Exception E)
      {
        if (E is ThreadAbortException)
          throw (E);
        else
        if (E is SocketException)
          throw (E);

        _log.AddLog(new TLogEntry_Internal("Fehler [{0}] beim erzeugen einer Response", TLogTypes.Error, E.ToString()));
      }

      return false;
    }

    /// <summary>
    /// Handles one request: parse, hooks, execute, respond. When parsing or executing fails, the
    /// plain exception thrown here is caught below, which sends the response with the 400 or 500
    /// code already set and returns false.
    /// </summary>
    private bool ProcessClient(THttpRequestBuilder ARequest, THttpResponseInfo AResponse)
    {
      try
      {
        // Reset first, so a request that fails to parse leaves the connection to be closed.
        _bKeepAlive = false;
        if (!ProcessRequest(ARequest, AResponse))
        {
          _log.AddLog(new TLogEntry_Internal("Fehler beim bearbeiten des Requests", TLogTypes.Error));
          throw new Exception("Fehler beim bearbeiten des Requests");
        }

        // The hook runs before ProcessParams and before ResponseCode is set to 200 below, so a
        // code set in the hook is overwritten.
        PreHTTPSettings(ARequest, AResponse);
        ARequest.ProcessParams();
        // Keep-alive is decided before execution, so when DoHTTPExecute fails, the 500 response is
        // sent and the connection still stays open if the client asked for keep-alive.
        _bKeepAlive = ARequest.CheckConnectionKeepAlive();
        if (_bKeepAlive)
        {
          AResponse.Connection = "Keep-Alive";
        }

        // Request ausführen
        //-----------------------------------
        AResponse.ResponseCode = THttpResponseInfo.HTTP_RSCODE_OK;
        if (!ProcessExecute(ARequest, AResponse))
        {
          _log.AddLog(new TLogEntry_Internal("Fehler beim ausführen des Requests", TLogTypes.Error));
          throw new Exception("Fehler beim ausführen des Requests");
        }
      }
      catch (Exception E)
      {
        if (E is ThreadAbortException)
          throw (E);
        else
        if (E is SocketException)
          throw (E);

        _log.AddLog(new TLogEntry_Internal("Fehler [{0}] beim verarbeiten eines Client-Requests", TLogTypes.Error, E.ToString()));
        // The result is ignored, because the request already counts as failed.
        ProcessResponse(AResponse);
        return false;
      }

      // Response nachbereiten
      //----------------------
      if (!ProcessResponse(AResponse))
      {
        _log.AddLog(new TLogEntry_Internal("Fehler beim erzeugen der Response", TLogTypes.Error));
        return false;
      }

      return true;
    }
    

    /// <summary>
    /// Wird vor der HTTP-Anfrage aufgerufen, und bietet
    /// somit die Möglichkeit, diese zu manipulieren, sowie
    /// Einstellungen vor der Bearbeitung der Anfrage zu
    /// definieren
    /// </summary>
    /// <param name="AHttpRequest">
    /// HTTP-Anfrage vom Client
    /// </param>
    /// <param name="AHttpResponse">
    /// HTTP-Antwort des Servers
    /// </param>
    protected virtual void PreHTTPSettings(THttpRequestInfo AHttpRequest, THttpResponseInfo AHttpResponse)
    {}

    /// <summary>
    /// Wird aufgerufen, um die HTTP-Anfrage zu bearbeiten
    /// </summary>
    /// <param name="AHttpRequest">
    /// HTTP-Anfrage vom Client
    /// </param>
    /// <param name="AHttpResponse">
    /// HTTP-Antwort des Servers
    /// </param>
    /// <param name="ALog">
    /// Log-Server
    /// </param>
    protected virtual void DoHTTPExecute(THttpRequestInfo AHttpRequest, THttpResponseInfo AHttpResponse, ILog ALog)
    {}

    /// <summary>
    /// Serves requests on the socket one after another. Each pass first waits for request bytes; 0
    /// bytes, from an idle timeout, a closed peer or a socket error, ends the method with true.
    /// Without keep-alive the loop returns after one request with whether it succeeded; socket and
    /// thread-abort exceptions from the steps pass out of this method.
    /// </summary>
    protected sealed override bool DoProcessing()
    {
      while (true)
      {
        // Auf weitere Nachrichten warten
        //----------------------------------------------------------------
        if (WaitForRequestBytes() == 0)
        {
          _log.AddLog(new TLogEntry_Internal("Verbindung wurde von Peer zurück gesetzt", TLogTypes.Debug));
          return true;
        }

        THttpRequestBuilder  httpRequest = new THttpRequestBuilder(_log);
        THttpResponseInfo    httpResponse = new THttpResponseInfo(_log);
        try
        {
          bool  bProcessed = false;

          // Client abfrage verarbeiten
          //---------------------------
          if (ProcessClient(httpRequest, httpResponse))
          {
            // Ergebnis setzen, damit Verbindung bei Bedarf gehalten wird....
            //----------------------------------------------------------------
            bProcessed = true;
          }
          else
          {
            _log.AddLog(new TLogEntry_Internal("Fehler beim verarbeiten eines Clients", TLogTypes.Error));
          }

          // Verbindung soll nur temporär gehalten werden
          //---------------------------------------------
          if (!_bKeepAlive)
          {
            return bProcessed;
          }
        }
        finally
        {
          // Both objects are closed on every pass, also when the loop continues for keep-alive or
          // an exception leaves the method.
          httpRequest.Close();
          httpResponse.Close();
        }
      }
    }
  }
}
