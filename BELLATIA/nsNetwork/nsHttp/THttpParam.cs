/*
 * Holds one query or form parameter as a key/value pair. The key must be non-null, while the value
 * may be null. UpdateEncoding rewrites both in place by URL-decoding them with the encoding the
 * request settled on.
 */
using System;
using System.Text;
using System.Web;

namespace nsBELLATIA.nsNetwork.nsHttp
{
	public class THttpParam
	{
        private string _sValue;
        private string _sKey = String.Empty;

        public string Key
        {
            get { return _sKey; }
        }

        public string Value
        {
            get { return _sValue; }
        }

        public THttpParam(string AKey, string AValue)
        {
            if (AKey == null)
            {
                throw new ArgumentNullException("AKey", "AKey darf nicht null sein");
            }

            _sKey = AKey;
            _sValue = AValue;
        }

        public void UpdateEncoding(Encoding AEncoding)
        {
            if (AEncoding == null)
            {
                throw new ArgumentNullException("AEncoding", "AEncoding darf nicht null sein");
            }

            // Each call decodes again, so calling it twice turns "%2541" into "%41" and then into
            // "A".
            _sKey = HttpUtility.UrlDecode(_sKey, AEncoding);
            _sValue = HttpUtility.UrlDecode(_sValue, AEncoding);
        }
    }
}
