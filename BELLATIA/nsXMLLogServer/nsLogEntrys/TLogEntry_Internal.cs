using System;
using System.Security.Permissions;
using System.Diagnostics;
using System.Reflection;
using nsXMLLayer.nsTypes;
using nsXMLLogServer.nsTypes;
using System.Text;

namespace nsXMLLogServer.nsLogEntrys
{
    /// <summary>
    /// Fuegt einen Log Eintrag hinzu
    /// </summary>
    public class TLogEntry_Internal : TLogEntry
    {
        #region Konstante Deklarationen

        /// <summary>
        /// Bezeichnung des log-Eintrag Internal Klasse im Xml Log-File
        /// </summary>
        private const string cELE_CLASS_TLOGENTRY_INTERNAL = "TLogEntry_Internal";

        /// <summary>
        /// Bezeichnung des Absender-Modul-Eintrages im Xml Log-File
        /// </summary>
        private const string cELE_SENDER_MODULE = "Assembly";

        /// <summary>
        /// Bezeichnung des Absender-Klassen-Eintrages im Xml Log-File
        /// </summary>
        private const string cELE_SENDER_CLASS = "Klasse";

        /// <summary>
        /// Bezeichnung des Absender-Methoden-Eintrages im Xml Log-File
        /// </summary>
        private const string cELE_SENDER_METHOD = "Methode";

        #endregion Konstante Deklarationen

        #region Auxiliary Methods

        /// <summary>
        /// Maps a level to the number of extra stack frames to skip. Values not listed count as 0,
        /// the same as llZeroBack.
        /// </summary>
        private int ConvertLevel(TLogLevel ALogLevel)
        {
            int iR;

            switch (ALogLevel)
            {
                case TLogLevel.llZeroBack : iR = 0; break;
                case TLogLevel.llOneBack : iR = 1; break;
                case TLogLevel.llTwoBack : iR = 2; break;
                case TLogLevel.llThreeBack : iR = 3; break;
                default : iR = 0; break;
            }
            return iR;
        }

        /// <summary>
        /// Records the assembly, type and method of the frame that sits the given level above the
        /// code that called new.
        /// </summary>
        private void GetStackInfo(TLogLevel ALogLevel)
		{
			try
			{
				ReflectionPermission FP = new ReflectionPermission(PermissionState.Unrestricted);
				// The assert lets the stack walk run under partial trust. RevertAssert in the
				// finally block removes it even when reflection throws.
				FP.Assert();
                // Frame 0 is GetStackInfo and the next GetConstructorLevels frames are
                // constructors. With the default of 1, llZeroBack gives 0+1+1 = 2, which is the
                // method that wrote new. llOneBack gives 3, which is that method's caller.
                int iLevel = ConvertLevel(ALogLevel) + GetConstructorLevels() + 1;
                StackFrame oFrame = new StackFrame(iLevel, false);
                MethodBase oMethod = oFrame.GetMethod();
				_sSender_Modul = oMethod.DeclaringType.Assembly.FullName;
				_sSender_Class = oMethod.DeclaringType.Name;
				_sSender_Function = oMethod.Name;
			}
			finally
			{
				System.Security.CodeAccessPermission.RevertAssert();
			}
		}

        #endregion Auxiliary Methods

        #region Methode Deklarationen

        /// <summary>
        /// virtuelle Methode zur Info, wie oft durch den Konstrukotor in der Stack-Ebene gegangen wird
        /// </summary>
        protected virtual int GetConstructorLevels()
        {
            // One frame for the constructor of this class. A subclass whose constructor chains to
            // one of these must return one more for each extra constructor layer, or the sender
            // recorded is a constructor.
            return 1;
        }

		/// <summary>
		/// virutelle Methode als Implementation zur Umsetzung des Log-Eintrages in eine String-Anweisung
		/// </summary>
		/// <param name="AMessageBuilder">String-Builder Instanz, dem der String-Log-Eintag übergeben wird. Der aufrufende Programmteil ist für die Initiallisierung des AMessageBuilders zuständig.</param>
        protected override void GetStringSerialization(StringBuilder AMessageBuilder)
		{
			// A null builder is ignored, and the base part is not written either.
			if (AMessageBuilder == null)
				return;
			base.GetStringSerialization(AMessageBuilder);
			// Appends one line in the form " - (AssemblyFullName).Class.Method" followed by CRLF.
			AMessageBuilder.Append(" - (" + _sSender_Modul + ")." + _sSender_Class + "." + _sSender_Function + "\r\n");
		}

