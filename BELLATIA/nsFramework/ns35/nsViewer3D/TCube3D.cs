/*
 * Builds a closed solid from 2n points: the first n points form the front polygon and the next n
 * form the matching back polygon, in corresponding order. Both polygons and one four-cornered side
 * face for each edge are created as TPlane3D children. The constructor requires an even count of
 * at least 6, so each polygon has at least three corners.
 */
using System;
using System.Collections.Generic;

namespace nsBELLATIA.nsFramework.ns35.nsViewer3D
{
    public class TCube3D : TPartialModel3D
    {
        #region private Methoden

        private void CreateChildPlaneModels(TPoint3D[] AIPoints)
        {
            CreateFrontAndBackPlane(AIPoints);

            // Example with 8 points: iPlaneDiv is 4; for i = 3, iNext wraps to 0 and iBackNextBack
            // (8) wraps to 4, giving the side face points[4], points[0], points[3], points[7],
            // which closes the ring.
            int iPlaneDiv = AIPoints.Length / 2;
            for (int i = 0; i < iPlaneDiv; i++)
            {
                int iNext = i + 1;
                if (iNext >= iPlaneDiv)
                {
                    iNext = 0;
                }
                int iBackNextBack = iPlaneDiv + i + 1;
                if (iBackNextBack >= AIPoints.Length)
                {
                    iBackNextBack = iPlaneDiv;
                }

                AddPlaneModel(new TPoint3D[] 
                { 
                    AIPoints[iBackNextBack],
                    AIPoints[iNext],
                    AIPoints[i],
                    AIPoints[iPlaneDiv + i]
                });
            }
        }
        private void CreateFrontAndBackPlane(TPoint3D[] AIPoints)
        {
            List<TPoint3D> lPoints = new List<TPoint3D>(AIPoints);

            int iPlaneDiv = lPoints.Count / 2;

            AddPlaneModel(lPoints.GetRange(0, iPlaneDiv).ToArray());
            // The back polygon starts at iPlaneDiv and has the same length as the front one; this
            // holds because the constructor rejects odd counts.
            AddPlaneModel(lPoints.GetRange(iPlaneDiv, iPlaneDiv).ToArray());
        }
        private void AddPlaneModel(TPoint3D[] AIPlanePoints)
        {
            if (AIPlanePoints == null)
            {
                throw new ArgumentNullException("AIPlanePoints");
            }

            TPlane3D plane = new TPlane3D(AIPlanePoints);
            if (plane == null)
            {
                throw new Exception(TCube3DRES.Exception_CouldNotCreatePlane);
            }

            this.Childs.Add(plane);
        }

        #endregion

        #region public Methoden
        public TCube3D(TPoint3D[] AICubePoints)
        {
            if (AICubePoints == null)
            {
                throw new ArgumentNullException("AICubePoints");
            }
            if (AICubePoints.Length < 6)
            {
                throw new ArgumentException("AICubePoints.Length");
            }
            if (AICubePoints.Length % 2 != 0)
            {
                throw new ArgumentException("AICubePoints.Length");
            }

            CreateChildPlaneModels(AICubePoints);
        }

        #endregion
    }
}
