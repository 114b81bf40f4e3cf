/*
 * Lets internal code fetch an implementer's underlying XmlSchema object.
 */
using System.Xml.Schema;

namespace nsXMLLayer
{
  internal interface IXMLSchemaInternal
  {
    XmlSchema GetXmlSchema();
  }
}
