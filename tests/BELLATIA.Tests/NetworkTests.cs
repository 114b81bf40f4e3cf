/*
 * Starts real HTTP and TCP servers on a free loopback port, drives them with raw sockets and
 * checks the exact response text. The test connection classes echo what the server parsed from a
 * request: command, document, parameters and form data. A Request helper reads the header up to
 * the blank line and then Content-Length bytes of body. Two further tests check TStringParser,
 * splitting strings at a separator and searching and cutting byte streams. Every server test stops
 * its server in a finally block.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using nsBELLATIA.nsNetwork;
using nsBELLATIA.nsNetwork.nsHttp;
using nsBELLATIA.nsNetwork.nsTcp;
using nsXMLLogServer.nsLogServer;
using nsXMLLogServer.nsTypes;
using Xunit;

namespace nsBELLATIA.nsTests
{
    /// <summary>
    /// HTTP-Verbindung der Tests: antwortet mit Befehl, Dokument, Parametern und Datei-Längen.
    /// </summary>
    public class TTestHttpConnection : THttpConnection
    {
        public TTestHttpConnection(ILog ALog, Socket ASocketClient) : base(ALog, ASocketClient) { }

        /// <summary>
        /// Three fixed documents trigger a handler exception, a redirect and a 404. Any other
        /// request is echoed as "Command|Document|", then "key=value;" for each parameter, then
        /// "|key:content" for each form-data entry.
        /// </summary>
        protected override void DoHTTPExecute(THttpRequestInfo AHttpRequest, THttpResponseInfo AHttpResponse, ILog ALog)
        {
            if (AHttpRequest.Document == "/fail") throw new InvalidOperationException("Handler-Fehler");
            if (AHttpRequest.Document == "/redirect") { AHttpResponse.Redirect("/ziel"); return; }
            if (AHttpRequest.Document == "/missing") { AHttpResponse.ResponseCode = THttpResponseInfo.HTTP_RSCODE_NOTFOUND; return; }
            StringBuilder sbContent = new StringBuilder(AHttpRequest.Command + "|" + AHttpRequest.Document + "|");
            foreach (THttpParam hpParam in AHttpRequest.Params) sbContent.Append(hpParam.Key + "=" + hpParam.Value + ";");
            // Form-data values are cast to byte arrays and decoded as ASCII, so uploaded file
            // content comes back byte for byte in the echo.
            foreach (string sKey in AHttpRequest.FormData.Keys) sbContent.Append("|" + sKey + ":" + Encoding.ASCII.GetString((byte[])AHttpRequest.FormData[sKey]));
            AHttpResponse.ContentType = "text/plain";
            AHttpResponse.WriteContentText(sbContent.ToString());
        }
    }

    public class TTestHttpServer : THttpServer
    {
        public TTestHttpServer(ILogServer ALogServer) : base(ALogServer) { }

        /// <summary>
        /// Hands the factory TTestHttpConnection, so the echo format that the HTTP tests check
        /// comes from that class.
        /// </summary>
        protected override TConnectionFactory InitConnectionFactory(ILogServer ALogServer)
        {
            return new TConnectionFactory(ALogServer, typeof(TTestHttpConnection));
        }
    }

    /// <summary>
    /// Eigenes Zeilenprotokoll: jede Zeile kommt in Großbuchstaben zurück, "BYE" beendet; ohne Zeile ist die Anfrage gescheitert.
    /// </summary>
    public class TTestUpperConnection : TTcpConnection
    {
        public TTestUpperConnection(ILog ALog, Socket ASocketClient) : base(ALog, ASocketClient) { }

        protected override bool DoProcessing()
        {
            // The stream is created with ownsSocket false, so the socket stays with the base
            // connection. The loop stops at "BYE" or when the peer closes (ReadLine returns null).
            StreamReader srIn = new StreamReader(new NetworkStream(_soClient, false), Encoding.ASCII);
            int iLines = 0;
            // iLines is incremented after each echoed line, so a "BYE" on the first line leaves it
            // at 0.
            for (string sLine = srIn.ReadLine(); sLine != null && sLine != "BYE"; sLine = srIn.ReadLine(), iLines++)
                _soClient.Send(Encoding.ASCII.GetBytes(sLine.ToUpper() + "\n"));
            // Returning false when no line was echoed is what W2 finds in the log as a failed
            // request.
            return iLines > 0;
        }
    }

    public class TTestTcpServer : TTcpServer
    {
        public TTestTcpServer(ILogServer ALogServer) : base(ALogServer) { }

        protected override TConnectionFactory InitConnectionFactory(ILogServer ALogServer)
        {
            return new TConnectionFactory(ALogServer, typeof(TTestUpperConnection));
        }
    }

    public class NetworkTests
    {
        /// <summary>
        /// ISO-8859-1 maps each byte 0 to 255 to one char, so header bytes round-trip unchanged and
        /// a string's length equals its byte count.
        /// </summary>
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        /// <summary>
        /// RaiseExceptions is set to false on the log, and the tests read failures back from the
        /// log instead.
        /// </summary>
        internal static ILogServer NewLog()
        {
            TLogConfig lcConfig = new TLogConfig();
            lcConfig.RaiseExceptions = false;
            return TCoLogServer.CreateLogServer(lcConfig);
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the operating system choose a free port. The listener is
            // stopped again so the server can bind that port.
            TcpListener tlProbe = new TcpListener(IPAddress.Loopback, 0);
            tlProbe.Start();
            int iPort = ((IPEndPoint)tlProbe.LocalEndpoint).Port;
            tlProbe.Stop();
            return iPort;
        }

        private static T Start<T>(T AServer) where T : TTcpServer
        {
            // The port must be set before Active; the test requires Active to return true, meaning
            // the server is listening.
            AServer.ServerPort = FreePort();
            Assert.True(AServer.Active());
            return AServer;
        }

        private static Socket Connect(TTcpServer AServer)
        {
            Socket soClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // A 15 s receive timeout makes a hung server fail the test with a socket exception
            // instead of blocking it.
            soClient.ReceiveTimeout = 15000;
            soClient.Connect(IPAddress.Loopback, AServer.ServerPort);
            return soClient;
        }

        // Liest eine Antwort (Header bis Leerzeile, dann Content-Length Bytes); null, wenn die Verbindung vorher endet
        private static string Request(Socket ASocket, string ARequest)
        {
            ASocket.Send(Latin1.GetBytes(ARequest));
            MemoryStream msHeader = new MemoryStream();
            byte[] baByte = new byte[1];
            // Reads one byte at a time so that no byte past the blank line is consumed. If the
            // connection closes before the header ends, the method returns null.
            while (!Latin1.GetString(msHeader.ToArray()).EndsWith("\r\n\r\n", StringComparison.Ordinal))
            {
                if (ASocket.Receive(baByte) == 0) return null;
                msHeader.WriteByte(baByte[0]);
            }
            string sHeader = Latin1.GetString(msHeader.ToArray());
            int iPos = sHeader.IndexOf("Content-Length:", StringComparison.Ordinal) + "Content-Length:".Length;
            // The number is taken between "Content-Length:" and the next CRLF. int.Parse accepts
            // the leading space, so the helper reads both "Content-Length:0" and "Content-Length:
            // 0".
            byte[] baBody = new byte[int.Parse(sHeader.Substring(iPos, sHeader.IndexOf("\r\n", iPos, StringComparison.Ordinal) - iPos))];
            for (int iRead = 0; iRead < baBody.Length; )
                iRead += ASocket.Receive(baBody, iRead, baBody.Length - iRead, SocketFlags.None);
            return sHeader + Encoding.UTF8.GetString(baBody);
        }

        private static string Post(string AVersion, string AContentType, string ABody)
        {
            return "POST /post " + AVersion + "\r\nHost: localhost\r\nContent-Type: " + AContentType +
                   "\r\nContent-Length: " + Latin1.GetByteCount(ABody) + "\r\n\r\n" + ABody;
        }

        [Fact]
        public void W1_HttpServerAnswersGetFormPostMultipartWithKeepAliveAndClose()
        {
            TTestHttpServer hsServer = Start(new TTestHttpServer(NewLog()));
            string sTZ = Environment.GetEnvironmentVariable("TZ");
            // With the local zone set away from GMT, a Date header written in local time but
            // labelled GMT would differ from UtcNow by an hour or more. ClearCachedData makes the
            // changed TZ take effect.
            Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");   // Ortszeit ungleich GMT
            TimeZoneInfo.ClearCachedData();
            try
            {
                using (Socket soKeepAlive = Connect(hsServer))
                {
                    string sGet = Request(soKeepAlive, "GET /info?a=1&b=x%20y HTTP/1.1\r\nHost: localhost\r\n\r\n");
                    Assert.StartsWith("HTTP/1.1 200 OK\r\n", sGet);
                    int iDate = sGet.IndexOf("Date:", StringComparison.Ordinal) + "Date:".Length;
                    // Format "r" is the RFC 1123 pattern, so the Date value must be in that form.
                    DateTime dtDate = DateTime.ParseExact(sGet.Substring(iDate, sGet.IndexOf("\r\n", iDate, StringComparison.Ordinal) - iDate), "r", System.Globalization.CultureInfo.InvariantCulture);
                    Assert.True(Math.Abs((dtDate - DateTime.UtcNow).TotalMinutes) < 5, "Date: " + dtDate);
                    Assert.Contains("Connection:Keep-Alive\r\n", sGet);
                    Assert.Contains("Content-Type:text/plain\r\n", sGet);
                    // The query decodes %20 to a space. The parameters are echoed in request order
                    // as a=1 and b=x y.
                    Assert.EndsWith("\r\n\r\nGET|/info|a=1;b=x y;", sGet);
                    // A handler exception yields 500, and the same keep-alive socket still serves
                    // the next request.
                    Assert.StartsWith("HTTP/1.1 500 Interner Server-Fehler\r\n", Request(soKeepAlive, "GET /fail HTTP/1.1\r\nHost: localhost\r\n\r\n"));  // Verbindung bleibt

                    // zweite Anfrage auf derselben Verbindung, Formular mit Kodierung aus REQUESTENCODING
                    string sForm = Request(soKeepAlive, Post("HTTP/1.1", "application/x-www-form-urlencoded", "x=hallo+welt&y=%C3%A4&REQUESTENCODING=utf-8"));
                    // "+" becomes a space and %C3%A4 is decoded as UTF-8 because the form carries
                    // REQUESTENCODING=utf-8. REQUESTENCODING itself is also listed as a parameter.
                    Assert.EndsWith("POST|/post|x=hallo welt;y=\u00e4;REQUESTENCODING=utf-8;", sForm);

                    // fehlerhafte Anfrage: Antwort 400, danach wird die Verbindung geschlossen
                    Assert.StartsWith("HTTP/1.1 400 Ungültige Anfrage\r\n", Request(soKeepAlive, "GET /info HTTP/1.1\r\nContent-Length: x\r\n\r\n"));
                    // Poll waits up to 5,000,000 µs, that is 5 s. A Receive of 0 bytes then means
                    // the server closed the connection after the 400.
                    Assert.True(soKeepAlive.Poll(5000000, SelectMode.SelectRead) && soKeepAlive.Receive(new byte[1]) == 0);
                }

                using (Socket soClose = Connect(hsServer))
                {
                    // Multipart-Werte kommen unverändert an, in der Kodierung aus REQUESTENCODING ("\u00c3\u00a4" sind die UTF-8-Bytes von ä)
                    string sBody = "--GRENZE\r\nContent-Disposition: form-data; name=\"feld\"\r\n\r\na+b%41\r\n" +
                                   "--GRENZE\r\nContent-Disposition: form-data; name=\"umlaut\"\r\n\r\n\u00c3\u00a4\r\n" +
                                   "--GRENZE\r\nContent-Disposition: form-data; name=\"REQUESTENCODING\"\r\n\r\nutf-8\r\n" +
                                   "--GRENZE\r\nContent-Disposition: form-data; name=\"datei\"; filename=\"a.txt\"\r\nContent-Type: text/plain\r\n\r\nZeile1\r\nZeile2\r\n" +
                                   "--GRENZE--\r\n";
                    // An HTTP/1.0 request with no keep-alive header gets "Connection:close".
                    // Multipart values are not URL-decoded (a+b%41 stays), but the umlaut bytes
                    // are decoded with REQUESTENCODING even though that field comes later. The
                    // file field appears as datei=a.txt among the parameters, and its content,
                    // without the CRLF before the boundary, appears in the form data.
                    string sMultipart = Request(soClose, Post("HTTP/1.0", "multipart/form-data; boundary=GRENZE", sBody));
                    Assert.Contains("Connection:close\r\n", sMultipart);
                    Assert.EndsWith("POST|/post|feld=a+b%41;umlaut=\u00e4;REQUESTENCODING=utf-8;datei=a.txt;|datei:Zeile1\r\nZeile2", sMultipart);
                    // After a close response the server ends the connection, so Receive returns 0.
                    Assert.Equal(0, soClose.Receive(new byte[1]));
                }

                using (Socket soLower = Connect(hsServer))
                {
                    // Header-Namen in Kleinbuchstaben
                    string sBody = "--GRENZE\r\nContent-Disposition: form-data; name=\"feld\"\r\n\r\nwert\r\n--GRENZE--\r\n";
                    // The body is pure ASCII, so sBody.Length equals its byte count. Lowercase
                    // header names must be recognised just like the usual capitalised ones.
                    string sLower = Request(soLower, "POST /post HTTP/1.1\r\ncontent-type: multipart/form-data; boundary=GRENZE\r\n" +
                                                     "content-length: " + sBody.Length + "\r\nconnection: close\r\n\r\n" + sBody);
                    Assert.Contains("Connection:close\r\n", sLower);
                    Assert.EndsWith("POST|/post|feld=wert;", sLower);
                }
            }
            finally
            {
                // Restores the previous TZ and clears the cache again, so later tests see the
                // original zone; the server is stopped last.
                Environment.SetEnvironmentVariable("TZ", sTZ);
                TimeZoneInfo.ClearCachedData();
                hsServer.InActive();
            }
        }

        [Theory]
        [InlineData("/missing", "HTTP/1.1 404 Nicht gefunden\r\n", "Content-Length:0\r\n")]
        [InlineData("/redirect", "HTTP/1.1 302 Vorübergehend verschoben\r\n", "Location:/ziel\r\n")]
        [InlineData("/fail", "HTTP/1.1 500 Interner Server-Fehler\r\n", "Content-Length:0\r\n")]
        public void W1_HttpServerStatusCodesAndHandlerErrors(string ADocument, string AStatusLine, string AHeaderLine)
        {
            // The log is kept in a variable so the /fail case can inspect the failure counter and
            // the logged text.
            ILogServer lsLog = NewLog();
            TTestHttpServer hsServer = Start(new TTestHttpServer(lsLog));
            try
            {
                using (Socket soClient = Connect(hsServer))
                {
                    // HTTP/1.0 without a body; every case must answer with a header only, which is
                    // why the response ends in the blank line.
                    string sResponse = Request(soClient, "GET " + ADocument + " HTTP/1.0\r\n\r\n");
                    if (ADocument == "/fail")
                    {
                        // Ausnahme im Handler: Antwort 500, Fehler im Log
                        Assert.True(lsLog.GetLogFailureCounter() > 0);
                        Assert.Contains("Handler-Fehler", FailureText(lsLog));
                    }
                    Assert.StartsWith(AStatusLine, sResponse);
                    Assert.Contains(AHeaderLine, sResponse);
                    Assert.EndsWith("\r\n\r\n", sResponse);
                }
            }
            finally
            {
                hsServer.InActive();
            }
        }

        [Fact]
        public void W1_HttpServerEndsWaitingForMissingBody()
        {
            TTestHttpServer hsServer = Start(new TTestHttpServer(NewLog()));
            try
            {
                // The server expects 10 body bytes but gets 5. The test expects it to drop the
                // connection without a response, so Request returns null. The 15 s receive timeout
                // set in Connect is longer than that 10 s wait.
                using (Socket soClient = Connect(hsServer))
                {
                    // 10 Bytes angekündigt, 5 gesendet: nach der Wartezeit von 10 Sekunden wird die Verbindung getrennt
                    Assert.Null(Request(soClient, Post("HTTP/1.0", "text/plain", "12345").Replace("Content-Length: 5", "Content-Length: 10")));
                }
            }
            finally
            {
                hsServer.InActive();
            }
        }

        private static string FailureText(ILogServer ALog)
        {
            // Joins the text of all TLogEntry_Internal entries in the log pool, so Contains can
            // look for a message anywhere among them.
            StringBuilder sbAll = new StringBuilder();
            foreach (TLogEntry leEntry in ALog.SearchLogPool(typeof(nsXMLLogServer.nsLogEntrys.TLogEntry_Internal)))
                sbAll.Append(leEntry.CreateStringLog());
            return sbAll.ToString();
        }

        [Fact]
        public void W2_TcpServerRunsOwnProtocolAndLogsFailedRequests()
        {
            ILogServer lsLog = NewLog();
            // A plain TTcpServer starts with port 1024.
            Assert.Equal(1024, new TTcpServer(lsLog).ServerPort);                // Standard-Verbindungstyp TTcpConnection
            TTestTcpServer tsServer = Start(new TTestTcpServer(lsLog));
            try
            {
                using (Socket soClient = Connect(tsServer))
                {
                    // All three lines arrive in one send: two are echoed in upper case and "BYE"
                    // ends processing, after which the server closes, so the third ReadLine
                    // returns null.
                    soClient.Send(Encoding.ASCII.GetBytes("hallo\nwelt\nBYE\n"));
                    StreamReader srIn = new StreamReader(new NetworkStream(soClient, false), Encoding.ASCII);
                    Assert.Equal("HALLO", srIn.ReadLine());
                    Assert.Equal("WELT", srIn.ReadLine());
                    Assert.Null(srIn.ReadLine());
                }
                // Both servers share lsLog, so this check before the empty request shows the
                // successful connection logged no failure.
                Assert.DoesNotContain("Die Anfrage konnte nicht erfolgreich bearbeitet werden", FailureText(lsLog));

                using (Socket soEmpty = Connect(tsServer))
                {
                    soEmpty.Send(Encoding.ASCII.GetBytes("BYE\n"));
                    Assert.Equal(0, soEmpty.Receive(new byte[1]));
                }
                // A connection that only sends "BYE" echoes zero lines, DoProcessing returns
                // false, and the failure message appears in the log.
                Assert.Contains("Die Anfrage konnte nicht erfolgreich bearbeitet werden", FailureText(lsLog));
            }
            finally
            {
                tsServer.InActive();
            }
        }

        [Theory]
        [InlineData("a&b", "&", "a", "b")]
        [InlineData("ohne", "&", "ohne", "")]
        [InlineData("a&b", "", "", "a&b")]
        [InlineData("", "&", "", "")]
        public void W3_StringParserSplitsStringAtSeparator(string AValue, string ASeparator, string AExpected, string ARest)
        {
            // AValue is passed by ref and keeps the rest after the first separator. Without a
            // separator the whole value is returned and the rest is empty. An empty separator
            // returns empty and leaves the value whole. An empty input gives two empty strings.
            Assert.Equal(AExpected, TStringParser.ExtractNextValue(ref AValue, ASeparator));
            Assert.Equal(ARest, AValue);
        }

        [Fact]
        public void W3_StringParserSplitsByteStreams()
        {
            MemoryStream msData = new MemoryStream(Latin1.GetBytes("xaab--rest"));
            msData.Position = 1;
            // The search starts at Position 1 in "xaab--rest". The 'a' at index 1 matches, the
            // next 'a' fails against 'b' and the match restarts there, then 'b' at index 3
            // completes "ab" at absolute index 2.
            Assert.Equal(2, TStringParser.IndexOf(msData, Latin1.GetBytes("ab")));  // Teiltreffer "a" wird neu begonnen
            Assert.Equal(1, msData.Position);                                        // Position bleibt erhalten
            Assert.Equal(-1, TStringParser.IndexOf(msData, Latin1.GetBytes("zz")));

            // From position 1 the value up to "--" is "aab". The separator occupies indexes 4 and
            // 5, so the position moves to 6.
            Assert.Equal("aab", Latin1.GetString(TStringParser.ExtractNextValue(msData, Latin1.GetBytes("--"))));
            Assert.Equal(6, msData.Position);                                        // hinter dem Trenner
            // With no separator left, the rest up to the end is returned and the position reaches
            // the stream length.
            Assert.Equal("rest", Latin1.GetString(TStringParser.ExtractNextValue(msData, Latin1.GetBytes("--"))));
            Assert.Equal(msData.Length, msData.Position);

            // Cuts at the last separator, so "a\r\nb\r\nc" loses "\r\nc". Without a separator the
            // input comes back whole.
            Assert.Equal("a\r\nb", Latin1.GetString(TStringParser.ExtractCutLast(Latin1.GetBytes("a\r\nb\r\nc"), Latin1.GetBytes("\r\n"))));
            Assert.Equal("abc", Latin1.GetString(TStringParser.ExtractCutLast(Latin1.GetBytes("abc"), Latin1.GetBytes("\r\n"))));
            Assert.Equal("a", Latin1.GetString(TStringParser.ExtractCutLast(Latin1.GetBytes("a\r\n\n"), Latin1.GetBytes("\r\n"))));  // "\n" bricht den Teiltreffer
        }
    }
}
