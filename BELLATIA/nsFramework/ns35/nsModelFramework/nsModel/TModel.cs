using System;
using System.Collections.Generic;
using nsBELLATIA.nsFramework.ns20.nsModelFramework.nsModel;

namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsModel
{
  /// <summary>
  /// The Model with an unique id.
  /// </summary>
  [Serializable()]
  public class TModel : IModel, IModelInfo
  {
    #region Private fields
    private TStackedByTypeCollection<INode> _stcNodes;
    /// <summary>
    /// Replaced by Guid.NewGuid in the constructor, so two models with the same type and version
    /// still get different IDs.
    /// </summary>
    private Guid _gID = Guid.Empty;
    private string _sModelType = string.Empty;
    private Version _vModelVersion;

    /// <summary>
    /// Subscribers are kept out of serialization, so a deserialized model starts with no NodeAdded
    /// or NodeRemoved handlers attached.
    /// </summary>
    [NonSerialized()]
    private TNodeEventHandler _nehNodeAdded;
    [NonSerialized()]
    private TNodeEventHandler _nehNodeRemoved;
    #endregion

    #region Events overrides
    /// <summary>
    /// Bottle Neck for every Node Added Event. 
    /// </summary>
    /// <param name="AINode"></param>
    private void RaiseNodeAdded(INode AINode)
    {
      //Assertions
      if (AINode == null)
        throw new ArgumentNullException("AINode");

      //Alle Spezialitäten vorher zuende bringen
      OnNodeAdded(AINode);

      // Copying to a local keeps a concurrent unsubscribe between the null check and the call from
      // leaving a null delegate to invoke.
      TNodeEventHandler lEventHandler = _nehNodeAdded;

      if (lEventHandler != null)
        lEventHandler(this, new TNodeEventArgs(TNodeEventType.Added, AINode));
    }

    /// <summary>
    /// Bottle Neck for every Node Removed Event.
    /// </summary>
    /// <param name="AINode"></param>
    private void RaiseNodeRemoved(INode AINode)
    {
      //Assertions
      if (AINode == null)
        throw new ArgumentNullException("AINode");

      //Alle Spezialitäten vorher zuende bringen
      OnNodeRemoved(AINode);

      // Same local copy as for NodeAdded. The OnNodeRemoved override has already run before
      // external handlers are called.
      TNodeEventHandler lEventHandler = _nehNodeRemoved;

      if (lEventHandler != null)
        lEventHandler(this, new TNodeEventArgs(TNodeEventType.Removed, AINode));
    }

    /// <summary>
    /// Subclass hook called before NodeAdded subscribers, so derived state is up to date when they
    /// run.
    /// </summary>
    protected virtual void OnNodeAdded(INode AINode)
    {
    }

    protected virtual void OnNodeRemoved(INode AINode)
    {
    }
    #endregion

    #region Constructors, Destructors
    /// <summary>
    /// The class constructor.
    /// </summary>
    /// <param name="AIModelType">The Type of the Model</param>
    /// <param name="AIModelVersion">The Version of the Model</param>
    /// <remarks>
    /// The combination of Model Type and Model Version identifies the complete model structre.
    /// </remarks>
    public TModel(string AIModelType, Version AIModelVersion)
      : base()
    {
      // An empty type string is rejected the same way as null, with ArgumentNullException.
      if (string.IsNullOrEmpty(AIModelType))
        throw new ArgumentNullException("AIModelType");

      if (AIModelVersion == null)
        throw new ArgumentNullException("AIModelVersion");

      _sModelType = AIModelType;
      _vModelVersion = AIModelVersion;

      //Create new StackedByType Collection
      _stcNodes = new TStackedByTypeCollection<INode>();

      //Create new GUID.
      _gID = Guid.NewGuid();
    }
    #endregion

    #region Events
    /// <summary>
    /// Is raised when a node is added to the model.
    /// </summary>
    public event TNodeEventHandler NodeAdded
    {
      add
      {
        // The combine is guarded by the instance lock, while raising reads the field without it
        // and relies on the local copy.
        lock (this)
        {
          _nehNodeAdded += value;
        }
      }
      remove
      {
        lock (this)
        {
          _nehNodeAdded -= value;
        }
      }
    }

    /// <summary>
    /// Is raised when a node is removed from the model.
    /// </summary>
    public event TNodeEventHandler NodeRemoved
    {
      add
      {
        lock (this)
        {
          _nehNodeRemoved += value;
        }
      }
      remove
      {
        lock (this)
        {
          _nehNodeRemoved -= value;
        }
      }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Adds an child node to the cache of child nodes.
    /// </summary>
    /// <param name="AIChildNode">The child Node to add.</param>
    /// <remarks>
    /// Raises an NodeAdded Event.
    /// </remarks>
    public void AddNode(INode AIChildNode)
    {
      //Assertions
      if (AIChildNode == null)
        throw new ArgumentNullException("AIChildNode");

      // Adding the same node twice throws, unlike RemoveNode, which quietly ignores unknown nodes.
      if (_stcNodes.Contains(AIChildNode))
        throw new InvalidOperationException(TModelRES.Exception_TryAddExistingNode);

      // The node must already point at this model through its Model property before it can be
      // added here.
      if (this.Equals(AIChildNode.Model) == false)
        throw new InvalidOperationException(TModelRES.Exception_ChildNotInThisModel);

      //Okay alles im grünen Bereich, jetzt füge den Knoten der Collection hinzu. 
      _stcNodes.Add(AIChildNode);

      // Raised only after the node is in the collection, so handlers already see it through
      // GetChilds.
      RaiseNodeAdded(AIChildNode);
    }

    /// <summary>
    /// Removes an child node from the cache of child nodes.
    /// </summary>
    /// <param name="AIChildNode">The child Node to remove.</param>
    /// <remarks>
    /// Raises an NodeRemoved Event.
    /// </remarks>
    public void RemoveNode(INode AIChildNode)
    {
      //Assertions
      if (AIChildNode == null)
        throw new ArgumentNullException("AIChildNode");

      // Removing a node that is not registered does nothing and raises no NodeRemoved event.
      if (_stcNodes.Contains(AIChildNode) == false)
        return;

      _stcNodes.Remove(AIChildNode);

      RaiseNodeRemoved(AIChildNode);
    }

    /// <summary>
    /// Gets all child nodes from the Model.
    /// </summary>
    /// <returns>An array of all registered child nodes.</returns>
    public INode[] GetChilds()
    {
      return _stcNodes.GetElements();
    }

    /// <summary>
    /// Gets all child nodes of a specifiv target type from the Model.
    /// </summary>
    /// <param name="AITargetType">The type of the child nodes that should retrieved.</param>
    /// <returns>An array of all registered child nodes of an specific type.</returns>
    public INode[] GetChildsByType(Type AITargetType)
    {
      if (AITargetType == null)
        throw new ArgumentNullException("AITargetType");

      return _stcNodes.GetElementsByType(AITargetType);
    }

    /// <summary>
    /// Gets all child nodes from the Model.
    /// </summary>
    /// <typeparam name="TypeChild">The C# Type of the child Nodes.</typeparam>
    /// <returns>An array of all registered child nodes.</returns>
    public TypeChild[] GetChildsGeneric<TypeChild>()
      where TypeChild : INode
    {
      return _stcNodes.GetElementsGeneric<TypeChild>();
    }

    /// <summary>
    /// Gets all child nodes of a specifiv target type from the Model.
    /// </summary>
    /// <typeparam name="TypeChild">The C# Type of the child Nodes.</typeparam>
    /// <param name="AITargetType">The type of the child nodes that should retrieved.</param>
    /// <returns>An array of all registered child nodes of an specific type.</returns>
    public TypeChild[] GetChildsByTypeGeneric<TypeChild>(Type AITargetType)
      where TypeChild : INode
    {
      if (AITargetType == null)
        throw new ArgumentNullException("AITargetType");

      return _stcNodes.GetElementsByTypeGeneric<TypeChild>(AITargetType);
    }
    #endregion

    #region Public properties
    /// <summary>
    /// Gets some additional informations.
    /// </summary>
    public IModelInfo Info
    {
      // Returns this same instance viewed as IModelInfo, not a copy, so it reflects the model
      // directly.
      get { return this; }
    }

    /// <summary>
    /// Gets the Global Unique Identifier of the Model
    /// </summary>
    public Guid ID
    {
      get { return _gID; }
    }

    /// <summary>
    /// Gets the Type String of the Model.
    /// The Model Type and Model Version identifies the complete model structre.
    /// </summary>
    public string ModelType
    {
      get { return _sModelType; }
    }

    /// <summary>
    /// Gets the Version of the Model.
    /// The Model Type and Model Version identifies the complete model structre.
    /// </summary>
    public Version ModelVersion
    {
      get { return _vModelVersion; }
    }
    #endregion
  }
}
