/*
 * Wraps a non-null XmlLinkedNode, exposing the node itself and whether it is a comment.
 */
using System;
using System.Xml;

namespace nsXMLLayer
{
  internal class TXMLNode : IXMLNodeInternal
  {
    private XmlLinkedNode _XmlLinkedNode;

    public TXMLNode(XmlLinkedNode AXmlLinkedNode)
    {
      if(AXmlLinkedNode == null)
      {
        throw new ArgumentNullException("AXmlLinkedNode","Argument AXmlLinkedNode darf nicht null sein");
      }
      _XmlLinkedNode = AXmlLinkedNode;
    }

    public XmlLinkedNode OriginalXmlNode
    {
      get
      {
        return _XmlLinkedNode;
      }
    }

    public bool IsXmlComment
    {
      get
      {
        return (_XmlLinkedNode is XmlComment);
      }
    }
  }
}
