using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Media;

namespace nsBELLATIA.nsFramework.ns35.nsViewer3D
{
    /// <summary>
    /// Represents a graphical 3D model as a subspace of a 3D scene.
    /// </summary>
    [Serializable]
    public class TPartialModel3D
    {
        #region Member

        /// <summary>
        /// Only the triangles and child models are serialized. Brushes, mesh and model stay null
        /// until BuildModel runs again.
        /// </summary>
        private List<TTriangle3D> _lTriangles = null;

        /// <summary>
        /// The default brush that is used to fill this model (brushes cannot be serialized: after deserializing it is the constructor's default).
        /// </summary>
        [NonSerialized()]
        private Brush _bDefaultFillBrush = null;

        /// <summary>
        /// The current brush that is used to fill this model.
        /// </summary>
        [NonSerialized()]
        private Brush _bCurrentFillBrush = null;

        /// <summary>
        /// Mesh of the model.
        /// </summary>
        [NonSerialized()]
        private MeshGeometry3D _mgMesh = null;

        /// <summary>
        /// Model itself.
        /// </summary>
        [NonSerialized()]
        private GeometryModel3D _gmModel = null;

        /// <summary>
        /// Child models of this model.
        /// </summary>
        private List<TPartialModel3D> _lChildModels = null;

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the actual 3D model.
        /// </summary>
        private void BuildModelInternal()
        {
            // Each build replaces the mesh and the model, so objects obtained before a rebuild are
            // no longer the ones in use.
            _mgMesh = new MeshGeometry3D();

            foreach (TTriangle3D ITriangle in _lTriangles)
            {
                AddTriangleToMesh(ITriangle);
            }

            // Each triangle is added with both windings so that both of its sides are drawn.
            for (int i = 0; i < (_lTriangles.Count * 6); i++)
            {
                // Six positions per triangle, indexed in order. For example, 2 triangles give 12
                // positions and indices 0..11, which form 4 mesh triangles.
                _mgMesh.TriangleIndices.Add(i);
            }

            // Once filled from the default, the current brush keeps that value. Changing
            // DefaultFillBrush later has no effect until RestoreDefaultBrush is called.
            if (_bCurrentFillBrush == null)
            {
                _bCurrentFillBrush = _bDefaultFillBrush;
            }

            Material MATFill = new DiffuseMaterial(_bCurrentFillBrush);

            _gmModel = new GeometryModel3D(_mgMesh, MATFill);
        }

        /// <summary>
        /// Adds the given triangle to the mesh.
        /// </summary>
        /// <param name="AITriangle">The triangle to add.</param>
        private void AddTriangleToMesh(TTriangle3D AITriangle)
        {
            // DrawFront
            _mgMesh.Positions.Add(AITriangle.Point0.CreatePoint3D());
            // Front order 0,2,1 and back order 0,1,2 wind opposite ways, so one face points each
            // way.
            _mgMesh.Positions.Add(AITriangle.Point2.CreatePoint3D());
            _mgMesh.Positions.Add(AITriangle.Point1.CreatePoint3D());

            // DrawBack
            _mgMesh.Positions.Add(AITriangle.Point0.CreatePoint3D());
            _mgMesh.Positions.Add(AITriangle.Point1.CreatePoint3D());
            _mgMesh.Positions.Add(AITriangle.Point2.CreatePoint3D());
        }

        [System.Runtime.Serialization.OnDeserialized()]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext AIContext)
        {
            // Brushes are not serialized, so the default brush is restored here. The current brush
            // stays null and falls back to the default.
            _bDefaultFillBrush = System.Windows.Media.Brushes.OrangeRed;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the TPartialModel3D class.
        /// </summary>
        public TPartialModel3D()
        {
            _lTriangles = new List<TTriangle3D>();
            _bDefaultFillBrush = System.Windows.Media.Brushes.OrangeRed;
            _lChildModels = new List<TPartialModel3D>();
        }

        /// <summary>
        /// Initializes a new instance of the TPartialModel3D class with the given list of triangles.
        /// </summary>
        /// <param name="AITriangles">The triangles to use.</param>
        public TPartialModel3D(TTriangle3D[] AITriangles)
            : this()
        {
            if (AITriangles == null)
            {
                throw new ArgumentNullException("AITriangles");
            }
            // An empty array is rejected here, although the parameterless constructor allows an
            // empty triangle list.
            if (AITriangles.Length < 1)
            {
                throw new ArgumentException("AITriangles");
            }
            _lTriangles.AddRange(AITriangles);
        }

        /// <summary>
        /// Builds the actual 3D model.
        /// </summary>
        public virtual void BuildModel()
        {
            // build me
            BuildModelInternal();

            // build my childs
            foreach (TPartialModel3D IChild in _lChildModels)
            {
                // Children are built after their parent, recursively, so the Childs graph must not
                // contain cycles.
                IChild.BuildModel();
            }
        }

        /// <summary>
        /// Restores the default brush.
        /// </summary>
        public void RestoreDefaultBrush()
        {
            // Going through the setter also updates the material of an already built model.
            CurrentFillBrush = _bDefaultFillBrush;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the triangles as a list.
        /// </summary>
        public List<TTriangle3D> Triangles
        {
            get
            {
                // This is the live list: changes take effect on the next BuildModel.
                return _lTriangles;
            }
        }

        /// <summary>
        /// Gets the mesh of the model, or null if the model has not been built yet.
        /// </summary>
        public MeshGeometry3D Mesh
        {
            get
            {
                return _mgMesh;
            }
        }

        /// <summary>
        /// Gets the model, or null if the model has not been built yet.
        /// </summary>
        public GeometryModel3D Model
        {
            get
            {
                return _gmModel;
            }
        }

        /// <summary>
        /// Gets child models.
        /// </summary>
        public List<TPartialModel3D> Childs
        {
            get
            {
                return _lChildModels;
            }
        }

        /// <summary>
        /// Gets or sets the default brush that is used to fill this model.
        /// </summary>
        public Brush DefaultFillBrush
        {
            get
            {
                return _bDefaultFillBrush;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("DefaultFillBrush");
                }
                _bDefaultFillBrush = value;
            }
        }

        /// <summary>
        /// Gets or sets the current brush that is used to fill this model.
        /// </summary>
        public Brush CurrentFillBrush
        {
            get
            {
                return _bCurrentFillBrush ?? _bDefaultFillBrush;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("CurrentFillBrush");
                }

                _bCurrentFillBrush = value;

                if (_gmModel != null)
                {
                    // A new material makes the brush change visible without a rebuild.
                    _gmModel.Material = new DiffuseMaterial(_bCurrentFillBrush);
                }
            }
        }

        #endregion
    }
}
