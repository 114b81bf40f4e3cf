/*
 * Wraps an XmlNodeList so callers get each entry as a TXMLNode, and serves as its own enumerator
 * through Reset, MoveNext and Current. GetEnumerator hands out a fresh wrapper over the same list,
 * so separate loops keep separate positions. Bad indexes are logged through the ILog and return
 * null rather than throwing.
 */
using System;
using System.Xml;
using System.Collections;
using nsXMLLogServer.nsTypes;
using nsXMLLayer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsXMLLayer
{
  internal class TXMLNodeList : IXMLNodeLst
  {
    /// <summary>
    /// Enumeration cursor: -1 before the first MoveNext, Count once the list is exhausted.
    /// </summary>
    private int _iIndex;
    private XmlNodeList _XmlNodeList;
    private ILog      _LogCall;

    public TXMLNodeList(XmlNodeList AXMLNodeLst, ILog ALogCall)
    {
      if(AXMLNodeLst == null)
      {
        throw new ArgumentNullException("AXMLNodeLst", "Argument darf nicht null sein");
      }

      if(ALogCall == null)
      {
        throw new ArgumentNullException("ALogCall", "Argument darf nicht null sein");
      }

      _XmlNodeList = AXMLNodeLst;
      _LogCall     = ALogCall;
      Reset();
    }

    #region IXMLNodeLst-Implementierung

    /// <summary>
    /// Valid range is 0..Count-1; each call creates a new TXMLNode. The XmlLinkedNode cast throws
    /// InvalidCastException for entries that are not linked nodes, such as attributes.
    /// </summary>
    public IXMLNode GetByIndex(int AIndex)
    {
      if(_XmlNodeList.Count > AIndex && AIndex > -1 )
      { 
        return new TXMLNode((XmlLinkedNode) _XmlNodeList.Item(AIndex));
      }

      _LogCall.AddLog(new TLogEntry_Internal("Index [{0}] of XMLNodeList out of Range [{1}]", TLogTypes.Error, AIndex.ToString(), Count.ToString()));
      return null;
    }

    #endregion

    #region System.Collections.IEnumerable-Implementierung
    public void Reset()
    {
      _iIndex = -1;
    }

    public bool MoveNext()
    {
      // Increments even past the end, so a loop that ignores false leaves Current on an
      // out-of-range index.
      _iIndex++;
      if(_XmlNodeList.Count > _iIndex)
      {
        return true;
      }

      return false;
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
      return new TXMLNodeList(_XmlNodeList, _LogCall);
    }

    public int Count
    {
      get {return _XmlNodeList.Count;}
    }

    public object Current
    {
      // Before the first MoveNext or after the end, this logs an error and yields null.
      get {return GetByIndex(_iIndex);}
    }
    #endregion
  }
}
