/*
 * Node handle exposing only IsXmlComment, and a node list that enumerates itself and can be
 * indexed.
 */
using System.Collections;

namespace nsXMLLayer.nsTypes
{
	public interface IXMLNode
	{
		bool IsXmlComment { get; }
	}

	public interface IXMLNodeLst : IEnumerator, IEnumerable
	{
		int Count { get; }
		IXMLNode GetByIndex(int AIndex);
	}
}
