/*
 * Selection tool for a 3D viewer. On a left click it hit-tests the viewport, finds which clickable
 * model group owns the hit mesh, and toggles that group's selection. Selecting paints each
 * first-level partial model of the group and its direct children with the selected brush, and
 * deselecting restores their default brushes. A click whose modifiers are not exactly Control
 * first clears the whole selection, so plain clicks select one group while Control-clicks toggle
 * groups within the current selection.
 */
using System;
using System.Collections.Generic;

using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows;

using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace nsBELLATIA.nsFramework.ns35.nsViewer3D {
	public class TToolSelect : TTool3D {

		/// <summary>
		/// Groups in the order they were selected; SelectModelGroup keeps duplicates out.
		/// </summary>
		private List< TPartialModel3DGroup > _lSelectedModelGroups = null; 
		/// <summary>
		/// A copy of the array given to the constructor, fixed for the tool's lifetime.
		/// </summary>
		private List<TPartialModel3DGroup> _lClickableModelGroups = null;
		private Brush _bSelectedBrush = null; 

        /// <summary>
        /// Searches groups in order, checking each first-level model's mesh and then its direct
        /// children's meshes, and stops at the first match. A mesh that belongs to no clickable
        /// group is ignored.
        /// </summary>
        private void RaiseOnPartialModelClicked(MeshGeometry3D AIClickedMesh) {
			foreach (TPartialModel3DGroup l_ModelGroup in _lClickableModelGroups) {
				foreach (TPartialModel3D l_PartialModel3D in l_ModelGroup.PartialModels) {
					if( l_PartialModel3D.Mesh == AIClickedMesh ) {
						OnPartialModelClicked(l_ModelGroup,l_PartialModel3D);
						return;
					}

					foreach(TPartialModel3D l_PartialChildModel3D in l_PartialModel3D.Childs) {
						if (l_PartialChildModel3D.Mesh == AIClickedMesh) {
							// A child hit reports its first-level parent, so handlers always
							// receive a first-level model.
							OnPartialModelClicked(l_ModelGroup,l_PartialModel3D);
							return;
						}
					}
				}
			}
        }

        /// <summary>
        /// The base handler runs before the argument checks and the button filter.
        /// </summary>
        protected override void OnMouseDown(Viewport3D AIViewSource,MouseButtonEventArgs AIMouseArgs) {
            base.OnMouseDown(AIViewSource,AIMouseArgs);
            
            if (AIViewSource == null) {
                throw new ArgumentNullException("AIViewSource");
            }

            if (AIMouseArgs == null) {
                throw new ArgumentNullException("AIMouseArgs");
            }

            // we are only interested in the left button
            if (AIMouseArgs.ChangedButton != MouseButton.Left) {
                return;
            }
			
			// deselect all selected models if ctrl is not pressed 
			if (Keyboard.Modifiers != ModifierKeys.Control) {
				// The test is for exact equality, so Ctrl together with Shift also clears the
				// selection. Clearing happens before the hit test, so a click on empty space
				// leaves nothing selected.
				DeselectAllModels();
			}

			Point l_ScreenPoint = AIMouseArgs.GetPosition(AIViewSource);
			// Only hits on a mesh continue; a hit on another visual, or no hit at all, returns
			// here.
			RayMeshGeometry3DHitTestResult l_Hit = VisualTreeHelper.HitTest(AIViewSource,l_ScreenPoint) as RayMeshGeometry3DHitTestResult;
			if (l_Hit == null) {
				return;
			}

			RaiseOnPartialModelClicked(l_Hit.MeshHit);
           
        }

        /// <summary>
        /// Toggles the group's selection; it is virtual so that subclasses can react to clicks. On
        /// a plain click the selection was already cleared in OnMouseDown, so Contains is false and
        /// the group is selected. On a Control-click on a selected group, the group is deselected.
        /// </summary>
        protected virtual void OnPartialModelClicked(TPartialModel3DGroup AIClickedModelGroup,TPartialModel3D AIClickedPartialModel) {
			if (AIClickedModelGroup == null) {
				throw new ArgumentNullException("AIClickedModel");
			}
			if (AIClickedPartialModel == null) {
				throw new ArgumentNullException("AIClickedPartialModel");
			}

			if (_lSelectedModelGroups.Contains(AIClickedModelGroup)) {
				DeselectModelGroup(AIClickedModelGroup);
			}
			else {
				SelectModelGroup(AIClickedModelGroup);
			}
        }

		/// <summary>
		/// Restores brushes on every clickable group, not just the selected ones, so any highlight
		/// set outside the selection is reset as well.
		/// </summary>
		protected void DeselectAllModels() {
			_lSelectedModelGroups.Clear();
			foreach (TPartialModel3DGroup l_ModelGroup in _lClickableModelGroups) {
				foreach (TPartialModel3D l_PartialModel in l_ModelGroup.PartialModels) {
					l_PartialModel.RestoreDefaultBrush();

					foreach (TPartialModel3D l_PartialChildModel in l_PartialModel.Childs) {
						l_PartialChildModel.RestoreDefaultBrush();
					}
				}
			}
		}

		protected void SelectModelGroup(TPartialModel3DGroup AIModelGroup) {
			if (AIModelGroup == null) {
				throw new ArgumentNullException("AIModelGroup");
			}

			// do not add it a second time if we already have it selected
			if (!_lSelectedModelGroups.Contains(AIModelGroup)) {
				_lSelectedModelGroups.Add(AIModelGroup);
			}


			// highlight the first level model and its childs
			foreach (TPartialModel3D l_PartialModel in AIModelGroup.PartialModels) {
				// All highlighted models share this one brush instance.
				l_PartialModel.CurrentFillBrush = _bSelectedBrush;

				foreach (TPartialModel3D l_PartialChildModel in l_PartialModel.Childs) {
					l_PartialChildModel.CurrentFillBrush = _bSelectedBrush;
				}
			}

		}

		protected void DeselectModelGroup(TPartialModel3DGroup AIModelGroup) {
			if (AIModelGroup == null) {
				throw new ArgumentNullException("AIModelGroup");
			}

			// remove it only if selected
			if (_lSelectedModelGroups.Contains(AIModelGroup)) {
				_lSelectedModelGroups.Remove(AIModelGroup);
			}
			
			// restore the brush of the first level model and its childs
			foreach (TPartialModel3D l_PartialModel in AIModelGroup.PartialModels) {
				l_PartialModel.RestoreDefaultBrush();

				foreach (TPartialModel3D l_PartialChildModel in l_PartialModel.Childs) {
					l_PartialChildModel.RestoreDefaultBrush();
				}
			}

		}

        public TToolSelect(TPartialModel3DGroup[] AIClickableModelGroups,Brush AISelectedBrush) {
			if (AIClickableModelGroups == null) {
				throw new ArgumentNullException("AIClickableModelGroups");
			}
			if (AISelectedBrush == null) {
				throw new ArgumentNullException("AISelectedBrush");
			}

			_lSelectedModelGroups = new List<TPartialModel3DGroup>();
			_lClickableModelGroups = new List<TPartialModel3DGroup>(AIClickableModelGroups);
			_bSelectedBrush = AISelectedBrush;
            
        }

        /// <summary>
        /// Only one viewer can be connected at a time; DisconnectViewer must run before connecting
        /// another.
        /// </summary>
        public override void ConnectViewer(TViewer3D AIViewer) {
            if (AIViewer == null) {
                throw new ArgumentNullException("AIViewer");
            }
            if (Viewer != null) {
                throw new InvalidOperationException(TToolSelectRES.Exception_AlreadyConnected);                
            }

            Viewer = AIViewer;

            Viewer.RegisterTool(this);
        }

        public override void DisconnectViewer() {
            if (Viewer == null) {
                return;
            }

            // Unregistering goes through Viewer, so it has to happen before the field is cleared.
            Viewer.UnregisterTool(this);
            
            Viewer = null;
        }

		/// <summary>
		/// ToArray returns a new array, so changing it leaves the tool's selection unchanged.
		/// </summary>
		public TPartialModel3DGroup[] SelectedPartialModelGroups {
			get {
				return _lSelectedModelGroups.ToArray();
			}
 		}

		public TPartialModel3DGroup[] ClickablePartialModelGroups {
			get {
				return _lClickableModelGroups.ToArray();
			}
		}
	}
}
