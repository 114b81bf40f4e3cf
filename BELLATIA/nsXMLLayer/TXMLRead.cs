/*
 * Answers read-only queries on one XmlDocument and hands results back as IXMLNode and IXMLNodeLst
 * wrappers. A null node argument stands for the document element (CheckNode). Relative paths are
 * backslash-separated child names, which GetNode_Intern resolves by walking the tree one level per
 * segment. The Search methods run XPath through the shared namespace manager. Most failures are
 * logged to the ILog and answered with null, an empty string or false.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using nsXMLLayer;
using nsXMLLayer.nsTypes;
using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsXMLLayer
{
    internal class TXMLRead : IXMLDocRead
    {
        /// <summary>
        /// Receives error messages for every failed lookup.
        /// </summary>
        private ILog _LogCall;
        private XmlDocument _XmlDoc;
        /// <summary>
        /// Resolves namespace prefixes in every XPath query this class runs.
        /// </summary>
        private XmlNamespaceManager _xnmNamespaceManager;

        /// <summary>
        /// Splits off the first backslash-separated segment and leaves the rest in APath. For
        /// example, "a\b\c" returns "a" and leaves "b\c". A leading backslash yields "" for the
        /// segment. With no backslash, the whole string is returned and APath becomes "".
        /// </summary>
        string ExtractSubPath(ref string APath)
        {
            if (APath == null)
                return string.Empty;

            string sResult = "";

            int iPos = APath.IndexOf("\\");

            if (iPos != -1)
            {
              if (iPos > 0)
                  sResult = APath.Substring(0, iPos);

                APath = APath.Remove(0, iPos + 1);
            }
            else
            {
                sResult = APath;
                APath = "";
            }
            return sResult;
        }

        /// <summary>
        /// Values other than XML_DESC sort ascending.
        /// </summary>
        XmlSortOrder GetXmlSortOrder(TXMLSortOrder ASortOrder)
        {
          switch(ASortOrder)
          {
              case TXMLSortOrder.XML_ASC:
                  return XmlSortOrder.Ascending;

              case TXMLSortOrder.XML_DESC:
                  return XmlSortOrder.Descending;

              default:
                  return XmlSortOrder.Ascending;
          }
        }

        /// <summary>
        /// Values other than XML_NUMBER compare as text.
        /// </summary>
        XmlDataType GetXmlDataType(TXMLSortDataType ASortDataTyp)
        {
          switch (ASortDataTyp)
          {
              case TXMLSortDataType.XML_TEXT:
                  return XmlDataType.Text;

              case TXMLSortDataType.XML_NUMBER:
                  return XmlDataType.Number;

              default:
                  return XmlDataType.Text;
          }
        }

        /// <summary>
        /// A null node is replaced by a wrapper around the document element, so callers can start
        /// at the root by passing null.
        /// </summary>
        IXMLNode CheckNode(IXMLNode ANode)
        {
          if (ANode == null)
              ANode = new TXMLNode(_XmlDoc.DocumentElement);
          return ANode;
        }

        /// <summary>
        /// A null or empty path returns the start node itself. Otherwise each segment must name a
        /// direct child of the previous node. For "a\b", a child "a" of the start node is found,
        /// then a child "b" of that child. bLogFailure lets IsNodeAvailable probe quietly.
        /// </summary>
        IXMLNode GetNode_Intern(IXMLNode ANode, string ARelativeNodePath, bool bLogFailure)
        {
          ANode = CheckNode(ANode);

          if ((ARelativeNodePath == null) || (ARelativeNodePath.Length == 0))
            return ANode;

          if (ANode != null)
          {
            // The cast requires nodes created by this layer; any other IXMLNode implementation
            // throws InvalidCastException.
            IXMLNodeInternal nInternalNode = (IXMLNodeInternal)ANode;
            
            XmlLinkedNode xlnCompositeNode = nInternalNode.OriginalXmlNode;
            
            string sPath = ARelativeNodePath;
            
            while (xlnCompositeNode != null)
            {
              string sNodeName = ExtractSubPath(ref sPath);

              bool bFound = false;
              // Takes the first child whose Name equals the segment exactly (case-sensitive). Text
              // and comment children are scanned as well, under names such as "#text".
              foreach (XmlLinkedNode xmlNode in xlnCompositeNode.ChildNodes)
              {
                if (xmlNode.Name.Equals(sNodeName))
                {
                  xlnCompositeNode = xmlNode;
                  bFound = true;
                  break;
                }
              }

              if (bFound)
              {
                // When segments remain, the loop continues from the matched child. A trailing
                // backslash, as in "a\", leaves an empty rest and so returns "a".
                if (sPath.Length == 0)
                {
                  return new TXMLNode(xlnCompositeNode);
                }
              }
              else
              {
                if (bLogFailure)
                  _LogCall.AddLog(new TLogEntry_Internal("Node-Pfad [{0}] konnte an der Stelle [{1}] nicht mehr aufgelöst werden",TLogTypes.ERROR,ARelativeNodePath,sNodeName));
                
                break;
              }
            }
          }
          else if (bLogFailure)
            _LogCall.AddLog(new TLogEntry_Internal("Konnte kein Dokument-Node finden", TLogTypes.ERROR));

          return null;
        }

        /// <summary>
        /// Stores references only, so later changes to the document are visible to every query.
        /// </summary>
        public TXMLRead(ILog ALog, XmlDocument AXMLDocument, XmlNamespaceManager ANamespaceManager)
        {
          _LogCall = ALog;
          _XmlDoc = AXMLDocument;
          _xnmNamespaceManager = ANamespaceManager;
        }

        #region IXMLDocRead Members

        /// <summary>
        /// Resolves the path first. A missing attribute also returns string.Empty, which is
        /// indistinguishable from an empty value, so use IsAttributeAvailable to tell them apart.
        /// </summary>
        public string GetAttributeValue(IXMLNode ANode, string ARelativeNodePath, string AAttributeName)
        {
          ANode = GetNode(ANode, ARelativeNodePath);

          if (ANode != null)
          {
            IXMLNodeInternal nInternalNode = (IXMLNodeInternal)ANode;
            
            if (AAttributeName != null)
            {
              XmlNode xmlAttrib = nInternalNode.OriginalXmlNode.Attributes.GetNamedItem(AAttributeName);
              if (xmlAttrib != null)
                return xmlAttrib.Value;
              else
                _LogCall.AddLog(new TLogEntry_Internal("AttributName [{0}] an Element [{1}] nicht vorhanden",TLogTypes.ERROR,AAttributeName,nInternalNode.OriginalXmlNode.Name));
            }
            else
              _LogCall.AddLog(new TLogEntry_Internal("AttributName an Element [{0}] darf nicht null sein",TLogTypes.ERROR,nInternalNode.OriginalXmlNode.Name));
          }
          else
            _LogCall.AddLog(new TLogEntry_Internal("AttributValue [{0}] kann an Null-Element nicht gelesen werden",TLogTypes.ERROR,AAttributeName));

          return string.Empty;
        }

        /// <summary>
        /// Wraps all child nodes, including text, comment and CDATA nodes, not just elements.
        /// </summary>
        public IXMLNodeLst GetChildNodes(IXMLNode ANode, string ARelativeNodePath)
        {
          ANode = GetNode(ANode, ARelativeNodePath);

          if (ANode != null)
          {
            IXMLNodeInternal nInternalNode = (IXMLNodeInternal)ANode;
            XmlNodeList chldNodes = nInternalNode.OriginalXmlNode.ChildNodes;

            if (chldNodes != null)
              return new TXMLNodeList(chldNodes, _LogCall);
            else
              _LogCall.AddLog(new TLogEntry_Internal("Keine Child-Nodes gefunden", TLogTypes.ERROR));
          }
          else
            _LogCall.AddLog(new TLogEntry_Internal("Von Null-Element können keine Childs geholt werden", TLogTypes.ERROR));

          return null;
        }

        /// <summary>
        /// Takes no path, so this returns the name of the given node, or of the document element
        /// when the node is null.
        /// </summary>
        public string GetNodeName(IXMLNode ANode)
        {
          ANode = CheckNode(ANode);

          if (ANode != null)
          {
            IXMLNodeInternal nInternalNode = (IXMLNodeInternal)ANode;
            return nInternalNode.OriginalXmlNode.Name;
          }
          else
            _LogCall.AddLog(new TLogEntry_Internal("NodeName kann an Null-Element nicht gelesen werden", TLogTypes.ERROR));

          return string.Empty;
        }

        /// <summary>
        /// InnerText joins the text of all descendants, so for a node containing
        /// &lt;x&gt;1&lt;/x&gt;&lt;y&gt;2&lt;/y&gt; it returns "12".
        /// </summary>
        public string GetNodeText(IXMLNode ANode, string ARelativeNodePath)
        {
          ANode = GetNode(ANode, ARelativeNodePath);

          if (ANode != null)
          {
            IXMLNodeInternal nInternalNode = (IXMLNodeInternal)ANode;
            return nInternalNode.OriginalXmlNode.InnerText;
          }
          else
            _LogCall.AddLog(new TLogEntry_Internal("NodeText kann an Null-Element nicht gelesen werden", TLogTypes.ERROR));

          return string.Empty;
        }

        /// <summary>
        /// InnerXml is the markup of the children only; GetOuterNodeXml also includes the node's
        /// own tags.
        /// </summary>
        public string GetNodeXml(IXMLNode ANode, string ARelativeNodePath)
        {
          ANode = GetNode(ANode, ARelativeNodePath);

          if (ANode != null)
          {
            IXMLNodeInternal nInternalNode = (IXMLNodeInternal)ANode;
            return nInternalNode.OriginalXmlNode.InnerXml;
          }
          else
            _LogCall.AddLog(new TLogEntry_Internal("NodeXml kann an Null-Element nicht gelesen werden", TLogTypes.ERROR));

          return string.Empty;
        }

        public string GetOuterNodeXml(IXMLNode ANode, string ARelativeNodePath)
        {
          ANode = GetNode(ANode, ARelativeNodePath);

          if (ANode != null)
          {
            IXMLNodeInternal nInternalNode = (IXMLNodeInternal)ANode;
            return nInternalNode.OriginalXmlNode.OuterXml;
          }
          else
            _LogCall.AddLog(new TLogEntry_Internal("NodeXml kann an Null-Element nicht gelesen werden", TLogTypes.ERROR));

          return string.Empty;
        }

        /// <summary>
        /// Unlike the other methods, a null node is not mapped to the document element. The search
        /// starts at the direct parent, never the node itself, and climbs until an ancestor's Name
        /// equals AParentNodeName.
        /// </summary>
        public IXMLNode GetParentNode(IXMLNode ANode, string AParentNodeName)
        {
          if (ANode != null)
          {
            IXMLNodeInternal nInternalNode = (IXMLNodeInternal)ANode;
            
            if (AParentNodeName != null)
            {
              XmlNode xmlCompositeNode = nInternalNode.OriginalXmlNode.ParentNode;
              
              while (xmlCompositeNode != null)
              {
                if (xmlCompositeNode.Name == AParentNodeName)
                  break;
                else
                  xmlCompositeNode = xmlCompositeNode.ParentNode;
              }

              if (xmlCompositeNode != null)
                return new TXMLNode((XmlLinkedNode)xmlCompositeNode);
              else
                _LogCall.AddLog(new TLogEntry_Internal("ParentNodeName [{0}] wurde nicht gefunden", TLogTypes.ERROR, AParentNodeName));
            }
            else
              _LogCall.AddLog(new TLogEntry_Internal("ParentNodeName darf nicht null sein", TLogTypes.ERROR));
          }
          else
            _LogCall.AddLog(new TLogEntry_Internal("ParentNodeName [{0}] kann an Null-Element nicht gelesen werden", TLogTypes.ERROR, AParentNodeName));

          return null;
        }

        /// <summary>
        /// The null check comes before the lookup. The lookup goes through GetNode, so a path that
        /// does not resolve is logged as an error even though the answer is just false.
        /// </summary>
        public bool IsAttributeAvailable(IXMLNode ANode, string ARelativeNodePath, string AAttributeName)
        {
          if (AAttributeName == null)
          {
            _LogCall.AddLog(new TLogEntry_Internal("AttributName darf nicht null sein", TLogTypes.ERROR));
            return false;
          }

          ANode = GetNode(ANode, ARelativeNodePath);

          if (ANode != null)
          {
            IXMLNodeInternal nInternalNode = (IXMLNodeInternal)ANode;
            
            XmlNode xmlAttrib = nInternalNode.OriginalXmlNode.Attributes.GetNamedItem(AAttributeName);
            if (xmlAttrib != null)
              return true;
          }
          else
            _LogCall.AddLog(new TLogEntry_Internal("AttributName [{0}] kann an Null-Element nicht gelesen werden", TLogTypes.ERROR, AAttributeName));

          return false;
        }

        /// <summary>
        /// Checks the resolved node itself. Because GetNode_Intern matches by Name, a path ending
        /// in "#cdata-section" can reach a CDATA child.
        /// </summary>
        public bool IsCDATASection(IXMLNode ANode, string ARelativeNodePath)
        {
          ANode = GetNode(ANode, ARelativeNodePath);

          if (ANode != null)
          {
            IXMLNodeInternal nInternalNode = (IXMLNodeInternal)ANode;
            return nInternalNode.OriginalXmlNode.NodeType == XmlNodeType.CDATA;
          }
          else
            _LogCall.AddLog(new TLogEntry_Internal("Null-Element kann nicht auf CDATA-Section kontrolliert werden", TLogTypes.ERROR));

          return false;
        }

        /// <summary>
        /// Same lookup as GetNode, but without logging, so it works as a quiet existence test.
        /// </summary>
        public bool IsNodeAvailable(IXMLNode ANode, string ARelativeNodePath)
        {
          return (GetNode_Intern(ANode, ARelativeNodePath, false) != null);
        }

        public IXMLNode GetNode(IXMLNode ANode, string ARelativeNodePath)
        {
          return GetNode_Intern(ANode, ARelativeNodePath, true);
        }

        /// <summary>
        /// Evaluates the XPath relative to the node, or the document element when the node is null.
        /// No match returns null without a log entry. XPath exceptions are not caught here, unlike
        /// in SearchNodesSorted.
        /// </summary>
        public IXMLNode SearchNode(IXMLNode ANode, string AParseExpression)
        {
          if (AParseExpression == null)
          {
            _LogCall.AddLog(new TLogEntry_Internal("ParseExpression darf nicht null sein", TLogTypes.ERROR));
            return null;
          }

          ANode = CheckNode(ANode);

          if (ANode != null)
          {
            IXMLNodeInternal nInternalNode = (IXMLNodeInternal)ANode;
            
            XmlNode xmlCompositeNode =
              nInternalNode.OriginalXmlNode.SelectSingleNode(AParseExpression, _xnmNamespaceManager);

            if (xmlCompositeNode != null)
            {
              // Only XmlLinkedNode results can be wrapped, so a selected attribute, which is not
              // an XmlLinkedNode, is logged and yields null.
              if (xmlCompositeNode is XmlLinkedNode)
                return new TXMLNode((XmlLinkedNode)xmlCompositeNode);
              else
                _LogCall.AddLog(new TLogEntry_Internal("Der selektierte Xml-Typ [{0}] kann nicht zurück gegeben werden", TLogTypes.ERROR, xmlCompositeNode.Name));
            }
          }
          else
            _LogCall.AddLog(new TLogEntry_Internal("Null-Element kann ParseExpression [{0}] nicht verarbeiten", TLogTypes.ERROR, AParseExpression));

          return null;
        }

        /// <summary>
        /// Same evaluation as SearchNodes but returns every match in document order. No match gives
        /// an empty list, not null.
        /// </summary>
        public IXMLNodeLst SearchNodes(IXMLNode ANode, string AParseExpression)
        {
          if (AParseExpression == null)
          {
            _LogCall.AddLog(new TLogEntry_Internal("AParseExpression darf nicht null sein", TLogTypes.ERROR));
            return null;
          }

          ANode = CheckNode(ANode);

          if (ANode != null)
          {
            IXMLNodeInternal nInternalNode = (IXMLNodeInternal)ANode;
            
            XmlNodeList xmlNodeList =
              nInternalNode.OriginalXmlNode.SelectNodes(AParseExpression, _xnmNamespaceManager);

            if (xmlNodeList != null)
              return new TXMLNodeList(xmlNodeList, _LogCall);

            else
              _LogCall.AddLog(new TLogEntry_Internal("Node-Liste für ParseExpression [{0}] wurden nicht gefunden", TLogTypes.ERROR, AParseExpression));
          }
          else
            _LogCall.AddLog(new TLogEntry_Internal("Null-Element kann ParseExpression [{0}] nicht verarbeiten", TLogTypes.ERROR, AParseExpression));

          return null;
        }

        /// <summary>
        /// Selects nodes by XPath and sorts them by the value of each node's text() child. With
        /// XML_NUMBER, texts "10" and "9" sort as 9, 10 ascending; with XML_TEXT they sort as "10",
        /// "9". Compile and select errors are caught, logged and answered with null.
        /// </summary>
        public IXMLNodeLst SearchNodesSorted(IXMLNode ANode, string AXPathExpression, TXMLSortDataType ASortDataType, TXMLSortOrder ASortOrder)
        {
          ANode = CheckNode(ANode);

          if (ANode == null)
          {
            _LogCall.AddLog(new TLogEntry_Internal("ANode darf nicht null sein", TLogTypes.ERROR));
            return null;
          }

          if (AXPathExpression == null)
          {
            _LogCall.AddLog(new TLogEntry_Internal("AXPathExpression darf nicht null sein", TLogTypes.ERROR));
            return null;
          }

          IXMLNodeInternal nInternalNode = (IXMLNodeInternal)ANode;
          XPathNavigator xpNav = nInternalNode.OriginalXmlNode.CreateNavigator();

          try
          {
            XPathExpression xpExpr;
            XPathNodeIterator xpIter;

            xpExpr = xpNav.Compile(AXPathExpression);
            xpExpr.SetContext(_xnmNamespaceManager);

            // The sort key is always text(); XmlCaseOrder.None and an empty language leave case
            // and culture handling to the defaults.
            xpExpr.AddSort("text()", GetXmlSortOrder(ASortOrder), XmlCaseOrder.None, "", GetXmlDataType(ASortDataType));
            xpExpr.SetContext(_xnmNamespaceManager);

            xpIter = xpNav.Select(xpExpr);
            if (xpIter == null)
            {
              _LogCall.AddLog(new TLogEntry_Internal("Es wurde kein Ergebnis-Iterator [{0}] geliefert", TLogTypes.ERROR, AXPathExpression));
              return null;
            }

            return new TXMLXPathNodeList(xpIter, _LogCall);
          }
          catch (Exception exp)
          {
            _LogCall.AddLog(new TLogEntry_Internal("Fehler [{0}] in XPath-Expression", TLogTypes.ERROR, exp.ToString()));
            return null;
          }
          
        }

        /// <summary>
        /// Builds ".//" + name, which finds all descendants with that name but not the start node
        /// itself. For example, "item" becomes ".//item". Under XPath 1.0 an unprefixed name
        /// matches only elements with no namespace, so namespaced elements need a prefix known to
        /// the namespace manager.
        /// </summary>
        public IXMLNodeLst SearchNodesByNodeName(IXMLNode ANode, string ANodeName)
        {
          if (ANodeName == null)
          {
            _LogCall.AddLog(new TLogEntry_Internal("NodeName darf nicht null sein", TLogTypes.ERROR));
            return null;
          }

          ANode = CheckNode(ANode);

          if (ANode != null)
          {
            IXMLNodeInternal nInternalNode = (IXMLNodeInternal)ANode;

            // Works only on element nodes; text or other node types are logged and yield null.
            if (nInternalNode.OriginalXmlNode is XmlElement)
            {
              XmlElement xmlElemSearchNode = (XmlElement)nInternalNode.OriginalXmlNode;
              XmlNodeList xmlNodeList = xmlElemSearchNode.SelectNodes(".//" + ANodeName, _xnmNamespaceManager);

              if (xmlNodeList != null)
                return new TXMLNodeList(xmlNodeList, _LogCall);
              else
                _LogCall.AddLog(new TLogEntry_Internal("Node-Liste für ElementName [{0}] wurden nicht gefunden", TLogTypes.ERROR, ANodeName));
            }
            else
              _LogCall.AddLog(new TLogEntry_Internal("An Xml-Node-Typ von Tag [{0}] kann diese Fkt. nicht ausgeführt werden", TLogTypes.ERROR, nInternalNode.OriginalXmlNode.Name));
          }
          else
            _LogCall.AddLog(new TLogEntry_Internal("Null-Element kann nicht nach ElementNames [{0}] gesucht werden", TLogTypes.ERROR, ANodeName));

          return null;
        }

        /// <summary>
        /// Looks only at the document's top-level children, where an XML declaration can appear.
        /// </summary>
        public bool IsXmlDeclarationAvailable()
        {
          for (int i = 0; i < _XmlDoc.ChildNodes.Count; i++)
            if (_XmlDoc.ChildNodes.Item(i) is XmlDeclaration)
              return true;

          return false;
        }

        /// <summary>
        /// Returns the first declaration found among the top-level children, or logs and returns
        /// null when there is none.
        /// </summary>
        public IXMLNode GetXmlDeclaration()
        {
          for (int i = 0; i < _XmlDoc.ChildNodes.Count; i++)
            if (_XmlDoc.ChildNodes.Item(i) is XmlDeclaration)
              return new TXMLNode((XmlLinkedNode)_XmlDoc.ChildNodes.Item(i));

          _LogCall.AddLog(new TLogEntry_Internal("Processing-Instruction wurden in XML-Document nicht gefunden", TLogTypes.ERROR));
          return null;
        }

        /// <summary>
        /// Scans the top-level children only, as IsXmlDeclarationAvailable does.
        /// </summary>
        public bool IsDocTypeAvailable()
        {
          for (int i = 0; i < _XmlDoc.ChildNodes.Count; i++)
            if (_XmlDoc.ChildNodes.Item(i) is XmlDocumentType)
              return true;

          return false;
        }

        /// <summary>
        /// Returns the first DOCTYPE node among the top-level children, or logs and returns null
        /// when there is none.
        /// </summary>
        public IXMLNode GetDocType()
        {
          for (int i = 0; i < _XmlDoc.ChildNodes.Count; i++)
            if (_XmlDoc.ChildNodes.Item(i) is XmlDocumentType)
              return new TXMLNode((XmlLinkedNode)_XmlDoc.ChildNodes.Item(i));

          _LogCall.AddLog(new TLogEntry_Internal("DOCTYPE wurden in XML-Document nicht gefunden", TLogTypes.ERROR));
          return null;
        }
        #endregion
    }
}
