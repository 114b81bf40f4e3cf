/*
 * Builds and checks the first form of the hardware ID. CreateID gathers the text
 * TDeviceInfo.EnumerateDevices returns for three device classes with three properties each. It
 * hashes that text with SHA1 and places the hex digest in a HardwareID/V1 element. IsValid applies
 * the base check and then requires the two ID strings to match exactly.
 */
using System;
using System.Text;
using System.Xml;
using System.Security.Cryptography;

namespace nsBELLATIA.nsFramework.ns20.nsHardware
{
  /// <summary>
  /// The first (V1) hardware ID: a hash over the devices setupapi lists for the display, network and processor classes.
  /// </summary>
  internal class THardwareIDConfigurationLegacy:
    THardwareIDConfiguration
  {
    #region Private static fields

    /// <summary>
    /// Classes and properties are combined in a fixed nested order. Changing either array or its
    /// order changes the text that is hashed, and so the ID.
    /// </summary>
    private static readonly string[] _sClasses = { TDeviceInfo.CLASS_DISPLAY, TDeviceInfo.CLASS_NET, TDeviceInfo.CLASS_PROCESSOR };
    private static readonly int[] _iProperties = { TDeviceInfo.SPDRP_DEVICEDESC, TDeviceInfo.SPDRP_HARDWAREID, TDeviceInfo.SPDRP_FRIENDLYNAME };

    #endregion

    #region Private methods

    private THardwareIDConfigurationLegacy(String AIHardwareID):
      base(AIHardwareID)
    {
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Takes the inner XML of HardwareID/V1, a decompressed non-XML ID or a raw ID: each is the device hash.
    /// </summary>
    internal static THardwareIDConfigurationLegacy Deserialize(String AIHardwareID)
    {
      return new THardwareIDConfigurationLegacy(AIHardwareID);
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// The creation time passed in plays no part in this ID.
    /// </summary>
    protected override String CreateID(DateTime AICreationTimeLicensePath)
    {
      StringBuilder sbDevices = new StringBuilder();
      foreach(string sClass in _sClasses)
        foreach(int iProperty in _iProperties)
          sbDevices.Append(TDeviceInfo.EnumerateDevices(sClass, (uint)iProperty));

      XmlDocument xDocument = new XmlDocument();
      XmlElement xElement = xDocument.CreateElement("HardwareID");
      xDocument.AppendChild(xElement);

      XmlElement xChildElement = xDocument.CreateElement("V1");
      // The digest is 20 bytes, written as 40 uppercase hex digits without dashes.
      xChildElement.InnerText = BitConverter.ToString(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(sbDevices.ToString()))).Replace("-", "");
      xElement.AppendChild(xChildElement);

      // The result has the form <HardwareID><V1>digest</V1></HardwareID>.
      return xDocument.InnerXml;
    }

    #endregion

    /// <summary>
    /// The base constructor gets DateTime.MinValue.
    /// </summary>
    internal THardwareIDConfigurationLegacy()
      : base(DateTime.MinValue)
    {
    }

    #region Public methods

    public override TValidationResult IsValid(THardwareIDConfiguration AIHardwareID)
    {
      if(AIHardwareID == null)
        throw new ArgumentNullException("AIHardwareID");

      TValidationResult cValidationResult = base.IsValid(AIHardwareID);
      // A failed base check is returned unchanged, and an empty ID in the other instance is
      // accepted without comparison.
      if(!cValidationResult.Success || string.IsNullOrEmpty(AIHardwareID.HardwareID))
        return cValidationResult;

      // The comparison is ordinal and case-sensitive, so a hex digest in lowercase counts as
      // changed hardware.
      if(AIHardwareID.HardwareID != HardwareID)
      {
        cValidationResult.SetSuccess(false);
        cValidationResult.AddMessage(THardwareIDConfigurationRES.Info_HardwareChanged);
      }

      return cValidationResult;
    }

    #endregion
  }
}
