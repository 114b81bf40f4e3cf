using nsXMLLayer.nsTypes;
using System;
using System.Text;

namespace nsXMLLogServer.nsTypes
{
    /// <summary>
    /// Abstrakte Basisklasse für alle log-Einträge
    /// </summary>
    public abstract class TLogEntry
    {
        #region Konstante Deklarationen

        /// <summary>
        /// Bezeichnung des log-Eintrag Klasse im Xml Log-File
        /// </summary>
        public const string cELE_CLASS_TLOGENTRY = "TLogEntry";

        /// <summary>
        /// Bezeichnung für den Eintrag der Log-Message Eintrag im Xml Log-File
        /// </summary>
        public const string cELE_LOGENTRY_MESSAGE = "Msg";

        /// <summary>
        /// Bezeichnung des LogType-Attributes im Xml Log-File
        /// </summary>
        public const string cATT_LOGTYPE = "LogType";

        /// <summary>
        /// Bezeichnung des Error-Inhaltes im Xml Log-File
        /// </summary>
        public const string cATT_LOGTYPE_VALUE_ERROR = "Error";

        /// <summary>
        /// Bezeichnung des Failure-Inhaltes im Xml Log-File
        /// </summary>
        public const string cATT_LOGTYPE_VALUE_FAILURE = "Failure";

        /// <summary>
        /// Bezeichnung des Warning-Inhaltes im Xml Log-File
        /// </summary>
        public const string cATT_LOGTYPE_VALUE_WARNING = "Warning";

        /// <summary>
        /// Bezeichnung des Info-Inhaltes im Xml Log-File
        /// </summary>
        public const string cATT_LOGTYPE_VALUE_INFO = "Info";

        /// <summary>
        /// Bezeichnung des Date-Attributes im Xml Log-File
        /// </summary>
        public const string cATT_LOGENTRY_DATE = "Date";

        /// <summary>
        /// Bezeichnung des Time-Attributes im Xml Log-File
        /// </summary>
        public const string cATT_LOGENTRY_TIME = "Time";

        #endregion Konstante Deklarationen

        #region Auxiliary methods

        /// <summary>
        /// Returns the message unchanged when there are no parameters, so braces in it are not read
        /// as placeholders. With parameters, a placeholder beyond their count throws
        /// FormatException, e.g. "{1}" with one parameter. That exception becomes a readable entry
        /// instead of failing the log call.
        /// </summary>
        private string GetFormatedMessage()
        {
            if (_a_sParams == null)
                return _sMessage;

			try
			{
				return String.Format(_sMessage, _a_sParams);
			}
			catch (FormatException)
			{
				// The fallback text lists every parameter, null ones as "null". Each is followed
				// by ", ", the last one included.
				string sMessage = "Die Log-Meldung kann nicht mit den übergebenen Parametern zusammengefügt werden!:     Message: " + _sMessage + "      Params: ";
				foreach (string sP in _a_sParams)
					if (sP == null)
						sMessage = sMessage + "null, ";
					else
						sMessage = sMessage + sP + ", ";
				return sMessage;
			}
        }

        #endregion Auxiliary methods

        #region Methode Deklarationen

		/// <summary>
        /// virutelle Methode als Basis-Implementation zur Umsetzung des Log-Eintrages in eine String-Anweisung
        /// </summary>
        /// <param name="AMessageBuilder">String-Builder Instanz, dem der String-Log-Eintag übergeben wird. Der aufrufende Programmteil ist für die Initiallisierung des AMessageBuilders zuständig.</param>
        protected virtual void GetStringSerialization(StringBuilder AMessageBuilder)
        {
            if (AMessageBuilder == null)
                return;
            string sValue = "[ ";
            // A value outside these four cases, e.g. a cast integer, leaves only "[ " before the
            // date. All aliases in TLogTypes share these four values and are covered.
            switch (_ltLogType)
            {
                case TLogTypes.ltError : sValue = sValue + cATT_LOGTYPE_VALUE_ERROR; break;
                case TLogTypes.ltFailure : sValue = sValue + cATT_LOGTYPE_VALUE_FAILURE; break;
                case TLogTypes.ltInfo : sValue = sValue + cATT_LOGTYPE_VALUE_INFO; break;
                case TLogTypes.ltWarning : sValue = sValue + cATT_LOGTYPE_VALUE_WARNING; break;
            }
            // Long date and time strings follow the current culture, so the text differs between
            // machines.
            sValue = sValue + " - " + _dtCreateLog.ToLongDateString() + " _ " + _dtCreateLog.ToLongTimeString() + " ] \r\n";
            sValue = sValue + " - " + GetFormatedMessage() + "\r\n";
            AMessageBuilder.Append(sValue); 
            // Overrides must call this base method. The flag tells CreateStringLog that they did.
            _bIsSerialized = true;
        }

