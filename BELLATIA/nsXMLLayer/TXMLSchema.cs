using System.IO;
using System.Xml;
using System.Xml.Schema;
using nsXMLLayer.nsTypes;
using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsXMLLayer
{
  /// <summary>
  /// Loads an XML Schema: each Load first parses the source as an ordinary document through the
  /// base class, then rewinds or reopens it and reads it again as an XmlSchema, which is compiled
  /// in an XmlSchemaSet. A validity flag is set just before each read and cleared by the validation
  /// callback on any reported problem, so Load returns true only when the schema was read and
  /// compiled without a single callback. The compiled schema is exposed through GetXmlSchema.
  /// </summary>
  internal class TXMLSchema : TXMLDocument, IXMLSchema, IXMLSchemaInternal
  {
    private XmlSchema _xsSchemaDoc;
    private bool _bSchemaValid;

    /// <summary>
    /// Called for every problem raised while reading or compiling; any call, whatever its severity,
    /// marks the schema as not valid and logs the message.
    /// </summary>
    private void ValidateSchema(object ASender, ValidationEventArgs AEvent)
    {
      _bSchemaValid = false;
      _LogCall.AddLog(new TLogEntry_Internal(AEvent.Message, TLogTypes.ERROR));
    }
    
    public TXMLSchema(ILog ALog): base(ALog)
    {
    }

    public override bool Load(string AFileName)
    {
      if (base.Load(AFileName))
      {
        try
        {
          using (XmlTextReader SchemaReader = new XmlTextReader(AFileName))
          {
            SchemaReader.DtdProcessing = DtdProcessing.Parse;
            SchemaReader.XmlResolver = null;
            // Set just before reading so that only callbacks from this load can clear it and an
            // earlier failed load doesn't carry over.
            _bSchemaValid = true;
            _xsSchemaDoc = XmlSchema.Read(SchemaReader, ValidateSchema);
            XmlSchemaSet SchemaSet = new XmlSchemaSet();
            SchemaSet.Add(_xsSchemaDoc);
            SchemaSet.ValidationEventHandler += new ValidationEventHandler(ValidateSchema);
            // With a handler attached, compile problems are reported through ValidateSchema rather
            // than thrown.
            SchemaSet.Compile();
            if ((_xsSchemaDoc != null) && (_bSchemaValid))
            {
              return true;
            }
          }
        }
        catch (XmlException e)
        {
          _LogCall.AddLog(new TLogEntry_Internal("Fehler [{1}] beim laden des Schema-File [{0}] aufgetretten", TLogTypes.ERROR, AFileName, e.Message));
        }
      }
      _LogCall.AddLog(new TLogEntry_Internal("Schema-File [{0}] konnte nicht geladen werden", TLogTypes.ERROR, AFileName));
      return false;
    }

    public override bool Load(Stream AStream, string ABaseUri)
    {
      if (base.Load(AStream, ABaseUri))
      {
        try
        {
          // The base Load read the stream to its end, so it is rewound for the schema pass.
          AStream.Seek(0, System.IO.SeekOrigin.Begin);
          
          XmlUrlResolver Resolver = new XmlUrlResolver();
          // An empty base URI keeps the default XmlUrlResolver; a non-empty one is given to
          // TXMLLayerUriResolver with a backslash appended. A null base URI never reaches this
          // point because the base Load rejects it.
          if (ABaseUri.Length > 0)
          {
            Resolver = new TXMLLayerUriResolver(ABaseUri + @"\");
          }
          XmlTextReader SchemaReader = new XmlTextReader(AStream);
          SchemaReader.DtdProcessing = DtdProcessing.Parse;
          // The reader itself resolves nothing; references found during Compile go through the
          // schema set's resolver assigned below.
          SchemaReader.XmlResolver = null;
          _bSchemaValid = true;
          _xsSchemaDoc = XmlSchema.Read(SchemaReader, ValidateSchema);
          XmlSchemaSet SchemaSet = new XmlSchemaSet();
          SchemaSet.XmlResolver = Resolver;
          SchemaSet.Add(_xsSchemaDoc);
          SchemaSet.ValidationEventHandler += new ValidationEventHandler(ValidateSchema);
          SchemaSet.Compile();
          if ((_xsSchemaDoc != null) && (_bSchemaValid))
          {
            return true;
          }
        }
        catch (XmlException e)
        {
          _LogCall.AddLog(new TLogEntry_Internal("Fehler [{0}] beim laden des Schema-Streams aufgetretten", TLogTypes.ERROR, e.Message));
        }
      }
      _LogCall.AddLog(new TLogEntry_Internal("Schema-Stream konnte nicht geladen werden", TLogTypes.ERROR));
      return false;
    }

    public override bool Load(Stream AStream, TXMLBaseUriResolver ABaseUri)
    {
      if (base.Load(AStream, ABaseUri))
      {
        try
        {
          AStream.Seek(0, System.IO.SeekOrigin.Begin);

          XmlUrlResolver Resolver = new XmlUrlResolver();
          // A null resolver falls back to a default XmlUrlResolver; the base Load logs a null
          // argument but still loads the document.
          if (ABaseUri != null)
          {
            Resolver = ABaseUri;
          }
          XmlTextReader SchemaReader = new XmlTextReader(AStream);
          SchemaReader.DtdProcessing = DtdProcessing.Parse;
          SchemaReader.XmlResolver = null;
          _bSchemaValid = true;
          _xsSchemaDoc = XmlSchema.Read(SchemaReader, ValidateSchema);
          XmlSchemaSet SchemaSet = new XmlSchemaSet();
          SchemaSet.XmlResolver = Resolver;
          SchemaSet.Add(_xsSchemaDoc);
          SchemaSet.ValidationEventHandler += new ValidationEventHandler(ValidateSchema);
          SchemaSet.Compile();
          if ((_xsSchemaDoc != null) && (_bSchemaValid))
          {
            return true;
          }
        }
        catch (XmlException e)
        {
          _LogCall.AddLog(new TLogEntry_Internal("Fehler [{0}] beim laden des Schema-Streams aufgetretten", TLogTypes.ERROR, e.Message));
        }
      }
      _LogCall.AddLog(new TLogEntry_Internal("Schema-Stream konnte nicht geladen werden", TLogTypes.ERROR));
      return false;
    }

    /// <summary>
    /// Schema text can't be set from a string: the call only logs the input and returns false,
    /// leaving the loaded document and schema unchanged.
    /// </summary>
    public override bool SetXML(string AXMLStream)
    {
      _LogCall.AddLog(new TLogEntry_Internal("TXMLSchema.SetXML [{0}] nicht implementiert", TLogTypes.ERROR, AXMLStream));
      return false;
    }

    /// <summary>
    /// Null until a Load reaches the schema read; after a Load that read the schema but failed to
    /// compile it cleanly, this still returns that schema.
    /// </summary>
    public XmlSchema GetXmlSchema()
    {
      return _xsSchemaDoc;
    }
  }
}
