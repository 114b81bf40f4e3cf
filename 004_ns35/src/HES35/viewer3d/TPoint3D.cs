using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;

namespace nsBELLATIA.nsFramework.ns35.nsViewer3D {
	/// <summary>
	/// Serializable wrapper for Point3D.
	/// Encapsulates all data into a serializable interface.
	/// </summary>
	[Serializable]
	public class TPoint3D {

		private double _dX;
		private double _dY;
		private double _dZ;

		public TPoint3D() { }

		/// <summary>
		/// Create a new instance of plain data holder Point3D.
		/// </summary>
		/// <param name="AIX">The X-Coordinate.</param>
		/// <param name="AIY">The Y-Coordinate.</param>
		/// <param name="AIZ">The Z-Coordinate.</param>
		public TPoint3D(double AIX,double AIY,double AIZ) {
			
			if (double.IsNaN(AIX)) {
				throw new ArgumentException(TPoint3DRES.Exception_XNaN);
			}
			if (double.IsNaN(AIY)) {
				throw new ArgumentException(TPoint3DRES.Exception_YNaN);
			}
			if (double.IsNaN(AIZ)) {
				throw new ArgumentException(TPoint3DRES.Exception_ZNaN);
			}

			if (double.IsInfinity(AIX)) {
				throw new ArgumentException(TPoint3DRES.Exception_XInf);
			}
			if (double.IsInfinity(AIY)) {
				throw new ArgumentException(TPoint3DRES.Exception_YInf);
			}
			if (double.IsInfinity(AIZ)) {
				throw new ArgumentException(TPoint3DRES.Exception_ZInf);
			}

			_dX = AIX;
			_dY = AIY;
			_dZ = AIZ;
		}

		/// <summary>
		/// Create TPoint3D from existing Point3D instance.
		/// </summary>
		public TPoint3D(Point3D AIPoint) {
			_dX = AIPoint.X;
			_dY = AIPoint.Y;
			_dZ = AIPoint.Z;
		}

		/// <summary>
		///  Create Point3D instance.
		/// </summary>
		public Point3D CreatePoint3D() {
			return new Point3D(_dX,_dY,_dZ);
		}

		/// <summary>
		/// Hash Value.
		/// </summary>
		public override int GetHashCode() {
			return (_dX*_dY*_dZ).GetHashCode();
		}

		/// <summary>
		/// Compare.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj == null) {
				throw new ArgumentNullException("obj");
			}

			return this.Equals(obj as TPoint3D);
		}

		/// <summary>
		/// Compare.
		/// </summary>
		public bool Equals(TPoint3D AIOther) {
			if (AIOther == null) {
				return false;
			}

			return _dX == AIOther._dX && _dY == AIOther._dY && _dZ == AIOther._dZ;
		}

		/// <summary>
		/// Get or set the X-Coordinate.
		/// </summary>
		public double X {
			get {
				return _dX;
			}
			set {
				if (double.IsNaN(value)) {
					throw new ArgumentException(TPoint3DRES.Exception_XNaN);
				}
				if (double.IsInfinity(value)) {
					throw new ArgumentException(TPoint3DRES.Exception_XInf);
				}
				_dX = value;
			}
		}

		/// <summary>
		/// Get or set the Y-Coordinate.
		/// </summary>
		public double Y {
			get {
				return _dY;
			}
			set {
				if (double.IsNaN(value)) {
					throw new ArgumentException(TPoint3DRES.Exception_YNaN);
				}
				if (double.IsInfinity(value)) {
					throw new ArgumentException(TPoint3DRES.Exception_YInf);
				}
				_dY = value;
			}
		}

		/// <summary>
		/// Get or set the Z-Coordinate.
		/// </summary>
		public double Z {
			get {
				return _dZ;
			}
			set {
				if (double.IsNaN(value)) {
					throw new ArgumentException(TPoint3DRES.Exception_ZNaN);
				}
				if (double.IsInfinity(value)) {
					throw new ArgumentException(TPoint3DRES.Exception_ZInf);
				}
				_dZ = value;
			}
		}
	}

}
