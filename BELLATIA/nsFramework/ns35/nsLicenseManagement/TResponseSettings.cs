/*
 * Holds a set of license settings (user count, license name, catalog identifier and name, license
 * type and kind, package ID, expiration total and activation time) and serializes it through
 * ISerializable under fixed GUID-string keys. The internal constructor takes the values and stamps
 * the activation time with the local clock. The private constructor rebuilds an instance from
 * serialized data by reading each key that GetObjectData writes. RefreshActivated can reset the
 * activation time to now later on.
 */
using System;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  [Serializable]
  internal sealed class TResponseSettings : ISerializable
  {
    /// <summary>
    /// These keys are the entry names in the serialized data, so GetObjectData and the private
    /// constructor must use the same key for each field, and changing a key leaves earlier
    /// serialized data unreadable.
    /// </summary>
    private const string cUSER_COUNT = "9C1E6A52-3D4F-4B7A-8E21-5F0C7D3B9A14";
    private const string cLICENSE_NAME = "2B7F4D90-6A1C-4E35-9D82-C4E1F5A7B360";
    private const string cCATALOG_IDENTIFIER = "E4A19C37-8B2D-4F60-A5E3-1D9B7C2F8045";
    private const string cLICENSE_TYPE = "71D3B8E2-4C9A-4A16-B0F7-3E8D2A5C6B91";
    private const string cLICENSE_KIND = "5F8A2C61-D7E4-4B93-8C10-9A6E3B4D7F25";
    private const string cPACKAGE_ID = "C2E96B14-7A3F-4D58-9E01-6B8F4A2D3C70";
    private const string cCATALOG_NAME = "8D4B1F73-2E6C-4A9D-B5C8-0F3A7E9D1B46";
    private const string cEXPIRATION_TOTAL = "3A7C5E29-9F1B-4C84-A6D2-E8B0C4F6A513";
    private const string cACTIVATED = "B6F03D48-1C7E-4E2A-9B54-7D2C8F1A0E69";

    private int _iUserCount;
    private string _sLicenseName;
    private string _sCatalogIdentifier;
    private string _sLicenseType;
    private string _sLicenseKind;
    private string _sPackageID;
    private string _sCatalogName;
    private TimeSpan _tsExpirationTotal;
    private DateTime _dtActivated;

    /// <summary>
    /// This is the deserialization constructor used by the formatter. Every key must be present, or
    /// the Get calls throw a SerializationException.
    /// </summary>
    private TResponseSettings(SerializationInfo AIInfo, StreamingContext AIContext)
    {
      if(null == AIInfo)
      {
        throw new ArgumentNullException("AIInfo");
      }
      _iUserCount = AIInfo.GetInt32(cUSER_COUNT);
      _sLicenseName = AIInfo.GetString(cLICENSE_NAME);
      _sCatalogIdentifier = AIInfo.GetString(cCATALOG_IDENTIFIER);
      _sLicenseType = AIInfo.GetString(cLICENSE_TYPE);
      _sLicenseKind = AIInfo.GetString(cLICENSE_KIND);
      _sPackageID = AIInfo.GetString(cPACKAGE_ID);
      _sCatalogName = AIInfo.GetString(cCATALOG_NAME);
      _tsExpirationTotal = (TimeSpan)AIInfo.GetValue(cEXPIRATION_TOTAL, typeof(TimeSpan));
      _dtActivated = AIInfo.GetDateTime(cACTIVATED);
    }

    internal TResponseSettings(int AIUserCount, string AILicenseName, string AICatalogIdentifier, string AILicenseType,
      string AILicenseKind, string AIPackageID, string AICatalogName, TimeSpan AIExpirationTotal)
    {
      _iUserCount = AIUserCount;
      _sLicenseName = AILicenseName;
      _sCatalogIdentifier = AICatalogIdentifier;
      _sLicenseType = AILicenseType;
      _sLicenseKind = AILicenseKind;
      _sPackageID = AIPackageID;
      _sCatalogName = AICatalogName;
      _tsExpirationTotal = AIExpirationTotal;
      // The activation time is not a parameter. It is always the local DateTime.Now at
      // construction.
      _dtActivated = DateTime.Now;
    }

    internal int UserCount { get { return _iUserCount; } }

    internal string LicenseName { get { return _sLicenseName; } }

    // the response carries one name ("LizenzName"), it is the description as well
    internal string LicenseDescription { get { return _sLicenseName; } }

    internal string LicenseType { get { return _sLicenseType; } }

    internal string LicenseKind { get { return _sLicenseKind; } }

    internal string PackageID { get { return _sPackageID; } }

    internal string CatalogName { get { return _sCatalogName; } }

    internal TimeSpan ExpirationTotal { get { return _tsExpirationTotal; } }

    internal DateTime Activated { get { return _dtActivated; } }

    /// <summary>
    /// Moves only the activation time to the current local time; all other values are kept.
    /// </summary>
    internal void RefreshActivated()
    {
      _dtActivated = DateTime.Now;
    }

    /// <summary>
    /// Writes all nine fields under the same keys that the private constructor reads back, and
    /// rejects a null AIInfo the same way that constructor does.
    /// </summary>
    public void GetObjectData(SerializationInfo AIInfo, StreamingContext AIContext)
    {
      if(null == AIInfo)
      {
        throw new ArgumentNullException("AIInfo");
      }
      AIInfo.AddValue(cUSER_COUNT, _iUserCount);
      AIInfo.AddValue(cLICENSE_NAME, _sLicenseName);
      AIInfo.AddValue(cCATALOG_IDENTIFIER, _sCatalogIdentifier);
      AIInfo.AddValue(cLICENSE_TYPE, _sLicenseType);
      AIInfo.AddValue(cLICENSE_KIND, _sLicenseKind);
      AIInfo.AddValue(cPACKAGE_ID, _sPackageID);
      AIInfo.AddValue(cCATALOG_NAME, _sCatalogName);
      AIInfo.AddValue(cEXPIRATION_TOTAL, _tsExpirationTotal);
      AIInfo.AddValue(cACTIVATED, _dtActivated);
    }
  }
}
