/*
 * Turns left-button mouse drags into rotation of a connected 3D viewer. Mouse down captures the
 * mouse and records the start position; each move with the left button pressed turns the pixel
 * delta into angle changes on two axis-angle rotations and stores the new position; mouse up
 * releases the capture. ConnectViewer adds both rotations to either the camera or the model
 * transformations and registers the tool, and DisconnectViewer removes them again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace nsBELLATIA.nsFramework.ns35.nsViewer3D
{
    public class TTrackball : TTransformToolBase
    {
        #region private Member

        /// <summary>
        /// Last pointer position relative to the event source element, set on mouse down and after
        /// every tracked move.
        /// </summary>
        private Point _pPreviousPosition2D;

        private RotateTransform3D _rtTransformX;
        private RotateTransform3D _rtTransformY;

        /// <summary>
        /// The X rotation turns around the Y axis and is driven by horizontal drags; the Y rotation
        /// turns around the X axis and is driven by vertical drags.
        /// </summary>
        private AxisAngleRotation3D _aarRotationUserX;
        private AxisAngleRotation3D _aarRotationUserY;

        #endregion

        #region protected Methoden

        /// <summary>
        /// In camera mode the delta is current minus previous, in model mode it is reversed.
        /// Example: a 20 pixel drag to the right in camera mode gives vDiff.X = 20, so the Y-axis
        /// angle drops by 5 degrees; in model mode it rises by 5.
        /// </summary>
        protected void Track(double AIWidth, double AIHeigt, Point AICurrentPosition)
        {
            Vector vDiff;
            if (TransformCamera)
            {
                vDiff = AICurrentPosition - _pPreviousPosition2D;
            }
            else
            {
                vDiff = _pPreviousPosition2D - AICurrentPosition;
            }

            _aarRotationUserX.Angle -= vDiff.X / 4.0;
            _aarRotationUserY.Angle -= vDiff.Y / 4.0;
        }

        #endregion

        #region protected Ereignisse

        protected override void OnMouseDown(Viewport3D AIViewSource, MouseButtonEventArgs AIMouseArgs)
        {
            //Neue Position merken:
            base.OnMouseDown(AIViewSource, AIMouseArgs);

            if (AIMouseArgs == null)
            {
                throw new ArgumentNullException("AIMouseArgs");
            }

            // A disabled tool ignores the press, but the base handler has already run.
            if (!IsEnabled)
            {
                return;
            }

            FrameworkElement feElement = AIMouseArgs.Source as FrameworkElement;
            if (feElement == null)
            {
                return;
            }

            // Capturing the mouse keeps move events arriving while the pointer is dragged outside
            // the element.
            Mouse.Capture(feElement, CaptureMode.Element);

            _pPreviousPosition2D = AIMouseArgs.GetPosition(feElement);
        }
        protected override void OnMouseMove(Viewport3D AIViewSource, MouseEventArgs AIMouseArgs)
        {
            //Neue Position ueber Transformationen usw. bestimmen:
            base.OnMouseMove(AIViewSource, AIMouseArgs);

            if (AIMouseArgs == null)
            {
                throw new ArgumentNullException("AIMouseArgs");
            }

            if (!IsEnabled)
            {
                return;
            }

            FrameworkElement feElement = AIMouseArgs.Source as FrameworkElement;
            if (feElement == null)
            {
                return;
            }

            // Moves without the left button change nothing, not even the stored position, so the
            // next press sets a fresh start point.
            if (AIMouseArgs.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            Point pCurrentPosition = AIMouseArgs.GetPosition(feElement);

            Track(feElement.ActualWidth, feElement.ActualHeight, pCurrentPosition);

            // Storing the position after tracking makes each move apply only the delta since the
            // previous event.
            _pPreviousPosition2D = pCurrentPosition;
        }
        protected override void OnMouseUp(Viewport3D AIViewSource, MouseButtonEventArgs AIMouseArgs)
        {
            base.OnMouseUp(AIViewSource, AIMouseArgs);

            if (AIMouseArgs == null)
            {
                throw new ArgumentNullException("AIMouseArgs");
            }

            // Unlike down and move, release does not check IsEnabled, so the capture is freed even
            // if the tool was disabled mid-drag.
            FrameworkElement feElement = AIMouseArgs.Source as FrameworkElement;
            if (feElement == null)
            {
                return;
            }

            Mouse.Capture(feElement, CaptureMode.None);
        }

        #endregion

        #region protected Eigenschaften

        /// <summary>
        /// Only the X rotation is exposed here.
        /// </summary>
        protected RotateTransform3D Transform
        {
            get { return _rtTransformX; }
        }

        #endregion

        #region public Methoden

        public TTrackball()
        {
            _aarRotationUserX = new AxisAngleRotation3D(new Vector3D(0, 1, 0), 0);

            _aarRotationUserY = new AxisAngleRotation3D(new Vector3D(1, 0, 0), 0);

            _rtTransformX = new RotateTransform3D(_aarRotationUserX);
            _rtTransformY = new RotateTransform3D(_aarRotationUserY);
        }

        public override void ConnectViewer(TViewer3D AIViewer)
        {
            if (AIViewer == null)
            {
                throw new ArgumentNullException("AIViewer");
            }

            // A tool serves one viewer at a time; it must be disconnected before it can connect to
            // another.
            if (Viewer != null)
            {
                throw new InvalidOperationException(TTrackballRES.Exception_AlreadyConnected);
            }

            Viewer = AIViewer;


            // The target is chosen once, from TransformCamera at connect time; the rotations stay
            // there until DisconnectViewer.
            if (TransformCamera)
            {
                Viewer.AddCameraTransformation(_rtTransformX);
                Viewer.AddCameraTransformation(_rtTransformY);
            }
            else
            {
                Viewer.AddModelTransformation(_rtTransformX);
                Viewer.AddModelTransformation(_rtTransformY);
            }
            Viewer.RegisterTool(this);
        }
        public override void DisconnectViewer()
        {
            // Disconnecting a tool that is not connected does nothing.
            if (Viewer == null)
            {
                return;
            }

            Viewer.RemoveTransformation(_rtTransformX);
            Viewer.RemoveTransformation(_rtTransformY);

            Viewer.UnregisterTool(this);
            Viewer = null;
        }

        #endregion

    }
}