        /// <summary>
        /// virtuelle Methode als Implementation zur Umsetzung eines Log-Eintrag in einen XML-Log-Eintrag
        /// </summary>
        /// <param name="AXMLDocWrite">XML-Dokument Schreib-Interface Instanz, die im Log verwendet wird</param>
        /// <param name="AXMLRootNode">XML-Datei-Knoten auf dem der Eintrag eingetragen wird</param>
        protected override void GetXmlSerialization(IXMLDocWrite AXMLDocWrite, IXMLNode AXMLRootNode)
        {
            IXMLNode oNode;
            IXMLNode oChild;

            // If either argument is null, nothing is written, including the base part.
            if ((AXMLDocWrite == null)||(AXMLRootNode == null))
                return;
            base.GetXmlSerialization(AXMLDocWrite, AXMLRootNode);
            // Sender data goes into its own TLogEntry_Internal element below the entry node, after
            // the base fields, with Assembly, Klasse and Methode children.
            oNode = AXMLDocWrite.CreateNode(AXMLRootNode, cELE_CLASS_TLOGENTRY_INTERNAL);
            oChild = AXMLDocWrite.CreateNode(oNode, cELE_SENDER_MODULE);
            IXMLNode oChildKlass = AXMLDocWrite.CreateNode(oNode, cELE_SENDER_CLASS);
            IXMLNode oChildMethode = AXMLDocWrite.CreateNode(oNode, cELE_SENDER_METHOD);
            AXMLDocWrite.ChangeNodeText(oChild, _sSender_Modul.ToString());
            AXMLDocWrite.ChangeNodeText(oChildKlass, _sSender_Class.ToString());
            AXMLDocWrite.ChangeNodeText(oChildMethode, _sSender_Function.ToString());
        }

        #endregion Methode Deklarationen

        #region Property Deklarationen

        /// <summary>
        /// liefert die Class des Methodenaufrufers
        /// </summary>
        public string LogClass
        {
            get { return _sSender_Class; }
        }

        /// <summary>
        /// liefert die Funktion des Methodenaufrufers
        /// </summary>
        public string LogFunction
        {
            get { return _sSender_Function; }
        }

        /// <summary>
        /// liefert die Assembly des Methodenaufrufers
        /// </summary>
        public string LogModul
        {
            get { return _sSender_Modul; }
        }

        #endregion Property Deklarationen

        #region Member-Variablen Deklarationen

        /// <summary>
        /// These start empty so that the properties never return null before GetStackInfo has
        /// filled them.
        /// </summary>
        private string _sSender_Modul = "";
        private string _sSender_Class = "";
        private string _sSender_Function = "";

        #endregion Member-Variablen Deklarationen

        #region Konstruktoren und Desktruktoren

        /// <summary>
        /// Initiallisiert die Klasse, die Absender-Informationen werden beim Konstruktor ermittelt
        /// </summary>
        /// <param name="AMessage">Message-String des Logs</param>
        /// <param name="ALogType">Typ/Category des Logs</param>
        /// <param name="ALogLevel">Ermittelt, aus welcher Ebene die Absender Methode im Stack ist.</param>
        public TLogEntry_Internal(string AMessage, TLogTypes ALogType, TLogLevel ALogLevel)
            : base(AMessage, ALogType)
		{
            // Stack inspection must run in the constructor. This is why GetConstructorLevels
            // counts constructor frames.
            GetStackInfo(ALogLevel);
		}

        /// <summary>
        /// Initiallisiert die Klasse mit zusätzlichen String-Parametern. Die Parameter werden zum Aufruf der Methode String.Format benutzt.
        /// </summary>
        /// <param name="AMessage">Message-String des Logs</param>
        /// <param name="ALogType">Typ/Category des Logs</param>
        /// <param name="AParams">String-Parameter der log Message, die im Aufruf der Formatierung übergeben werden sollen</param>
        /// <param name="ALogLevel">Ermittelt, aus welcher Ebene die Absender Methode im Stack ist.</param>
        public TLogEntry_Internal(string AMessage, TLogTypes ALogType, TLogLevel ALogLevel, string[] AParams)
            : base(AMessage, ALogType, AParams)
        {
            GetStackInfo(ALogLevel);
        }

        /// <summary>
        /// Caution!!! Dieser Konstruktor sollte nicht verwendet werden und wird nur aus Gründen der Abwärts-Kompatibilität beibehalten, obwohl er ersetzt wurde.
        /// ***  Verwendung besser des Konstrukturs übe TLogLevel ***
        /// Initiallisiert die Klasse, die Absender-Informationen werden beim Konstruktor ermittelt
        /// </summary>
        /// <param name="AMessage">Message-String des Logs</param>
        /// <param name="ALogType">Typ/Category des Logs</param>
        public TLogEntry_Internal(string AMessage, TLogTypes ALogType)
            : base(AMessage, ALogType)
        {
            // Legacy form: it always uses llZeroBack, so the sender is the method that called new.
            GetStackInfo(TLogLevel.llZeroBack);
        }

        /// <summary>
        /// Caution!!! Dieser Konstruktor sollte nicht verwendet werden und wird nur aus Gründen der Abwärts-Kompatibilität beibehalten, obwohl er ersetzt wurde.
        /// *** Verwendung besser des Konstrukturs übe LogLevel ***
        /// Initiallisiert die Klasse mit zusätzlichen String-Parametern. Die Parameter werden zum Aufruf der Methode String.Format benutzt.
        /// </summary>
        /// <param name="AMessage">Message-String des Logs</param>
        /// <param name="ALogType">Typ/Category des Logs</param>
        /// <param name="AParams">String-Parameter der log Message, die im Aufruf der Formatierung übergeben werden sollen</param>
        public TLogEntry_Internal(string AMessage, TLogTypes ALogType, params string[] AParams)
            : base(AMessage, ALogType, AParams)
        {
            // A call that passes only a message and a type binds to the two-argument overload, not
            // to this one with an empty array.
            GetStackInfo(TLogLevel.llZeroBack);
        }

        #endregion Konstruktoren Desktruktoren
    }
}
