using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace nsBELLATIA.nsFramework.ns35.nsViewer3D
{
  /// <summary>
  /// Represent a Group of Partial Models.
  /// </summary>
  /// <remarks>
  /// It serves as a container for a cohesive group of partial models.
  /// </remarks>
  public class TPartialModel3DGroup
  {
    #region Private fields
    private List<TPartialModel3D> _lPartialModels;
    private Model3DGroup _mgModel;
    /// <summary>
    /// Stays Empty until BuildModelGroup runs, and is recomputed from scratch on every call.
    /// </summary>
    private TBoundingBox3D _bbBoundingBox = TBoundingBox3D.Empty;
    #endregion

    #region Private methods
    private void UpdateBoundingBox()
    {
      _bbBoundingBox = TBoundingBox3D.Empty;
      foreach (TPartialModel3D lPartialModel in _lPartialModels)
      {
        AddPartialModelToBoundingBox(lPartialModel);

        // Only direct children are added to the box; deeper descendants are not included.
        foreach (TPartialModel3D lChildModel in lPartialModel.Childs)
          AddPartialModelToBoundingBox(lChildModel);
      }
    }

    private void AddPartialModelToBoundingBox(TPartialModel3D AIModel)
    {
      foreach (TTriangle3D lTri in AIModel.Triangles)
      {
        _bbBoundingBox = _bbBoundingBox.Extend(lTri.Point0.CreatePoint3D());
        _bbBoundingBox = _bbBoundingBox.Extend(lTri.Point1.CreatePoint3D());
        _bbBoundingBox = _bbBoundingBox.Extend(lTri.Point2.CreatePoint3D());
      }
    }

    private void BuildModelGroupInternal()
    {
      _mgModel = new Model3DGroup();

      foreach (TPartialModel3D lPartialModel in _lPartialModels)
      {
        // Each model and its direct children become flat siblings in the group; Model is null for
        // any model that has not been built.
        _mgModel.Children.Add(lPartialModel.Model);

        foreach (TPartialModel3D lChildModel in lPartialModel.Childs)
          _mgModel.Children.Add(lChildModel.Model);
      }
    }
    #endregion

    #region Constructors, finalizer, ...
    /// <summary>
    /// The class default constructor.
    /// </summary>
    public TPartialModel3DGroup()
      : base()
    {
      // Unlike the array constructor, this one allows an empty group.
      _lPartialModels = new List<TPartialModel3D>();
    }

    /// <summary>
    /// The class constructor for an Array of TPartialModel objects.
    /// </summary>
    /// <param name="AIPartialModels">The our Partial Models array.</param>
    public TPartialModel3DGroup(TPartialModel3D[] AIPartialModels)
      : base()
    {
      if (AIPartialModels == null)
        throw new ArgumentNullException("AIPartialModels");

      if (AIPartialModels.Length < 1)
        throw new ArgumentException("AIPartialModels");

      // The array is copied, so later changes to it do not reach the group.
      _lPartialModels = new List<TPartialModel3D>(AIPartialModels);
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Refresh the internal graphical representation and the partial models.
    /// </summary>
    public virtual void BuildModelGroup()
    {
      // The box comes from the raw triangles, so it does not depend on the models being built.
      UpdateBoundingBox();

      //Refresh the Partial Models
      foreach (TPartialModel3D lPartialModel in _lPartialModels)
        lPartialModel.BuildModel();

      // Must come after the partial models are built, otherwise their Model properties are still
      // null.
      BuildModelGroupInternal();
    }
    #endregion

    #region Public properties
    /// <summary>
    /// Gets the Model Group
    /// </summary>
    public Model3DGroup Model
    {
      get { return _mgModel; }
    }

    /// <summary>
    /// Gets the Partial Models.
    /// </summary>
    public List<TPartialModel3D> PartialModels
    {
      get { return _lPartialModels; }
    }

    /// <summary>
    /// Gets the Bounding Box.
    /// </summary>
    public TBoundingBox3D BoundingBox
    {
      get { return _bbBoundingBox; }
    }
    #endregion
  }
}
