/*
 * Presents the nodes selected by an XPath iterator as an indexable, enumerable list of TXMLNode
 * wrappers. The iterator passed in is kept untouched and every walk runs on a clone of it, so
 * Reset, GetEnumerator and GetByIndex each start from the first node without disturbing one
 * another.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections;
using nsXMLLayer.nsTypes;
using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsXMLLayer
{
  internal class TXMLXPathNodeList : IXMLNodeLst
  {
    private int _iIndex;
    private XPathNodeIterator _XmlXPathNodeIterator;
    private XPathNodeIterator _XmlXPathNodeIteratorInit;
    private ILog _LogCall;

    public TXMLXPathNodeList(XPathNodeIterator AXPathNodeIterator, ILog ALog)
    {
      if (AXPathNodeIterator == null)
      {
        throw new ArgumentNullException("AXPathNodeIterator", "Argument darf nicht null sein");
      }
      if (ALog == null)
      {
        throw new ArgumentNullException("ALog", "Argument darf nicht null sein");
      }

      _XmlXPathNodeIteratorInit = AXPathNodeIterator;
      _XmlXPathNodeIterator = _XmlXPathNodeIteratorInit.Clone();
      _LogCall = ALog;
      Reset();
    }

    /// <summary>
    /// Walks a fresh copy from the start until CurrentIndex equals AIndex, so lookup cost grows
    /// with the index: AIndex 2 takes three MoveNext calls. An index below zero or at or past Count
    /// is logged and gives null.
    /// </summary>
    public IXMLNode GetByIndex(int AIndex)
    {
      XPathNodeIterator NewIterator = _XmlXPathNodeIteratorInit.Clone();

      if (NewIterator.Count > AIndex && AIndex > -1)
      {
        TXMLXPathNodeList XMLXPathList = new TXMLXPathNodeList(NewIterator, _LogCall);
        while (XMLXPathList.MoveNext())
        {
          if (XMLXPathList.CurrentIndex == AIndex)
          {
            return (IXMLNode)XMLXPathList.Current;
          }
        }
      }
      else
      {
        _LogCall.AddLog(new TLogEntry_Internal("Index [{0}] of XMLNodeList out of Range [{1}]", TLogTypes.ERROR, AIndex.ToString(), this.Count.ToString()));
      }
      return null;
    }

    public void Reset()
    {
      // -1 means positioned before the first node; the first successful MoveNext makes it 0.
      _iIndex = -1;
      _XmlXPathNodeIterator = _XmlXPathNodeIteratorInit.Clone();
    }

    public bool MoveNext()
    {
      if (_XmlXPathNodeIterator.MoveNext())
      {
        _iIndex++;
        return true;
      }
      return false;
    }

    public IEnumerator GetEnumerator()
    {
      // Each enumeration gets a new list over the untouched iterator, so nested or repeated loops
      // start independently at the first node.
      return new TXMLXPathNodeList(_XmlXPathNodeIteratorInit, _LogCall);
    }

    public int Count
    {
      get
      {
        // XPathNodeIterator.Count gives the total number of selected nodes, whatever the current
        // position.
        return _XmlXPathNodeIterator.Count;
      }
    }

    public int CurrentIndex
    {
      get
      {
        return _iIndex;
      }
    }

    public object Current
    {
      get
      {
        // Only nodes backed by an XmlLinkedNode are wrapped; an attribute, for example, is an
        // XmlAttribute rather than an XmlLinkedNode, so it is logged and null is returned.
        if ((_XmlXPathNodeIterator.Current is IHasXmlNode))
        {
          XmlNode Item = ((IHasXmlNode)_XmlXPathNodeIterator.Current).GetNode();
          if (Item is XmlLinkedNode)
          {
            return (new TXMLNode((XmlLinkedNode)Item));
          }
          else
          {
            _LogCall.AddLog(new TLogEntry_Internal("XMLNode-Typ [XmlLinkedNode] kann nicht verarbeitet werden", TLogTypes.ERROR));
          }
        }
        return null;
      }
    }
  }
}
