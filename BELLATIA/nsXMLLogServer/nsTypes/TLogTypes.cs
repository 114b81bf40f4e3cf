namespace nsXMLLogServer.nsTypes
{
	/// <summary>
	/// Art des Logs
	/// </summary>
	public enum TLogTypes
    {
        /// <summary>
        /// Error Log
        /// </summary>
        ltError,
        /// <summary>
        /// Failure Log
        /// </summary>
        ltFailure,
        /// <summary>
        /// Warning Log
        /// </summary>
        ltWarning,
        /// <summary>
        /// Info Log
        /// </summary>
        ltInfo,
        /// <summary>
        /// Schreibweisen der Aufrufer, Aliase auf die vier Log-Arten
        /// </summary>
        ERROR = ltError, FATAL_ERROR = ltError, log_error = ltError, Error = ltError, lt_Error = ltError, lgError = ltError, eError = ltError,
        /// <summary>
        /// Aliases share the underlying value of their base member, so they compare equal to it and
        /// the switches in TLogEntry cover them. ToString of such a value may return any of its
        /// names.
        /// </summary>
        Failure = ltFailure, lt_Failure = ltFailure,
        WARNING = ltWarning, Warning = ltWarning, lt_Warning = ltWarning, eWarn = ltWarning,
        /// <summary>
        /// VERBOSE and Debug share the value of ltInfo, so they are written as Info entries.
        /// </summary>
        INFO = ltInfo, Info = ltInfo, lt_Info = ltInfo, VERBOSE = ltInfo, Debug = ltInfo
    };

    /// <summary>
    /// Beschreibt, aus wie vielen Stack-Ebenen die Absender-Information (über Reflection) ermittelt wird.
    /// </summary>
    public enum TLogLevel
    {
        /// <summary>
        /// Methode aus der Absenderroutine entnehemn
        /// </summary>
        llZeroBack,

        /// <summary>
        /// Methode aus der Absenderroutine entnehemn, wenn die Method über einen Delegaten aufgerufen wurde
        /// </summary>
        llOneBack,

        /// <summary>
        /// Methode aus der Absenderroutine entnehemn, wenn die Method über mehrere Delegaten aufgerufen wurde
        /// </summary>
        llTwoBack,

        /// <summary>
        /// Methode aus der Absenderroutine entnehemn, wenn die Method über mehrere Delegaten aufgerufen wurde
        /// </summary>
        llThreeBack
    }
}
