/*
 * Treats an XSLT stylesheet both as a loaded XML document (inherited from TXMLDocument) and as an
 * XslCompiledTransform, and runs transformations with it. Each Load first parses the input through
 * the base class, then compiles it and reads xsl:output from the parsed document to learn the
 * output method and encoding. The byte transform writes into a MemoryStream. The string transform
 * decodes those bytes with the xsl:output encoding, and the document transform parses that string
 * again. Errors the code expects are logged and reported as false; other exceptions propagate.
 */
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;

using System.IO;
using nsXMLLogServer.nsTypes;
using nsXMLLayer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsXMLLayer
{
  internal class TXMLStylesheet : TXMLDocument, IXMLStylesheet
  {
    /// <summary>
    /// Holds whichever stylesheet compiled most recently; every Transform call uses it.
    /// </summary>
    private XslCompiledTransform _xslTrans;
    /// <summary>
    /// Parallel to _alXsltObject: the URI at index i belongs to the object at index i, so both
    /// lists must change together.
    /// </summary>
    private System.Collections.ArrayList _alXsltUri;
    private System.Collections.ArrayList _alXsltObject;
    private string _sXslMethod = "text/xml";
    private string _sXslEncoding = "";

    public TXMLStylesheet(ILog ALog) : base(ALog)
    {
      _xslTrans = new XslCompiledTransform();
      _alXsltUri = new System.Collections.ArrayList();
      _alXsltObject = new System.Collections.ArrayList();
    }

    /// <summary>
    /// Resets both fields to defaults first, so values from a previously loaded stylesheet never
    /// carry over. The lookup goes through Read on the already parsed document, so base.Load must
    /// have succeeded before this runs.
    /// </summary>
    private void ReadXslOutput()
    {
            _sXslMethod = "text/xml";
            _sXslEncoding = "";
            IXMLNode XNOutput = Read.GetNode(null, "xsl:output");
            if(XNOutput == null)
            {
                _LogCall.AddLog(new TLogEntry_Internal("Stylesheet-Element [xsl:output] wurde nicht gefunden es wird deswegen der Standard-Output [text/xml] verwendet", TLogTypes.Warning));
                return;
            }
            if(Read.IsAttributeAvailable(XNOutput, "", "method"))
            {
                _sXslMethod = Read.GetAttributeValue(XNOutput, "", "method");
            }

            if(Read.IsAttributeAvailable(XNOutput, "", "encoding"))
            {
                _sXslEncoding = Read.GetAttributeValue(XNOutput, "", "encoding");
            }
    }


    /// <summary>
    /// base.Load parses the file as a document, and ReadXslOutput needs that. Compilation allows
    /// document() and embedded script. The XmlUrlResolver resolves includes, imports and document()
    /// relative to the file. XmlException, XsltException and SecurityException are logged and fall
    /// through to the generic failure log; any other exception propagates.
    /// </summary>
    public override bool Load(string AFileName)
    {
      if(base.Load(AFileName))
      {
        try
        {
                    XmlResolver XResolver = new XmlUrlResolver();
                    XsltSettings XSettings = new XsltSettings();
                    XSettings.EnableDocumentFunction = true;
                    XSettings.EnableScript = true;
                    _xslTrans.Load(AFileName, XSettings, XResolver);
                    // Runs only after a successful compile, so the output settings always match a
                    // compiled stylesheet.
                    ReadXslOutput();      
                    return true;      
        }
        catch(XmlException EXml)
        {
            _LogCall.AddLog(new TLogEntry_Internal("Xml-Fehler [{1}] beim laden des Stylesheet-File [{0}] aufgetretten", TLogTypes.Error, AFileName, EXml.Message));
        }
        catch(XsltException EXslt)
        {
            _LogCall.AddLog(new TLogEntry_Internal("Xslt-Compile-Fehler [{1}] beim laden des Stylesheet-File [{0}] aufgetretten", TLogTypes.Error, AFileName, EXslt.Message));
        }
        catch(System.Security.SecurityException ESecurity)
        {
            _LogCall.AddLog(new TLogEntry_Internal("Security-Fehler [{1}] beim laden des Stylesheet-File [{0}] aufgetretten", TLogTypes.Error, AFileName, ESecurity.Message));
        }
      }

      _LogCall.AddLog(new TLogEntry_Internal("Stylesheet-File [{0}] konnte nicht geladen werden", TLogTypes.Error, AFileName));    
      return false;
    }

    /// <summary>
    /// The stream must be seekable: base.Load has already read it to the end, and the Seek rewinds
    /// it. A NotSupportedException from Seek is not caught.
    /// </summary>
    public override bool Load(Stream AStream, string ABaseUri)
    {
      if(base.Load(AStream, ABaseUri))
      {
        try
        {
                    AStream.Seek(0, SeekOrigin.Begin);
                    XmlUrlResolver XResolver = new XmlUrlResolver();
                    // ABaseUri must be non-null. An empty string keeps the default resolver. For
                    // example, "C:\xsl" becomes "C:\xsl\", so relative includes resolve inside
                    // that folder.
                    if(ABaseUri.Length > 0)
                    {
                      XResolver = new TXMLLayerUriResolver(ABaseUri+"\\");
                    }

                    XmlTextReader Xtr = new XmlTextReader(AStream);
                    // Stops the reader itself from resolving external entities; xsl:include and
                    // document() still go through XResolver.
                    Xtr.XmlResolver = null;
                    XsltSettings XSettings = new XsltSettings();
                    XSettings.EnableDocumentFunction = true;
                    XSettings.EnableScript = true;
                    _xslTrans.Load(Xtr, XSettings, XResolver);
                    ReadXslOutput();      
                    return true;      
         }
        catch(XmlException EXml)
        {
            _LogCall.AddLog(new TLogEntry_Internal("Xml-Fehler [{0}] beim laden eines Stylesheet-Streams aufgetretten", TLogTypes.Error, EXml.Message));
        }
        catch(XsltException EXslt)
        {
            _LogCall.AddLog(new TLogEntry_Internal("Xslt-Compile-Fehler [{0}] beim laden eines Stylesheet-Streams aufgetretten", TLogTypes.Error, EXslt.Message));
        }
        catch(System.Security.SecurityException ESecurity)
        {
            _LogCall.AddLog(new TLogEntry_Internal("Security-Fehler [{0}] beim laden eines Stylesheet-Streams aufgetretten", TLogTypes.Error, ESecurity.Message));
        }
      }

      _LogCall.AddLog(new TLogEntry_Internal("Stylesheet-Stream konnte nicht geladen werden", TLogTypes.Error));    
      return false;
    }

    /// <summary>
    /// Same sequence as the string overload. A null resolver keeps the default XmlUrlResolver;
    /// otherwise the caller's resolver handles includes and document().
    /// </summary>
    public override bool Load(Stream AStream, TXMLBaseUriResolver ABaseUri)
    {
      if(base.Load(AStream, ABaseUri))
      {
        try
        {
                    AStream.Seek(0, SeekOrigin.Begin);
                    XmlUrlResolver XResolver = new XmlUrlResolver();
                    if(ABaseUri != null)
                    {
                      XResolver = ABaseUri;
                    }

                    XmlTextReader Xtr = new XmlTextReader(AStream);
                    Xtr.XmlResolver = null;
                    XsltSettings XSettings = new XsltSettings();
                    XSettings.EnableDocumentFunction = true;
                    XSettings.EnableScript = true;
                    _xslTrans.Load(Xtr, XSettings, XResolver);
                    ReadXslOutput();      
                    return true;      
         }
        catch(XmlException EXml)
        {
            _LogCall.AddLog(new TLogEntry_Internal("Xml-Fehler [{0}] beim laden eines Stylesheet-Streams aufgetretten", TLogTypes.Error, EXml.Message));
        }
        catch(XsltException EXslt)
        {
            _LogCall.AddLog(new TLogEntry_Internal("Xslt-Compile-Fehler [{0}] beim laden eines Stylesheet-Streams aufgetretten", TLogTypes.Error, EXslt.Message));
        }
        catch(System.Security.SecurityException ESecurity)
        {
            _LogCall.AddLog(new TLogEntry_Internal("Security-Fehler [{0}] beim laden eines Stylesheet-Streams aufgetretten", TLogTypes.Error, ESecurity.Message));
        }
      }

      _LogCall.AddLog(new TLogEntry_Internal("Stylesheet-Stream konnte nicht geladen werden", TLogTypes.Error));    
      return false;
    }

    /// <summary>
    /// Always logs and returns false: a stylesheet can only be set up through Load.
    /// </summary>
    public override bool SetXML(string AXMLStream)
    {
      _LogCall.AddLog(new TLogEntry_Internal("TXMLStylesheet.SetXML [{0}] nicht implementiert", TLogTypes.Error, AXMLStream));    
      return false;
    }


    /// <summary>
    /// Adds the string-list entries as parameters in the empty namespace, then the stored extension
    /// objects, then the per-call ones. A repeated parameter name, or a URI present in both
    /// extension sources, makes XsltArgumentList throw ArgumentException. A Hashtable key that is
    /// not a string throws InvalidCastException.
    /// </summary>
    private XsltArgumentList CreateXsltArguments(System.Collections.Hashtable AExtensions, nsBELLATIA.nsText.nsStringList.TStringList AArguments)
    {
        XsltArgumentList Xargs = new XsltArgumentList();
        if(AArguments != null)
        {
            for (int i=0; i<AArguments.Count; i++)
            {
                Xargs.AddParam(AArguments.NameOfIndex(i), string.Empty, AArguments.ValueOfIndex(i));
            }
        }

        for(int i=0; i<_alXsltUri.Count; i++)
        {
            string SUri = (string) _alXsltUri[i];
            Xargs.AddExtensionObject(SUri, _alXsltObject[i]);
        }

        if(AExtensions != null)
        {
            foreach (string sUri in AExtensions.Keys)
            {
                Xargs.AddExtensionObject(sUri, AExtensions[sUri]);
            }
        }

        return Xargs;
    }

    #region IXMLStylesheet-Implementierung
    // Transform to Stream
    public bool TransformToStream(nsBELLATIA.nsText.nsStringList.TStringList AStylesheetArgumente, IXMLDoc AXMLDocument, MemoryStream AResultStream)
    {
        return TransformToStream(null, AStylesheetArgumente, AXMLDocument, AResultStream);
    }

    /// <summary>
    /// Truncates the stream first, so Length 0 afterwards means the transform wrote nothing. That
    /// case is only a warning and still returns true. Only XsltException is caught; exceptions from
    /// building the argument list or the navigator propagate.
    /// </summary>
    public bool TransformToStream(System.Collections.Hashtable AExtensions, nsBELLATIA.nsText.nsStringList.TStringList AStylesheetArgumente, IXMLDoc AXMLDocument, MemoryStream AResultStream)
    {
        if(AResultStream == null)
        {
            _LogCall.AddLog(new TLogEntry_Internal("AResultStream darf nicht null sein", TLogTypes.Error));
            return false;
        }

        IXMLDocInternal XMLDocInt = AXMLDocument as IXMLDocInternal;
        if(XMLDocInt == null)
        {
            _LogCall.AddLog(new TLogEntry_Internal("Schnittstelle IXMLDocInternal wird nicht unterstützt", TLogTypes.Error));
            return false;
        }

        XPathNavigator xpn = XMLDocInt.CreateXPathNavigator();

        try
        {
            // Without truncation, output shorter than the previous content would leave stale
            // trailing bytes.
            AResultStream.SetLength(0);
            _xslTrans.Transform(xpn, CreateXsltArguments(AExtensions, AStylesheetArgumente), AResultStream);
            if(AResultStream.Length == 0)
            {
              _LogCall.AddLog(new TLogEntry_Internal("Xslt-Transformation hat kein Ergebnis geliefert", TLogTypes.Warning));
            }

            return true;
        }
        catch(XsltException EXslt)
        {
            // ToString keeps the stack trace and any inner exception, whereas the Load paths log
            // only Message.
            _LogCall.AddLog(new TLogEntry_Internal("Xslt-Fehler [{0}] beim transformieren aufgetretten", TLogTypes.Error, EXslt.ToString()));
        }
        return false;
    }

    // Transform to String-Stream
    public bool TransformToStream(nsBELLATIA.nsText.nsStringList.TStringList AStylesheetArgumente, IXMLDoc AXMLDocument, out string AResultStringStream)
    {
        return TransformToStream(null, AStylesheetArgumente, AXMLDocument, out AResultStringStream);
    }

    /// <summary>
    /// Returns "" on any failure. The bytes are decoded with the xsl:output encoding, or UTF-8 when
    /// none was declared; for example, encoding="ISO-8859-1" decodes with Latin-1. An unknown
    /// encoding name makes GetEncoding throw, and nothing here catches that.
    /// </summary>
    public bool TransformToStream(System.Collections.Hashtable AExtensions, nsBELLATIA.nsText.nsStringList.TStringList AStylesheetArgumente, IXMLDoc AXMLDocument, out string AResultStringStream)
    {
        AResultStringStream = "";
        IXMLDocInternal XMLDocInt = AXMLDocument as IXMLDocInternal;
        if(XMLDocInt == null)
        {
            _LogCall.AddLog(new TLogEntry_Internal("Schnittstelle IXMLDocInternal wird nicht unterstützt", TLogTypes.Error));
            return false;
        }

        MemoryStream MemStream = new MemoryStream();
        try
        {
            if(TransformToStream(AExtensions, AStylesheetArgumente, AXMLDocument, MemStream))
            {
                // The transform leaves the position at the end, so without this rewind ReadToEnd
                // would return "".
                MemStream.Seek(0, SeekOrigin.Begin);
                System.Text.Encoding Enc = string.IsNullOrEmpty(_sXslEncoding) ? System.Text.Encoding.UTF8 : System.Text.Encoding.GetEncoding(_sXslEncoding);
                // This StreamReader constructor detects byte order marks, so a BOM written by the
                // transform does not end up in the string.
                StreamReader Sr = new StreamReader(MemStream, Enc);
                try
                {
                    AResultStringStream = Sr.ReadToEnd();
                    return true;
                }
                finally
                {
                    Sr.Close();
                }
            }
        }
        finally
        {
            MemStream.Close();
            MemStream = null;
        }

        return false;
    }

    // Transform to IXMLDoc
    public bool TransformToXMLDocument(nsBELLATIA.nsText.nsStringList.TStringList AStylesheetArgumente, IXMLDoc AXMLDocument, out IXMLDoc AResultDocument)
    {
       return TransformToXMLDocument(null, AStylesheetArgumente, AXMLDocument, out AResultDocument);
    }

    /// <summary>
    /// Round-trips through text: the transform output is parsed by TXMLManager.LoadStream. Output
    /// that is not well-formed XML, as from a text or html output method, yields false with the
    /// full text logged.
    /// </summary>
    public bool TransformToXMLDocument(System.Collections.Hashtable AExtensions, nsBELLATIA.nsText.nsStringList.TStringList AStylesheetArgumente, IXMLDoc AXMLDocument, out IXMLDoc AResultDocument)
    {
        AResultDocument = null;

        string SResult;
        if(!TransformToStream(AExtensions, AStylesheetArgumente, AXMLDocument, out SResult ))
        {
           _LogCall.AddLog(new TLogEntry_Internal("Xslt-Fehler beim transformieren zu XML-Doc aufgetretten", TLogTypes.Error));
           return false;
        }

        AResultDocument = TXMLManager.LoadStream(_LogCall, SResult);
        if(AResultDocument == null)
        {
           _LogCall.AddLog(new TLogEntry_Internal("Xslt-Stream [{0}] konnte nicht in XML-Doc geladen werden", TLogTypes.Error, SResult ));
           return false;
        }

        return true;
    }

    /// <summary>
    /// Marked obsolete as an error, so any compiled call to it fails; callers pass extensions to
    /// the Transform methods instead. Rejects null arguments and a URI already registered, compared
    /// with case-sensitive string Equals.
    /// </summary>
    [System.Obsolete("Extension-Objekte werden direkt über die Transform-Funktionen übergeben", true)] 
    public bool AddExtensionObj(string AUri, object AObject)
    {
        if(AUri == null)
        {
            _LogCall.AddLog(new TLogEntry_Internal("AUri darf nicht null sein", TLogTypes.Error));
            return false;
        }
        if(AObject == null)
        {
            _LogCall.AddLog(new TLogEntry_Internal("AObject darf nicht null sein", TLogTypes.Error));
            return false;
        }

        for(int i=0; i<_alXsltUri.Count; i++)
        {
          string SUri = (string) _alXsltUri[i];
          if(AUri.Equals(SUri))
          {
            _LogCall.AddLog(new TLogEntry_Internal("Uri [{0}] ist bereits vorhanden", TLogTypes.Error, AUri));
            return false;
          }
        }

        _alXsltUri.Add(AUri);
        _alXsltObject.Add(AObject);

        return true;
    }

    /// <summary>
    /// Removes the matching entry from both parallel lists at the same index. The loop stops at the
    /// first match because registration rejects duplicate URIs.
    /// </summary>
    [System.Obsolete("Extension-Objekte werden direkt über die Transform-Funktionen übergeben", true)] 
    public bool DeleteExtensionObj(string AUri)
    {
      if(AUri == null)
      {
        _LogCall.AddLog(new TLogEntry_Internal("AUri darf nicht null sein", TLogTypes.Error));
        return false;
      }

      int i=-1;

      for(int n=0; n<_alXsltUri.Count; n++)
      {
        string SUri = (string) _alXsltUri[n];
        if(AUri.Equals(SUri))
        {
          i = n;
          _alXsltUri.RemoveAt(i);
          break;
        }
      }

      if(i > -1)
      {
        _alXsltObject.RemoveAt(i);
        return true;
      }

      _LogCall.AddLog(new TLogEntry_Internal("Uri [{0}] wurde nicht gefunden", TLogTypes.Error, AUri));
      return false;
    }

    /// <summary>
    /// The method attribute of xsl:output from the last successful load, or "text/xml" when the
    /// attribute or the element is absent.
    /// </summary>
    public string XslOutputMethod
    {
      get {return _sXslMethod;}
    }

    /// <summary>
    /// Empty when no encoding was declared; the string transform then decodes as UTF-8.
    /// </summary>
    public string XslOutputEncoding
    {
        get {return _sXslEncoding;}
    }

    #endregion
  }
}
