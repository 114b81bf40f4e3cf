namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  /// <summary>
  /// Exception codes of the license store service.
  /// </summary>
  internal enum LicenseCommonResultCode : uint
  {
    /// <summary>
    /// Explicit uint values, so adding or reordering members never changes an existing number.
    /// </summary>
    LicenseTechRunningError = 13
  }

  /// <summary>
  /// Class codes of the license store service.
  /// </summary>
  internal enum LicenseServiceResultCode : uint
  {
    /// <summary>
    /// Explicit value, independent of member order.
    /// </summary>
    UnknownEntityType = 19
  }

  /// <summary>
  /// Instance codes of the license store service.
  /// </summary>
  internal enum LicenseServiceType : uint
  {
    LicenseStoreSevice = 1
  }

  /// <summary>
  /// Exception codes of <see cref="TLicense"/>.
  /// </summary>
  internal enum eLicenseError : uint
  {
    /// <summary>
    /// Explicit value, independent of member order.
    /// </summary>
    NullReferenceError = 11
  }

  /// <summary>
  /// Class codes of <see cref="TLicense"/>.
  /// </summary>
  internal enum eLicenseObject : uint
  {
    License = 10
  }
}
