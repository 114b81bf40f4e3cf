/*
 * Loads a document either as plain XML or as data that must first be decrypted and then unzipped,
 * and writes it back out in the same form it came in. Load tries a plain parse first and records
 * the outcome in bCompressedAlg. GetXMLStream reads that flag and either returns the plain
 * serialization or zips and then encrypts it. Both crypto steps use the assembly's public key
 * token.
 */
using System;
using System.IO;
using System.Reflection;
using nsXMLLayer;
using nsBELLATIA.nsCryptography;
using nsXMLLayer.nsTypes;
using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsXMLLayer
{
  internal class TXMLCompressed : TXMLDocument, IXMLCompressed
  {
    /// <summary>
    /// Defaults to true, so an instance that has not loaded anything packs its output. Load
    /// overwrites the flag for every non-null stream.
    /// </summary>
    bool bCompressedAlg = true;

    /// <summary>
    /// The token is passed as both crypto arguments. On an exception it logs the error and returns
    /// null, which is handed on to the crypto calls unchanged.
    /// </summary>
    byte[] GetKeyToken() 
    {
      try
      {
        return Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
      }
      catch (Exception exp)
      {
        _LogCall.AddLog(new TLogEntry_Internal("Fehler [{0}] beim berechnen des Public-Keys",TLogTypes.ERROR,exp.ToString()));
      }
      return null;
    }

    /// <summary>
    /// Rewinds the stream and parses it straight into the base document field, bypassing base.Load,
    /// so ABaseUri plays no part when the input is plain XML.
    /// </summary>
    bool CheckReadXML(Stream AStream)
    {
      try
      {
        AStream.Seek(0, SeekOrigin.Begin);
        _XmlDocument.Load(AStream);
        return true;

      }
      catch (Exception)
      {
        return false;
      }      
    }

    public TXMLCompressed(ILog ALog)
      : base(ALog)
	  {
	  }

    public override bool Load(Stream AStream, string ABaseUri)
    {
      if (AStream == null)
      {
        _LogCall.AddLog(new TLogEntry_Internal("AStream darf nicht null sein",TLogTypes.ERROR));
        return false;
      }

      if (CheckReadXML(AStream))
      {
        _LogCall.AddLog(new TLogEntry_Internal("XML-Stream muß nicht entpackt werden",TLogTypes.VERBOSE));
        bCompressedAlg = false;
        return true;
      }

      // Any stream that does not parse as XML is treated as packed: decrypt first, then unzip,
      // which reverses the order GetXMLStream uses.
      bCompressedAlg = true;

      // zuerst Entschlüsseln
      using (MemoryStream msDecrypted = TSymCryptography.DecryptData(AStream,GetKeyToken(),GetKeyToken()))
      {
        // dann Entpacken
        using (MemoryStream msUnzip = TCompressCryptography.UnZipData(msDecrypted))
        {
          // Rewinds the unzipped stream so base.Load reads it from the start.
          msUnzip.Seek(0, SeekOrigin.Begin);
          if (!base.Load(msUnzip, ABaseUri))
          {
            _LogCall.AddLog(new TLogEntry_Internal("Fehler beim Laden eines entpackten XML-Streams", TLogTypes.ERROR));
            return false;
          }
          return true;
        }      
      }      
    }

    public override MemoryStream GetXMLStream()
    {
      MemoryStream msData = base.GetXMLStream();

      if (msData == null)
      {
        _LogCall.AddLog(new TLogEntry_Internal("Fehler  beim speichern eines XML-Documentes in einen Stream", TLogTypes.ERROR));
        return null;
      }

      if (!bCompressedAlg)
      {
        _LogCall.AddLog(new TLogEntry_Internal("XML-Stream darf nicht gepackt werden",TLogTypes.VERBOSE));
        return msData;
      }

      // Disposes the plain serialization once it has been packed. The encrypted stream comes back
      // rewound to position 0, and the caller owns it.
      using (msData)
      {
        using (MemoryStream msZip = TCompressCryptography.ZipData(msData))
        {
          MemoryStream msCrypt = TSymCryptography.EncryptData(msZip, GetKeyToken(), GetKeyToken());
          msCrypt.Seek(0, SeekOrigin.Begin);
          return msCrypt;
        }
      }
    }
  }
}
