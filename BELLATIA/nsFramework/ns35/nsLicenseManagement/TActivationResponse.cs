/*
 * Turns an encrypted activation response into licenses by checking it against the request that was
 * saved locally when activation began. ProcessResponse calls ReadActivationSettings, which
 * verifies and decrypts the stream, rejects error replies and pairs each response element's
 * request and response data. It then loads the saved request file named after the first request
 * GUID, checks every received request against it, builds licenses through TLicenseFactory and
 * deletes the file only after all of them succeed. All XPath queries use the prefix "fr", bound to
 * the namespace given to the constructor, and that namespace also decides which response fields
 * are read.
 */
namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement {
    internal sealed class TActivationResponse {
        #region const
        /// <summary>
        /// ParseResponse compares _sNamespace with this value to decide whether KatalogName and
        /// LizenzArt are read.
        /// </summary>
        private const string cNAMESPACE_DBD = "http://www.dbd.de/freigabe/2006";
        /// <summary>
        /// CheckResponseError compares this with the root element's qualified Name, so a prefixed
        /// root element would not match.
        /// </summary>
        private const string cELEMENT_ACTIVATIONRESPONSEERROR = @"ActivationErrorResponse";
        #endregion

        #region private variables
        /// <summary>
        /// All four fields are set only by the constructor, which rejects null or empty arguments,
        /// so none of them is empty afterwards.
        /// </summary>
        private string _sCorporation = System.String.Empty;
        /// <summary>
        /// Bound to the prefix "fr" for every XPath query and copied into each TRequestSettings.
        /// </summary>
        private string _sNamespace = System.String.Empty;
        /// <summary>
        /// Directory in which ProcessResponse looks for the saved request file "&lt;guid&gt;.nar".
        /// </summary>
        private string _sLicensePath = System.String.Empty;
        /// <summary>
        /// Not read from XML: ParseRequest passes it into every TRequestSettings it builds.
        /// </summary>
        private string _sLicenseConnection = System.String.Empty;
        #endregion

        #region private methods
        /// <summary>
        /// Lädt einen lokale Aktivierung.
        /// </summary>
        /// <param name="AIFileName">LogFile.</param>
        /// <returns>Anfrage, falls gültig gültige Anfragedaten; andernfalls Exception.</returns>
        private TRequestSettings LoadRequestLocal(string AIFileName) {
            // A missing file raises TResponseErrorException, which ProcessResponse rethrows as it
            // is instead of wrapping it.
            if (!System.IO.File.Exists(AIFileName)) throw new TResponseErrorException(16u, 26u, 7u);
            System.IO.FileStream _pRequest = System.IO.File.OpenRead(AIFileName);
            try {
                byte[] _mvBytes = this.DecryptRequestStream(_pRequest);
                System.Xml.XmlDocument _pDocument = nsFramework.ns20.nsXml.TXmlHelper.FromByteArray(_mvBytes);
                System.Xml.XmlNamespaceManager _pNamespaceManager = new System.Xml.XmlNamespaceManager(_pDocument.NameTable);
                // The prefix must be registered here because every path in ParseRequest uses
                // "fr:".
                _pNamespaceManager.AddNamespace("fr", this._sNamespace);
                // The whole document is passed, so "./fr:ActivationRequest" selects the root
                // element; in a response the same method gets an ActivationResponse element whose
                // child is ActivationRequest.
                return this.ParseRequest(_pDocument, _pNamespaceManager);
            } finally {
                // Runs even when decryption or parsing throws, so the file handle is released
                // before the exception reaches ProcessResponse.
                _pRequest.Close();
            }
        }
        
        /// <summary>
        /// Löscht eine lokale Aktivierung.
        /// </summary>
        /// <param name="AIFileName">LogFile.</param>
        private void DeleteRequestLocal(string AIFileName) {
            // A file that is already gone is not an error, so a repeated delete does nothing.
            if (!System.IO.File.Exists(AIFileName)) return;
            System.IO.File.Delete(AIFileName);
        }

        /// <summary>
        /// Liest die Antwortaktivierungen anhand einer RResponse.
        /// </summary>
        /// <param name="AIResponseStream">Antwort.</param>
        /// <param name="AORequestID">Request - Guid</param>
        /// <returns>Erzeugte Liste.</returns>
        private TActivationSettings[] ReadActivationSettings(System.IO.Stream AIResponseStream, out System.Guid AORequestID) {
            // Signature verification and decryption come before any parsing; a bad frame or
            // signature throws TLicenseException here.
            byte[] _mvBytes = this.DecryptResponseStream(AIResponseStream);
            System.Xml.XmlDocument _pDocument = nsFramework.ns20.nsXml.TXmlHelper.FromByteArray(_mvBytes);
            System.Xml.XmlNamespaceManager _pNamespaceManager = new System.Xml.XmlNamespaceManager(_pDocument.NameTable);
            _pNamespaceManager.AddNamespace("fr", this._sNamespace);
            // Runs before the node search, so an error reply throws with its code and description
            // instead of yielding an empty list.
            this.CheckResponseError(_pDocument.DocumentElement, _pNamespaceManager);
            System.Collections.Generic.List<TActivationSettings> _mvResult = new System.Collections.Generic.List<TActivationSettings>();
            // "//" matches ActivationResponse elements at any depth, including the root element
            // itself.
            System.Xml.XmlNodeList _mvNodes = _pDocument.SelectNodes(@"//fr:ActivationResponse", _pNamespaceManager);
            // Stays empty when no element matches; ProcessResponse rejects an empty result before
            // it uses this value.
            AORequestID = System.Guid.Empty;
            foreach (System.Xml.XmlElement _pElement in _mvNodes) {
                nsLicenseManagement.TRequestSettings _mvRequest = this.ParseRequest(_pElement, _pNamespaceManager);
                nsLicenseManagement.TResponseSettings _mvResponse = this.ParseResponse(_pElement, _pNamespaceManager);
                // Only the first element's request ID is kept; for elements with IDs A, B, A the
                // result is A, and the others are checked against A's saved request later.
                if (AORequestID == System.Guid.Empty) AORequestID = _mvRequest.ID;
                _mvResult.Add(new TActivationSettings(_mvRequest, _mvResponse));
            }
            return _mvResult.ToArray();
        }
        
        /// <summary>
        /// Liest die Antwort anhand des Nodes.
        /// </summary>
        /// <param name="AIElement">XMLNode.</param>
        /// <param name="AINamespaceManager">NamespaceManager.</param>
        /// <returns>Erzeugter Response.</returns>
        private TResponseSettings ParseResponse(System.Xml.XmlElement AIElement, System.Xml.XmlNamespaceManager AINamespaceManager) {
            int _miLicenseCount = nsFramework.ns20.nsXml.TXmlHelper.SelectAsInt32<System.Xml.XmlElement>(AIElement, @"./fr:NutzerAnzahl", AINamespaceManager);
            string _msLicenseDescription = nsFramework.ns20.nsXml.TXmlHelper.SelectAsString<System.Xml.XmlElement>(AIElement, @"./fr:LizenzName", AINamespaceManager);
            string _msLicenseType = nsFramework.ns20.nsXml.TXmlHelper.SelectAsString<System.Xml.XmlElement>(AIElement, @"./fr:LizenzType", AINamespaceManager);
            // Left empty in the response settings; the catalog identifier read from XMLAnwendung
            // ends up only in the request settings.
            string _msCatalogIdentifier = System.String.Empty;
            string _msPackageIdentifier = nsFramework.ns20.nsXml.TXmlHelper.SelectAsString<System.Xml.XmlElement>(AIElement, @"./fr:PaketId", AINamespaceManager);
            string _msCatalogName = System.String.Empty;
            string _msLicenseSpez = System.String.Empty;
            // For any other namespace, catalog name and license kind stay empty strings.
            if (this._sNamespace == cNAMESPACE_DBD) {
                _msCatalogName = nsFramework.ns20.nsXml.TXmlHelper.SelectAsString<System.Xml.XmlElement>(AIElement, @"./fr:KatalogName", AINamespaceManager);
                _msLicenseSpez = nsFramework.ns20.nsXml.TXmlHelper.SelectAsString<System.Xml.XmlElement>(AIElement, @"./fr:LizenzArt", AINamespaceManager);
            }
            System.TimeSpan _mvSpan = nsFramework.ns20.nsXml.TXmlHelper.SelectAsTimeSpan<System.Xml.XmlElement>(AIElement, @"./fr:AblaufZeitraum", AINamespaceManager, System.TimeSpan.MaxValue);
            // The constructor's argument order differs from the order of the locals above: count,
            // description, catalog identifier, type, kind, package, catalog name, period.
            return new TResponseSettings(_miLicenseCount, _msLicenseDescription, _msCatalogIdentifier, _msLicenseType, _msLicenseSpez, _msPackageIdentifier, _msCatalogName, _mvSpan);
        }
        
        /// <summary>
        /// Liest die Anfrage anhand des Nodes.
        /// </summary>
        /// <param name="AINode">XMLNode.</param>
        /// <param name="AINamespaceManager">NamespaceManager.</param>
        /// <returns>Erzeugter Request.</returns>
        private TRequestSettings ParseRequest(System.Xml.XmlNode AINode, System.Xml.XmlNamespaceManager AINamespaceManager) {
            // Every path is relative to the node passed in, which lets the same method read the
            // saved request document and each response element.
            System.Guid _mvID = nsFramework.ns20.nsXml.TXmlHelper.SelectAsGuid<System.Xml.XmlElement>(AINode, @"./fr:ActivationRequest/fr:RequestGuid", AINamespaceManager);
            // The text must follow the pattern two-digit day, month, four-digit year, a comma and
            // space, then 24-hour time with seconds.
            System.DateTime _mvActivationDate = nsFramework.ns20.nsXml.TXmlHelper.SelectAsDateTime<System.Xml.XmlElement>(AINode, @"./fr:ActivationRequest/fr:DatumUhrzeit", AINamespaceManager, "dd-MM-yyyy, HH:mm:ss");
            string _msProduktGuid = nsFramework.ns20.nsXml.TXmlHelper.SelectAsString<System.Xml.XmlElement>(AINode, @"./fr:ActivationRequest/fr:ProduktGuid", AINamespaceManager);
            string _msProduktVersion = nsFramework.ns20.nsXml.TXmlHelper.SelectAsString<System.Xml.XmlElement>(AINode, @"./fr:ActivationRequest/fr:ProduktVersion", AINamespaceManager);
            string _msCatalogIdentifier = nsFramework.ns20.nsXml.TXmlHelper.SelectAsString<System.Xml.XmlElement>(AINode, @"./fr:ActivationRequest/fr:XMLAnwendung", AINamespaceManager);
            string _msHardwareIdentifier = nsFramework.ns20.nsXml.TXmlHelper.SelectAsString<System.Xml.XmlElement>(AINode, @"./fr:ActivationRequest/fr:HardwareId", AINamespaceManager);
            string _msCounter = nsFramework.ns20.nsXml.TXmlHelper.SelectAsString<System.Xml.XmlElement>(AINode, @"./fr:ActivationRequest/fr:Liefernummer", AINamespaceManager);
            // Connection and namespace come from this instance rather than from the XML, and the
            // last argument is always an empty string.
            return new TRequestSettings(_mvID, _mvActivationDate, this._sLicenseConnection, _msProduktGuid, _msProduktVersion, _msCatalogIdentifier, _msCounter, this._sNamespace, System.String.Empty);
        }

        /// <summary>
        /// Prüft die Antwort auf Fehler.
        /// </summary>
        /// <param name="AIElement">XMLNode.</param>
        /// <param name="AINamespaceManager">NamespaceManager.</param>
        private void CheckResponseError(System.Xml.XmlElement AIElement, System.Xml.XmlNamespaceManager AINamespaceManager) {
            // A document without a root element, for example an empty one, is rejected here.
            if (AIElement == null) throw new TLicenseException(11u, 22u, 3u);
            // Any other root name counts as a normal response, and checking stops.
            if (AIElement.Name != cELEMENT_ACTIVATIONRESPONSEERROR) return;
            // "//" searches the whole document, not only below this element.
            string _msCode = nsFramework.ns20.nsXml.TXmlHelper.SelectAsString<System.Xml.XmlElement>(AIElement, @"//fr:ErrCode", AINamespaceManager, "-1");
            string _msDescription = nsFramework.ns20.nsXml.TXmlHelper.SelectAsString<System.Xml.XmlElement>(AIElement, @"//fr:ErrDescription", AINamespaceManager, "Unknown-Error");
            // For code 42 and description "X" the message reads "Fehlercode:
            // 42\r\nFehlerbeschreibung: X\r\n".
            throw new TResponseErrorException(16u, 26u, 8u, "Fehlercode: " + _msCode + "\r\n" + "Fehlerbeschreibung: " + _msDescription + "\r\n");
        }
        
        /// <summary>
        /// Entschlüsselt den Antwortstream.
        /// </summary>
        /// <param name="AIResponse">Antwort.</param>
        private byte[] DecryptResponseStream(System.IO.Stream AIResponse){
            // Requires a seekable stream; a NotSupportedException from this call is wrapped as
            // TLicenseException by ProcessResponse.
            AIResponse.Seek(0, System.IO.SeekOrigin.Begin);
            System.IO.StreamReader _pReader = new System.IO.StreamReader(AIResponse);
            // Line - 1: Muss immer so sein
            if (_pReader.ReadLine()!="========================================")
                throw new TLicenseException(10u, 16u, 6u);
            // Line - 2: XMLAnwendung
            string _msAttribute = _pReader.ReadLine();
            // Line - 3: Muss eine verschlüsselter Text sein
            string _msData = _pReader.ReadLine();
            // Line - 4: Muss immer so sein
            if (_pReader.ReadLine() != "========================================")
                throw new TLicenseException(10u, 16u, 6u);
            // Invalid Base64, or a missing line (ReadLine returns null), throws here, and
            // ProcessResponse wraps it.
            byte[] _mvAttributeBytes = System.Convert.FromBase64String(_msAttribute);
            byte[] _mvDataBytes = System.Convert.FromBase64String(_msData);
            // The signature from line two is checked against the still-encrypted bytes of line
            // three before anything is decrypted; a mismatch raises 10/16/7.
            if (!nsFramework.ns20.nsCryptography.TCryptographyRSA.VerifyData(_mvDataBytes, _mvAttributeBytes, nsLicenseManagement.TKeyWrapper.ExtractKey("<RESPONSE_VERIFY_KEY>")))
                throw new TLicenseException(10u, 16u, 7u);
            // Decryption uses a different key from verification.
            return nsFramework.ns20.nsCryptography.TCryptographyRSA.DecryptData(_mvDataBytes, nsLicenseManagement.TKeyWrapper.ExtractKey("<RESPONSE_DECRYPT_KEY>"));
        }

        /// <summary>
        /// Entschlüsselt den Anfragestream.
        /// </summary>
        /// <param name="AIRequest">Anfrage.</param>
        private byte[] DecryptRequestStream(System.IO.FileStream AIRequest){
            // The saved request has a three-line frame with no signature line: separator, Base64
            // encrypted data, separator.
            AIRequest.Seek(0, System.IO.SeekOrigin.Begin);
            System.IO.StreamReader _pReader = new System.IO.StreamReader(AIRequest);
            // Line - 1: Muss immer so sein
            if (_pReader.ReadLine()!="========================================")
                throw new TLicenseException(10u, 16u, 6u);
            // Line - 2: Muss ein verschlüsselter Text sein
            string _msLine = _pReader.ReadLine();
            // Line - 3: Muss immer so sein
            if (_pReader.ReadLine() != "========================================")
                throw new TLicenseException(10u, 16u, 6u);
            byte[] _mvBytes = System.Convert.FromBase64String(_msLine);
            return nsFramework.ns20.nsCryptography.TCryptographyRSA.DecryptData(_mvBytes, nsLicenseManagement.TKeyWrapper.ExtractKey("<REQUEST_DECRYPT_KEY>"));
        }
        #endregion

        #region constructor
        /// <summary>
        /// Initialisiert eine neue Instanz des TActivationResponse - Objektes.
        /// </summary>
        /// <param name="AICompany">Korporationsbezeichnung.</param>
        /// <param name="AINamespace">Namespace.</param>
        /// <param name="AILicensePath">Pfad zur Lizenzdatei.</param>
        /// <param name="AILicenseConnection">Verbindung zur Lizenzdatei.</param>
        internal TActivationResponse(string AICompany, string AINamespace, string AILicensePath, string AILicenseConnection) {
            // The arguments are checked in order, each with its own code, so only the first null
            // or empty one is reported.
            if (System.String.IsNullOrEmpty(AICompany)) throw new TLicenseException(11u, 26u, 8u);
            if (System.String.IsNullOrEmpty(AINamespace)) throw new TLicenseException(11u, 26u, 9u);
            if (System.String.IsNullOrEmpty(AILicensePath)) throw new TLicenseException(11u, 26u, 10u);
            if (System.String.IsNullOrEmpty(AILicenseConnection)) throw new TLicenseException(11u, 26u, 11u);
            this._sCorporation = AICompany;
            this._sLicensePath = AILicensePath;
            this._sNamespace = AINamespace;
            this._sLicenseConnection = AILicenseConnection;
        }
        #endregion

        #region internal methods
        /// <summary>
        /// Verabreitet die Anfrageantwort.
        /// </summary>
        /// <param name="AIResponseStream">Antwort.</param>
        /// <returns>Lizenzen, falls gültig gültige Aktivierungsdaten; andernfalls Exception.</returns>
        internal nsLicenseManagement.TLicense[] ProcessResponse(System.IO.Stream AIResponseStream) {
            // Checked outside the try block, so this exception reaches the caller unwrapped.
            if (AIResponseStream == null) throw new TLicenseException(11u, 26u, 2u);
            try {
                System.Guid _mvRequestGuid = System.Guid.Empty;
                nsLicenseManagement.TActivationSettings[] _mvActivationSettings = this.ReadActivationSettings(AIResponseStream, out _mvRequestGuid);
                // A response that decrypts but contains no ActivationResponse element is rejected
                // here.
                if (_mvActivationSettings.Length == 0) throw new TResponseErrorException(16u, 26u, 4u);
                System.Collections.Generic.List<nsLicenseManagement.TLicense> _mvLicenses = new System.Collections.Generic.List<nsLicenseManagement.TLicense>();
                // The GUID of the first response element selects the file, for example "<license
                // path>\<guid>.nar".
                string _msFileName = System.IO.Path.Combine(this._sLicensePath, _mvRequestGuid.ToString() + ".nar");
                // The request is loaded once, and every response element is validated against this
                // same saved request.
                nsLicenseManagement.TRequestSettings _pSavedRequest = this.LoadRequestLocal(_msFileName);
                foreach (nsLicenseManagement.TActivationSettings _pSettings in _mvActivationSettings) {
                    string _msMessage = System.String.Empty;
                    // The first mismatch aborts the whole run: no licenses are returned and the
                    // saved file stays in place.
                    if (!_pSavedRequest.IsValid(_pSettings.Request, ref _msMessage)) throw new TResponseErrorException(16u, 26u, 5u, _msMessage);
                    _mvLicenses.Add(nsLicenseManagement.TLicenseFactory.Create(_pSettings, this._sCorporation));
                }
                // Deleted only after every element has been validated and turned into a license.
                this.DeleteRequestLocal(_msFileName);
                return _mvLicenses.ToArray();
            } catch (TResponseErrorException E) {
                // Response errors, including a missing saved request file, pass through without
                // being wrapped.
                throw E;
            } catch (System.Exception _pException) {
                // Everything not caught above, such as format, I/O or decryption errors, is
                // wrapped with the original exception attached.
                throw new TLicenseException(10u, 26u, 3u, _pException);
            }
        }
        #endregion
    }
}
