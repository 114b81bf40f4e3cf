/*
 * Collects XML schemas in one XmlSchemaSet and validates XML text against them, logging each
 * problem through the ILog passed to the constructor. AddSchema unwraps an IXMLSchema through
 * IXMLSchemaInternal to its XmlSchema and adds it to the set. ValidateXMLDocument runs a
 * validating XmlReader over the whole text. ValidateXMLDoc, the validation callback, clears the
 * shared _bXmlValid flag, so the result relies on that flag being reset before each run. The
 * namespace of the root element is handed back only when validation succeeded.
 */
using System.IO;
using System.Xml;
using System.Xml.Schema;
using nsXMLLayer.nsTypes;
using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsXMLLayer
{
	//===========================  Schnittstelle fuer XMLSchemaManager-Implementation ===========================

	internal class TXMLSchemaManager : IXMLSchemaManager
	{
		//========================================== Private ==========================================

		private XmlSchemaSet _XmlSchemaSet;
		private ILog _lLog;
		/// <summary>
		/// This flag is set to true at the start of each run of ValidateXMLDocument(string) and set
		/// to false by any validation event, so its value only has meaning right after a run.
		/// </summary>
		private bool _bXmlValid;

		/// <summary>
		/// The severity is not checked: every reported event marks the document invalid and is
		/// logged as an error.
		/// </summary>
		private void ValidateXMLDoc(object ASender, ValidationEventArgs AEvent)
		{
			_bXmlValid = false;
			_lLog.AddLog(new TLogEntry_Internal(AEvent.Message, TLogTypes.log_error));
		}
		
		/// <summary>
		/// Reads the stream to its end so the validating reader checks every node, and keeps the
		/// NamespaceURI of the depth-0 element, which is the root. The reader is closed in finally
		/// even when Read throws on malformed XML, and that exception reaches the caller. AStream
		/// itself stays open because CloseInput defaults to false, so the caller closes it.
		/// </summary>
		private string ValidateStream(TextReader AStream, XmlReaderSettings ASettings)
		{
			string lNamespace = string.Empty;
			XmlParserContext newContext = new XmlParserContext(null, null, null, XmlSpace.None);
			
			XmlReader newValidationReader = XmlReader.Create(AStream, ASettings, newContext);
			try
			{
				while(newValidationReader.Read())
				{
					if(newValidationReader.IsStartElement() && (newValidationReader.Depth == 0))
						lNamespace = newValidationReader.NamespaceURI;
				}
				return lNamespace;
			}
			finally
			{
				newValidationReader.Close();
			}
		}

		//========================================== Public ==========================================

		//========================================== Konstruktoren/Destruktoren/Initialization/Finaliization 

		public TXMLSchemaManager(ILog ALog)
		{
			_XmlSchemaSet = new XmlSchemaSet();
			_lLog = ALog;
		}
		
		//========================================== Methoden
		
		/// <summary>
		/// anhaengen eines XML-Schema an den Schema-Pool
		/// </summary>
		/// <param name="AXMLSchema">anzuhängendes Schema</param>
		public bool AddSchema(IXMLSchema AXMLSchema)
		{
			// Each failure case logs a message and returns false; only a successful Add returns
			// true.
			if(AXMLSchema == null)
			{
				_lLog.AddLog(new TLogEntry_Internal("AXMLSchema darf nicht null sein", TLogTypes.log_error));
				return false;
			}
			else
			{
				IXMLSchemaInternal xInternalSchema = AXMLSchema as IXMLSchemaInternal;
				if(xInternalSchema == null)
				{
					_lLog.AddLog(new TLogEntry_Internal("Interface IXMLSchemaInternal wurde nicht gefunden", TLogTypes.log_error));
					return false;
				}
				else
				{
					XmlSchema xInternalXMLSchema = xInternalSchema.GetXmlSchema();
					if(xInternalXMLSchema == null)
					{
						_lLog.AddLog(new TLogEntry_Internal("XmlSchema-Dokument wurde nicht gefunden", TLogTypes.log_error));
						return false;
					}
					else
					{
						try
						{
							// For an invalid schema, Add throws an XmlSchemaException, which is
							// logged before control falls through to return false. Other exception
							// types are not caught.
							_XmlSchemaSet.Add(xInternalXMLSchema);
							return true;
						}
						catch(XmlSchemaException ex)
						{
							_lLog.AddLog(new TLogEntry_Internal("XmlSchema-Dokument hat beim anfügen an den Schema-Pool folgenden Fehler verursacht [{0}]", TLogTypes.log_error, new string[1] {ex.Message}));
						}
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// leeren des Schema-Pools (alle zugefügten Schemas werden gelöscht)
		/// </summary>
		public void ClearSchemas()
		{
			// A new empty set replaces the old one, and later validations use whichever set is
			// current.
			_XmlSchemaSet = new XmlSchemaSet();
		}
		
		/// <summary>
		/// prueft das AXMLDocument gegen den Schema-Pool
		/// </summary>
		/// <param name="AXMLDocument">zu prüfendes XMLDocument</param>
		/// <param name="ANamespace">ermittelter Namespace des XMLDocumentt</param>
		public bool ValidateXMLDocument(IXMLDoc AXMLDocument, out string ANamespace)
		{
			// An out parameter has to be assigned on every path, including the null return.
			ANamespace = string.Empty;
			if(AXMLDocument == null)
			{
				_lLog.AddLog(new TLogEntry_Internal("AXMLDocument darf nicht null sein", TLogTypes.log_error));
				return false;
			}
			else
				return ValidateXMLDocument(AXMLDocument.GetXML(), out ANamespace);
		}

		/// <summary>
		/// prueft das AXMLStream vom Typ string gegen den Schema-Pool
		/// </summary>
		/// <param name="AXMLStream">zu prüfendes XMLDokument als string</param>
		/// <param name="ANamespace">ermittelter Namespace des XMLDocumentt</param>
		public bool ValidateXMLDocument(string AXMLStream, out string ANamespace)
		{
			ANamespace = string.Empty;
			if(AXMLStream == null)
			{
				_lLog.AddLog(new TLogEntry_Internal("AXMLStream darf nicht null sein", TLogTypes.log_error));
				return false;
			}
			else
			{
				// From here on a failed validation leaves null, while a null argument above leaves
				// an empty string.
				ANamespace = null;
				_bXmlValid = true;
				XmlReaderSettings newSettings = new XmlReaderSettings();
				newSettings.Schemas = _XmlSchemaSet;
				// An element whose namespace has no schema in the set raises only a warning, and
				// warnings are not reported under the default ValidationFlags, so such a document
				// still returns true.
				newSettings.ValidationType = ValidationType.Schema;
				newSettings.ValidationEventHandler += new ValidationEventHandler(ValidateXMLDoc);
				StringReader lTextReader = new StringReader(AXMLStream);
				try
				{
					// Malformed XML makes Read throw an XmlException, which is not caught here;
					// the finally block only closes the StringReader.
					string newNamespace = ValidateStream(lTextReader, newSettings);
					if(_bXmlValid)
						ANamespace = newNamespace;
					return _bXmlValid;
				}
				finally
				{
					lTextReader.Close();
				}
			}
		}
	}
}
