using System;
using System.Windows;
using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;

namespace nsBELLATIA.nsFramework.ns35.nsViewer3D
{
    /// <summary>
    /// Kapselt einen 3D Punkt und stellt alle grundlegenden mathematischen Operationen zur Verfügung.
    /// </summary>
    public struct TPoint3D
    {
        /// <summary>
        /// Der Ursprung des Koordinatensystems.
        /// </summary>
        public static readonly TPoint3D Zero = new TPoint3D();

        /// <summary>
        /// Erzeugt einen neuen 3D Punkt mit den angegebenen X-, Y- und Z-Werten.
        /// </summary>
        /// <param name="X">Der X-Wert</param>
        /// <param name="Y">Der Y-Wert</param>
        /// <param name="Z">Der Z-Wert</param>
        public TPoint3D(double X, double Y, double Z)
            : this()
        {
            VerifyXYZ(X, "X", Y, "Y", Z, "Z");

            _X = X;
            _Y = Y;
            _Z = Z;
        }

        /// <summary>
        /// Liest/Setzt den X-Wert des Punktes.
        /// </summary>
        public double X 
        {
            get { return _X; }
            set
            {
                VerifyX(value, "X");
                _X = value;
            }
        }

        /// <summary>
        /// Liest/Setzt den Y-Wert des Punktes.
        /// </summary>
        public double Y 
        {
            get { return _Y; }
            set
            {
                VerifyY(value, "Y");
                _Y = value;
            }
        }

        /// <summary>
        /// Liest/Setzt den Z-Wert des Punktes.
        /// </summary>
        public double Z
        {
            get { return _Z; }
            set { VerifyZ(value, "Z"); _Z = value; }
        }

        public Boolean IsEqualTo(TPoint3D AIPoint3D)
        {
            return IsEqualTo(AIPoint3D, 0.001);
        }

        public Boolean IsEqualTo(TPoint3D AIPoint3D, double AIPrecision)
        {
            if (Math.Abs(_X - AIPoint3D.X) > AIPrecision)
            {
                return false;
            }

            if (Math.Abs(_Y - AIPoint3D.Y) > AIPrecision)
            {
                return false;
            }

            if (Math.Abs(_Z - AIPoint3D.Z) > AIPrecision)
            {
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
        public static bool operator ==(TPoint3D AIPoint3D1, TPoint3D AIPoint3D2)
        {
            return (AIPoint3D1.IsEqualTo(AIPoint3D2, 0.001));
        }

        /// <summary>
        /// Operator zum vergleichen von Punkten.
        /// </summary>
        /// <param name="AIPoint3D1">Erster Objekt des Vergleichs</param>
        /// <param name="AIPoint3D2">Zweites Objekt des Vergleichs</param>
        /// <returns>Liegt ein Objekt innerhalb der Ober- und Untergrenze des anderen Objektes?</returns>
        public static bool operator !=(TPoint3D AIPoint3D1, TPoint3D AIPoint3D2)
        {
            return (!AIPoint3D1.IsEqualTo(AIPoint3D2, 0.001));
        }

        /// <summary>
        /// Liefert ein String-Repräsentation dieses Punktes zurück.
        /// </summary>
        /// <returns>Die String-Repräsentation dieses Punktes.</returns>
        public override String ToString()
        {
            return String.Format("{0},{1},{2}", _X, _Y, _Z);
        }

        /// <summary>
        /// Dreht einen Punkt um die X-Achse
        /// </summary>
        /// <param name="AIAngle">Gibt den Drehwinkel um die X-Achse im Bogenmaß an.</param>
        /// <returns>Neuer Punkt nach Drehung</returns>
        public TPoint3D RotateX(Double AIAngle)
        {
            Double dNewX = _X;
            Double dNewY = _Y * Math.Cos(AIAngle) - _Z * Math.Sin(AIAngle);
            Double dNewZ = _Y * Math.Sin(AIAngle) + _Z * Math.Cos(AIAngle);

            return new TPoint3D(dNewX, dNewY, dNewZ);
        }

        /// <summary>
        /// Dreht einen Punkt um die Y-Achse
        /// </summary>
        /// <param name="AIAngle">Gibt den Drehwinkel um die Y-Achse im Bogenmaß an.</param>
        /// <returns>Neuer Punkt nach Drehung</returns>
        public TPoint3D RotateY(Double AIAngle)
        {
            Double dNewX = _X * Math.Cos(AIAngle) + _Z * Math.Sin(AIAngle);
            Double dNewY = _Y;
            Double dNewZ = -1 * _X * Math.Sin(AIAngle) + _Z * Math.Cos(AIAngle);

            return new TPoint3D(dNewX, dNewY, dNewZ);
        }

        /// <summary>
        /// Dreht einen Punkt um die Z-Achse
        /// </summary>
        /// <param name="AIAngle">Gibt den Drehwinkel um die Z-Achse im Bogenmaß an.</param>
        /// <returns>Neuer Punkt nach Drehung</returns>
        public TPoint3D RotateZ(Double AIAngle)
        {
            Double dNewX = _X * Math.Cos(AIAngle) - _Y * Math.Sin(AIAngle);
            Double dNewY = _X * Math.Sin(AIAngle) + _Y * Math.Cos(AIAngle);
            Double dNewZ = _Z;

            return new TPoint3D(dNewX, dNewY, dNewZ);
        }

        #region privates

        /// <summary>
        /// Stellt die Werte des Vektors fest.
        /// </summary>
        private void VerifyXYZ(double X, string nameX, double Y, string nameY, double Z, string nameZ)
        {
            VerifyX(X, nameX);
            VerifyY(Y, nameY);
            VerifyZ(Z, nameZ);
        }

        /// <summary>
        /// Stellt den Wert der X-Koordinate fest.
        /// </summary>
        private void VerifyX(double AIValue, string AIPropertyName)
        {
            if (Double.IsNaN(AIValue))
            {
                new TArgumentException(TPoint3DRES.Exception_XNaN, AIPropertyName).HandleException();
            }

            if (Double.IsInfinity(AIValue))
            {
                new TArgumentException(TPoint3DRES.Exception_XInf, AIPropertyName).HandleException();
            }
        }

        /// <summary>
        /// Stellt den Wert der Y-Koordinate fest.
        /// </summary>
        private void VerifyY(double AIValue, string AIPropertyName)
        {
            if (Double.IsNaN(AIValue))
            {
                new TArgumentException(TPoint3DRES.Exception_YNaN, AIPropertyName).HandleException();
            }

            if (Double.IsInfinity(AIValue))
            {
                new TArgumentException(TPoint3DRES.Exception_YInf, AIPropertyName).HandleException();
            }
        }

        /// <summary>
        /// Stellt den Wert der Z-Koordinate fest.
        /// </summary>
        private void VerifyZ(double AIValue, string AIPropertyName)
        {
            if (Double.IsNaN(AIValue))
            {
                new TArgumentException(TPoint3DRES.Exception_ZNaN, AIPropertyName).HandleException();
            }

            if (Double.IsInfinity(AIValue))
            {
                new TArgumentException(TPoint3DRES.Exception_ZInf, AIPropertyName).HandleException();
            }
        }

        private double _X;
        private double _Y;
        private double _Z;

        #endregion
    }
}
