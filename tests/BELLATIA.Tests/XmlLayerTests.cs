/*
 * Exercises the XML layer through the TXMLManager factories and the Read and Write facades of
 * IXMLDoc. Compressed documents, schema validation and XSLT stylesheets are covered as well. Each
 * test hands the layer its own log server, so errors are counted rather than thrown, and
 * assertions compare GetLogFailureCounter to an exact number. Read paths name nodes separated by
 * backslashes, relative to the given node, where null means the document element and "" means that
 * node itself. SearchNode and SearchNodes take XPath instead.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using nsBELLATIA.nsCryptography;
using nsBELLATIA.nsText.nsStringList;
using nsXMLLayer;
using nsXMLLayer.nsTypes;
using nsXMLLogServer.nsLogEntrys;
using nsXMLLogServer.nsLogServer;
using nsXMLLogServer.nsTypes;
using Xunit;

namespace nsBELLATIA.nsTests
{
    public class XmlLayerTests
    {
        // in-process log server that collects the layer's errors instead of throwing them
        private static ILogServerDispatcher NewLog()
        {
            // A new log server per test keeps each failure count starting at zero.
            TLogConfig lcConfig = new TLogConfig();
            lcConfig.RaiseExceptions = false;
            return TCoLogServer.CreateLogServer(lcConfig);
        }

        private static MemoryStream ToStream(string AText)
        {
            // The encoded bytes carry no BOM, and a MemoryStream built from an array starts at
            // position 0.
            return new MemoryStream(Encoding.UTF8.GetBytes(AText));
        }

        [Fact]
        public void X1_CreateWriteReadSaveAndLoad()
        {
            ILogServerDispatcher llLog = NewLog();
            IXMLDoc ldDoc = TXMLManager.CreateNewDocument(llLog);
            // CreateNode with a null parent creates the document element.
            IXMLNode lnRoot = ldDoc.Write.CreateNode(null, "Root");
            // The inner call creates A under Root and the outer call creates B under A.
            IXMLNode lnB = ldDoc.Write.CreateNode(ldDoc.Write.CreateNode(lnRoot, "A"), "B");
            ldDoc.Write.ChangeNodeText(lnB, "Text");
            ldDoc.Write.CreateAttribute(lnB, "id", "1");
            ldDoc.Write.ChangeAttributeValue(lnB, "id", "2");
            IXMLNode lnLast = ldDoc.Write.CreateNode(lnRoot, "Last");
            // CreateNodeBefore and CreateNodeAfter take the parent and a reference child, so
            // Before lands ahead of Last and After behind it.
            ldDoc.Write.CreateNodeBefore(lnRoot, lnLast, "Before");
            ldDoc.Write.CreateNodeAfter(lnRoot, lnLast, "After");
            ldDoc.Write.CreateCDATASection(ldDoc.Write.CreateNode(lnRoot, "Data"), "<roh>");
            // A deep copy of A goes under Last, which is why Last\A\B exists afterwards.
            ldDoc.Write.CloneNode(ldDoc.Read.GetNode(null, "A"), lnLast, true);
            // MoveNode takes After out of Root and appends it to Last. The expected XML therefore
            // shows <After /> inside Last and nowhere at root level.
            ldDoc.Write.MoveNode(ldDoc.Read.GetNode(null, "After"), lnLast);

            Assert.Equal("Text", ldDoc.Read.GetNodeText(null, "A\\B"));
            Assert.Equal("2", ldDoc.Read.GetAttributeValue(null, "A\\B", "id"));
            Assert.Equal("Text", ldDoc.Read.GetNodeText(null, "Last\\A\\B"));
            Assert.True(ldDoc.Read.IsNodeAvailable(null, "Last\\After"));
            Assert.True(ldDoc.Read.IsCDATASection(ldDoc.Read.GetNode(null, "Data"), "#cdata-section"));
            // GetNodeXml(null, "") returns the inner XML of Root without the Root tag itself, in
            // the order A, Before, Last, Data.
            Assert.Equal("<A><B id=\"2\">Text</B></A><Before /><Last><A><B id=\"2\">Text</B></A><After /></Last><Data><![CDATA[<roh>]]></Data>",
                ldDoc.Read.GetNodeXml(null, ""));
            // //B[@id='2'] matches the original B and its clone under Last.
            Assert.Equal(2, ldDoc.Read.SearchNodes(null, "//B[@id='2']").Count);
            Assert.Equal(2, ldDoc.Read.SearchNodesByNodeName(null, "B").Count);
            // SearchNode uses XPath with forward slashes. GetParentNode walks up from B past its
            // parent A to the ancestor named Last.
            Assert.Equal("Last", ldDoc.Read.GetNodeName(ldDoc.Read.GetParentNode(ldDoc.Read.SearchNode(null, "Last/A/B"), "Last")));

            // The copy is parsed from ldDoc's XML text, so the deletions below leave ldDoc
            // unchanged. The later save comparisons depend on that.
            IXMLDoc ldCopy = TXMLManager.LoadStream(llLog, ldDoc.GetXML());
            ldCopy.Write.DeleteNode(ldCopy.Read.GetNode(null, "Last"));
            ldCopy.Write.DeleteChildNodes(ldCopy.Read.GetNode(null, "A"));
            // ImportNode copies Data from the other document into the now empty A. Root's own Data
            // is still there, which is why <Data> appears twice.
            ldCopy.Write.ImportNode(ldDoc.Read.GetNode(null, "Data"), ldCopy.Read.GetNode(null, "A"), true);
            Assert.Equal("<A><Data><![CDATA[<roh>]]></Data></A><Before /><Data><![CDATA[<roh>]]></Data>", ldCopy.Read.GetNodeXml(null, ""));

            string lsFile = Path.GetTempFileName();
            try
            {
                Assert.True(ldDoc.Save(lsFile));
                // Saving to a file and loading it back must reproduce the same XML text.
                Assert.Equal(ldDoc.GetXML(), TXMLManager.LoadDocument(llLog, lsFile).GetXML());
            }
            finally
            {
                File.Delete(lsFile);
            }
            Assert.Equal(ldDoc.GetXML(), TXMLManager.LoadStream(llLog, ldDoc.GetXMLStream(), "").GetXML());
            Assert.Equal(ldDoc.GetXML(), ldDoc.CloneDocument().GetXML());
            // None of the calls above may have logged a failure.
            Assert.Equal(0, llLog.GetLogFailureCounter());
        }

        [Fact]
        public void X1_CloneAndImportWithoutTarget_AppendUnderTheRoot()
        {
            ILogServerDispatcher llLog = NewLog();
            IXMLDoc ldDoc = TXMLManager.LoadStream(llLog, "<Root><A/></Root>");
            // A null target appends the copy under the document element, giving a second A.
            Assert.True(ldDoc.Write.CloneNode(ldDoc.Read.GetNode(null, "A"), null, true));
            // GetNode(null, "") returns the other document's element B, which is imported under
            // Root.
            Assert.True(ldDoc.Write.ImportNode(TXMLManager.LoadStream(llLog, "<B/>").Read.GetNode(null, ""), null, true));
            Assert.Equal("<A /><A /><B />", ldDoc.Read.GetNodeXml(null, ""));
        }

        [Fact]
        public void X1_ErrorsGoToTheLogNotToTheCaller()
        {
            ILogServerDispatcher llLog = NewLog();
            IXMLDoc ldDoc = TXMLManager.LoadStream(llLog, "<Root><A x=\"1\"/></Root>");

            // Each of these six calls fails differently but reports through the log. The results
            // are a null node, an empty attribute value, a null list for the invalid XPath "//[",
            // false from DeleteNode, false for malformed XML, and null for a file that does not
            // exist. Six calls, six counted failures.
            Assert.Null(ldDoc.Read.GetNode(null, "A\\Missing"));
            Assert.Equal(string.Empty, ldDoc.Read.GetAttributeValue(null, "A", "y"));
            Assert.Null(ldDoc.Read.SearchNodesSorted(null, "//[", TXMLSortDataType.XML_TEXT, TXMLSortOrder.XML_ASC));
            Assert.False(ldDoc.Write.DeleteNode(null));
            Assert.False(ldDoc.SetXML("<kaputt>"));
            Assert.Null(TXMLManager.LoadDocument(llLog, Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml")));

            Assert.Equal(6, llLog.GetLogFailureCounter());
            // SearchLogPool filters entries by type. The first internal entry names the missing
            // node in brackets.
            Assert.Contains("[Missing]", llLog.SearchLogPool(typeof(TLogEntry_Internal))[0].CreateStringLog());
        }

        /// <summary>
        /// A numeric descending sort gives 10,9,1. A text ascending sort compares strings character
        /// by character, so "1" &lt; "10" &lt; "9".
        /// </summary>
        [Theory]
        [InlineData(TXMLSortDataType.XML_NUMBER, TXMLSortOrder.XML_DESC, "10,9,1")]
        [InlineData(TXMLSortDataType.XML_TEXT, TXMLSortOrder.XML_ASC, "1,10,9")]
        public void X1_SearchNodesSorted_SortsAndEnumeratesAgain(TXMLSortDataType ADataType, TXMLSortOrder AOrder, string AExpected)
        {
            ILogServerDispatcher llLog = NewLog();
            IXMLDoc ldDoc = TXMLManager.LoadStream(llLog, "<Root><V>9</V><V>10</V><V>1</V></Root>");
            IXMLNodeLst lnlSorted = ldDoc.Read.SearchNodesSorted(null, "V", ADataType, AOrder);

            // A second round checks that the sorted list can be enumerated again and still yields
            // the same order.
            for (int liRound = 0; liRound < 2; liRound++)
            {
                StringBuilder lsbValues = new StringBuilder();
                foreach (IXMLNode lnNode in lnlSorted)
                    lsbValues.Append(lsbValues.Length > 0 ? "," : "").Append(ldDoc.Read.GetNodeText(lnNode, ""));
                Assert.Equal(AExpected, lsbValues.ToString());
            }
            // GetByIndex(2) is the third node, which is the last value of the expected string: for
            // "10,9,1" that is "1".
            Assert.Equal(AExpected.Substring(AExpected.LastIndexOf(',') + 1), ldDoc.Read.GetNodeText(lnlSorted.GetByIndex(2), ""));
        }

        [Fact]
        public void X1_ChangeEncoding_WritesTheStreamInThatEncoding()
        {
            IXMLDoc ldDoc = TXMLManager.LoadStream(NewLog(), "<Root>ä</Root>");
            Assert.True(ldDoc.Write.ChangeEncoding(TXMLEncoding.xml_Unicode));
            byte[] lbData = ldDoc.GetXMLStream().ToArray();
            // Decoding with Encoding.Unicode yields "<Root>ä</Root>" only if the stream really is
            // UTF-16. The declaration must also say utf-16.
            string lsText = new StreamReader(new MemoryStream(lbData), Encoding.Unicode).ReadToEnd();
            Assert.Contains("encoding=\"utf-16\"", lsText);
            Assert.Contains("<Root>ä</Root>", lsText);
        }

        [Fact]
        public void X2_CompressedDocumentRoundTripAndPlainXml()
        {
            ILogServerDispatcher llLog = NewLog();
            IXMLDoc ldDoc = TXMLManager.CreateNewCompressedDocument(llLog);
            ldDoc.Write.ChangeNodeText(ldDoc.Write.CreateNode(ldDoc.Write.CreateNode(null, "Geheim"), "Wert"), "streng vertraulich");

            MemoryStream lmsPacked = ldDoc.GetXMLStream();
            // The packed bytes must not show the plaintext under either a UTF-16 or a UTF-8
            // reading.
            Assert.DoesNotContain("vertraulich", Encoding.Unicode.GetString(lmsPacked.ToArray()) + Encoding.UTF8.GetString(lmsPacked.ToArray()));
            // gepackt und mit dem Public-Key-Token der Bibliothek verschlüsselt
            byte[] lbToken = typeof(TXMLManager).Assembly.GetName().GetPublicKeyToken();
            // Reverses the packing by hand: DecryptData with the library's public-key token as
            // both byte-array arguments, then UnZipData.
            byte[] lbUnzipped = TCompressCryptography.UnZipData(TSymCryptography.DecryptData(new MemoryStream(lmsPacked.ToArray()), lbToken, lbToken)).ToArray();
            Assert.Contains("vertraulich", Encoding.Unicode.GetString(lbUnzipped) + Encoding.UTF8.GetString(lbUnzipped));
            IXMLDoc ldLoaded = TXMLManager.LoadCompressedStream(llLog, lmsPacked);
            Assert.Equal("streng vertraulich", ldLoaded.Read.GetNodeText(null, "Wert"));
            Assert.NotEqual('<', (char)ldLoaded.GetXMLStream().ReadByte());

            // LoadCompressedStream also accepts plain XML, and such a document still writes
            // readable XML.
            IXMLDoc ldPlain = TXMLManager.LoadCompressedStream(llLog, ToStream("<Offen><Wert>lesbar</Wert></Offen>"));
            Assert.Equal("lesbar", ldPlain.Read.GetNodeText(null, "Wert"));
            Assert.Contains("lesbar", Encoding.UTF8.GetString(ldPlain.GetXMLStream().ToArray()));
            Assert.Equal(0, llLog.GetLogFailureCounter());
        }

        /// <summary>
        /// Target namespace urn:test with qualified elements. Root must contain exactly one N of
        /// type xs:int.
        /// </summary>
        private const string cSCHEMA = "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" targetNamespace=\"urn:test\" elementFormDefault=\"qualified\">"
            + "<xs:element name=\"Root\"><xs:complexType><xs:sequence><xs:element name=\"N\" type=\"xs:int\"/></xs:sequence></xs:complexType></xs:element></xs:schema>";

        [Fact]
        public void X3_SchemaManagerValidatesDocuments()
        {
            ILogServerDispatcher llLog = NewLog();
            IXMLSchema lsSchema = TXMLManager.LoadSchemaStream(llLog, ToStream(cSCHEMA));
            IXMLSchemaManager lsmManager = TXMLManager.CreateSchemaManager(llLog);
            Assert.True(lsmManager.AddSchema(lsSchema));
            string lsNamespace;

            // On success the out parameter receives the namespace of the root element.
            Assert.True(lsmManager.ValidateXMLDocument(TXMLManager.LoadStream(llLog, "<Root xmlns=\"urn:test\"><N>5</N></Root>"), out lsNamespace));
            Assert.Equal("urn:test", lsNamespace);
            // The string overload accepts text with an XML declaration.
            Assert.True(lsmManager.ValidateXMLDocument("<?xml version=\"1.0\" encoding=\"utf-8\"?><Root xmlns=\"urn:test\"><N>7</N></Root>", out lsNamespace));
            // der Namespace des Wurzelelements, nicht der des letzten Elements
            Assert.True(lsmManager.AddSchema(TXMLManager.LoadSchemaStream(llLog, ToStream("<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" targetNamespace=\"urn:a\">"
                + "<xs:element name=\"R\"><xs:complexType><xs:sequence><xs:any processContents=\"skip\"/></xs:sequence></xs:complexType></xs:element></xs:schema>"))));
            // xs:any with processContents skip lets X in urn:b pass without a schema for urn:b.
            Assert.True(lsmManager.ValidateXMLDocument("<R xmlns=\"urn:a\"><X xmlns=\"urn:b\"/></R>", out lsNamespace));
            Assert.Equal("urn:a", lsNamespace);
            Assert.Equal(0, llLog.GetLogFailureCounter());

            // "fünf" is not an xs:int. Validation therefore fails, the namespace comes back null
            // and one failure is logged.
            Assert.False(lsmManager.ValidateXMLDocument("<Root xmlns=\"urn:test\"><N>fünf</N></Root>", out lsNamespace));
            Assert.Null(lsNamespace);
            Assert.Equal(1, llLog.GetLogFailureCounter());
        }

        /// <summary>
        /// A public class whose public method the stylesheet calls as ext:Greet.
        /// </summary>
        public class TGreeter
        {
            public string Greet(string AName) { return "Hallo " + AName; }
        }

        [Fact]
        public void X4_StylesheetTransformsWithParametersAndExtensions()
        {
            ILogServerDispatcher llLog = NewLog();
            // The stylesheet declares parameter Titel and binds urn:ext to prefix ext.
            // exclude-result-prefixes keeps that prefix out of the output, and the template passes
            // the text of Name to ext:Greet.
            IXMLStylesheet lxsSheet = TXMLManager.LoadStylesheetStream(llLog, ToStream(
                "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" xmlns:ext=\"urn:ext\" exclude-result-prefixes=\"ext\">"
                + "<xsl:output method=\"xml\" encoding=\"utf-8\"/><xsl:param name=\"Titel\"/>"
                + "<xsl:template match=\"/Daten\"><Ergebnis t=\"{$Titel}\"><xsl:value-of select=\"ext:Greet(string(Name))\"/></Ergebnis></xsl:template>"
                + "</xsl:stylesheet>"), "");
            // Both properties mirror the xsl:output element.
            Assert.Equal("xml", lxsSheet.XslOutputMethod);
            Assert.Equal("utf-8", lxsSheet.XslOutputEncoding);
            TStringList lslArgs = new TStringList();
            // Each entry has the form "Name=Value" and is passed as a stylesheet parameter, so
            // $Titel becomes "Gruß".
            lslArgs.Add("Titel=Gruß");
            Hashtable lhtExt = new Hashtable();
            // The Hashtable maps a namespace URI to an extension object, so ext:Greet("Welt")
            // returns "Hallo Welt".
            lhtExt["urn:ext"] = new TGreeter();
            IXMLDoc ldInput = TXMLManager.LoadStream(llLog, "<Daten><Name>Welt</Name></Daten>");

            string lsResult;
            Assert.True(lxsSheet.TransformToStream(lhtExt, lslArgs, ldInput, out lsResult));
            // EndsWith is used because output method xml puts an XML declaration in front.
            Assert.EndsWith("?><Ergebnis t=\"Gruß\">Hallo Welt</Ergebnis>", lsResult);

            IXMLDoc ldResult;
            Assert.True(lxsSheet.TransformToXMLDocument(lhtExt, lslArgs, ldInput, out ldResult));
            // The path "" with a null node addresses the result's document element, Ergebnis.
            Assert.Equal("Gruß", ldResult.Read.GetAttributeValue(null, "", "t"));
            Assert.Equal(0, llLog.GetLogFailureCounter());

            // A null input document makes the transform fail, adding one logged failure.
            Assert.False(lxsSheet.TransformToStream(lslArgs, null, new MemoryStream()));
            Assert.Equal(1, llLog.GetLogFailureCounter());

            // ein Stylesheet, das nicht übersetzt werden kann, gibt null und einen Log-Eintrag
            Assert.Null(TXMLManager.LoadStylesheetStream(llLog, ToStream(
                "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:template match=\"/\"><xsl:value-of select=\"foo((\"/></xsl:template></xsl:stylesheet>"), ""));
            Assert.Equal(3, llLog.GetLogFailureCounter());                  // Compile-Fehler und "konnte nicht geladen werden"
        }
    }
}
