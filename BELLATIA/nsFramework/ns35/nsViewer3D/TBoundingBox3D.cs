using System;
using System.Windows.Media.Media3D;

namespace nsBELLATIA.nsFramework.ns35.nsViewer3D
{
    /// <summary>
    /// Axis-aligned box that never changes after construction. Every Extend returns a new instance,
    /// so the shared Empty instance is never altered by callers.
    /// </summary>
    [Serializable]
    public class TBoundingBox3D
    {
        /// <summary>
        /// Static Member TBoundingBox3D which represents the default BoundingBox.
        /// </summary>
        private static TBoundingBox3D _bbEmpty = new TBoundingBox3D();

        /// <summary>
        /// Min starts at +infinity and max at -infinity. Math.Min and Math.Max then always pick the
        /// first point, so the first Extend sets both bounds to it.
        /// </summary>
        private double _dMinX = double.PositiveInfinity;
        private double _dMinY = double.PositiveInfinity;
        private double _dMinZ = double.PositiveInfinity;

        private double _dMaxX = double.NegativeInfinity;
        private double _dMaxY = double.NegativeInfinity;
        private double _dMaxZ = double.NegativeInfinity;

        /// <summary>
        /// Returns the empty BoundingBox.
        /// </summary>
        /// <value>The empty BoundingBox.</value>
        public static TBoundingBox3D Empty
        {
            get
            {
                return _bbEmpty;
            }
        }
        
        /// <summary>
        /// Constructor: Initialize Member _Min with (+infinity,+infinity,+infinity) and Member
        /// _Max with (-infinity,-infinity,-infinity), so the BoundingBox is invalid!
        /// You can extend the BoundingBox by repeatly calling the Extend function.
        /// </summary>
        protected TBoundingBox3D()
        {
        }

        /// <summary>
        /// Extends the BoundingBox to include the new BoundingBox.
        /// </summary>
        /// <param name="AIBoundingBox">The new BoundingBox.</param>
        /// <returns></returns>
        public TBoundingBox3D Extend(TBoundingBox3D AIBoundingBox)
        {
            if (AIBoundingBox == null)
            {
                throw new ArgumentNullException("AIBoundingBox");
            }

            // An empty box has infinite corners, which the point Extend would reject. It is
            // skipped and this instance is returned unchanged.
            if (AIBoundingBox.IsEmpty)
            {
                return this;
            }

            // An axis-aligned box is covered by its two corners. Extending by them gives every
            // axis its extreme values.
            TBoundingBox3D bbTmp = Extend(AIBoundingBox.MinX, AIBoundingBox.MinY, AIBoundingBox.MinZ);

            bbTmp = bbTmp.Extend(AIBoundingBox.MaxX, AIBoundingBox.MaxY, AIBoundingBox.MaxZ);

            return bbTmp;
        }

        /// <summary>
        /// Extends the BoundingBox to include the new point.
        /// </summary>
        /// <param name="AIX">The X coordinate.</param>
        /// <param name="AIY">The Y coordinate.</param>
        /// <param name="AIZ">The Z coordinate./</param>
        /// <returns></returns>
        public TBoundingBox3D Extend(double AIX, double AIY, double AIZ)
        {
            // Only finite coordinates are accepted. This reserves the infinities for the empty
            // state that IsEmpty tests and keeps NaN out of Math.Min and Math.Max.
            if(double.IsNaN(AIX) || double.IsInfinity(AIX) ||
                double.IsNaN(AIY) || double.IsInfinity(AIY) ||
                double.IsNaN(AIZ) || double.IsInfinity(AIZ))
            {
                throw new ArgumentException(TBoundingBox3DRES.Exception_XYZ_IsNaNOrInf);
            }
       
            // The receiver is never changed, so callers must use the returned box.
            TBoundingBox3D bbExtendend = new TBoundingBox3D();

            bbExtendend._dMinX = Math.Min(_dMinX,AIX);
            bbExtendend._dMinY = Math.Min(_dMinY,AIY);
            bbExtendend._dMinZ = Math.Min(_dMinZ, AIZ);

            bbExtendend._dMaxX = Math.Max(_dMaxX, AIX);
            bbExtendend._dMaxY = Math.Max(_dMaxY, AIY);
            bbExtendend._dMaxZ = Math.Max(_dMaxZ, AIZ);

            return bbExtendend;
           
        }

