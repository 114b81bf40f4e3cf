/*
 * Node contract for the model tree. It mirrors the model's child operations and links each node to
 * its parent and to its owning model. It also declares the event delegate and the event kinds.
 */
using System;

namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsModel
{
  public interface INode
  {
    event TNodeEventHandler NodeAdded;
    event TNodeEventHandler NodeRemoved;

    void AddNode(INode AIChildNode);
    void RemoveNode(INode AIChildNode);
    INode[] GetChilds();
    INode[] GetChilds(Type AIType);
    TypeNode[] GetChilds<TypeNode>()
      where TypeNode: INode;
    TypeNode[] GetChilds<TypeNode>(Type AIType)
      where TypeNode: INode;

    INode Parent { get; }
    IModel Model { get; }
    Guid ID { get; }
  }

  public delegate void TNodeEventHandler(object AISender, TNodeEventArgs AIEventArgs);
  public enum TNodeEventType
  {
    Add,
    Remove,
    /// <summary>
    /// Added and Removed are aliases that share their values with Add and Remove.
    /// </summary>
    Added = Add,
    Removed = Remove
  }
}
