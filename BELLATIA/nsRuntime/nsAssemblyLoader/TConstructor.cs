using System;
using System.Reflection;
using nsXMLLogServer;
using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsBELLATIA.nsRuntime.nsAssemblyLoader
{
    /// <summary>
    /// Stellt die Unterstützung für einen Konstruktor im Zusammenhang mit Assembly Loader bereit.
    /// </summary>
    public class TConstructor : TBaseMethod
    {
        /// <summary>
        /// ConstructorInfo des Konstruktors, welcher auszuführen ist. 
        /// </summary>
        private ConstructorInfo _ciConstructorInfo;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="TConstructor"/>-Klasse.
        /// </summary>
        /// <param name="AConstructorInfo">ConstructorInfo des Konstruktors, welcher auszuführen ist.</param>
        /// <param name="AObjectRef">Referenz auf das zu erzeugende Objekt.</param>
        /// <param name="ALog">Eine Instanz, welche das ILog Interface implementiert.</param>
        /// <exception cref="T:nsBELLATIA.nsRuntime.nsAssemblyLoader.TExtArgumentNullException">
        /// Wird ausgelöst wenn ein Argument den Wert <c>Nothing</c> hat und das Argument nicht auf <c>Nothing</c> gesetzt sein darf.
        /// </exception>
        public TConstructor(ConstructorInfo AConstructorInfo, TObjectRef AObjectRef, ILog ALog)
            : base(AConstructorInfo.GetParameters(), AObjectRef, ALog)
        {
            // Keeps the constructor for Execute; the parameter list was already handed to the base
            // class above.
            if (AConstructorInfo == null) { throw new TExtArgumentNullException("AConstructorInfo"); }
            _ciConstructorInfo = AConstructorInfo;
        }

        #region TBaseMethod Member

        /// <summary>
        /// Führt den Konstruktor aus und liefert die Referenz auf das neu erzeugte Objekt.
        /// </summary>
        /// <returns>
        /// Liefert <c>True</c> falls der Aufruf erfolgreich war, andernfalls <c>False</c>.
        /// </returns>
        public override bool Execute()
        {
            // Copies the argument values in list order, which must match the constructor's
            // parameter order.
            int Bound = ArgumentList.Count;
            object[] AObj = new object[Bound];

            for (int i = 0; i < Bound; i++)
            { AObj[i] = ArgumentList[i].Value; }

            // Cleared first so that any failed call leaves Obj null instead of an object from an
            // earlier call.
            ObjectRef.Obj = null;
            try
            { ObjectRef.Obj = _ciConstructorInfo.Invoke(AObj); }
            catch (System.MethodAccessException e)
            {
                // Each listed failure is logged and reported as false rather than thrown;
                // exceptions of other types are not caught here and reach the caller.
                Log.AddLog(new TLogEntry_Internal("Der Versuch des Zugriffs auf den Konstruktor schlägt fehl (d. h. die Klasse ist möglicherweise abstrakt), oder die Methode ist eine Klasseninitialisierung. – oder – Der Aufrufer verfügt über keine Berechtigung zum Ausführen dieses Konstruktors. [" + e.ToString() + "]", TLogTypes.lgError));
                return false;
            }
            catch (System.ArgumentException e)
            {
                Log.AddLog(new TLogEntry_Internal("Das parameters-Array enthält keine Werte, die den von diesem Konstruktor akzeptierten Typen entsprechen. [" + e.ToString() + "]", TLogTypes.lgError));
                return false;
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // The exception thrown inside the constructor is wrapped here; e.ToString() also
                // prints that inner exception.
                Log.AddLog(new TLogEntry_Internal("Der aufgerufene Konstruktor löst eine Ausnahme aus. [" + e.ToString() + "]", TLogTypes.lgError));
                return false;
            }
            catch (System.Reflection.TargetParameterCountException e)
            {
                Log.AddLog(new TLogEntry_Internal("Es wurde eine falsche Anzahl von Parametern übergeben. [" + e.ToString() + "]", TLogTypes.lgError));
                return false;
            }
            // Invoke returned no object without throwing; this is reported as a failure too.
            if (ObjectRef.Obj == null)
            {
                Log.AddLog(new TLogEntry_Internal("Konstruktor des Typs [" + _ciConstructorInfo.MemberType.ToString() + "] hat aus unbekannten Gründen keine Objektinstanz erzeugt", TLogTypes.lgError));
                return false;
            }
            return true;
        } 

        #endregion
    }
}
