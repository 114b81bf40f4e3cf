/*
 * XmlUrlResolver subtype with no added behaviour, accepted by an IXMLDoc.Load overload.
 */
using System.Xml;

namespace nsXMLLayer.nsTypes
{
    public class TXMLBaseUriResolver : XmlUrlResolver
    {
        public TXMLBaseUriResolver() : base() { }
    }
}
