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

		/// <summary>
		/// Der Ursprung des Koordinatensystems.
		/// </summary>
		public static TPoint3D Zero {
			get {
				// Each call returns a new instance, so a caller may change the result without
				// affecting other users of Zero.
				return new TPoint3D();
			}
		}

		public TPoint3D() { }

		/// <summary>
		/// Create a new instance of plain data holder Point3D.
		/// </summary>
		/// <param name="AIX">The X-Coordinate.</param>
		/// <param name="AIY">The Y-Coordinate.</param>
		/// <param name="AIZ">The Z-Coordinate.</param>
		public TPoint3D(double AIX,double AIY,double AIZ) {
			
			// No coordinate may be NaN or infinite. NaN is checked on all three axes before
			// infinity, so the first failing check decides which message is thrown.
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
				return false;
			}

			// An object that is not a TPoint3D becomes null here and so compares unequal.
			return this.Equals(obj as TPoint3D);
		}

		/// <summary>
		/// Compare.
		/// </summary>
		public bool Equals(TPoint3D AIOther) {
			if (AIOther == null) {
				return false;
			}

			// Each coordinate is compared exactly, with no tolerance.
			return _dX == AIOther._dX && _dY == AIOther._dY && _dZ == AIOther._dZ;
		}

		public Boolean IsEqualTo(TPoint3D AIPoint3D) {
			// The default tolerance is 0.001 per axis.
			return IsEqualTo(AIPoint3D, 0.001);
		}

		/// <summary>
		/// Each axis is checked separately, so the tolerance bounds a box, not a sphere. (0,0,0)
		/// and (0.001,0.001,0.001) count as equal at 0.001 although they are about 0.0017 apart.
		/// </summary>
		public Boolean IsEqualTo(TPoint3D AIPoint3D, double AIPrecision) {
			if (Math.Abs(_dX - AIPoint3D.X) > AIPrecision) {
				return false;
			}

			if (Math.Abs(_dY - AIPoint3D.Y) > AIPrecision) {
				return false;
			}

			if (Math.Abs(_dZ - AIPoint3D.Z) > AIPrecision) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Operator zum vergleichen von Punkten.
		/// </summary>
		/// <param name="AIPoint3D1">Erster Objekt des Vergleichs</param>
		/// <param name="AIPoint3D2">Zweites Objekt des Vergleichs</param>
		/// <returns>Liegt ein Objekt innerhalb der Ober- und Untergrenze des anderen Objektes?</returns>
		public static bool operator ==(TPoint3D AIPoint3D1, TPoint3D AIPoint3D2) {
			// If either side is null, the points are equal only when both are null. Otherwise each
			// axis may differ by up to 0.001.
			if (ReferenceEquals(AIPoint3D1, null) || ReferenceEquals(AIPoint3D2, null)) {
				return ReferenceEquals(AIPoint3D1, AIPoint3D2);
			}

			return (AIPoint3D1.IsEqualTo(AIPoint3D2, 0.001));
		}

		/// <summary>
		/// Operator zum vergleichen von Punkten.
		/// </summary>
		/// <param name="AIPoint3D1">Erster Objekt des Vergleichs</param>
		/// <param name="AIPoint3D2">Zweites Objekt des Vergleichs</param>
		/// <returns>Liegt ein Objekt innerhalb der Ober- und Untergrenze des anderen Objektes?</returns>
		public static bool operator !=(TPoint3D AIPoint3D1, TPoint3D AIPoint3D2) {
			return !(AIPoint3D1 == AIPoint3D2);
		}

		/// <summary>
		/// Liefert ein String-Repräsentation dieses Punktes zurück.
		/// </summary>
		/// <returns>Die String-Repräsentation dieses Punktes.</returns>
		public override String ToString() {
			return String.Format("{0},{1},{2}", _dX, _dY, _dZ);
		}

		/// <summary>
		/// Dreht einen Punkt um die X-Achse
		/// </summary>
		/// <param name="AIAngle">Gibt den Drehwinkel um die X-Achse im Bogenmaß an.</param>
		/// <returns>Neuer Punkt nach Drehung</returns>
		public TPoint3D RotateX(Double AIAngle) {
			// Right-handed rotation: RotateX(π/2) maps (0,1,0) to about (0,0,1). The result goes
			// through the checking constructor, so a NaN or infinite angle throws
			// ArgumentException. The receiver is left unchanged.
			Double dNewX = _dX;
			Double dNewY = _dY * Math.Cos(AIAngle) - _dZ * Math.Sin(AIAngle);
			Double dNewZ = _dY * Math.Sin(AIAngle) + _dZ * Math.Cos(AIAngle);

			return new TPoint3D(dNewX, dNewY, dNewZ);
		}

		/// <summary>
		/// Dreht einen Punkt um die Y-Achse
		/// </summary>
		/// <param name="AIAngle">Gibt den Drehwinkel um die Y-Achse im Bogenmaß an.</param>
		/// <returns>Neuer Punkt nach Drehung</returns>
		public TPoint3D RotateY(Double AIAngle) {
			// RotateY(π/2) maps (0,0,1) to about (1,0,0).
			Double dNewX = _dX * Math.Cos(AIAngle) + _dZ * Math.Sin(AIAngle);
			Double dNewY = _dY;
			Double dNewZ = -1 * _dX * Math.Sin(AIAngle) + _dZ * Math.Cos(AIAngle);

			return new TPoint3D(dNewX, dNewY, dNewZ);
		}

		/// <summary>
		/// Dreht einen Punkt um die Z-Achse
		/// </summary>
		/// <param name="AIAngle">Gibt den Drehwinkel um die Z-Achse im Bogenmaß an.</param>
		/// <returns>Neuer Punkt nach Drehung</returns>
		public TPoint3D RotateZ(Double AIAngle) {
			// RotateZ(π/2) maps (1,0,0) to about (0,1,0).
			Double dNewX = _dX * Math.Cos(AIAngle) - _dY * Math.Sin(AIAngle);
			Double dNewY = _dX * Math.Sin(AIAngle) + _dY * Math.Cos(AIAngle);
			Double dNewZ = _dZ;

			return new TPoint3D(dNewX, dNewY, dNewZ);
		}

		/// <summary>
		/// Get or set the X-Coordinate.
		/// </summary>
		public double X {
			get {
				return _dX;
			}
			set {
				// The setters enforce the same finite-value rule as the checking constructor.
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
