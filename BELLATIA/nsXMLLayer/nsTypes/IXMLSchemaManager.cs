/*
 * Collects schemas and validates a document or XML string against them, also returning a
 * namespace.
 */
using System.Xml.Schema;

namespace nsXMLLayer.nsTypes
{
	public interface IXMLSchemaManager
	{
		bool AddSchema(IXMLSchema AXMLSchema);
		void ClearSchemas();
        bool ValidateXMLDocument(IXMLDoc AXMLDocument, out string ANamespace);
        bool ValidateXMLDocument(string AXMLStream, out string ANamespace);
	}
}