        /// <summary>
        /// virtuelle Methode als Basis-Implementation zur Umsetzung eines Log-Eintrag in einen XML-Log-Eintrag
        /// </summary>
        /// <param name="AXMLDocWrite">XML-Dokument Schreib-Interface Instanz, die im Log verwendet wird</param>
        /// <param name="AXMLRootNode">XML-Datei-Knoten auf dem der Eintrag eingetragen wird</param>
        protected virtual void GetXmlSerialization(IXMLDocWrite AXMLDocWrite, IXMLNode AXMLRootNode)
        {
            IXMLNode oNode;
            IXMLNode oChild;

            if ((AXMLDocWrite == null) || (AXMLRootNode == null))
                return;
            oNode = AXMLDocWrite.CreateNode(AXMLRootNode, cELE_CLASS_TLOGENTRY);
            // A value outside these four cases creates no LogType attribute.
            switch (_ltLogType)
            {
                case TLogTypes.ltError : AXMLDocWrite.CreateAttribute(oNode, cATT_LOGTYPE, cATT_LOGTYPE_VALUE_ERROR); break;
                case TLogTypes.ltFailure : AXMLDocWrite.CreateAttribute(oNode, cATT_LOGTYPE, cATT_LOGTYPE_VALUE_FAILURE); break;
                case TLogTypes.ltInfo : AXMLDocWrite.CreateAttribute(oNode, cATT_LOGTYPE, cATT_LOGTYPE_VALUE_INFO); break;
                case TLogTypes.ltWarning : AXMLDocWrite.CreateAttribute(oNode, cATT_LOGTYPE, cATT_LOGTYPE_VALUE_WARNING); break;
            }
            AXMLDocWrite.CreateAttribute(oNode, cATT_LOGENTRY_DATE, _dtCreateLog.ToLongDateString());
            AXMLDocWrite.CreateAttribute(oNode, cATT_LOGENTRY_TIME, _dtCreateLog.ToLongTimeString());
            oChild = AXMLDocWrite.CreateNode(oNode, cELE_LOGENTRY_MESSAGE);
            AXMLDocWrite.ChangeNodeText(oChild, GetFormatedMessage());
            // Same rule as the string form: the flag shows CreateXMLLog that the base method ran.
            _bIsSerialized = true;
        }

        #endregion Methode Deklarationen

        #region Property Deklarationen

        /// <summary>
        /// Log Message String
        /// </summary>
        public string Message
		{
			get { return _sMessage; }
		}

        /// <summary>
        /// String-Parameter der log Message, die im Aufruf der Formatierung übergeben werden sollen
        /// </summary>
        public string[] Params
        {
            get { return _a_sParams; }
        }

        /// <summary>
        /// Zeitstempel für die Erstellung des Log-Eintrages
        /// </summary>
        public DateTime CreateLog
		{
			get { return _dtCreateLog; }
		}

        /// <summary>
        /// Typ dieses Log-Eintrages.
        /// </summary>
        public TLogTypes LogType
		{
			get { return _ltLogType; }
		}

        #endregion Property Deklarationen

        #region Interne Member-variable Deklaration

        private TLogTypes _ltLogType;
		private string _sMessage;
        private string[] _a_sParams;
        private DateTime _dtCreateLog;
        private bool _bIsSerialized = false;

		#endregion Interne Member-variable Deklaration

        #region Public-Api

