/*
 * Resolves every relative URI against the base URI stored at construction or through BaseURI, and
 * ignores the base URI the caller passes in.
 */
using System;
using nsXMLLayer.nsTypes;

namespace nsXMLLayer
{
  internal class TXMLLayerUriResolver : TXMLBaseUriResolver
  {
    private Uri _baseUri;

    public TXMLLayerUriResolver(string ABaseUri)
      : base()
    {
      _baseUri = new Uri(ABaseUri);
    }

    public Uri BaseURI
    {
      get { return _baseUri; }
      set { _baseUri = value; }
    }

    public override System.Uri ResolveUri(Uri baseUri, string relativeUri)
    {
      return base.ResolveUri(_baseUri, relativeUri);
    }
  }
}
