namespace nsXMLLayer.nsTypes
{
	/// <summary>
	/// Sortier-Schlüssel für XPath-Funktion
	/// </summary>
	public enum TXMLSortOrder
	{
		/// <summary>
		/// Aufsteigend
		/// </summary>
		Ascending,
		/// <summary>
		/// Absteigend
		/// </summary>
		Descending,
		/// <summary>
		/// Schreibweisen der Aufrufer
		/// </summary>
		XML_ASC = Ascending, XML_DESC = Descending,
	}

	/// <summary>
	/// Sortier-Schlüssel für XPath-Funktion
	/// </summary>
	public enum TXMLSortDataType
	{
		/// <summary>
		/// Als Text
		/// </summary>
		xsdtText,
		/// <summary>
		/// Als Nummer
		/// </summary>
		xsdtNumber,
		/// <summary>
		/// Schreibweisen der Aufrufer
		/// </summary>
		XML_TEXT = xsdtText, XML_NUMBER = xsdtNumber,
	}

	/// <summary>
	/// Read access to an XML document. Most methods take a start node and a path relative to it.
	/// SearchNodes and the other Search methods take an expression instead.
	/// </summary>
	public interface IXMLDocRead
	{
		string GetAttributeValue(IXMLNode ANode, string ARelativeNodePath,
			string AAttributeName);
		IXMLNodeLst GetChildNodes(IXMLNode ANode, string ARelativeNodePath);
		IXMLNode GetNode(IXMLNode ANode, string ARelativeNodePath);
		string GetNodeName(IXMLNode ANode);
		string GetNodeText(IXMLNode ANode, string ARelativeNodePath);
		string GetNodeXml(IXMLNode ANode, string ARelativeNodePath);
		string GetOuterNodeXml(IXMLNode ANode, string ARelativeNodePath);
		/// <summary>
		/// Takes the name of the parent to look for, not a relative path.
		/// </summary>
		IXMLNode GetParentNode(IXMLNode ANode, string AParentNodeName);
		bool IsAttributeAvailable(IXMLNode ANode, string ARelativeNodePath,
			string AAttributeName);
		bool IsCDATASection(IXMLNode ANode, string ARelativeNodePath);
		bool IsNodeAvailable(IXMLNode ANode, string ARelativeNodePath);
		/// <summary>
		/// Unlike the Get methods, the second argument is an expression and not a relative node
		/// path.
		/// </summary>
		IXMLNode SearchNode(IXMLNode ANode, string AParseExpression);
		IXMLNodeLst SearchNodes(IXMLNode ANode, string AParseExpression);
		/// <summary>
		/// Führt einen XPath-Ausdruck mit anschließender Sortierung der gefundenen Knoten aus
		/// </summary>
		/// <param name="ANode">Ausgangsknoten</param>
		/// <param name="AXPathExpression">XPath-Ausdruck</param>
		/// <param name="ASortDataType">Sortierschlüsseltyp</param>
		/// <param name="ASortOrder">Sortierreihenfolge</param>
		/// <returns>Gefundene, sortierte Knoten oder NIL bei einem ungültigen XPath-Ausdruck</returns>
		/// <remarks>Diese Funktion erlaubt nur die Sortierung einer Node-Liste, die als Ergebnis eines 
		/// XPath-Ausdruckes zurückgegeben wird</remarks>
		IXMLNodeLst SearchNodesSorted(IXMLNode ANode, string AXPathExpression, TXMLSortDataType ASortDataType, TXMLSortOrder ASortOrder);

		/// <summary>
		/// Search Node by using local-name
		/// </summary>
		/// <param name="ANode"></param>
		/// <param name="ANodeName"></param>
		/// <returns>IXMLNodeLst Documents with the given local-name</returns>
		IXMLNodeLst SearchNodesByNodeName(IXMLNode ANode, string ANodeName);

		/// <summary>
		/// These four take no node; they work on the document as a whole.
		/// </summary>
		bool IsXmlDeclarationAvailable();
		IXMLNode GetXmlDeclaration();
		bool IsDocTypeAvailable();
		IXMLNode GetDocType();
	}
}
