/*
 * Contract for an XML document that loads from files, streams or strings, serialises back, clones
 * itself, and exposes reading through Read and editing through Write.
 */
using System.IO;

namespace nsXMLLayer.nsTypes
{
	public interface IXMLDoc
	{
		IXMLDoc CloneDocument();
		string GetXML();
		MemoryStream GetXMLStream();
		bool Load(string AFileName);
		bool Load(Stream AStream, string ABaseUri);
		bool Load(Stream AStream, TXMLBaseUriResolver ABaseUri);
		bool Save(string AFileName);
		bool SetXML(string AXMLStream);
		bool AddNamespaceDefinition(string APrefix, string ANamespace);

		IXMLDocRead Read { get; }
		IXMLDocWrite Write { get; }

		string NamespaceURI { get; }
	}
}
