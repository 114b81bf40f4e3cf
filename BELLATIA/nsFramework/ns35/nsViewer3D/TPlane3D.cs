using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace nsBELLATIA.nsFramework.ns35.nsViewer3D
{
    /// <summary>
    /// Represents a two dimensional plane as a subspace of a 3D scene.
    /// The plane can have a arbitrary number of edges, it will be triangulated using the ear clipping algorithm.
    /// </summary>
    public class TPlane3D:TPartialModel3D
    {
        #region Private Methods

        /// <summary>
        /// Triangulates the given set of points using the ear clipping method.
        /// </summary>
        /// <param name="AIPoints">The points that represents the plane. The list of points is supposed to be ordered topologiclaly.</param>
        private List<TTriangle3D> Triangulate(TPoint3D[] AIPoints)
        {
            List<TTriangle3D> lTriangles = new List<TTriangle3D>();

            //The ear test below takes the points clockwise (as TTriangle3D does): turn counterclockwise points round
            if (AIPoints.Select((P, i) => (P.Y + AIPoints[(i + 1) % AIPoints.Length].Y) * (AIPoints[(i + 1) % AIPoints.Length].X - P.X)).Sum() < 0)
            {
                // For the square (0,0),(1,0),(1,1),(0,1) the sum is -2, so the points are
                // reversed. Only X and Y enter this test and the angle test.
                AIPoints = Enumerable.Reverse(AIPoints).ToArray();
            }

            //Triangulate until there are only three points left
            TTriangle3D NewTriangle;
            // Each step removes exactly one point, so n points yield n-2 triangles; a pentagon,
            // for example, gives 3.
            while (AIPoints.Length > 3)
            {
                AIPoints = ClipEar(AIPoints, out NewTriangle);
                lTriangles.Add(NewTriangle.GetClockwise());
            }

            //Add the last triangle
            TTriangle3D ILastTriangle = new TTriangle3D(AIPoints[0], AIPoints[1], AIPoints[2]);
            lTriangles.Add(ILastTriangle.GetClockwise());

            //Return the found triangles
            return lTriangles;
        }

        /// <summary>
        /// Performs an ear clipping step and reduces the given set of points by the clipped point.
        /// </summary>
        /// <param name="AIPoints">The points.</param>
        /// <param name="AOEar">The new ear.</param>
        /// <returns>The reduced set of points that remains after ear clipping.</returns>
        private TPoint3D[] ClipEar(TPoint3D[] AIPoints, out TTriangle3D AOEar)
        {
            // Throws if no vertex qualifies as an ear, for example with collinear or
            // self-intersecting input.
            for (int i = 0; i < AIPoints.Length; i++)
            {
                int i0 = i;
                // Indices wrap around, so ears that span the end of the array are also tried.
                int i1 = (i + 1) % AIPoints.Length;
                int i2 = (i + 2) % AIPoints.Length;

                TPoint3D P0 = AIPoints[i0];
                TPoint3D P1 = AIPoints[i1];
                TPoint3D P2 = AIPoints[i2];

                Vector V0 = new Vector(P0.X - P1.X, P0.Y - P1.Y);
                Vector V1 = new Vector(P2.X - P1.X, P2.Y - P1.Y);

                // The angle from V0 to V1 is normalized to the range [0, 2π); below π the vertex
                // P1 is convex for clockwise input.
                double dAlpha = Math.Atan2(V1.Y, V1.X) - Math.Atan2(V0.Y, V0.X);
                if (dAlpha < 0)
                {
                    dAlpha += 2 * Math.PI;
                }

                //Check if the point is convex
                if (dAlpha < Math.PI)
                {
                    //Build a tentetive ear
                    TTriangle3D INextEar = new TTriangle3D(P0, P1, P2);

                    bool bIsValidTriangle = true;
                    //Now let every other point check if it lies inside this ear
                    //We can start checking with the points after the starting index of the triangle
                    for (int j = i2 + 1; j < i2 + 1 + AIPoints.Length - 3; j++)
                    {
                        // Checks the n-3 points outside the ear, wrapping around. For example,
                        // with n=5 and i=3 the ear uses points 3,4,0 and the check covers points 1
                        // and 2.
                        int iPointCheck = j % AIPoints.Length;
                        TPoint3D P = AIPoints[iPointCheck];

                        //Is the point in the triangle?
                        if (IsPointInTriangle(INextEar, P))
                        {
                            bIsValidTriangle = false;
                            break;
                        }
                    }

                    //The ear is ok, use it!
                    if (bIsValidTriangle)
                    {
                        AOEar = new TTriangle3D(P0, P1, P2);

                        // Drops the ear tip P1. For example, with 5 points and i1=4, points 0..3
                        // are copied and iRest is 0; with i1=0 only points 1..4 are copied.
                        TPoint3D[] NewPoints = new TPoint3D[AIPoints.Length - 1];
                        if (i1 > 0)
                        {
                            Array.Copy(AIPoints, NewPoints, i1);
                        }
                        int iRest = AIPoints.Length - i1 - 1;
                        if (iRest > 0)
                        {
                            Array.Copy(AIPoints, i1 + 1, NewPoints, i1, iRest);
                        }
                        return NewPoints;
                    }
                }
            }

            // no ear found
            throw new Exception(TPlane3DRES.Exception_NoEarFound);
        }

        private bool IsPointInTriangle(TTriangle3D AITriangle, TPoint3D AIPoint)
        {
            // The test is strict, so a point on an edge or on a corner counts as outside and does
            // not block the ear.
            if (!IsSameSide(AIPoint.CreatePoint3D(), AITriangle.Point0.CreatePoint3D(), AITriangle.Point1.CreatePoint3D(), AITriangle.Point2.CreatePoint3D()))
            {
                return false;
            }

            if (!IsSameSide(AIPoint.CreatePoint3D(), AITriangle.Point1.CreatePoint3D(), AITriangle.Point0.CreatePoint3D(), AITriangle.Point2.CreatePoint3D()))
            {
                return false;
            }

            if (!IsSameSide(AIPoint.CreatePoint3D(), AITriangle.Point2.CreatePoint3D(), AITriangle.Point0.CreatePoint3D(), AITriangle.Point1.CreatePoint3D()))
            {
                return false;
            }

            return true;
        }

        private bool IsSameSide(Point3D AI0, Point3D AIA, Point3D AIB, Point3D AIC)
        {
            // The dot product is positive only when the point and AIA lie on the same side of the
            // line through AIB and AIC.
            Vector3D cp1 = Vector3D.CrossProduct(AIC - AIB, AI0 - AIB);
            Vector3D cp2 = Vector3D.CrossProduct(AIC - AIB, AIA - AIB);

            if (Vector3D.DotProduct(cp1, cp2) > 0)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the TPlane3D class with the given list of triangles.
        /// </summary>
        /// <param name="AITriangles">The triangles to use.</param>
        public TPlane3D(TTriangle3D[] AITriangles)
            : base(AITriangles)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TPlane3D class.
        /// Use this constructor if you want this object to triangulate the mesh with the ear clipping algorithm.
        /// </summary>
        /// <param name="AIPoints">The points to use. Points are supposed to be ordered topologically.</param>
        public TPlane3D(TPoint3D[] AIPoints)
        {
            if (AIPoints == null)
            {
                throw new ArgumentNullException("AIPoints");
            }

            // Exactly three points produce a single triangle without any clipping step.
            if (AIPoints.Length < 3)
            {
                throw new ArgumentException("AIPoints");
            }

            List<TTriangle3D> lTriangles = Triangulate(AIPoints);

            if (lTriangles == null)
            {
                throw new Exception(TPlane3DRES.Exception_NoTrianglesFound);
            }

            if (lTriangles.Count < 1)
            {
                throw new Exception(TPlane3DRES.Exception_NoTrianglesFound);
            }

            // The implicit base() call has already created the empty triangle list being filled
            // here.
            Triangles.AddRange(lTriangles);
        }

        #endregion
    }
}
