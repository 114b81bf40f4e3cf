/*
 * Builds an XML activation request from the TRequestSettings given to the constructor,
 * RSA-encrypts it and hands it out in two forms. CreateActivationRequest drives the work:
 * CreateRequestDocument builds the document, which is turned into bytes and passed to CryptRequest
 * twice, once per public key. One result is saved as a file in the license folder and the other is
 * written to the caller's stream. Any failure along the way reaches the caller as a
 * TLicenseException.
 */
using System;
using System.Text;
using System.Xml;
using nsBELLATIA.nsFramework.ns20.nsXml;
using nsBELLATIA.nsFramework.ns20.nsCryptography;
using System.IO;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
	internal sealed class TActivationRequest
	{
		const string cREQUEST_VERSION = "1.0";

		const string cELEMENT_ACTIVATIONREQUEST = "ActivationRequest";
		const string cATTRIBUTE_VERSION = "Version";

		TRequestSettings _rsSettings;

		/// <summary>
		/// The root element carries the namespace, an optional schema location and the version,
		/// followed by one child element per request setting; the request time is written as
		/// day-month-year with a 24-hour clock.
		/// </summary>
		XmlDocument CreateRequestDocument()
		{
			//Grundgerüst der XmlRequest-Datei zusammenbauen
			XmlDocument docRequest = new XmlDocument();

			// The document is still empty, so DocumentElement is null and InsertBefore appends the
			// declaration as the first node.
			docRequest.InsertBefore(
				docRequest.CreateXmlDeclaration(cREQUEST_VERSION, System.Text.Encoding.UTF8.WebName, string.Empty),
				docRequest.DocumentElement);

			XmlElement nodeActivationRequest = docRequest.CreateElement(cELEMENT_ACTIVATIONREQUEST);
			// !!! Beide Namespaces MÜSSEN den glechen Wert haben sonst kommt keine Antwort !!!
			nodeActivationRequest.SetAttribute("xmlns", _rsSettings.Namespace);
			// Both schema attributes depend on SchemaLocation; an empty string leaves out the xsi
			// declaration as well as schemaLocation.
			if (_rsSettings.SchemaLocation.Length > 0)
			{
				nodeActivationRequest.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
				// This overload puts schemaLocation into the schema-instance namespace declared on
				// the line above.
				nodeActivationRequest.SetAttribute("schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", _rsSettings.SchemaLocation);
			}
			nodeActivationRequest.SetAttribute(cATTRIBUTE_VERSION, cREQUEST_VERSION);
			docRequest.AppendChild(nodeActivationRequest);

			TXmlHelper.AddElement(nodeActivationRequest, "RequestGuid", _rsSettings.ID.ToString());
			TXmlHelper.AddElement(nodeActivationRequest, "DatumUhrzeit", _rsSettings.Requested, "dd-MM-yyyy, HH:mm:ss");
			TXmlHelper.AddElement(nodeActivationRequest, "ProduktGuid", _rsSettings.Product.ID);
			TXmlHelper.AddElement(nodeActivationRequest, "ProduktVersion", _rsSettings.Product.Version);
			TXmlHelper.AddElement(nodeActivationRequest, "XMLAnwendung", _rsSettings.ApplicationName);
			TXmlHelper.AddElement(nodeActivationRequest, "HardwareId", _rsSettings.HardwareID);
			TXmlHelper.AddElement(nodeActivationRequest, "Liefernummer", _rsSettings.DeliveryID);

			return docRequest;
		}

        /// <summary>
        /// Encrypts the whole buffer in one call, then returns the Base64 text on its own line
        /// between two lines of equals signs, each line ending in a newline.
        /// </summary>
        private string CryptRequest(byte[] AIRequestBuffer, string AIKey)
        {
            byte[] xEncodedData = TCryptographyRSA.EncryptData(AIRequestBuffer, AIKey);

            //Daten Ausgabe erstellen
            StringWriter OutputString = new StringWriter(new StringBuilder());
            // The text is taken from the builder before the finally block closes the writer, which
            // is closed even if writing fails.
            try
            {
                OutputString.WriteLine("========================================");
                OutputString.WriteLine(Convert.ToBase64String(xEncodedData));
                OutputString.WriteLine("========================================");
                OutputString.Flush();

                return OutputString.GetStringBuilder().ToString();
            }
            finally
            {
                OutputString.Close();
            }
        }
		
		#region .Ctor

		/// <summary>
		/// A null settings object is rejected with a TLicenseException rather than an
		/// ArgumentNullException.
		/// </summary>
		internal TActivationRequest(TRequestSettings AISettings)
		{
			if (AISettings == null)
			{
				throw new TLicenseException(11,25,1);            
			}
			_rsSettings = AISettings;
		}
		#endregion .Ctor

		internal void CreateActivationRequest(Stream ARRequestStream)
		{
			try
			{
				// The null check sits inside the try, so the ArgumentNullException also reaches
				// the caller as the inner exception of a TLicenseException.
				if (ARRequestStream == null)
				{
					throw new ArgumentNullException("ARRequestStream");
				}

				// Daten vorbereiten
				XmlDocument docRequest = CreateRequestDocument();
				byte[] baRequestContent = docRequest.ToByteArray();
                // The same plaintext is encrypted under two different keys: this result goes to
                // the caller's stream and the next one to the file.
                string sRequest = CryptRequest(baRequestContent, TKeyWrapper.ExtractKey("<ACTIVATION_REQUEST_PUBLIC_KEY>"));
                string sHTMLRequest = CryptRequest(baRequestContent, TKeyWrapper.ExtractKey("<HTML_REQUEST_PUBLIC_KEY>"));
                // The file is named after the request ID with a .nar extension, and WriteAllText
                // overwrites an earlier file of that name.
                File.WriteAllText(System.IO.Path.Combine(_rsSettings.LicensePath, _rsSettings.ID.ToString() + ".nar"), sHTMLRequest);

				// Daten schreiben
                StreamWriter sr_Request = new StreamWriter(ARRequestStream, Encoding.UTF8);
                sr_Request.Write(sRequest);
                sr_Request.Flush();
			}
			catch (Exception exc)
			{
				throw new TLicenseException(10,25,2,exc);
			}
		}

	}
}
