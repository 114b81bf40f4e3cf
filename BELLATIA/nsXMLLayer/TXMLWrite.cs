using System;
using System.Xml;
using System.Text;
using nsXMLLayer.nsTypes;
using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;


namespace nsXMLLayer
{
	//===========================  Schnittstelle fuer XMLWriter-Implementation ===========================

	internal class TXMLWrite : IXMLDocWrite
	{
		/// <summary>
		/// Node arguments are cast directly to IXMLNodeInternal. Any other IXMLNode implementation
		/// throws InvalidCastException.
		/// </summary>
		private ILog _LogCall;
		private XmlDocument _XmlDoc;

		/// <summary>
		/// Removes only element children of the document, that is the root, and keeps the
		/// declaration, comments and processing instructions. The index advances only when nothing
		/// was removed, since a removal shifts later children down.
		/// </summary>
		private void ClearDocumentElement()
		{
			int i = 0;
			while (i < _XmlDoc.ChildNodes.Count)
			{
				XmlNode xNode = _XmlDoc.ChildNodes.Item(i);
				if (xNode.NodeType == XmlNodeType.Element)
					_XmlDoc.RemoveChild(xNode);
				else
					i++;
			}
		}

		/// <summary>
		/// erzeugen eines XML_Kind-Elements
		/// </summary>
		/// <param name="ANodeName">Elementname</param>
		/// <param name="ANodePrefix">NameSpace-Tag das dem Elementname als Prefix vorangestellt wurd</param>
		/// <param name="ANodeNamespace">NameSpace-Wert der das aktuelle Element auszeichnet</param>
		/// <returns>erzeugtes XML_Element</returns>
		private XmlElement CreateNode(string ANodeName, string ANodePrefix, string ANodeNamespace)
		{
			// Without prefix and namespace, the new element takes the root element's namespace
			// URI. It is then created in the same namespace as the root, not in no namespace.
			if((ANodePrefix.Length == 0) && (ANodeNamespace.Length == 0))
			{
				if(_XmlDoc.DocumentElement == null)
					return _XmlDoc.CreateElement(ANodeName, _XmlDoc.NamespaceURI);
				else
					return _XmlDoc.CreateElement(ANodeName, _XmlDoc.DocumentElement.NamespaceURI);
			}
			else
			{
				return _XmlDoc.CreateElement(ANodePrefix, ANodeName, ANodeNamespace);
			}
		}

		//========================================== Public ==========================================

		//========================================== Konstruktoren/Destruktoren/Initialization/Finaliization 

		/// <param name="ALog">LogObject</param>
		/// <param name="AXMLDocument">XML-Datenobjekt</param>
		public TXMLWrite(ILog ALog, XmlDocument AXMLDocument)
		{
			_LogCall = ALog;
			_XmlDoc = AXMLDocument;
		}

		//========================================== Methoden    

