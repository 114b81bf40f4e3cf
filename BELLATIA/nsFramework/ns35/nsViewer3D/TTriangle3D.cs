/*
 * Holds three 3D points as a triangle and can return a version of it wound clockwise when seen in
 * the X-Y plane. GetClockwise sums a signed term per edge through AreaDiff, ignores Z, and either
 * returns this same instance or a new triangle with the second and third points swapped.
 */
using System;

namespace nsBELLATIA.nsFramework.ns35.nsViewer3D
{
    [Serializable]
    public class TTriangle3D
    {
        // MEMBERS
        //--------------------------------------------------------------
        private TPoint3D _pPoint0;
        private TPoint3D _pPoint1;
        private TPoint3D _pPoint2;

        // CONSTRUCTOR
        //--------------------------------------------------------------
        public TTriangle3D()
        {
        }

        //--------------------------------------------------------------
        public TTriangle3D(TPoint3D AIPoint0, TPoint3D AIPoint1, TPoint3D AIPoint2)
        {
            if(AIPoint0 == null)
                throw new ArgumentNullException("AIPoint0");

            if(AIPoint1 == null)
                throw new ArgumentNullException("AIPoint1");

            if(AIPoint2 == null)
                throw new ArgumentNullException("AIPoint2");

            // Points are stored by reference, so a point changed elsewhere changes this triangle
            // too.
            _pPoint0 = AIPoint0;
            _pPoint1 = AIPoint1;
            _pPoint2 = AIPoint2;
        }

        // PROPERTIES
        //--------------------------------------------------------------
        public TPoint3D Point0
        {
            get
            {
                return _pPoint0;
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                
                _pPoint0 = value;
            }
        }
        //--------------------------------------------------------------
        public TPoint3D Point1
        {
            get
            {
                return _pPoint1;
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                _pPoint1 = value;
            }
        }

        //--------------------------------------------------------------
        public TPoint3D Point2
        {
            get
            {
                return _pPoint2;
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                _pPoint2 = value;
            }
        }

        // PUBLIC METHODS
        //--------------------------------------------------------------

        public TTriangle3D GetClockwise()
        {
            // All three points must be set first; the parameterless constructor leaves them null.
            if(GetIsClockwise())
                return this;

            // Swapping two vertices reverses the winding, so the result tests clockwise unless the
            // points are collinear; it shares this triangle's point instances.
            return new TTriangle3D(_pPoint0, _pPoint2, _pPoint1);
        }

        // PRIVATE METHODS
        //--------------------------------------------------------------
        private bool GetIsClockwise()
        {
            double dSum = AreaDiff(_pPoint0, _pPoint1);

            dSum = dSum + AreaDiff(_pPoint1, _pPoint2);
            dSum = dSum + AreaDiff(_pPoint2, _pPoint0);

            // The edge terms add up to minus twice the signed area. Example: (0,0),(0,1),(1,0)
            // gives 0 + 1 + 0 = 1, which is clockwise with Y pointing up. A sum of zero (collinear
            // or repeated points) counts as not clockwise.
            return (dSum > 0D);
        }

        //--------------------------------------------------------------
        private double AreaDiff(TPoint3D AIFirstPoint, TPoint3D AISecondPoint)
        {
            // Trapezoid term for one edge: the mean height times the X step, doubled; edges going
            // left subtract it.
            return (AIFirstPoint.Y + AISecondPoint.Y) * (AISecondPoint.X - AIFirstPoint.X);
        }
    }
}
