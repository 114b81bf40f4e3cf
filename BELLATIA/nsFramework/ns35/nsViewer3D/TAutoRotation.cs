using System;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;
using System.Windows;

namespace nsBELLATIA.nsFramework.ns35.nsViewer3D
{
    /// <summary>
    /// This object automatically rotates a model or a camera around an axis.
    /// </summary>
    public class TAutoRotation : TTransformToolBase
    {
        #region Member

        /// <summary>
        /// Holds the rotation around the given axis.
        /// </summary>
        private AxisAngleRotation3D _aarRotationAuto = null;

        /// <summary>
        /// Animates the rotation angle.
        /// </summary>
        private DoubleAnimation _daAngleAnimation = null;

        /// <summary>
        /// Holds the model or camera transformation.
        /// </summary>
        private RotateTransform3D _rtTransform = null;

        /// <summary>
        /// Holds the speed ratio field.
        /// </summary>
        private double _dRotationSpeedRatio = 1;

        #endregion

        #region Private Methods

        /// <summary>
        /// Updates the rotation animation.
        /// </summary>
        private void UpdateRotationAnimination()
        {
            // The angle is read before any animation change. Removing the animation reverts the
            // property to its base value, and reassigning this angle keeps the model where it
            // stopped.
            double dCurrentAngle = _aarRotationAuto.Angle;

            // The rotation runs only when enabled, connected and visible. Hiding the viewer stops
            // it.
            if (IsEnabled && (Viewer != null) && (Viewer.IsVisible))
            {
                // The animation restarts from the current angle, so there is no visible jump.
                UpdateAngleAnimation(dCurrentAngle);

                _aarRotationAuto.BeginAnimation(AxisAngleRotation3D.AngleProperty, _daAngleAnimation);
            }
            else
            {
                _aarRotationAuto.BeginAnimation(AxisAngleRotation3D.AngleProperty, null);
                _aarRotationAuto.Angle = dCurrentAngle;
            }
        }

        /// <summary>
        /// Update auto angle rotation animation data.
        /// </summary>
        /// <param name="AICurrentAngel">The current rotation angle.</param>
        private void UpdateAngleAnimation(double AICurrentAngel)
        {
            _daAngleAnimation.From = AICurrentAngel;

            // Only one wrap is applied. Examples: 370 becomes 10 and -30 becomes 330, but 725
            // becomes 365.
            if (AICurrentAngel > 360)
            {
                _daAngleAnimation.From = AICurrentAngel - 360;
            }
            else if (AICurrentAngel < 0)
            {
                _daAngleAnimation.From = AICurrentAngel + 360;
            }

            // A camera transform turns by +360 degrees per cycle, a model transform by -360
            // degrees.
            if (TransformCamera)
            {
                _daAngleAnimation.To = _daAngleAnimation.From + 360;
            }
            else
            {
                _daAngleAnimation.To = _daAngleAnimation.From - 360;
            }

            // The setter rejects non-positive values, so every value stored through it reaches
            // this assignment.
            if (_dRotationSpeedRatio > 0)
            {
                _daAngleAnimation.SpeedRatio = _dRotationSpeedRatio;
            }
        }

        /// <summary>
        /// Event handler for the IsVisibleChanged event of the assigned viewer.
        /// </summary>
        private void Viewer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateRotationAnimination();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of TAutoRotation.
        /// </summary>
        /// <param name="AIRotationVector">The axis of rotation.</param>
        public TAutoRotation(Vector3D AIRotationVector)
        {
            _aarRotationAuto = new AxisAngleRotation3D(AIRotationVector, 0);

            _rtTransform = new RotateTransform3D(_aarRotationAuto);

            _daAngleAnimation = new DoubleAnimation();
            _daAngleAnimation.From = 0;
            _daAngleAnimation.To = 360;
            // One full turn takes 12 seconds at speed ratio 1. A ratio of 2 makes a turn take 6
            // seconds.
            _daAngleAnimation.Duration = new Duration(new TimeSpan(0, 0, 12));
            _daAngleAnimation.RepeatBehavior = RepeatBehavior.Forever;
        }

        /// <summary>
        /// Connects the tool with the given viewer.
        /// </summary>
        /// <param name="AIViewer">The viewer to connect to.</param>
        public override void ConnectViewer(TViewer3D AIViewer)
        {
            if (AIViewer == null)
            {
                throw new ArgumentNullException("AIViewer");
            }
            // A tool can be connected to only one viewer at a time. DisconnectViewer must run
            // before a new connection.
            if (Viewer != null)
            {
                throw new InvalidOperationException(TAutoRotationRES.Exception_AlreadyConnected);
            }

            Viewer = AIViewer;

            // TransformCamera is read once here to choose where the transform is added. Changing
            // it later only affects the rotation direction.
            if (TransformCamera)
            {
                Viewer.AddCameraTransformation(_rtTransform);
            }
            else
            {
                Viewer.AddModelTransformation(_rtTransform);
            }

            // Visibility changes stop or restart the animation through UpdateRotationAnimination.
            Viewer.IsVisibleChanged += new DependencyPropertyChangedEventHandler(Viewer_IsVisibleChanged);

            // The rotation starts at once if the tool is enabled and the viewer is visible.
            UpdateRotationAnimination();
        }

        /// <summary>
        /// Disconnects the tool from the viewer it is currently connected to.
        /// </summary>
        public override void DisconnectViewer()
        {
            if (Viewer == null)
            {
                return;
            }

            // A new delegate instance still unsubscribes, because delegate equality compares
            // target and method.
            Viewer.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(Viewer_IsVisibleChanged);
            Viewer.RemoveTransformation(_rtTransform);
            // Clearing Viewer allows ConnectViewer to be called again.
            Viewer = null;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets and sets the flag that show if the auto-rotation is enabled.
        /// </summary>
        public bool IsAutoRotationEnabled
        {
            get
            {
                return IsEnabled;
            }
            set
            {
                IsEnabled = value;
                // The animation is re-evaluated immediately, so toggling takes effect without a
                // visibility change.
                UpdateRotationAnimination();
            }
        }

        /// <summary>
        /// Gets or sets the speed ratio.
        /// </summary>
        public double AutoRotationSpeedRatio
        {
            get
            {
                return _dRotationSpeedRatio;
            }
            set
            {
                // Zero or negative ratios throw, which keeps _dRotationSpeedRatio positive.
                if (value <= 0)
                {
                    throw new ArgumentException("AutoRotationSpeedRatio");
                }

                _dRotationSpeedRatio = value;
                // The animation restarts from the current angle at the new speed.
                UpdateRotationAnimination();
            }
        }

        #endregion
    }
}
