/*
 * Wraps a single XmlDocument for loading, saving and serializing XML, and hands that same document
 * to a TXMLRead and a TXMLWrite helper, exposed through Read and Write, so reads, edits and saves
 * all act on one shared tree. A namespace manager built on the document's name table is also given
 * to the reader, so prefixes registered later through AddNamespaceDefinition apply to its queries.
 * The load, save and serialize methods catch their expected exceptions, log them through the ILog
 * and report false, null or an empty string instead. The virtual load and save methods are
 * overridden by subclasses that reuse this parsing.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Xml;
using System.Xml.XPath;
using nsXMLLayer.nsTypes;
using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsXMLLayer
{
  internal class TXMLDocument : IXMLDoc, IXMLDocInternal
  {
    private TXMLRead _XMLRead;
    private TXMLWrite _XMLWrite;
    private XmlNamespaceManager _xnmNamespaceManager;
    protected XmlDocument _XmlDocument;
    protected ILog _LogCall;

    //*********************** private **************************
    private Encoding GetEncoding(TXMLEncoding AXmlEncoding)
    {
      switch (AXmlEncoding)
      {
        case TXMLEncoding.ASCII: return System.Text.Encoding.Default;
        case TXMLEncoding.Unicode: return System.Text.Encoding.Unicode;
        case TXMLEncoding.UTF8: return System.Text.Encoding.UTF8;
        default: return System.Text.Encoding.Unicode;
      }
    }

    //*********************** public **************************
    public TXMLDocument(ILog ALog)
    {
      _LogCall = ALog;
      try
      {
        _XmlDocument = new XmlDocument();
        // With no resolver, loading a file by name does not fetch external resources such as an
        // external DTD.
        _XmlDocument.XmlResolver = null;
        // The manager must share the document's NameTable to be usable in XPath queries against
        // it; it is passed to TXMLRead below.
        _xnmNamespaceManager = new XmlNamespaceManager(_XmlDocument.NameTable);
      }
      catch (Exception e)
      {
        _LogCall.AddLog(new TLogEntry_Internal("XML-Parser nicht vorhanden [{0}]", TLogTypes.FATAL_ERROR, e.ToString()));
      }
      _XMLRead = new TXMLRead(_LogCall, _XmlDocument, _xnmNamespaceManager);
      _XMLWrite = new TXMLWrite(_LogCall, _XmlDocument);
      // The writer starts with the Unicode setting; callers can change it later through Write.
      _XMLWrite.ChangeEncoding(TXMLEncoding.Unicode);
    }

    //************************* IXMLDoc ***********************************

    public IXMLDoc CloneDocument()
    {
      // The copy gets its own namespace manager, so prefixes added through AddNamespaceDefinition
      // are not carried over.
      TXMLDocument Document = new TXMLDocument(_LogCall);
      XmlElement RootElement = _XmlDocument.DocumentElement;
      if (RootElement != null)
      {
        // A node can't be appended across documents, so the root is deep-imported first; only the
        // root element is copied, not nodes outside it.
        if (Document._XmlDocument.AppendChild(Document._XmlDocument.ImportNode(RootElement, true)) == null)
        {
          Document = null;
          _LogCall.AddLog(new TLogEntry_Internal("kein Document-Element kopiert", TLogTypes.ERROR));
        }
      }
      else
      {
        // Without a root element an empty document is returned, not null, after the error is
        // logged.
        _LogCall.AddLog(new TLogEntry_Internal("kein Document-Element vorhanden", TLogTypes.ERROR));
      }
      return Document;
    }

    public virtual string GetXML()
    {
      string XmlString = String.Empty;
      try
      {
        using (StringWriter StrWrite = new StringWriter(new System.Text.StringBuilder()))
        {
          using (XmlTextWriter XmlWrite = new XmlTextWriter(StrWrite))
          {
            _XmlDocument.Save(XmlWrite);
            // Only XmlException is caught, so on that failure the result is an empty string; other
            // exceptions propagate.
            XmlString = StrWrite.ToString();
          }
        }
      }
      catch (XmlException e)
      {
        _LogCall.AddLog(new TLogEntry_Internal("Fehler [{0}] beim speichern eines XML-Documents in einen String", TLogTypes.ERROR, e.ToString()));
      }
      return XmlString;
    }

    public virtual MemoryStream GetXMLStream()
    {
      MemoryStream MemStream = new MemoryStream();
      try
      {
        // After Save the stream position sits at the end of the written data, so a caller must
        // seek back to 0 before reading it.
        _XmlDocument.Save(MemStream);
      }
      catch (XmlException e)
      {
        _LogCall.AddLog(new TLogEntry_Internal("Fehler [{0}] beim speichern eines XML-Documents in einen Stream", TLogTypes.ERROR, e.ToString()));
        MemStream.Close();
        MemStream = null;
      }
      return MemStream;
    }

    public virtual bool Load(Stream AStream, string ABaseUri)
    {
      // The base URI is only checked for null here; the TXMLSchema override uses it for resolving
      // schema references.
      if (ABaseUri == null)
      {
        _LogCall.AddLog(new TLogEntry_Internal("ABaseUri darf nicht null sein", TLogTypes.ERROR));
        return false;
      }

      try
      {
        // Rewinding lets a stream that was already read be parsed again from the start, which
        // TXMLSchema relies on; a non-seekable stream throws here and is reported as false.
        AStream.Seek(0, System.IO.SeekOrigin.Begin);
        XmlTextReader StreamReader = new XmlTextReader(AStream);
        StreamReader.DtdProcessing = DtdProcessing.Parse;
        StreamReader.XmlResolver = null;
        _XmlDocument.Load(StreamReader);
        return true;
      }
      catch (Exception e)
      {
        _LogCall.AddLog(new TLogEntry_Internal("Fehler [{0}] beim Laden eines XML-Streams", TLogTypes.ERROR, e.ToString()));
      }
      return false;
    }

    public virtual bool Load(Stream AStream, TXMLBaseUriResolver ABaseUri)
    {
      if (ABaseUri == null)
      {
        _LogCall.AddLog(new TLogEntry_Internal("ABaseUri darf nicht null sein", TLogTypes.ERROR));
      }

      try
      {
        AStream.Seek(0, System.IO.SeekOrigin.Begin);
        XmlTextReader StreamReader = new XmlTextReader(AStream);
        StreamReader.DtdProcessing = DtdProcessing.Parse;
        StreamReader.XmlResolver = null;
        _XmlDocument.Load(StreamReader);
        return true;
      }
      catch (Exception e)
      {
        _LogCall.AddLog(new TLogEntry_Internal("Fehler [{0}] beim Laden eines XML-Streams", TLogTypes.ERROR, e.ToString()));
      }
      return false;
    }

    public virtual bool Load(string AFileName)
    {
      bool ReturnValue = false;

      try
      {
        FileInfo FileInfo = new FileInfo(AFileName);

        // The existence check gives a distinct "not found" log entry; any other failure is logged
        // by the catch below.
        if (FileInfo.Exists)
        {
          _XmlDocument.Load(AFileName);
          ReturnValue = true;
        }
        else
        {
          _LogCall.AddLog(new TLogEntry_Internal("Fehler [File not found] beim Laden der XML-Datei [{0}]", TLogTypes.ERROR, AFileName));
        }
      }
      catch (Exception e)
      {
        _LogCall.AddLog(new TLogEntry_Internal("Fehler [{0}] beim Laden der XML-Datei [{1}]", TLogTypes.ERROR, e.ToString(), AFileName));
      }
      return ReturnValue;
    }

    public virtual bool Save(string AFileName)
    {
      bool ReturnValue = false;

      try
      {
        _XmlDocument.Save(AFileName);
        ReturnValue = true;
      }
      catch (Exception e)
      {
        _LogCall.AddLog(new TLogEntry_Internal("Fehler [{0}] beim Speichern der XML-Datei [{1}]", TLogTypes.ERROR, e.ToString(), AFileName));
      }
      return ReturnValue;
    }

    public virtual bool SetXML(string AXMLStream)
    {
      bool ReturnValue = false;

      try
      {
        // A null string makes StringReader throw ArgumentNullException, which is not an
        // XmlException and so is not caught here.
        using (XmlTextReader Reader = new XmlTextReader(new StringReader(AXMLStream)))
        {
          Reader.DtdProcessing = DtdProcessing.Parse;
          Reader.XmlResolver = null;
          _XmlDocument.Load(Reader);
        }
        ReturnValue = true;
      }
      catch (XmlException e)
      {
        _LogCall.AddLog(new TLogEntry_Internal("Fehler beim Laden des XML-Streams [{0}]", TLogTypes.ERROR, e.ToString()));
      }

      return ReturnValue;
    }

    public bool AddNamespaceDefinition(string APrefix, string ANamespace)
    {
      try
      {
        // Reserved prefixes such as "xml" or "xmlns" used with another namespace, and null
        // arguments (ArgumentNullException derives from ArgumentException), are logged and give
        // false.
        _xnmNamespaceManager.AddNamespace(APrefix, ANamespace);
        return true;
      }
      catch (ArgumentException e)
      {
        _LogCall.AddLog(new TLogEntry_Internal("Fehler [{0}] beim zuweisen einer Namespace-Definition", TLogTypes.ERROR, e.Message));
      }
      return false;
    }

    public IXMLDocWrite Write
    {
      get
      {
        return _XMLWrite;
      }
    }

    public IXMLDocRead Read
    {
      get
      {
        return _XMLRead;
      }
    }

    public string NamespaceURI
    {
      get
      {
        // Before any root element exists, the document node's own NamespaceURI is returned.
        if (_XmlDocument.DocumentElement == null)
        {
          return _XmlDocument.NamespaceURI;
        }
        else
        {
          return _XmlDocument.DocumentElement.NamespaceURI;
        }
      }
    }

    public XPathNavigator CreateXPathNavigator()
    {
      return _XmlDocument.CreateNavigator();
    }
  }
}
