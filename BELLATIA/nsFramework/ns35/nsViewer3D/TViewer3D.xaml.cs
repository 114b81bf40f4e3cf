using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;

namespace nsBELLATIA.nsFramework.ns35.nsViewer3D
{
  /// <summary>
  /// Implements a 3D Viewer.
  /// </summary>
  public partial class TViewer3D : UserControl
  {
    #region Private fields
    /// <summary>
    /// The bounding box is computed from this list, while _modelGroup holds the models' Model3D
    /// content.
    /// </summary>
    private List<TPartialModel3DGroup> _partialModelGroups;
    private Model3DGroup _modelGroup;
    private List<TTool3D> _registeredTools;

    private Transform3DGroup _cameraTransformGroup;
    private Transform3DGroup _modelTransformGroup;
    private Transform3D _modelCenterTransform;

    private PerspectiveCamera _camera;
    #endregion

    #region Private methods
    private void UpdateCamera(TBoundingBox3D AIBoundingBox)
    {
      double lRangeX = AIBoundingBox.MaxX - AIBoundingBox.MinX;
      double lRangeY = AIBoundingBox.MaxY - AIBoundingBox.MinY;
      double lRangeZ = AIBoundingBox.MaxZ - AIBoundingBox.MinZ;

      // The width is the XY diagonal plus the Z extent. For a 3 x 4 x 2 box this gives sqrt(9 +
      // 16) + 2 = 7, which puts the camera at (0, 4, 7).
      double lWidth = Math.Sqrt( (lRangeX * lRangeX) + (lRangeY * lRangeY) ) + Math.Abs(lRangeZ);

      Point3D lCameraPosition = new Point3D(0.0, Math.Abs(lRangeY), lWidth); 
      // The direction points from the camera back to the origin, where
      // UpdateModelCenterTransformation moves the model's center.
      Vector3D lCameraDirection = new Vector3D(-lCameraPosition.X, -lCameraPosition.Y, -lCameraPosition.Z);

      PerspectiveCamera lCamera = _camera;

      lCamera.FarPlaneDistance = 1000;
      lCamera.UpDirection = new Vector3D(0, 1, 0);
      lCamera.NearPlaneDistance = 1;
      lCamera.FieldOfView = 50;
      lCamera.Position = lCameraPosition;
      lCamera.LookDirection = lCameraDirection;
    }

    private void UpdateModelCenterTransformation(TBoundingBox3D boundingBox)
    {
      Vector3D lModelMoveVector = new Vector3D();

      lModelMoveVector.X = -boundingBox.MidX;
      lModelMoveVector.Y = -boundingBox.MidY;
      lModelMoveVector.Z = -boundingBox.MidZ;

      // The old centering transform is removed first so the group never holds more than one.
      _modelTransformGroup.Children.Remove(_modelCenterTransform);

      _modelCenterTransform = new TranslateTransform3D(lModelMoveVector);
      // Index 0 makes centering apply before the rotations that tools append, so those rotations
      // pivot about the model center.
      _modelTransformGroup.Children.Insert(0, _modelCenterTransform);
    }

    private void UpdateViewportInternal()
    {
      // Failures are handed to TExceptionPolicy instead of propagating from here.
      try
      {
        // The visuals are rebuilt from scratch each time, with camera and centering recomputed
        // from the current models.
        _vViewport.Children.Clear();

        var boundingBox = CalculateBoundingBox();

        UpdateCamera(boundingBox);

        UpdateModelCenterTransformation(boundingBox);

        ModelVisual3D lModelVisual = new ModelVisual3D();
        lModelVisual.Content = _modelGroup;
        _vViewport.Children.Add(lModelVisual);

        DirectionalLight directionalLight = new DirectionalLight();
        directionalLight.Color = Colors.White;
        // The light shines along the look direction that UpdateCamera has just set.
        directionalLight.Direction = _camera.LookDirection;

        ModelVisual3D lightVisual = new ModelVisual3D();
        lightVisual.Content = directionalLight;
        _vViewport.Children.Add(lightVisual);
      }
      catch (Exception ex)
      {
        //Ausnahmeereignis gefangen -> an die Anwendung melden
        TExceptionPolicy.HandleException(ex, TViewer3DRES.Exception_PolicyName);
      }
    }

    private TBoundingBox3D CalculateBoundingBox()
    {
      // With no partial models the result is TBoundingBox3D.Empty.
      TBoundingBox3D box3D = TBoundingBox3D.Empty;

      foreach (var lPartialModelGroup in _partialModelGroups)
      {
        box3D = box3D.Extend(lPartialModelGroup.BoundingBox);
      }

      return box3D;
    }

    private void AddPartialModelInternal(TPartialModel3DGroup AIModel)
    {
      // Null and already present models are skipped silently, so the array overload tolerates
      // them. The single-model overload rejects them before calling this.
      if (AIModel == null)
        return;

      if (_partialModelGroups.Contains(AIModel))
        return;

      _partialModelGroups.Add(AIModel);

      // The model is built only when it has no Model yet.
      if (AIModel.Model == null)
        AIModel.BuildModelGroup();

      _modelGroup.Children.Add(AIModel.Model);
    }