		/// <summary>
		/// Aendern eines Attribut_Value auf eine neuen Value
		/// </summary>
		/// <param name="ANode">XML-Element indem ds Attribut gesucht wird</param>
		/// <param name="AAttributeName">Attribut-Name</param>
		/// <param name="AAttributeValue">neuer Value f. Attribut</param>
		public bool ChangeAttributeValue(IXMLNode ANode, string AAttributeName, string AAttributeValue)
		{
			if(ANode == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("AttributValue kann an Null-Element nicht geändert werden", TLogTypes.log_error));
				return false;
			}
			else if(AAttributeName == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("AttributValue kann an Null-Attribut nicht geändert werden", TLogTypes.log_error));
				return false;
			}
			else if(AAttributeValue == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("AttributValue kann nicht auf null geändert werden", TLogTypes.log_error));
				return false;
			}
			else
			{
				IXMLNodeInternal xNode = (IXMLNodeInternal)ANode;
				// The name is matched as a qualified name. The attribute must already exist,
				// because this method never creates one. ANode must be an element, as Attributes
				// is null for other node types.
				XmlNode xAttrib = xNode.OriginalXmlNode.Attributes.GetNamedItem(AAttributeName);
				if(xAttrib != null)
				{
					xAttrib.Value = AAttributeValue;
					return true;
				}
				else
				{
					_LogCall.AddLog(new TLogEntry_Internal("AttributName [{0}] an Element [{1}] nicht vorhanden", TLogTypes.log_error, new string[2] {AAttributeName, xNode.OriginalXmlNode.Name}));
					return false;
				}
			}
		}

		/// <summary>
		/// Aendern den Encoding-Type in der XML-Datei (XMLDeclaration)
		/// </summary>
		/// <param name="AXMLEncoding">Encoding-Value</param>
		public bool ChangeEncoding(TXMLEncoding AXMLEncoding)
		{
			// Every existing XML declaration is removed first, so at most the new one remains. The
			// index advances only when nothing was removed.
			int i = 0;
			while(i < _XmlDoc.ChildNodes.Count)
			{
				if(_XmlDoc.ChildNodes.Item(i).NodeType == XmlNodeType.XmlDeclaration)
					_XmlDoc.RemoveChild(_XmlDoc.ChildNodes.Item(i));
				else
					i++;
			}
			switch(AXMLEncoding)
			{
				case TXMLEncoding.xml_Utf8:
					// Placed directly before the root element. With no root, InsertBefore receives
					// null and appends at the end.
					_XmlDoc.InsertBefore(_XmlDoc.CreateXmlDeclaration("1.0", Encoding.UTF8.WebName, string.Empty), _XmlDoc.DocumentElement);
					break;
				case TXMLEncoding.xml_Unicode:
					_XmlDoc.InsertBefore(_XmlDoc.CreateXmlDeclaration("1.0", Encoding.Unicode.WebName, string.Empty), _XmlDoc.DocumentElement);
					break;
				case TXMLEncoding.xml_Ansi:
					// Encoding.Default depends on the runtime and system settings, so the declared
					// name can differ between machines.
					_XmlDoc.InsertBefore(_XmlDoc.CreateXmlDeclaration("1.0", Encoding.Default.WebName, string.Empty), _XmlDoc.DocumentElement);
					break;
				// An undefined enum value returns false after the old declaration has already been
				// removed.
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Ändert ein Feldinhalt des XML-Datenfiles
		/// </summary>
		/// <param name="ANode">Element in dem der Inhalt geändert werden soll</param>
		/// <param name="ANodeText">Inhalt der im Element gespeichert wird</param>
		public bool ChangeNodeText(IXMLNode ANode, string ANodeText)
		{
			if(ANode == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("An Null-Element kann Element-Text nicht geändert werden", TLogTypes.log_error));
				return false;
			}
			else if(ANodeText == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("An Element kann Element-Text nicht auf null geändert werden", TLogTypes.log_error));
				return false;
			}
			else
			{
				IXMLNodeInternal xNode = (IXMLNodeInternal)ANode;
				// InnerText replaces all children of an element, child elements included, with one
				// text node. An empty string removes them all.
				xNode.OriginalXmlNode.InnerText = ANodeText;
				return true;
			}
		}

		/// <summary>
		/// Clone ein XML-Element mit allen unterlagerten Kindelementen
		/// </summary>
		/// <param name="ASourceNode">Basisknoten der gecloned wird</param>
		/// <param name="ATargetNode">Zielknoten für des geclonten Element (wenn null dann an Root geclont)</param>
		/// <param name="AWithChildNodes">true=Childs auch kopieren</param>
		public bool CloneNode(IXMLNode ASourceNode, IXMLNode ATargetNode, bool AWithChildNodes)
		{
			if(ASourceNode == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("Source-Element darf nicht Null sein", TLogTypes.log_error));
				return false;
			}
			else
			{
				XmlLinkedNode xSourceNode = ((IXMLNodeInternal)ASourceNode).OriginalXmlNode;
				// Without a target the copy goes under the root, or becomes the document's child
				// when there is no root. A clone keeps its owner document, so the source must
				// belong to _XmlDoc, or AppendChild throws ArgumentException.
				if(ATargetNode == null)
					((XmlNode)_XmlDoc.DocumentElement ?? _XmlDoc).AppendChild(xSourceNode.CloneNode(AWithChildNodes));
				else
				{
					XmlLinkedNode xTargetNode = ((IXMLNodeInternal)ATargetNode).OriginalXmlNode;
					xTargetNode.AppendChild(xSourceNode.CloneNode(AWithChildNodes));
				}
			}
			return true;
		}
		
		/// <summary>
		/// Import ein XML-Element mit allen unterlagerten Kindelementen
		/// </summary>
		/// <param name="ASourceNode">Basisknoten der importiert wird</param>
		/// <param name="ATargetNode">Zielknoten f. d. importierten Element (wenn null dann an Root anhaengen)</param>
		/// <param name="AWithChildNodes">true=Childs auch kopieren</param>
		public bool ImportNode(IXMLNode ASourceNode, IXMLNode ATargetNode, bool AWithChildNodes)
		{
			if(ASourceNode == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("Source-Element darf nicht Null sein", TLogTypes.log_error));
				return false;
			}
			else
			{
				XmlLinkedNode xSourceNode = ((IXMLNodeInternal)ASourceNode).OriginalXmlNode;
				// ImportNode makes a copy owned by _XmlDoc, so unlike CloneNode the source may
				// come from another document.
				if(ATargetNode == null)
					((XmlNode)_XmlDoc.DocumentElement ?? _XmlDoc).AppendChild(_XmlDoc.ImportNode(xSourceNode, AWithChildNodes));
				else
				{
					XmlLinkedNode xTargetNode = ((IXMLNodeInternal)ATargetNode).OriginalXmlNode;
					xTargetNode.AppendChild(_XmlDoc.ImportNode(xSourceNode, AWithChildNodes));
				}
			}
			return true;
		}

		/// <summary>
		/// anfuegen eines Attribut_Value mit einem speziellen Value
		/// </summary>
		/// <param name="ANode">XML-Element an dem das Attribut angehängt werden soll</param>
		/// <param name="AAttributeName">Attribut-Name</param>
		/// <param name="AAttributeValue">gewünschter Value f. Attribut</param>
		public bool CreateAttribute(IXMLNode ANode, string AAttributeName, string AAttributeValue)
		{
			if(ANode == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("AttributValue kann an Null-Element nicht geändert werden", TLogTypes.log_error));
				return false;
			}
			else if(AAttributeName == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("AttributValue kann an Null-Attribut nicht geändert werden", TLogTypes.log_error));
				return false;
			}
			else if(AAttributeValue == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("AttributValue kann nicht auf null geändert werden", TLogTypes.log_error));
				return false;
			}
			else
			{
				IXMLNodeInternal xNode = (IXMLNodeInternal)ANode;
				// SetAttribute creates the attribute or overwrites it, unlike
				// ChangeAttributeValue, which only changes an existing one.
				if(xNode.OriginalXmlNode is XmlElement)
				{
					XmlElement xElement = (XmlElement)xNode.OriginalXmlNode;
					xElement.SetAttribute(AAttributeName, AAttributeValue);
					return true;
				}
				else
				{
					_LogCall.AddLog(new TLogEntry_Internal("An Xml-Node-Typ von Tag [{0}] kann diese Fkt. nicht ausgeführt werden", TLogTypes.log_error, new string[1] {xNode.OriginalXmlNode.Name}));
					return false;
				}
			}
		}
		
		/// <summary>
		/// erzeugt am XML-Element eine CDATA-Section mit Inhalt
		/// </summary>
		/// <param name="AParentNode">XML-Element in dem der CDATA eingebettet werden soll</param>
		/// <param name="ACDATA_Daten">CDATA-Section</param>
		public IXMLNode CreateCDATASection(IXMLNode AParentNode, string ACDATA_Daten)
		{
			if(AParentNode == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("An Null-Element kann keine CDATA-Section erzeugt werden", TLogTypes.log_error));
				return null;
			}
			else if(ACDATA_Daten == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("An CDATA-Section Daten dürfen nicht null sein", TLogTypes.log_error));
				return null;
			}
			else
			{
				IXMLNodeInternal internalParentNode = (IXMLNodeInternal)AParentNode;
				// Appended as the parent's last child. The returned wrapper refers to the new
				// section.
				XmlNode xCDATA = internalParentNode.OriginalXmlNode.AppendChild(_XmlDoc.CreateCDataSection(ACDATA_Daten));
				return new TXMLNode((XmlLinkedNode)xCDATA);
			}
		}
		
		/// <summary>
		/// erzeugt am XML-Element ein Kind-Element mit übergebenem Elementname
		/// </summary>
		/// <param name="AParentNode">Elternelement</param>
		/// <param name="ANodeName">gewünschter Elementname</param>
		/// <param name="ANodePrefix">NameSpace-Tag der dem Elementname als Prefix vorangestellt wurd</param>
		/// <param name="ANodeNamespace">NameSpace-Wert der das aktuelle Element auszeichnet</param>
		public IXMLNode CreateNode(IXMLNode AParentNode, string ANodeName, string ANodePrefix, string ANodeNamespace)
		{
			if(ANodeName == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("ANodeName darf nicht null sein", TLogTypes.log_error));
				return null;
			}
			else if(ANodePrefix == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("ANodePrefix darf nicht null sein", TLogTypes.log_error));
				return null;
			}
			else if(ANodeNamespace == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("ANodeNamespace darf nicht null sein", TLogTypes.log_error));
				return null;
			}
			else
			{
				XmlElement childElem = CreateNode(ANodeName, ANodePrefix, ANodeNamespace);
				// With no parent the new element becomes the root. The existing root element is
				// removed first, because a document holds only one element child.
				if(AParentNode != null)
				{
					IXMLNodeInternal internalParentNode = (IXMLNodeInternal)AParentNode;
					XmlNode xChildNode = internalParentNode.OriginalXmlNode.AppendChild(childElem);
					return new TXMLNode((XmlLinkedNode)xChildNode);
				}
				else
				{
					ClearDocumentElement();
					XmlNode xChildNode = _XmlDoc.AppendChild(childElem);
					return new TXMLNode((XmlLinkedNode)xChildNode);
				}
			}
		}
		
		/// <summary>
		/// erzeugt am XML-Element ein Kind-Element mit übergebenem Elementname
		/// </summary>
		/// <param name="AParentNode">Elternelement</param>
		/// <param name="ANodeName">gewünschter Elementname</param>
		public IXMLNode CreateNode(IXMLNode AParentNode, string ANodeName)
		{
			return CreateNode(AParentNode, ANodeName, string.Empty, string.Empty);
		}
		
		/// <summary>
		/// erzeugt am XML-Element hinter dem gewünschtem Element ein Kind-Element mit übergebenem Elementname
		/// </summary>
		/// <param name="AParentNode">Elternelement</param>
		/// <param name="AAfterNode">Element hinter dem das neue Elem eingefügt werden soll</param>
		/// <param name="ANodeName">gewünschter Name f. das neue Element</param>
		/// <param name="ANodePrefix">NameSpace-Tag der dem Elementname als Prefix vorangestellt wurd</param>
		/// <param name="ANodeNamespace">NameSpace-Wert der das aktuelle Element auszeichnet</param>
		/// <returns>erzeugtes XML-Element oder null, wenn XML-Fehler auftritt</returns>
		public IXMLNode CreateNodeAfter(IXMLNode AParentNode, IXMLNode AAfterNode, string ANodeName, string ANodePrefix, string ANodeNamespace)
		{
			// A null reference node falls back to CreateNode after logging. The new element is
			// then appended, or replaces the root when the parent is null, and prefix and
			// namespace are dropped.
			if(AAfterNode == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("AAfterNode darf nicht null sein", TLogTypes.log_error));
				return CreateNode(AParentNode, ANodeName);
			}
			else if(ANodeName == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("ANodeName darf nicht null sein", TLogTypes.log_error));
				return null;
			}
			else if(ANodePrefix == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("ANodePrefix darf nicht null sein", TLogTypes.log_error));
				return null;
			}
			else if(ANodeNamespace == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("ANodeNamespace darf nicht null sein", TLogTypes.log_error));
				return null;
			}
			else
			{
				XmlElement childElem = CreateNode(ANodeName, ANodePrefix, ANodeNamespace);
				if(AParentNode != null)
				{
					IXMLNodeInternal internalParentNode = (IXMLNodeInternal)AParentNode;
					IXMLNodeInternal internalAfterNode = (IXMLNodeInternal)AAfterNode;
					// AAfterNode must be a child of the parent, or InsertAfter throws
					// ArgumentException, which is not caught.
					XmlNode xChildNode = internalParentNode.OriginalXmlNode.InsertAfter(childElem, internalAfterNode.OriginalXmlNode);
					return new TXMLNode((XmlLinkedNode)xChildNode);
				}
				else
					_LogCall.AddLog(new TLogEntry_Internal("AParentNode darf bei dieser Methode nicht null sein, NodeName [{0}]", TLogTypes.log_error, new string[1] {ANodeName}));
			}
			return null;
		}
		
		/// <summary>
		/// erzeugt am XML-Element hinter dem gewünschtem Element ein Kind-Element mit übergebenem Elementname
		/// </summary>
		/// <param name="AParentNode">Elternelement</param>
		/// <param name="AAfterNode">Element hinter dem das neue Elem eingefügt werden soll</param>
		/// <param name="ANodeName">gewünschter Name f. das neue Element</param>
		public IXMLNode CreateNodeAfter(IXMLNode AParentNode, IXMLNode AAfterNode, string ANodeName)
		{
			return CreateNodeAfter(AParentNode, AAfterNode, ANodeName, string.Empty, string.Empty);
		}
		
		/// <summary>
		/// erzeugt am XML-Element vor dem gewünschtem Element ein Kind-Element mit übergebenem Elementname
		/// </summary>
		/// <param name="AParentNode">Elternelement</param>
		/// <param name="ABeforeNode">Element vor dem das neue Elem eingefügt werden soll</param>
		/// <param name="ANodeName">gewünschter Name f. das neue Element</param>
		/// <param name="ANodePrefix">NameSpace-Tag der dem Elementname als Prefix vorangestellt wurd</param>
		/// <param name="ANodeNamespace">NameSpace-Wert der das aktuelle Element auszeichnet</param>
		/// <returns>erzeugtes XML-Element oder null, wenn XML-Fehler auftritt</returns>
		public IXMLNode CreateNodeBefore(IXMLNode AParentNode, IXMLNode ABeforeNode, string ANodeName, string ANodePrefix, string ANodeNamespace)
		{
			// Same fallback as CreateNodeAfter: logs, then appends without prefix and namespace.
			if(ABeforeNode == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("ABeforeNode darf nicht null sein", TLogTypes.log_error));
				return CreateNode(AParentNode, ANodeName);
			}
			else if(ANodeName == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("ANodeName darf nicht null sein", TLogTypes.log_error));
				return null;
			}
			else if(ANodePrefix == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("ANodePrefix darf nicht null sein", TLogTypes.log_error));
				return null;
			}
			else if(ANodeNamespace == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("ANodeNamespace darf nicht null sein", TLogTypes.log_error));
				return null;
			}
			else
			{
				XmlElement childElem = CreateNode(ANodeName, ANodePrefix, ANodeNamespace);
				if(AParentNode != null)
				{
					IXMLNodeInternal internalParentNode = (IXMLNodeInternal)AParentNode;
					IXMLNodeInternal internalBeforeNode = (IXMLNodeInternal)ABeforeNode;
					// ABeforeNode must be a child of the parent, or InsertBefore throws
					// ArgumentException, which is not caught.
					XmlNode xChildNode = internalParentNode.OriginalXmlNode.InsertBefore(childElem, internalBeforeNode.OriginalXmlNode);
					return new TXMLNode((XmlLinkedNode)xChildNode);
				}
				else
					_LogCall.AddLog(new TLogEntry_Internal("AParentNode darf bei dieser Methode nicht null sein, NodeName [{0}]", TLogTypes.log_error, new string[1] {ANodeName}));
			}
			return null;
		}
		
		/// <summary>
		/// erzeugt am XML-Element vor dem gewünschtem Element ein Kind-Element mit übergebenem Elementname
		/// </summary>
		/// <param name="AParentNode">Elternelement</param>
		/// <param name="ABeforeNode">Element vor dem das neue Elem eingefügt werden soll</param>
		/// <param name="ANodeName">gewünschter Name f. das neue Element</param>
		public IXMLNode CreateNodeBefore(IXMLNode AParentNode, IXMLNode ABeforeNode, string ANodeName)
		{
			return CreateNodeBefore(AParentNode, ABeforeNode, ANodeName, string.Empty, string.Empty);
		}
		
		/// <summary>
		/// löschen eines Attribut_Value
		/// </summary>
		/// <param name="ANode">XML-Element indem ds Attribut gesucht wird</param>
		/// <param name="AAttributeName">Attribut-Name</param>
		public bool DeleteAttribute(IXMLNode ANode, string AAttributeName)
		{
			if(ANode != null)
			{
				IXMLNodeInternal xNode = (IXMLNodeInternal)ANode;
				try
				{
					if(xNode.OriginalXmlNode is XmlElement)
					{
						XmlElement xElement = (XmlElement)xNode.OriginalXmlNode;
						// A name that is not present leaves the element unchanged and still
						// returns true.
						xElement.RemoveAttribute(AAttributeName);
						return true;
					}
					else
					{
						_LogCall.AddLog(new TLogEntry_Internal("An Xml-Node-Typ von Tag [{0}] kann diese Fkt. nicht ausgeführt werden", TLogTypes.log_error, new string[1] {xNode.OriginalXmlNode.Name}));
						return false;
					}
				}
				catch(ArgumentException e)
				{
					_LogCall.AddLog(new TLogEntry_Internal("Fehler [{0}] beim löschen des Attributs [{1}]", TLogTypes.log_error, new string[2] {e.Message, AAttributeName}));
				}
			}
			else
				_LogCall.AddLog(new TLogEntry_Internal("An Null-Element kann Attribut[{0}] nicht gelöscht werden", TLogTypes.log_error, new string[1] {AAttributeName}));
			return false;
		}
		
		/// <summary>
		/// löscht alle Unterelemente des Elements
		/// </summary>
		/// <param name="ANode">XML-Element dessen Unterelemente gelöscht werden soll</param>
		public bool DeleteChildNodes(IXMLNode ANode)
		{
			if(ANode != null)
			{
				IXMLNodeInternal xNode = (IXMLNodeInternal)ANode;
				// Removes every kind of child node, including text, CDATA and comments. Attributes
				// stay.
				while(xNode.OriginalXmlNode.ChildNodes.Count > 0)
				{
					xNode.OriginalXmlNode.RemoveChild(xNode.OriginalXmlNode.ChildNodes.Item(0));
				}
				return true;
			}
			else
				_LogCall.AddLog(new TLogEntry_Internal("An Null-Element können keine Unterelemente gelöscht werden", TLogTypes.log_error));
			return false;
		}

		/// <summary>
		/// Löscht die Daten des Knotens
		/// </summary>
		/// <param name="ANode">XML-Element indem der Wert gelöscht werden soll</param>
		public bool DeleteNodeText(IXMLNode ANode)
		{
			return ChangeNodeText(ANode, string.Empty);
		}

		/// <summary>
		/// löscht Element aus dem XML-Doc incl. Unterelementen
		/// </summary>
		/// <param name="ANode">XML-Element das gelöscht werden soll</param>
		public bool DeleteNode(IXMLNode ANode)
		{
			if(ANode != null)
			{
				IXMLNodeInternal xNode = (IXMLNodeInternal)ANode;
				// The root element's parent is the document itself, so it takes the else branch. A
				// null parent means the node is not attached.
				XmlNode xParent = xNode.OriginalXmlNode.ParentNode;
				if(xParent == null)
					_XmlDoc.RemoveChild(xNode.OriginalXmlNode);
				else
					xParent.RemoveChild(xNode.OriginalXmlNode);
				return true;
			}
			else
				_LogCall.AddLog(new TLogEntry_Internal("Null-Element kann nicht gelöscht werden", TLogTypes.log_error));
			return false;
		}

		/// <summary>
		/// verschiebt Element aus dem XML-Doc (Source) in das Element (Target) incl. Unterelementen
		/// </summary>
		/// <param name="ASourceNode">XML-Element das verschoben werden soll</param>
		/// <param name="ATargetNode">XML-Element in das hinein verschoben werden soll</param>
		public bool MoveNode(IXMLNode ASourceNode, IXMLNode ATargetNode)
		{
			if(ASourceNode == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("Source-Element darf nicht Null sein", TLogTypes.log_error));
				return false;
			}
			else if(ATargetNode == null)
			{
				_LogCall.AddLog(new TLogEntry_Internal("Target-Element darf nicht Null sein", TLogTypes.log_error));
				return false;
			}
			else
			{
				IXMLNodeInternal inSourceNode = (IXMLNodeInternal)ASourceNode;
				IXMLNodeInternal inTargetNode = (IXMLNodeInternal)ATargetNode;
				// AppendChild detaches the node from its current parent first, so this moves
				// rather than copies. The target must not be the source or one of its descendants,
				// and both must belong to the same document.
				inTargetNode.OriginalXmlNode.AppendChild(inSourceNode.OriginalXmlNode);
			}
			return true;

		}
	}
}
