using nsXMLLayer.nsTypes;
using nsXMLLogServer.nsTypes;
using System.Text;

namespace nsXMLLogServer.nsLogEntrys
{
    /// <summary>
    /// Fuegt einen Log Eintrag hinzu
    /// </summary>
    public class TLogXMLServer_User : TLogEntry_Internal
    {
        #region Konstante Deklarationen

        /// <summary>
        /// Bezeichnung des TLogXMLServer_User Klasse im Xml Log-File
        /// </summary>
        private const string cELE_CLASS_TLOGXMLSERVER_USER = "TLogXMLServer_User";

        /// <summary>
        /// Bezeichnung des TLogXMLServer_User Gruppen-ID Attribut im Xml Log-File
        /// </summary>
        private const string cATT_TLOGXMLSERVER_USER_GRUPPENID = "GrpID";

        #endregion Konstante Deklarationen

        #region Methode Deklarationen

        /// <summary>
        /// virtuelle Methode zur Info, wie oft durch den Konstrukotor in der Stack-Ebene gegangen wird
        /// </summary>
        protected override int GetConstructorLevels()
        {
            // This class adds one constructor to the chain, so it reports one level more than the
            // base; a subclass must add its own level the same way.
            return base.GetConstructorLevels() + 1;
        }

		/// <summary>
		/// virutelle Methode als Implementation zur Umsetzung des Log-Eintrages in eine String-Anweisung
		/// </summary>
		/// <param name="AMessageBuilder">String-Builder Instanz, dem der String-Log-Eintag übergeben wird. Der aufrufende Programmteil ist für die Initiallisierung des AMessageBuilders zuständig.</param>
		protected override void GetStringSerialization(StringBuilder AMessageBuilder)
		{
            // A null builder writes nothing, not even the base part.
            if (AMessageBuilder == null)
                return;
			// The base text comes first, so the group ID line always follows the base part of the
			// entry.
			base.GetStringSerialization(AMessageBuilder);
			// Example: group ID 7 appends " - XMLServer-User LogGruppen-ID [7]" followed by CR LF.
			AMessageBuilder.Append(" - XMLServer-User LogGruppen-ID [" + _iGruppenID.ToString() + "]\r\n");
		}

        /// <summary>
        /// virtuelle Methode als Implementation zur Umsetzung eines Log-Eintrag in einen XML-Log-Eintrag
        /// </summary>
        /// <param name="AXMLDocWrite">XML-Dokument Schreib-Interface Instanz, die im Log verwendet wird</param>
        /// <param name="AXMLRootNode">XML-Datei-Knoten auf dem der Eintrag eingetragen wird</param>
        protected override void GetXmlSerialization(IXMLDocWrite AXMLDocWrite, IXMLNode AXMLRootNode)
        {
            IXMLNode oNode;

            // If either argument is null, nothing is written, not even the base content.
            if ((AXMLDocWrite == null) || (AXMLRootNode == null))
                return;
            base.GetXmlSerialization(AXMLDocWrite, AXMLRootNode);
            // The class node goes on the same root node the base wrote to, after the base content.
            oNode = AXMLDocWrite.CreateNode(AXMLRootNode, cELE_CLASS_TLOGXMLSERVER_USER);
            AXMLDocWrite.CreateAttribute(oNode, cATT_TLOGXMLSERVER_USER_GRUPPENID, _iGruppenID.ToString());
        }

        #endregion Methode Deklarationen

        #region Member-Variablen Deklarationen

        private int _iGruppenID;

        #endregion Member-Variablen Deklarationen

        #region Konstruktoren und Desktruktoren

        /// <summary>
        /// Initiallisiert die Klasse, die Absender-Informationen werden beim Konstruktor ermittelt
        /// </summary>
        /// <param name="AMessage">Message-String des Logs</param>
        /// <param name="ALogType">Typ/Category des Logs</param>
        /// <param name="AGruppenID">LogGruppen-ID des Log-Eintrages</param>
        public TLogXMLServer_User(string AMessage, TLogTypes ALogType, int AGruppenID)
            : base(AMessage, ALogType)
        {
            // Set only after the base constructor has returned; until then the field holds 0.
            _iGruppenID = AGruppenID;
        }

        /// <summary>
        /// Initiallisiert die Klasse mit zusätzlichen String-Parametern. Die Parameter werden zum Aufruf der Methode String.Format benutzt.
        /// </summary>
        /// <param name="AMessage">Message-String des Logs</param>
        /// <param name="ALogType">Typ/Category des Logs</param>
        /// <param name="AParams">String-Parameter der log Message, die im Aufruf der Formatierung übergeben werden sollen</param>
        /// <param name="AGruppenID">LogGruppen-ID des Log-Eintrages</param>
        public TLogXMLServer_User(string AMessage, TLogTypes ALogType, string[] AParams, int AGruppenID)
            : base(AMessage, ALogType, AParams)
        {
            // Same order as the other constructor: the field is 0 while the base constructor runs.
            _iGruppenID = AGruppenID;
        }

        #endregion Konstruktoren Desktruktoren

        #region Property Deklarationen

        /// <summary>
        /// liefert die LogGruppen-ID des Log-Eintrages
        /// </summary>
        public int GruppenID
        {
            get { return _iGruppenID; }
        }

        #endregion Property Deklarationen
    }
}