    private void RemovePartialModelInternal(TPartialModel3DGroup AIModel)
    {
      if (AIModel == null)
        return;

      // Removing a model that is not in the list changes nothing.
      _partialModelGroups.Remove(AIModel);
      _modelGroup.Children.Remove(AIModel.Model);
    }

    private void RegisterMouseEvents()
    {
      _bTransparentElement.MouseDown += _bTransparentElement_MouseDown;
      _bTransparentElement.MouseMove += _bTransparentElement_MouseMove;
      _bTransparentElement.MouseUp += _bTransparentElement_MouseUp;
      _bTransparentElement.MouseWheel += _bTransparentElement_MouseWheel;
    }

    private void _bTransparentElement_MouseWheel(object sender, MouseWheelEventArgs e)
    {
      // Every registered tool receives each event in registration order. Registering or
      // unregistering a tool from inside these handlers changes the list during enumeration, which
      // throws InvalidOperationException.
      foreach (var lTool in _registeredTools)
        lTool.MouseWheel(_vViewport, e);
    }

    private void _bTransparentElement_MouseUp(object sender, MouseButtonEventArgs e)
    {
      foreach (var lTool in _registeredTools)
        lTool.MouseUp(_vViewport, e);
    }

    private void _bTransparentElement_MouseMove(object sender, MouseEventArgs e)
    {
      foreach (var lTool in _registeredTools)
        lTool.MouseMove(_vViewport, e);
    }

    private void _bTransparentElement_MouseDown(object sender, MouseButtonEventArgs e)
    {
      foreach (var lTool in _registeredTools)
        lTool.MouseDown(_vViewport, e);
    }
    #endregion

