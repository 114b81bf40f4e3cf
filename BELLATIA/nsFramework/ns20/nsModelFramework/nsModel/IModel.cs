/*
 * Root of a node tree. It raises events when nodes are added or removed, returns its children,
 * optionally filtered by type or typed generically, and exposes its info and ID.
 */
using System;

namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsModel
{
  public interface IModel
  {
    event TNodeEventHandler NodeAdded;
    event TNodeEventHandler NodeRemoved;

    void AddNode(INode AIChildNode);
    void RemoveNode(INode AIChildNode);
    INode[] GetChilds();
    INode[] GetChildsByType(Type AITargetType);
    TypeChild[] GetChildsGeneric<TypeChild>()
      where TypeChild: INode;
    TypeChild[] GetChildsByTypeGeneric<TypeChild>(Type AITargetType)
      where TypeChild: INode;

    IModelInfo Info { get; }
    Guid ID { get; }
  }
}
