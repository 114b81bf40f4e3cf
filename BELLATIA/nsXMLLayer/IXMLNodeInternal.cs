/*
 * Gives internal code the XmlLinkedNode behind a public IXMLNode.
 */
using System.Xml;
using nsXMLLayer.nsTypes;

namespace nsXMLLayer
{
  internal interface IXMLNodeInternal : IXMLNode
  {
    XmlLinkedNode OriginalXmlNode
    {
      get;
    }
  }
}