    #region Constructors, destructor
    /// <summary>
    /// The standard Constructor
    /// </summary>
    public TViewer3D()
      : base()
    {
      //Standard Initialisierung
      InitializeComponent();

      _partialModelGroups = new List<TPartialModel3DGroup>();
      _registeredTools = new List<TTool3D>();

      // The viewer keeps this single camera, and UpdateCamera changes it in place rather than
      // replacing it.
      _camera = new PerspectiveCamera();            //Standard Kamera
      _vViewport.Camera = _camera;                  //Sie ist die Standard Kamera des Viewports

      //Erzeuge eine leere Modellgruppe
      _modelGroup = new Model3DGroup();

      //Erzeuge die Transformationsgruppen 
      _cameraTransformGroup = new Transform3DGroup();
      _modelTransformGroup = new Transform3DGroup();

      //Weise die Transformationen den Objekten zu
      _vViewport.Camera.Transform = _cameraTransformGroup;   //Kamera 
      // Both groups are attached once here. Tools add their transforms to them later.
      _modelGroup.Transform = _modelTransformGroup;          //3D-Modell

      // This zero translation holds index 0 until UpdateModelCenterTransformation replaces it on
      // each viewport update.
      _modelCenterTransform = new TranslateTransform3D();

      _modelTransformGroup.Children.Add(_modelCenterTransform);

      //Verdrahte Mausereignisse
      RegisterMouseEvents();
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Adds a complete Partial Model to the Internal Model Cache and Adds its Mesh Geometry to the ModelGroup.
    /// </summary>
    /// <param name="AIModel">The Partial Model to add.</param>
    public void AddPartialModelGroup(TPartialModel3DGroup AIModel)
    {
      //Assertions
      if (AIModel == null)
        throw new ArgumentNullException("AIModel");

      if (_partialModelGroups.Contains(AIModel))
        throw new ArgumentException(TViewer3DRES.Exception_PartialModelGroupExist);

      try
      {
        AddPartialModelInternal(AIModel);
        UpdateViewportInternal();
      }
      catch (Exception ex)
      {
        //Ausnahmeereignis gefangen -> an die Anwendung melden
        TExceptionPolicy.HandleException(ex, TViewer3DRES.Exception_PolicyName);
      }
    }

    /// <summary>
    /// Adds a collection of complete Partial Model to the Internal Model Cache and Adds its Mesh Geometry to the ModelGroup.
    /// </summary>
    /// <param name="AIModels">The Partial Models to add.</param>
    public void AddPartialModelGroup(TPartialModel3DGroup[] AIModels)
    {
      //Assertions
      if (AIModels == null)
        throw new ArgumentNullException("AIModels");
      // An empty array is rejected as well.
      if (AIModels.Length < 1)
        throw new ArgumentNullException("AIModels");

      try
      {
        foreach (TPartialModel3DGroup lModel in AIModels)
          AddPartialModelInternal(lModel);

        UpdateViewportInternal();
      }
      catch (Exception ex)
      {
        //Ausnahmeereignis gefangen -> an die Anwendung melden
        TExceptionPolicy.HandleException(ex, TViewer3DRES.Exception_PolicyName);
      }
    }

    /// <summary>
    /// Removes an Partial Model from the Internal Model Cache and from the ModelGroup if it exists.
    /// </summary>
    /// <param name="AIModel">The Partial Model to remove.</param>
    public void RemovePartialModelGroup(TPartialModel3DGroup AIModel)
    {
      if (AIModel == null)
        throw new ArgumentNullException("AIModel");

      // Removing an unknown model does nothing and leaves the viewport unchanged.
      if (!_partialModelGroups.Contains(AIModel))
        return;

      try
      {
        RemovePartialModelInternal(AIModel);
        UpdateViewportInternal();
      }
      catch (Exception ex)
      {
        //Ausnahmeereignis gefangen -> an die Anwendung melden
        TExceptionPolicy.HandleException(ex, TViewer3DRES.Exception_PolicyName);
      }
    }

    /// <summary>
    /// Removes all registered Partial Model from the Internal Model Cache and from the ModelGroup 
    /// </summary>
    public void RemoveAllPartialModelGroups()
    {
      try
      {
        // The loop runs over a copy because RemovePartialModelInternal removes from
        // _partialModelGroups.
        foreach (var lModel in _partialModelGroups.ToArray())
          RemovePartialModelInternal(lModel);

        UpdateViewportInternal();
      }
      catch (Exception ex)
      {
        //Ausnahmeereignis gefangen -> an die Anwendung melden
        TExceptionPolicy.HandleException(ex, TViewer3DRES.Exception_PolicyName);
      }
    }

    /// <summary>
    /// Resets the Camera Transformation and refresh the Viewport.
    /// </summary>
    public void ResetCameraTrasformation()
    {
      try
      {
        // Recomputes the camera placement and model centering from the current bounding box and
        // rebuilds the visuals.
        UpdateViewportInternal();
      }
      catch (Exception ex)
      {
        //Ausnahmeereignis gefangen -> an die Anwendung melden
        TExceptionPolicy.HandleException(ex, TViewer3DRES.Exception_PolicyName);
      }
    }

    /// <summary>
    /// Adds an transformation to the transformation group of the Camera.
    /// </summary>
    /// <param name="AITransformation">The Transformation to Add</param>
    public void AddCameraTransformation(Transform3D AITransformation)
    {
      if (AITransformation == null)
        throw new ArgumentNullException("AITransformation");

      // A transform added twice would be applied twice, so a duplicate is refused.
      if (_cameraTransformGroup.Children.Contains(AITransformation))
        throw new ArgumentException(TViewer3DRES.Exception_TranformationExist);

      _cameraTransformGroup.Children.Add(AITransformation);
    }

    /// <summary>
    /// Adds an transformation to the transformation group of the Model.
    /// </summary>
    /// <param name="AITransformation">The Transformation to Add</param>
    public void AddModelTransformation(Transform3D AITransformation)
    {
      if (AITransformation == null)
        throw new ArgumentNullException("AITransformation");

      if (_modelTransformGroup.Children.Contains(AITransformation))
        throw new ArgumentException(TViewer3DRES.Exception_TranformationExist);

      _modelTransformGroup.Children.Add(AITransformation);
    }

    /// <summary>
    /// Removes an existing transformation from the transformation groups of Camera and Model.
    /// </summary>
    /// <param name="AITransformation">The Transformation to Remove</param>
    public void RemoveTransformation(Transform3D AITransformation)
    {
      if (AITransformation == null)
        throw new ArgumentNullException("AITransformation");

      // Both groups are searched, so callers need not know where the transform was added.
      if (_cameraTransformGroup.Children.Contains(AITransformation))
        _cameraTransformGroup.Children.Remove(AITransformation);

      if (_modelTransformGroup.Children.Contains(AITransformation))
        _modelTransformGroup.Children.Remove(AITransformation);
    }

    /// <summary>
    /// Registers a Tool object so it can recieve mouse events for user interaction.
    /// </summary>
    /// <param name="AITool">The Tool to register.</param>
    public void RegisterTool(TTool3D AITool)
    {
      if (AITool == null)
        throw new ArgumentNullException("AITool");

      // A tool registered twice would receive every mouse event twice.
      if (_registeredTools.Contains(AITool))
        throw new ArgumentException(TViewer3DRES.Exception_ToolExist);

      _registeredTools.Add(AITool);
    }

    /// <summary>
    /// Unregisters a Tool if it exists.
    /// </summary>
    /// <param name="AITool">The Tool to unregister.</param>
    public void UnregisterTool(TTool3D AITool)
    {
      if (AITool == null)
        throw new ArgumentNullException("AITool");

      if (_registeredTools.Contains(AITool))
        _registeredTools.Remove(AITool);
    }
    #endregion

    #region Public properties
    /// <summary>
    /// Gets an Array with all registered Partial Models.
    /// </summary>
    public TPartialModel3DGroup[] PartialModelGroups
    {
      // Returns a copy, so changing the array does not affect the viewer.
      get { return _partialModelGroups.ToArray(); }
    }
    #endregion
  }
}