        /// <summary>
        /// Extends the BoundingBox with the new point.
        /// </summary>
        /// <param name="AIPoint">The new point.</param>
        /// <returns></returns>
        public TBoundingBox3D Extend(Point3D AIPoint)
        {
            return Extend(AIPoint.X, AIPoint.Y, AIPoint.Z);
        }

        /// <summary>
        /// Gets the min x.
        /// </summary>
        /// <value>The min x.</value>
        public double MinX
        {
            get
            {
                return _dMinX;
            }
        }

        /// <summary>
        /// Gets the min y.
        /// </summary>
        /// <value>The min y.</value>
        public double MinY
        {
            get
            {
                return _dMinY;
            }
        }

        /// <summary>
        /// Gets the min Z.
        /// </summary>
        /// <value>The min Z.</value>
        public double MinZ
        {
            get
            {
                return _dMinZ;
            }
        }

        /// <summary>
        /// Gets the max x.
        /// </summary>
        /// <value>The max x.</value>
        public double MaxX
        {
            get
            {
                return _dMaxX;
            }
        }

        /// <summary>
        /// Gets the max y.
        /// </summary>
        /// <value>The max y.</value>
        public double MaxY
        {
            get
            {
                return _dMaxY;
            }
        }

        /// <summary>
        /// Gets the max Z.
        /// </summary>
        /// <value>The max Z.</value>
        public double MaxZ
        {
            get
            {
                return _dMaxZ;
            }
        }

        /// <summary>
        /// Returns true if the BoundingBox is empty (no points inside).
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Checking MinX alone is enough. Extend sets all six bounds together and only from
                // finite values, so either all are infinite or none are.
                return double.IsPositiveInfinity(_dMinX);
            }
        }

        /// <summary>
        /// Returns the width of the X-Axis.
        /// </summary>
        public double SizeX
        {
            get
            {
                if (IsEmpty)
                {
                    // NaN is returned because max minus min would give negative infinity on an
                    // empty box.
                    return double.NaN;
                }

                // A box holding a single point has size 0. For example, points at x=2 and x=5 give
                // a size of 3.
                return _dMaxX - this._dMinX;
            }
        }

        /// <summary>
        /// Returns the width of the Y-Axis.
        /// </summary>
        public double SizeY
        {
            get
            {
                if (IsEmpty)
                {
                    return double.NaN;
                }

                return _dMaxY - _dMinY;
            }
        }

        /// <summary>
        /// Returns the width of the Z-Axis.
        /// </summary>
        public double SizeZ
        {
            get
            {
                if (IsEmpty)
                {
                    return double.NaN;
                }

                return _dMaxZ-_dMinZ;
            }
        }

        /// <summary>
        /// Returns the X coordinate of the center.
        /// </summary>
        /// <value>The X coordinate of the center.</value>
        public double MidX
        {
            get
            {
                if (IsEmpty)
                {
                    return double.NaN;
                }

                // For example, MinX -1 and MaxX 3 give 1. For bounds near double.MaxValue, the sum
                // overflows to infinity before the division.
                return (_dMinX + _dMaxX) / 2.0;
            }
        }

        /// <summary>
        /// Returns the Y coordinate of the center.
        /// </summary>
        /// <value>The Y coordinate of the center.</value>
        public double MidY
        {
            get
            {
                if (IsEmpty)
                {
                    return double.NaN;
                }

                return (_dMinY + _dMaxY) / 2.0;
            }
        }

        /// <summary>
        /// Returns the Z coordinate of the center.
        /// Gets the Z coordinate of the center.
        /// </summary>
        /// <value>The Z coordinate of the center.</value>
        public double MidZ
        {
            get
            {
                if (IsEmpty)
                {
                    return double.NaN;
                }

                return (_dMinZ + _dMaxZ) / 2.0;
            }
        }
    }
}
