/*
 * Describes a license request and ties it to the machine. The constructor validates the request
 * values, derives a license folder below the common application data folder from the license
 * connection, and takes a hardware ID from that folder's creation time. ISerializable writes all
 * values under fixed keys, and the serialization constructor rebuilds the folder path on the
 * reading machine but keeps the stored hardware ID. IsValid compares another instance with this
 * one, then checks the stored hardware ID against one freshly computed from the folder.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

using nsBELLATIA.nsFramework.ns20.nsHardware;
using nsBELLATIA.nsFramework.ns20.nsString;
using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;
using nsBELLATIA.nsFramework.ns35.nsResourceHandling;



namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  [Serializable]
  [KnownType(typeof(TProduct))]
  internal class TRequestSettings : ISerializable
  {
    #region .private.

    #region const

    /// <summary>
    /// Serialization keys; GetObjectData and the serialization constructor must use the same key
    /// per value, and changing one makes previously serialized data unreadable for that value.
    /// </summary>
    private const string cLICENSE_CONNECTION = "7D00A818-4F38-4c34-9B87-1C9D7E204209";
    private const string cPRODUCT            = "A1F75486-E643-4510-8EB8-615BB0BA0501";
    private const string cAPPLICATION_NAME   = "1518D650-9C7B-4289-BE7B-5BBD70344A48";
    private const string cDELIVERY_ID        = "7493BB21-59DD-41ab-9832-5B819221828A";
    private const string cNAMESPACE          = "F1B071B3-378E-4d91-B05D-2590393CD4A0";
    private const string cSCHEMALOCATION     = "25067685-CE09-46d5-A32B-4B4A0BCB9CD6";
    private const string cID                 = "3956F37F-C321-4f54-A170-77B4337C3B8C";
    private const string cREQUESTED          = "4D6BFBAB-7D91-41b4-894C-2322617328D1";
    private const string cHARDWARE_ID        = "752A56C6-8720-4029-80AC-021BF90B66AF";

    #endregion const

    private TProduct _pProduct;
    private string _sLicensePath = string.Empty;
    private string _sLicenseConnection = string.Empty;
    private string _sApplicationName = string.Empty;
    private string _sDeliveryID;
    private string _sNamespace = string.Empty;
    private string _sSchemaLocation;
    private Guid _gID = Guid.Empty;
    private DateTime _dtRequested = DateTime.MinValue;
    private string _sHardwareID = string.Empty;

    #endregion .private.


    #region .construction.

    internal TRequestSettings(Guid   AIID,           DateTime AIRequested,         string AILicenseConnection,
                              string AIProductID,    string   AIProductVersion,    string AIApplicationName,
                              string AIDeliveryID,   string   AINamespace,         string AISchemaLocation)
    {
      if (AIID == Guid.Empty)
      {
        throw new TLicenseException(11, 20, 5);
      }

      // A request time later than the current local time is rejected; earlier times, including
      // DateTime.MinValue, pass.
      if (AIRequested > DateTime.Now)
      {
        throw new TLicenseException(13, 20, 6);
      }

      if (string.IsNullOrEmpty(AILicenseConnection))
      {
        throw new TLicenseException(11, 20, 1);
      }

      if (string.IsNullOrEmpty(AIProductID))
      {
        throw new TLicenseException(11, 20, 7);
      }

      if (string.IsNullOrEmpty(AIProductVersion))
      {
        throw new TLicenseException(11, 20, 8);
      }

      if (string.IsNullOrEmpty(AIApplicationName))
      {
        throw new TLicenseException(11, 20, 2);
      }

      // Delivery ID and schema location are optional and not checked; they go through
      // TStringHelper.NullAsEmpty below.
      if (string.IsNullOrEmpty(AINamespace))
      {
        throw new TLicenseException(11, 20, 4);
      }

      _gID = AIID;
      _pProduct = new TProduct(AIProductID, AIProductVersion);
      _sLicenseConnection = AILicenseConnection;
      // Path.Combine returns the license connection unchanged when it is already a rooted path, so
      // the folder need not lie below the common application data folder.
      _sLicensePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), _sLicenseConnection);
      _sApplicationName = AIApplicationName;
      _sDeliveryID = TStringHelper.NullAsEmpty(AIDeliveryID);
      _sNamespace = AINamespace;
      _sSchemaLocation = TStringHelper.NullAsEmpty(AISchemaLocation);
      _dtRequested = AIRequested;

      // Must run after _sLicensePath is set; it throws when the folder does not exist, so
      // construction fails on a machine without the license folder.
      RefreshHardwareID();
    }

    #endregion


    #region .m.internal.

    internal string LicensePath
    {
      get
      {
        return _sLicensePath;
      }
    }

    internal string LicenseConnection
    {
      get
      {
        return _sLicenseConnection;
      }
    }

    internal TProduct Product
    {
      get
      {
        return _pProduct;
      }
    }

    internal string ApplicationName
    {
      get
      {
        return _sApplicationName;
      }
    }

    internal string DeliveryID
    {
      get
      {
        return _sDeliveryID;
      }
    }

    internal string Namespace
    {
      get
      {
        return _sNamespace;
      }
    }

    internal string SchemaLocation
    {
      get
      {
        return _sSchemaLocation;
      }
    }

    internal Guid ID
    {
      get
      {
        return _gID;
      }
    }

    internal string HardwareID
    {
      get
      {
        return _sHardwareID;
      }
    }

    internal DateTime Requested
    {
      get
      {
        return _dtRequested;
      }
    }

    /// <summary>
    /// Recomputes the hardware ID from the license folder's current creation time, replacing the
    /// value taken at construction.
    /// </summary>
    internal void RefreshHardwareID()
    {
      DirectoryInfo di = new DirectoryInfo(_sLicensePath);
      if (!di.Exists)
      {
        throw new TLicenseException(15, 20, 9);
      }

      _sHardwareID = THardwareID.CreateID(di.CreationTime);
    }

    #endregion

    #region .c.Serializable.

    protected TRequestSettings(SerializationInfo AIInfo, StreamingContext AIContext)
    {
      if (AIInfo == null)
      {
        throw new ArgumentNullException("AIInfo");
      }

      _sLicenseConnection = AIInfo.GetString(cLICENSE_CONNECTION);
      // The path is not serialized but rebuilt from the connection, so it points at the common
      // application data folder of the machine that reads the data.
      _sLicensePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), _sLicenseConnection);
      _pProduct = (TProduct)AIInfo.GetValue(cPRODUCT, typeof(TProduct));
      _sApplicationName = AIInfo.GetString(cAPPLICATION_NAME);
      _sDeliveryID = AIInfo.GetString(cDELIVERY_ID);
      _sNamespace = AIInfo.GetString(cNAMESPACE);
      _sSchemaLocation = AIInfo.GetString(cSCHEMALOCATION);
      _gID = (Guid)AIInfo.GetValue(cID, typeof(Guid));
      _dtRequested = AIInfo.GetDateTime(cREQUESTED);
      // The hardware ID is read as stored, not recomputed, so IsValid can compare it with the
      // current machine.
      _sHardwareID = AIInfo.GetString(cHARDWARE_ID);
    }

    public void GetObjectData(SerializationInfo AIInfo, StreamingContext AIContext)
    {
      if (AIInfo == null)
      {
        throw new ArgumentNullException("AIInfo");
      }

      AIInfo.AddValue(cLICENSE_CONNECTION, _sLicenseConnection);
      // Writes every field except the derived license path, under the same keys the serialization
      // constructor reads.
      AIInfo.AddValue(cPRODUCT, _pProduct);
      AIInfo.AddValue(cAPPLICATION_NAME, _sApplicationName);
      AIInfo.AddValue(cDELIVERY_ID, _sDeliveryID);
      AIInfo.AddValue(cNAMESPACE, _sNamespace);
      AIInfo.AddValue(cSCHEMALOCATION, _sSchemaLocation);
      AIInfo.AddValue(cID, _gID);
      AIInfo.AddValue(cREQUESTED, _dtRequested);
      AIInfo.AddValue(cHARDWARE_ID, _sHardwareID);
    }

    #endregion

    #region .m.internal.

    /// <summary>
    /// Compares the argument with this instance by product ID and version, application name,
    /// delivery ID, ID, request time and hardware ID; license connection, namespace and schema
    /// location are not compared. A mismatch, a null argument or a missing folder returns false
    /// with sError left empty; only a failed hardware check fills it.
    /// </summary>
    public bool IsValid(TRequestSettings AIRequestSettings, ref string sError)
    {
      sError = string.Empty;

      if (AIRequestSettings == null)
      {
        return false;
      }

      if (_pProduct.ID != AIRequestSettings.Product.ID)
      {
        return false;
      }

      if (_pProduct.Version != AIRequestSettings.Product.Version)
      {
        return false;
      }

      if (_sApplicationName != AIRequestSettings.ApplicationName)
      {
        return false;
      }

      if (_sDeliveryID != AIRequestSettings.DeliveryID)
      {
        return false;
      }

      if (_gID != AIRequestSettings.ID)
      {
        return false;
      }

      if (_dtRequested != AIRequestSettings.Requested)
      {
        return false;
      }

      if (_sHardwareID != AIRequestSettings.HardwareID)
      {
        return false;
      }


      DirectoryInfo di = new DirectoryInfo(_sLicensePath);
      if (!di.Exists)
      {
        return false;
      }

      // The current hardware ID comes from the folder as it exists now, while _sHardwareID is the
      // value fixed at construction or read from serialized data.
      string sActualHardwareID = THardwareID.CreateID(di.CreationTime);

      TValidationResult vr = THardwareID.Validate(sActualHardwareID, _sHardwareID);
      if(vr.Success)
      {
        return true;
      }

      sError = vr.GetMessage();
      return false;
    }

    #endregion
  }
}
