namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  /// <summary>
  /// Exception codes of the lease classes.
  /// </summary>
  internal enum eExceptionCode : uint
  {
    /// <summary>
    /// Explicit values keep each code stable when members are added or reordered.
    /// </summary>
    InstantiationFailure = 11
  }

  /// <summary>
  /// Class codes of the lease classes.
  /// </summary>
  internal enum eExceptionClass : uint
  {
    TLicenseLease = 23
  }

  /// <summary>
  /// Instance codes of <see cref="TLicenseLease"/>.
  /// </summary>
  internal enum eLicenseLeaseCase : uint
  {
    NoLicense = 1
  }
}
