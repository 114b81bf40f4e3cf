/*
 * Lets internal code get an XPathNavigator over a loaded document.
 */
using System.Xml.XPath;

namespace nsXMLLayer
{
  internal interface IXMLDocInternal
  {
    XPathNavigator CreateXPathNavigator();    
  }
}
