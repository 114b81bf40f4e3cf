namespace nsXMLLogServer.nsTypes
{
    /// <summary>
	/// Schnittstelle für den LogServer.
	/// </summary>
    public interface ILogServerDispatcher : ILogServer, ILog
    {
        #region Methode Deklarationen

        /// <summary>
        /// Parrametische Registrierung über die Aufrufdelegierung.
        /// </summary>
        /// <param name="ALogServer">LogServer Instanz</param>
        void RegisterLogServer(ILogServer ALogServer);

        /// <summary>
        /// Abmeldungsmethode von den aufgerufenden LogServer
        /// </summary>
        void UnregisterLogServer();

        #endregion Methode Deklarationen
    }
}