        /// <summary>
        /// Erstellt einen Log-Eintrag in ein Log-XML Structur
        /// </summary>
        /// <param name="AXMLDocWrite">XML-Dokument Schreib-Interface Instanz, die im Log verwendet wird</param>
        /// <param name="AXMLRootNode">XML-Datei-Knoten auf dem der Eintrag eingetragen wird</param>
        public void CreateXMLLog(IXMLDocWrite AXMLDocWrite, IXMLNode AXMLRootNode)
        {
            IXMLNode oNode;
            IXMLNode oChild;

            if ((AXMLDocWrite == null) || (AXMLRootNode == null))
                return;
            // Reset before the virtual call, so a flag left over from an earlier serialization
            // cannot hide an override that skips the base method.
            _bIsSerialized = false;
            GetXmlSerialization(AXMLDocWrite, AXMLRootNode);
            // Without the base call, a Failure entry naming the concrete class is written in place
            // of the normal one, so the omission shows up in the log.
            if (!_bIsSerialized)
            {
                oNode = AXMLDocWrite.CreateNode(AXMLRootNode, cELE_CLASS_TLOGENTRY);
                AXMLDocWrite.CreateAttribute(oNode, cATT_LOGTYPE, cATT_LOGTYPE_VALUE_FAILURE);
                AXMLDocWrite.CreateAttribute(oNode, cATT_LOGENTRY_DATE, _dtCreateLog.ToLongDateString());
                AXMLDocWrite.CreateAttribute(oNode, cATT_LOGENTRY_TIME, _dtCreateLog.ToLongTimeString());
                oChild = AXMLDocWrite.CreateNode(oNode, cELE_LOGENTRY_MESSAGE);
                AXMLDocWrite.ChangeNodeText(oChild, "XML-Serialisierungs-Fehler die Basis-Methode GetXmlSerialization der Klasse TLogEntry wurde nicht durchlaufen; Der ursprüngliche Aufruf kam von der Klasse [" + GetType().Name.ToString() + "]");
            }
            return;
        }

        /// <summary>
        /// Erstellt einen Log-Eintrag in einen String
        /// </summary>
        public string CreateStringLog()
        {
            StringBuilder oBuilder = new StringBuilder();

            // Same reset as in CreateXMLLog. The builder passed here is never null, so the base
            // method's null check does not apply.
            _bIsSerialized = false;
            GetStringSerialization(oBuilder);
            if (!_bIsSerialized)
            {
                string sValue = "[ Failure";
                sValue = sValue + " - " + _dtCreateLog.ToLongDateString() + " _ " + _dtCreateLog.ToLongTimeString() + " ] \r\n";
                sValue = sValue + " - String-Serialisierungs-Fehler die Basis-Methode GetStringSerialization der Klasse TLogEntry wurde nicht durchlaufen; Der ursprüngliche Aufruf kam von der Klasse [" + GetType().Name.ToString() + "]\r\n";
                oBuilder.Append(sValue);
            }
            return oBuilder.ToString();
        }

        #endregion Public-Api

        #region Konstruktoren und Destruktoren

        /// <summary>
        /// Initiallisiert die Klasse ohne zusätzliche String-Parameter
        /// </summary>
        /// <param name="AMessage">Message-String des Logs</param>
        /// <param name="ALogType">Typ/Category des Logs</param>
        public TLogEntry(string AMessage, TLogTypes ALogType)
        {
            // A null message is stored as empty, so formatting and concatenation never see null.
            if (AMessage == null)
                _sMessage = String.Empty;
            else
                _sMessage = AMessage;
            _ltLogType = ALogType;
            // Local time at construction, not at serialization, so a delayed write still shows
            // when the entry was made.
            _dtCreateLog = DateTime.Now;
        }

        /// <summary>
        /// Initiallisiert die Klasse mit zusätzlichen String-Parametern. Die Parameter werden zum Aufruf der Methode String.Format benutzt.
        /// </summary>
        /// <param name="AMessage">Message-String des Logs</param>
        /// <param name="ALogType">Typ/Category des Logs</param>
        public TLogEntry(string AMessage, TLogTypes ALogType, params string[] AParams)
            : this(AMessage, ALogType)
        {
            // The array is kept by reference, so later changes by the caller show up in the
            // formatted text. An explicit null leaves the message unformatted.
            _a_sParams = AParams;
        }

        #endregion Konstruktoren und Destruktoren
    }
}
