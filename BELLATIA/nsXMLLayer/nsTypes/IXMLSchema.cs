/*
 * Marks an XML document as a schema without adding members to IXMLDoc.
 */
namespace nsXMLLayer.nsTypes
{
	public interface IXMLSchema : IXMLDoc
	{
	}
}
