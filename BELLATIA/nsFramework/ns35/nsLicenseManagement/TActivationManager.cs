/*
 * Activates licenses for one product. Settings captured in the constructor produce an activation
 * request, which is either written to a file or posted over HTTP. The response, read from a file
 * or the HTTP reply, is turned into licenses. Each license is validated against the license
 * container's product and then replaces semantically equal licenses in LicenseStore. Offline use
 * calls GenerateRequest and later ProcessResponse with the server's answer; OnlineActivation does
 * both in one call through memory streams. Failures surface as TLicenseException with the
 * activation-manager location and a message code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
    /// <summary>
    /// Manager für den Gesamten Prozess des Freigebens
    /// </summary>
    public sealed class TActivationManager : TLicenseManager
    {
        #region private members

        /// <summary>
        /// Built once per instance with a new Guid and the creation time, so every request this
        /// manager generates carries the same id and timestamp.
        /// </summary>
        TRequestSettings _rsRequest;
        /// <summary>
        /// Handed to TActivationResponse when a response is parsed; the constructor rejects null or
        /// empty values.
        /// </summary>
        String _sCorporation = String.Empty;
        #endregion

        #region private methods

        /// <summary>
        /// Writes the request into the caller's stream and leaves it open; the caller disposes it.
        /// </summary>
        private void GenerateRequest(Stream ARRequest)
        {
            //Request erstellen
            TActivationRequest request =
                new TActivationRequest(_rsRequest);

            //Request Datei erstellen
            request.CreateActivationRequest(ARRequest);
        }

        /// <summary>
        /// Parses the response using the corporation and the request's namespace, license path and
        /// connection. If any license fails validation an exception is thrown, and licenses earlier
        /// in the response have already been stored by then.
        /// </summary>
        private void ProcessResponse(Stream AIResponse)
        {
            //Response bearbeiten
            TActivationResponse response = new TActivationResponse(_sCorporation,
                _rsRequest.Namespace, _rsRequest.LicensePath, _rsRequest.LicenseConnection);
            TLicense[] lLicenses = response.ProcessResponse(AIResponse);

            //LizenzContainer holen
            TLicenseContainer licContainer = this.AssertNotDestroyed();

            String sErrorMessage;//Container für FehlerMeldungen

            foreach (TLicense lic in lLicenses)
            {
                //Lizenzen validieren
                sErrorMessage = String.Empty;
                // sErrorMessage is reset for each license, so the thrown exception carries only
                // this license's validation message.
                if (!lic.Validate(licContainer.Product, ref sErrorMessage))
                {
                    throw new TLicenseException(TLicenseException.TExceptionLevel.Internal,
                        TLicenseException.TExceptionLocation.ActivationManager, (UInt32)TLicenseException.TActivationManagerExceptionMessage.InvalidLicenseResponse, sErrorMessage);
                }


                //LizenzContainer holen
                licContainer = this.AssertNotDestroyed();

                //alte Lizenzen mit gleichem Type herausholen
                List<TLicense> list = licContainer.GetLicenses();
                // Stored licenses that are semantically equal to the new one are removed before it
                // is added, so the new license takes their place.
                foreach (TLicense lSavedLic in list)
                {
                    if (lSavedLic.IsSemanticalEqualTo(lic))
                    {
                        // alte Lizenz löschen
                        LicenseStore.RemoveLicense(lSavedLic);
                    }
                }

                //Lizenzen speichern
                LicenseStore.AddLicense(lic);
            }
        }

        /// <summary>
        /// POSTs the request as text/xml and copies the reply into AActResponse. A WebException,
        /// such as a timeout or refused connection, becomes an exception asking the user to check
        /// the internet connection; any other failure is wrapped as a processing error. Abort in
        /// finally releases the request once the reply has been copied or the call has failed.
        /// </summary>
        private void CallActivationUrl(String AActivationUrl, MemoryStream AActRequest, MemoryStream AActResponse,
            Boolean AIUseProxy, NetworkCredential AICredential)
        {
            try
            {
                WebRequest oWebRequest = CreateWebRequest("POST", AActivationUrl, "text/xml", AActRequest, AIUseProxy, AICredential);
                if (oWebRequest == null)
                    throw new Exception("Fehler beim Erstellen eines neuen Http-Activation-Requests");
                try
                {
                    WebResponse lWebResponse = oWebRequest.GetResponse();
                    CreateResponseStream(lWebResponse.GetResponseStream(), lWebResponse.ContentLength, AActResponse);
                }
                finally
                {
                    oWebRequest.Abort();
                }
            }
            catch (WebException e)
            {
                throw new Exception("Die Verbindung zum Freigabe-Server konnte nicht aufgebaut werden.\r\nBitte überprüfen Sie ihre Internetverbindung.", e);
            }
            catch (Exception e)
            {
                throw new Exception("Fehler beim Verarbeiten eines Http-Activation Aufrufes.", e);
            }
        }

        /// <summary>
        /// The cast to HttpWebRequest means a URL whose scheme yields another request type fails
        /// here. Requests have a 10 s timeout, no keep-alive and at most one automatic redirect.
        /// With AIUseProxy and no credentials, the current user's default credentials go to both
        /// server and proxy, and given credentials likewise go to both. For POST the body is
        /// written and its stream closed before this returns.
        /// </summary>
        private WebRequest CreateWebRequest(String AIMethod, String AIUrl, String AIContentType, MemoryStream AIPostData,
            Boolean AIUseProxy, NetworkCredential AICredentials)
        {

            // HttpWebrequest setzen
            HttpWebRequest oWebRequest = (HttpWebRequest)WebRequest.Create(AIUrl);
            oWebRequest.Method = AIMethod;
            oWebRequest.Timeout = 10000;    //10 Sekunden
            oWebRequest.KeepAlive = false;
            oWebRequest.AllowAutoRedirect = true;
            oWebRequest.MaximumAutomaticRedirections = 1;
            if (AIUseProxy)
            {
                if (AICredentials == null)
                {
                    oWebRequest.UseDefaultCredentials = true;
                    oWebRequest.Proxy.Credentials = oWebRequest.Credentials;
                }
                else
                {
                    oWebRequest.Proxy.Credentials = AICredentials;
                    oWebRequest.Credentials = AICredentials;
                }
            }

            if (oWebRequest.Method == "POST")
            {
                oWebRequest.ContentType = AIContentType;
                // ContentLength must match the bytes copied below, which is the whole memory
                // stream.
                oWebRequest.ContentLength = AIPostData.Length;
                CreateRequestStream(oWebRequest.GetRequestStream(), AIPostData);
            }
            return oWebRequest;
        }

        /// <summary>
        /// Rewinds the post data so it is sent from its first byte, whatever position writing left
        /// it at, and copies it in 1024-byte chunks; a 2500-byte request goes out as 1024, 1024 and
        /// 452 bytes. Closing the request stream in finally completes the body before GetResponse.
        /// </summary>
        private void CreateRequestStream(Stream AIRequestStream, MemoryStream AIPostData)
        {
            try
            {
                AIPostData.Seek(0, SeekOrigin.Begin);

                int BUFFER = 1024;
                byte[] buffer = new byte[BUFFER];
                int bytesRead = 0;
                while (AIPostData.Position < AIPostData.Length)
                {
                    bytesRead = AIPostData.Read(buffer, 0, BUFFER);
                    AIRequestStream.Write(buffer, 0, bytesRead);
                }
            }
            finally
            {
                AIRequestStream.Close();
            }
        }

        /// <summary>
        /// With a positive ContentLength, reads until AIResponse holds that many bytes; the count
        /// is the stream's whole length, which starts at zero for the fresh stream OnlineActivation
        /// passes. Otherwise, e.g. -1 when the server sends no length, reads until Read returns 0.
        /// The stream is rewound so ProcessResponse reads from its start.
        /// </summary>
        private void CreateResponseStream(Stream AIRespStream, Int64 AIContentLength, MemoryStream AIResponse)
        {
            int BUFFER = 1024;
            byte[] buffer = new byte[BUFFER];
            int bytesRead = 0;
            if (AIContentLength > 0)
            {
                while (AIResponse.Length < AIContentLength)
                {
                    bytesRead = AIRespStream.Read(buffer, 0, BUFFER);
                    AIResponse.Write(buffer, 0, bytesRead);
                }
            }
            else
            {
                while (true)
                {
                    bytesRead = AIRespStream.Read(buffer, 0, BUFFER);
                    if (bytesRead == 0)
                        break;
                    AIResponse.Write(buffer, 0, bytesRead);
                }
            }
            AIResponse.Seek(0, SeekOrigin.Begin);
        }

        /// <summary>
        /// After the URL check, generates the request into memory, sends it and processes the
        /// reply; both streams are disposed at the end. Every exception from these steps, including
        /// a TLicenseException from validation, is wrapped into one ActivationError
        /// TLicenseException.
        /// </summary>
        private void OnlineActivation(String AIActivationUrl, Boolean AIUseProxy, NetworkCredential AICredentialForProxy)
        {
            if (String.IsNullOrEmpty(AIActivationUrl))
            {
                throw new TLicenseException(
                    TLicenseException.TExceptionLevel.Call,
                    TLicenseException.TExceptionLocation.ActivationManager,
                    (UInt32)TLicenseException.TActivationManagerExceptionMessage.ActivationUrlNullOrEmpty);
            }

            try
            {
                using (MemoryStream actRequest = new MemoryStream())
                {
                    //Request Erstellen
                    this.GenerateRequest(actRequest);

                    using (MemoryStream actResponse = new MemoryStream())
                    {
                        //an Server senden, Response holen
                        this.CallActivationUrl(AIActivationUrl, actRequest, actResponse, AIUseProxy, AICredentialForProxy);

                        //Response verarbeiten
                        this.ProcessResponse(actResponse);
                    }
                }
            }
            catch (Exception e)
            {
                throw new TLicenseException(
                    TLicenseException.TExceptionLevel.Call,
                    TLicenseException.TExceptionLocation.ActivationManager,
                    (UInt32)TLicenseException.TActivationManagerExceptionMessage.ActivationError,
                    e);
            }
        }
        #endregion

        /// <summary>
        /// The base constructor runs first. Product id, version, application name, namespace and
        /// corporation must then be non-empty, while delivery id and schema location may be empty,
        /// and a null schema location becomes an empty string. Failure to build the request
        /// settings is reported as RequestSettingsError.
        /// </summary>
        public TActivationManager(TLicenseContainerStoreType AIStoreType, String AILicenseConnection,
            String AIProductID, String AIProductVersion, String AIApplicationName, String AIDeliveryID,
            String AINamespace, String AISchemaLocation, String AICorporation)
            : base(AIStoreType, AILicenseConnection)
        {

            if (String.IsNullOrEmpty(AIProductID))
                throw new TLicenseException(
                    TLicenseException.TExceptionLevel.Call,
                    TLicenseException.TExceptionLocation.ActivationManager,
                    (UInt32)TLicenseException.TActivationManagerExceptionMessage.ProductIDNullOrEmtpy);

            if (String.IsNullOrEmpty(AIProductVersion))
                throw new TLicenseException(
                    TLicenseException.TExceptionLevel.Call,
                    TLicenseException.TExceptionLocation.ActivationManager,
                    (UInt32)TLicenseException.TActivationManagerExceptionMessage.ProductVersionNullOrEmpty);

            if (String.IsNullOrEmpty(AIApplicationName))
                throw new TLicenseException(
                    TLicenseException.TExceptionLevel.Call,
                    TLicenseException.TExceptionLocation.ActivationManager,
                    (UInt32)TLicenseException.TActivationManagerExceptionMessage.ApplicationNameNullOrEmpty);

            if (String.IsNullOrEmpty(AINamespace))
                throw new TLicenseException(
                    TLicenseException.TExceptionLevel.Call,
                    TLicenseException.TExceptionLocation.ActivationManager,
                    (UInt32)TLicenseException.TActivationManagerExceptionMessage.LicenseNamespaceNullOrEmpty);

            if (String.IsNullOrEmpty(AICorporation))
                throw new TLicenseException(
                    TLicenseException.TExceptionLevel.Call,
                    TLicenseException.TExceptionLocation.ActivationManager,
                    (UInt32)TLicenseException.TActivationManagerExceptionMessage.CorporationNullOrEmpty);

            try
            {
                //Request-Einstellungen setzen
                this._rsRequest = new TRequestSettings(
                    Guid.NewGuid(),
                    DateTime.Now,
                    AILicenseConnection,
                    AIProductID,
                    AIProductVersion,
                    AIApplicationName,
                    AIDeliveryID,
                    AINamespace,
                    nsBELLATIA.nsFramework.ns20.nsString.TStringHelper.NullAsEmpty(AISchemaLocation)
                    );

                this._sCorporation = nsBELLATIA.nsFramework.ns20.nsString.TStringHelper.NullAsEmpty(AICorporation);
            }
            catch (Exception e)
            {
                throw new TLicenseException(
                    TLicenseException.TExceptionLevel.Internal,
                    TLicenseException.TExceptionLocation.ActivationManager,
                    (UInt32)TLicenseException.TActivationManagerExceptionMessage.RequestSettingsError,
                    e);
            }
        }

        #region public methods

        /// <summary>
        /// erstellt eine Request-Datei
        /// </summary>
        /// <param name="AIFileName">vollständiger Pfad der zu erstellenden Datei</param>
        public void GenerateRequest(String AIFileName)
        {
            // File.Create overwrites an existing file; any failure while writing it is wrapped as
            // GenerateRequestError.
            if (String.IsNullOrEmpty(AIFileName))
            {
                throw new TLicenseException(
                    TLicenseException.TExceptionLevel.Call,
                    TLicenseException.TExceptionLocation.ActivationManager,
                    (UInt32)TLicenseException.TActivationManagerExceptionMessage.InvalidRequestPath);
            }

            try
            {
                //Datei zum schreiben anlegen
                using (FileStream fsRequest = File.Create(AIFileName))
                {
                    this.GenerateRequest(fsRequest);
                }


            }
            catch (Exception e)
            {
                throw new TLicenseException(
                    TLicenseException.TExceptionLevel.Internal,
                    TLicenseException.TExceptionLocation.ActivationManager,
                    (UInt32)TLicenseException.TActivationManagerExceptionMessage.GenerateRequestError,
                    e);
            }
        }


        /// <summary>
        /// lädt eine bestehende Response-Datei
        /// </summary>
        /// <param name="AIFileName">vollständiger Pfad der zu ladnden Datei</param>
        public void ProcessResponse(String AIFileName)
        {
            // TResponseErrorException is rethrown as is, so callers can catch it directly.
            // Everything else, validation errors included, is wrapped as ProcessResponseError.
            if (String.IsNullOrEmpty(AIFileName))
            {
                throw new TLicenseException(
                    TLicenseException.TExceptionLevel.Call,
                    TLicenseException.TExceptionLocation.ActivationManager,
                    (UInt32)TLicenseException.TActivationManagerExceptionMessage.InvalidResponsePath);
            }

            try
            {
                //Datei lesen
                using (FileStream fsResponse = File.OpenRead(AIFileName))
                {
                    this.ProcessResponse(fsResponse);
                }
            }
            catch (TResponseErrorException reEx)
            {
                throw reEx;
            }
            catch (Exception e)
            {
                throw new TLicenseException(
                    TLicenseException.TExceptionLevel.Internal,
                    TLicenseException.TExceptionLocation.ActivationManager,
                    (UInt32)TLicenseException.TActivationManagerExceptionMessage.ProcessResponseError,
                    e);
            }
        }

        /// <summary>
        /// erstellt einen Lizenzrequest, sendet den Request, erhält die Antwort, verarbeitet die Antwort
        /// </summary>
        public void OnlineActivation(String AIActivationUrl)
        {
            // Takes the proxy path with no credentials, so the current user's default credentials
            // are sent.
            this.OnlineActivation(AIActivationUrl, true, null);
        }

        /// <summary>
        /// erstellt einen Lizenzrequest, sendet den Request, erhält die Antwort, verarbeitet die Antwort
        /// bei Proxynutzung kann Credential mitgegeben werden
        /// </summary>
        public void OnlineActivationOverProxy(String AIActivationUrl, NetworkCredential AICredential)
        {
            // Like OnlineActivation, but the given credentials go to server and proxy; passing
            // null behaves exactly like OnlineActivation.
            this.OnlineActivation(AIActivationUrl, true, AICredential);
        }

        #endregion
    }
}
