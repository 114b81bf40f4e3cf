/*
 * Abstract license that records the activation it came from and can check that it still matches
 * the running product and machine. The constructor fixes the activation settings and a corporation
 * name into an ordered list of six license elements. The object round-trips through ISerializable
 * under fixed key strings. Validate compares the product and then the hardware ID, and subclasses
 * may override the hardware check. IsSemanticalEqualTo compares two licenses by product,
 * application name and element IDs, ignoring each license's own ID.
 */
namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Runtime.Serialization;

  using nsBELLATIA.nsFramework.ns20;
  using nsBELLATIA.nsFramework.ns20.nsHardware;

  /// <summary>
  /// KnownType lists the concrete license kinds and member types so that data-contract
  /// serialization can resolve them when reading a TLicense.
  /// </summary>
  [Serializable]
  [KnownType(typeof(TLicenseElement))]
  [KnownType(typeof(TLicenseTrial))]
  [KnownType(typeof(TLicenseOpen))]
  [KnownType(typeof(TLicenseNormal))]
  [KnownType(typeof(TLicenseEvaluation))]
  [KnownType(typeof(TActivationSettings))]
  [KnownType(typeof(List<TLicenseElement>))]
  public abstract class TLicense : ISerializable
  {
    #region Constants

    /// <summary>
    /// Keys under which GetObjectData stores each field and the serialization constructor reads it
    /// back. Changing a key stops licenses serialized under the old key from loading.
    /// </summary>
    private const string cLICENSE_ID = "468EBF1C-9396-4dfa-8FF8-91B1480B8A90";
    private const string cLICENSE_TYPE_ID = "E7DAEE52-4A25-4a65-84F5-A064F36BBFAE";
    private const string cIS_LOCKED = "20441645-A97E-4efc-A059-76001422A65C";
    private const string cACTIVATION_SETTINGS = "5D4D8FB7-BAD2-4f48-8122-B0EDD2C98BE6";
    private const string cLICENSE_ELEMENTS = "C3244C9D-DB84-402c-ABDD-3952202DC3C3";

    #endregion

    #region Fields

    /// <summary>
    /// _gID is new for each constructed license, while _gTypeID identifies the license kind and
    /// comes from GetLicenseTypeID.
    /// </summary>
    private Guid _gID = Guid.Empty;
    private Guid _gTypeID = Guid.Empty;
    private bool _bIsLocked;

    private TActivationSettings _asActivationSettings;
    private List<TLicenseElement> _lLicenseElements;

    #endregion

    #region Abstract Methods

    protected abstract Guid GetLicenseTypeID();

    #endregion

    #region Constructors

    /// <summary>
    /// Calls the virtual GetLicenseTypeID before any derived constructor body has run, so overrides
    /// must not depend on derived instance state.
    /// </summary>
    internal TLicense(TActivationSettings AIActivationSettings, string AICorporation)
    {
      if (AIActivationSettings == null) throw new TLicenseException(eLicenseError.NullReferenceError, eLicenseObject.License, 1);

      if (string.IsNullOrEmpty(AICorporation)) throw new TLicenseException(eLicenseError.NullReferenceError, eLicenseObject.License, 2);

      // create identifier
      this._gID = Guid.NewGuid();

      // receive license type id
      this._gTypeID = this.GetLicenseTypeID();

      // set activation settings
      this._asActivationSettings = AIActivationSettings;

      // initalize license elements
      this._lLicenseElements = new List<TLicenseElement> { 
        new TLicenseElement(this._asActivationSettings.Request.Namespace), 
        new TLicenseElement(this._asActivationSettings.Response.PackageID), 
        new TLicenseElement(this._asActivationSettings.Response.CatalogName), 
        new TLicenseElement(this._asActivationSettings.Response.LicenseKind), 
        new TLicenseElement(AICorporation),
        new TLicenseElement(this._asActivationSettings.Request.Product.Version) };
    }

    #endregion

    #region Privat Methods

    /// <summary>
    /// Fails with Failure_ProductChanged when the product ID or the version differs from the
    /// activation request; otherwise it delegates to ValidateHardwareID with the request's hardware
    /// ID. The product ID comparison is case-insensitive, so "abc" matches "ABC". ARError is reset
    /// first, so it stays empty on success unless an override of ValidateHardwareID sets it.
    /// </summary>
    internal bool Validate(TProduct AIProduct, ref string ARError)
    {
      ARError = string.Empty;

      if (AIProduct.ID.ToUpper() != this._asActivationSettings.Request.Product.ID.ToUpper())
      {
        ARError = TLicenseRES.Failure_ProductChanged;
        return false;
      }

      if (AIProduct.Version != this._asActivationSettings.Request.Product.Version)
      {
        ARError = TLicenseRES.Failure_ProductChanged;
        return false;
      }

      if (!this.ValidateHardwareID(this._asActivationSettings.Request.HardwareID, ref ARError)) return false;

      return true;
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Hook for subclasses to react to a last-change time; the base version does nothing.
    /// </summary>
    internal virtual void Update(DateTime AILastChange)
    {
    }

    #endregion

    #region Serialisation

    /// <summary>
    /// Restores every field under the same keys that GetObjectData writes. Neither the argument
    /// checks nor GetLicenseTypeID run here, so TypeID is whatever value was stored.
    /// </summary>
    protected TLicense(SerializationInfo AIInfo, StreamingContext AIContext)
    {
      if (AIInfo == null) throw new ArgumentNullException("AIInfo");

      this._gID = (Guid)AIInfo.GetValue(cLICENSE_ID, typeof(Guid));
      this._gTypeID = (Guid)AIInfo.GetValue(cLICENSE_TYPE_ID, typeof(Guid));
      this._bIsLocked = AIInfo.GetBoolean(cIS_LOCKED);
      this._asActivationSettings = (TActivationSettings)AIInfo.GetValue(cACTIVATION_SETTINGS, typeof(TActivationSettings));
      this._lLicenseElements = (List<TLicenseElement>)AIInfo.GetValue(cLICENSE_ELEMENTS, typeof(List<TLicenseElement>));
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Derives the local hardware ID from the creation time of the license folder and compares it
    /// with the ID stored at activation; on a mismatch, ARError receives the validation message. A
    /// folder with a different creation time, for example a recreated one, gives a different input.
    /// </summary>
    protected virtual bool ValidateHardwareID(string AIHardwareID, ref string ARError)
    {
      var loDirInfo = new DirectoryInfo(this._asActivationSettings.Request.LicensePath);
      if (loDirInfo == null) return false;

      var lsHardwareID = THardwareID.CreateID(loDirInfo.CreationTime);
      var loValidation = THardwareID.Validate(AIHardwareID, lsHardwareID);
      if (!loValidation.Success)
      {
        ARError = loValidation.GetMessage();
        return false;
      }

      return true;
    }

    /// <summary>
    /// These helpers forward to the settings object passed in at construction, so they change what
    /// the Request and Response properties of this license report.
    /// </summary>
    protected void RefreshHardwareID()
    {
      this._asActivationSettings.Request.RefreshHardwareID();
    }

    protected void RefreshActivated()
    {
      this._asActivationSettings.Response.RefreshActivated();
    }

    #endregion

    #region Public Methods

    #region ISerializable

    /// <summary>
    /// Writes the five fields under the key constants. Derived overrides must call this base method
    /// so that the serialization constructor finds every key.
    /// </summary>
    public virtual void GetObjectData(SerializationInfo AIInfo, StreamingContext AIContext)
    {
      if (AIInfo == null) throw new ArgumentNullException("AIInfo");

      AIInfo.AddValue(cLICENSE_ID, this._gID);
      AIInfo.AddValue(cLICENSE_TYPE_ID, this._gTypeID);
      AIInfo.AddValue(cIS_LOCKED, this._bIsLocked);
      AIInfo.AddValue(cACTIVATION_SETTINGS, this._asActivationSettings);
      AIInfo.AddValue(cLICENSE_ELEMENTS, this._lLicenseElements);
    }

    #endregion

    #region Object

    /// <summary>
    /// Equality stays reference-based; IsSemanticalEqualTo is the comparison by content.
    /// </summary>
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public override bool Equals(object obj)
    {
      return base.Equals(obj);
    }

    #endregion

    #endregion

    #region Public Properties

    /// <summary>
    /// Only code in this assembly can change the lock flag, and the flag is serialized with the
    /// license.
    /// </summary>
    public bool IsLocked 
    { 
      get
      {
        return this._bIsLocked;
      }
      internal set
      {
        this._bIsLocked = value;
      }
    }

    public Guid RequestID 
    { 
      get
      {
        return this._asActivationSettings.Request.ID;
      }
    }
    
    public Guid ID 
    { 
      get
      {
        return this._gID;
      }
    }

    public Guid TypeID 
    { 
      get
      {
        return this._gTypeID;
      }
    }

    public DateTime Requested 
    { 
      get
      {
        return this._asActivationSettings.Request.Requested;
      } 
    }

    public DateTime Activated 
    { 
      get
      {
        return this._asActivationSettings.Response.Activated;
      } 
    }

    public int UserCount 
    { 
      get
      {
        return this._asActivationSettings.Response.UserCount;
      } 
    }

    public string LicenseName
    {
      get
      {
        return this._asActivationSettings.Response.LicenseName;
      }
    }

    public string LicenseDescription
    {
      get
      {
        return this._asActivationSettings.Response.LicenseDescription;
      }
    }

    public string ApplicationName
    {
      get
      {
        return this._asActivationSettings.Request.ApplicationName;
      } 
    }

    public string HardwareID 
    { 
      get
      {
        return this._asActivationSettings.Request.HardwareID;
      } 
    }

    public TProduct Product 
    { 
      get
      {
        return this._asActivationSettings.Request.Product;
      } 
    }

    /// <summary>
    /// Returns a new list on each call, so adding to or removing from it leaves the license's own
    /// list unchanged.
    /// </summary>
    public List<TLicenseElement> LicenseElements 
    { 
      get
      {
        return new List<TLicenseElement>(this._lLicenseElements);
      } 
    }

    #endregion

    #region Semantics

    /// <summary>
    /// Two licenses count as equal when product ID, product version, application name and the
    /// element IDs, paired by position, all match. Their own IDs, lock state and activation dates
    /// are not compared. Here the product ID is compared case-sensitively, unlike in Validate.
    /// </summary>
    public bool IsSemanticalEqualTo(TLicense AILicense2)
    {
      if (AILicense2 == null) return false;

      var lLicenseElements1 = this._lLicenseElements;
      // Reads the other license through LicenseElements, which returns a copy, so the comparison
      // cannot change that license.
      var lLicenseElements2 = AILicense2.LicenseElements;

      // should never happen
      if (lLicenseElements1 == null && lLicenseElements2 == null) return true;

      if (lLicenseElements1.Count != lLicenseElements2.Count) return false;

      if (this.Product.ID != AILicense2.Product.ID) return false;
      if (this.Product.Version != AILicense2.Product.Version) return false;
      if (this.ApplicationName != AILicense2.ApplicationName) return false;

      for (int i = 0; i < lLicenseElements1.Count; i++)
      {
        var loLE1 = lLicenseElements1[i];
        var loLE2 = lLicenseElements2[i];
        if (loLE1.ID != loLE2.ID) return false;
      }

      return true;
    }

    #endregion
  }

  /// <summary>
  /// License kind with a fixed type ID whose hardware check always passes, so Validate only
  /// compares the product ID and version.
  /// </summary>
  [Serializable]
  public sealed class TLicenseOpen : TLicense
  {
    #region Constants
    
    /// <summary>
    /// Text name for this kind, separate from the Guid that GetLicenseTypeID returns.
    /// </summary>
    public const string cLICENSETYPE = "OPEN";
    
    #endregion
    
    #region Serialisation
    
    /// <summary>
    /// Private constructor that the serializer finds through reflection to rebuild a TLicenseOpen.
    /// </summary>
    private TLicenseOpen(SerializationInfo AIInfo, StreamingContext AIContext)
    : base(AIInfo, AIContext)
    {
    }
    
    #endregion
    
    #region Constructors
    
    internal TLicenseOpen(TActivationSettings AIActivationSettings, string AICorporation)
    : base(AIActivationSettings, AICorporation)
    {
    }
    
    #endregion
    
    #region Overwritings
    
    protected override Guid GetLicenseTypeID()
    {
      return new Guid("4750537F-CECF-4E39-A537-584C27EF7981");
    }
    
    protected override bool ValidateHardwareID(string AIHardwareID, ref string ARError)
    {
      return true;
    }

    #endregion
  }
}
