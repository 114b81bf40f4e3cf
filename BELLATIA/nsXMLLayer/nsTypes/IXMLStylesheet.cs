/*
 * A stylesheet that is itself an XML document and transforms another IXMLDoc, taking string-list
 * arguments and, optionally, extension objects in a Hashtable on each call. The result goes into a
 * caller-supplied MemoryStream, an out string, or a new out IXMLDoc.
 */
using System.Collections;
using System.IO;
using nsBELLATIA.nsText.nsStringList;

namespace nsXMLLayer.nsTypes
{
	public interface IXMLStylesheet : IXMLDoc
	{
		bool TransformToStream(TStringList AStylesheetArgumente, IXMLDoc AXMLDocument,
			MemoryStream AResultStream);
        bool TransformToStream(Hashtable AExtensions, TStringList AStylesheetArgumente, IXMLDoc AXMLDocument,
            MemoryStream AResultStream);
		bool TransformToStream(TStringList AStylesheetArgumente, IXMLDoc AXMLDocument,
			out string AResultStringStream);
        bool TransformToStream(Hashtable AExtensions, TStringList AStylesheetArgumente, IXMLDoc AXMLDocument,
            out string AResultStringStream);
		bool TransformToXMLDocument(TStringList AStylesheetArgumente, IXMLDoc AXMLDocument,
			out IXMLDoc AResultDocument);
        bool TransformToXMLDocument(Hashtable AExtensions, TStringList AStylesheetArgumente, IXMLDoc AXMLDocument,
            out IXMLDoc AResultDocument);

		/// <summary>
		/// Marked obsolete with error set to true, so any call to these members fails to compile,
		/// and extension objects go through the Hashtable overloads instead.
		/// </summary>
		[System.Obsolete("Extension-Objekte werden direkt über die Transform-Funktionen übergeben",
			 true)]
		bool AddExtensionObj(string AUri, object AObject);
		[System.Obsolete("Extension-Objekte werden direkt über die Transform-Funktionen übergeben",
			 true)]
		bool DeleteExtensionObj(string AUri);

		string XslOutputMethod { get; }
		string XslOutputEncoding { get; }
	}
}
