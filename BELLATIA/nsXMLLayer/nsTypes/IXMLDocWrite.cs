/*
 * Defines the encodings a document can be switched to and the editing contract that IXMLDoc.Write
 * hands out. Each edit takes either the node to change or the parent to insert under. Create
 * methods return the new node, while change, delete, clone and move methods return a bool.
 */
namespace nsXMLLayer.nsTypes
{
	/// <summary>
	/// Encoding des XML-Dokumentes
	/// </summary>
	public enum TXMLEncoding
	{
		/// <summary>
		/// Format: UTF-16
		/// </summary>
		xecUTF16,
		/// <summary>
		/// Format: UTF-8
		/// </summary>
		xecUTF8,
		/// <summary>
		/// Format: ISO-8859-1
		/// </summary>
		xecISO,
		/// <summary>
		/// Schreibweisen der Aufrufer
		/// </summary>
		xml_Unicode = xecUTF16, Unicode = xecUTF16,
		/// <summary>
		/// Aliases share their target's value, so UTF8 and xe_UTF8 compare equal to xecUTF8, and
		/// turning such a value back into a name may give any of the aliases.
		/// </summary>
		xml_Utf8 = xecUTF8, UTF8 = xecUTF8, xe_UTF8 = xecUTF8,
		/// <summary>
		/// ASCII maps onto the ISO-8859-1 member, not onto an encoding of its own.
		/// </summary>
		xml_Ansi = xecISO, ASCII = xecISO,
	}

	public interface IXMLDocWrite
	{
		bool ChangeAttributeValue(IXMLNode ANode, string AAttributeName,
			string AAttributeValue);
		bool ChangeEncoding(TXMLEncoding AXMLEncoding);
		bool ChangeNodeText(IXMLNode ANode, string ANodeText);
		/// <summary>
		/// AWithChildNodes chooses between copying the node alone and copying it with its whole
		/// subtree.
		/// </summary>
		bool CloneNode(IXMLNode ASourceNode, IXMLNode ATargetNode,
			bool AWithChildNodes);
		bool ImportNode(IXMLNode ASourceNode, IXMLNode ATargetNode,
			bool AWithChildNodes);
		bool CreateAttribute(IXMLNode ANode, string AAttributeName, string AAttributeValue);

		/// <summary>
		/// Create CData-Section
		/// </summary>
		/// <param name="AParentNode"></param>
		/// <param name="ACDATA_Daten"></param>
		/// <returns>IXMLNode New</returns>
		IXMLNode CreateCDATASection(IXMLNode AParentNode, string ACDATA_Daten);
		/// <summary>
		/// The overloads with prefix and namespace create a namespace-qualified node, while the
		/// shorter overloads take only a name.
		/// </summary>
		IXMLNode CreateNode(IXMLNode AParentNode, string ANodeName,
			string ANodePrefix, string ANodeNamespace);
		IXMLNode CreateNode(IXMLNode AParentNode, string ANodeName);
		IXMLNode CreateNodeAfter(IXMLNode AParentNode, IXMLNode AAfterNode, string ANodeName,
			string ANodePrefix, string ANodeNamespace);
		IXMLNode CreateNodeAfter(IXMLNode AParentNode, IXMLNode AAfterNode, string ANodeName);
		IXMLNode CreateNodeBefore(IXMLNode AParentNode, IXMLNode ABeforeNode, string ANodeName,
			string ANodePrefix, string ANodeNamespace);
		IXMLNode CreateNodeBefore(IXMLNode AParentNode, IXMLNode ABeforeNode, string ANodeName);
		bool DeleteAttribute(IXMLNode ANode, string AAttributeName);
		bool DeleteChildNodes(IXMLNode ANode);
		bool DeleteNodeText(IXMLNode ANode);
		bool DeleteNode(IXMLNode ANode);
		bool MoveNode(IXMLNode ASourceNode, IXMLNode ATargetNode);
	}
}
