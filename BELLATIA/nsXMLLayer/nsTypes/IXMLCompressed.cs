/*
 * Document contract that redeclares IXMLDoc's file-name Load and Save methods.
 */
namespace nsXMLLayer.nsTypes
{
	public interface IXMLCompressed : IXMLDoc
	{
		bool Load(string AFileName);
		bool Save(string AFileName);
	}
}
