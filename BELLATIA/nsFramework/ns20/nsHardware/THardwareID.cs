/*
 * Creates hardware ID strings and compares two of them. CreateID builds a file-system based
 * configuration from the given time, falls back to a legacy configuration if that constructor
 * throws, and returns its HardwareID. Validate parses both strings into configurations and asks
 * the first one to check the second. Parsing decompresses the string, loads it as XML and chooses
 * the configuration class from the child found under HardwareID.
 */
using System;
using System.Xml;
using System.Management;

using System.Diagnostics;

using nsBELLATIA.nsFramework.ns20.nsCryptography;
using nsBELLATIA.nsFramework.ns20.nsXml;

namespace nsBELLATIA.nsFramework.ns20.nsHardware
{
  public static class THardwareID
  {
    #region Private static methods

    /// <summary>
    /// Falls back in stages. If decompression throws TCryptographyException, the raw input is read
    /// as legacy. If the decompressed text is not XML, that text is read as legacy. Any other
    /// failure, including a failing legacy parse, ends in THardwareIDException.
    /// </summary>
    private static THardwareIDConfiguration ParseHardwareIDConfiguration(string AIHardwareID)
    {
      try
      {
        try
        {
          String sDecompressedHardwareID = TCryptographyCompress.DecompressString(AIHardwareID);

          try 
          {
            XmlDocument xDocument = new XmlDocument();
            xDocument.LoadXml(sDecompressedHardwareID);

            // The versions are tested in the order V3, V2, V1, so a document holding several is
            // read as the first match. V3 and V2 get the inner XML of HardwareID, while V1 gets
            // the inner XML of its own element.
            if(TXmlHelper.ExistsSingleNode<XmlElement>(xDocument, "HardwareID/V3"))
              return THardwareIDConfigurationFileSystem.Deserialize(TXmlHelper.SelectSingleNode<XmlElement>(xDocument, "HardwareID").InnerXml);

            if(TXmlHelper.ExistsSingleNode<XmlElement>(xDocument, "HardwareID/V2"))
              return THardwareIDConfigurationWMI.Deserialize(TXmlHelper.SelectSingleNode<XmlElement>(xDocument, "HardwareID").InnerXml);

            if(TXmlHelper.ExistsSingleNode<XmlElement>(xDocument, "HardwareID/V1"))
              return THardwareIDConfigurationLegacy.Deserialize(TXmlHelper.SelectSingleNode<XmlElement>(xDocument, "HardwareID/V1").InnerXml);

            // This exception is not an XmlException, so the inner catch lets it pass and the outer
            // catch wraps it again in a second THardwareIDException.
            throw new THardwareIDException(THardwareIDRES.Exception_InvalidHardwareID);
          }
          catch(XmlException)
          {
            return THardwareIDConfigurationLegacy.Deserialize(sDecompressedHardwareID);
          }
        }
        catch(TCryptographyException e)
        {
          Trace.WriteLine(e.ToString());
          return THardwareIDConfigurationLegacy.Deserialize(AIHardwareID);
        }
      }
      catch(Exception e)
      {
        Trace.WriteLine(e.ToString());
        throw new THardwareIDException(THardwareIDRES.Exception_Validate, e, new string[] { e.ToString() });
      }
    }

    #endregion

    #region Public static methods

    public static string CreateID(DateTime AICreationTimeLicensePath)
    {
      THardwareIDConfiguration cConfig = null;
      try
      {
        cConfig = new THardwareIDConfigurationFileSystem(AICreationTimeLicensePath);
      }
      catch(Exception e)
      {
        Trace.WriteLine(e.ToString());
        cConfig = new THardwareIDConfigurationLegacy();
      }

      return cConfig.HardwareID;
    }

    /// <summary>
    /// The order of the arguments matters: the first configuration drives the comparison and
    /// decides which contexts are checked. A parse failure of either string is wrapped once more
    /// here.
    /// </summary>
    public static TValidationResult Validate(string AIHardwareID1, string AIHardwareID2)
    {
      try
      {
        THardwareIDConfiguration cConfig1 = ParseHardwareIDConfiguration(AIHardwareID1);
        THardwareIDConfiguration cConfig2 = ParseHardwareIDConfiguration(AIHardwareID2);

        return cConfig1.IsValid(cConfig2);
      }
      catch(Exception e)
      {
        Trace.WriteLine(e.ToString());
        throw new THardwareIDException(THardwareIDRES.Exception_Validate, e, new string[] { e.ToString() });
      }
    }

    #endregion
  }
}
