// Stand-in for Mvp.Xml's XInclude reader (Mvp.Xml, not served by any registry here).
// Only what BELLATIA calls (TXmlDocumentExtensions): new XIncludingReader(string url) and (Stream), read as an
// XmlReader. It loads the document, replaces every xi:include element (XInclude 1.0 namespace, also the 2003 draft
// one) by what its href names, resolved against the base URI of the include element: parse="xml" (default) puts
// the included document's nodes (nested includes processed, xml:base set on included elements), parse="text" puts
// the file's text (attribute encoding, default UTF-8). When the resource cannot be loaded the xi:fallback children
// are used; without a fallback the error is thrown. An inclusion loop is an error. Then it reads the result.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Mvp.Xml.XInclude
{
    public class XIncludingReader : XmlNodeReader
    {
        private const string cXINCLUDE_NS = "http://www.w3.org/2001/XInclude";
        private const string cXINCLUDE_NS_2003 = "http://www.w3.org/2003/XInclude";
        private const string cXML_NS = "http://www.w3.org/XML/1998/namespace";

        public XIncludingReader(string url)
            : base(Process(LoadDocument(ResolveUri(null, url)), new List<string>()))
        {
        }

        public XIncludingReader(Stream input)
            : base(Process(LoadDocument(input), new List<string>()))
        {
        }

        private static Uri ResolveUri(string baseUri, string href)
        {
            if (string.IsNullOrEmpty(baseUri))
            {
                baseUri = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar;
            }
            return new Uri(new Uri(baseUri), href);
        }

        private static XmlDocument LoadDocument(Uri uri)
        {
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            document.Load(uri.AbsoluteUri);
            return document;
        }

        private static XmlDocument LoadDocument(Stream input)
        {
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            document.Load(input);
            return document;
        }

        private static bool IsXInclude(XmlNode node, string localName)
        {
            return node.NodeType == XmlNodeType.Element && node.LocalName == localName
                && (node.NamespaceURI == cXINCLUDE_NS || node.NamespaceURI == cXINCLUDE_NS_2003);
        }

        /// <summary>An inclusion loop: a fatal error, no fallback applies.</summary>
        private class InclusionLoopException : XmlException
        {
            public InclusionLoopException(string uri) : base("Inclusion loop: " + uri + " includes itself.") { }
        }

        /// <summary>Replaces the xi:include elements of the document; open holds the documents being included.</summary>
        private static XmlDocument Process(XmlDocument document, List<string> open)
        {
            open.Add(document.BaseURI);
            ProcessChildren(document, open);
            open.RemoveAt(open.Count - 1);
            return document;
        }

        private static void ProcessChildren(XmlNode parent, List<string> open)
        {
            foreach (XmlNode child in new List<XmlNode>(EnumerateChildren(parent)))
            {
                if (IsXInclude(child, "include"))
                {
                    Include((XmlElement)child, open);
                }
                else if (child.NodeType == XmlNodeType.Element)
                {
                    ProcessChildren(child, open);
                }
            }
        }

        private static IEnumerable<XmlNode> EnumerateChildren(XmlNode parent)
        {
            foreach (XmlNode child in parent.ChildNodes) yield return child;
        }

        private static string GetBaseUri(XmlNode node)
        {
            // xml:base of the element or its ancestors, resolved against the document's base URI
            Stack<string> bases = new Stack<string>();
            for (XmlNode n = node; n != null && n.NodeType == XmlNodeType.Element; n = n.ParentNode)
            {
                XmlAttribute attribute = ((XmlElement)n).GetAttributeNode("base", cXML_NS);
                if (attribute != null) bases.Push(attribute.Value);
            }
            string result = node.OwnerDocument.BaseURI;
            while (bases.Count > 0)
            {
                result = ResolveUri(result, bases.Pop()).AbsoluteUri;
            }
            return result;
        }

        private static void Include(XmlElement include, List<string> open)
        {
            XmlNode parent = include.ParentNode;
            List<XmlNode> replacement = new List<XmlNode>();
            try
            {
                Uri uri = ResolveUri(GetBaseUri(include), include.GetAttribute("href"));
                if (include.GetAttribute("parse") == "text")
                {
                    string encoding = include.GetAttribute("encoding");
                    string text;
                    using (StreamReader reader = new StreamReader(new XmlUrlResolver().GetEntity(uri, null, typeof(Stream)) as Stream,
                        encoding.Length > 0 ? Encoding.GetEncoding(encoding) : Encoding.UTF8))
                    {
                        text = reader.ReadToEnd();
                    }
                    replacement.Add(include.OwnerDocument.CreateTextNode(text));
                }
                else
                {
                    if (open.Contains(uri.AbsoluteUri))
                    {
                        throw new InclusionLoopException(uri.AbsoluteUri);
                    }
                    XmlDocument included = Process(LoadDocument(uri), open);
                    foreach (XmlNode node in included.ChildNodes)
                    {
                        if (node.NodeType == XmlNodeType.XmlDeclaration || node.NodeType == XmlNodeType.DocumentType) continue;
                        XmlNode imported = include.OwnerDocument.ImportNode(node, true);
                        if (imported.NodeType == XmlNodeType.Element)
                        {
                            XmlAttribute xmlBase = include.OwnerDocument.CreateAttribute("xml", "base", cXML_NS);
                            xmlBase.Value = uri.AbsoluteUri;
                            ((XmlElement)imported).SetAttributeNode(xmlBase);
                        }
                        replacement.Add(imported);
                    }
                }
            }
            catch (Exception resourceError) when (!(resourceError is InclusionLoopException))
            {
                XmlElement fallback = null;
                foreach (XmlNode child in include.ChildNodes)
                {
                    if (IsXInclude(child, "fallback")) fallback = (XmlElement)child;
                }
                if (fallback == null)
                {
                    throw;
                }
                ProcessChildren(fallback, open);
                replacement.Clear();
                foreach (XmlNode node in fallback.ChildNodes) replacement.Add(node);
            }
            foreach (XmlNode node in replacement)
            {
                parent.InsertBefore(node, include);
            }
            parent.RemoveChild(include);
        }
    }
}
