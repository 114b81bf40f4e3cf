namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  /// <summary>
  /// Handles instantiations of objects of the ILicenseContainerStore type.
  /// </summary>
  internal static class TLicenseContainerStoreFactory
  {
    #region Private methods
    /// <summary>
    /// Instantiates an object of the ILicenseContainerStore type.
    /// </summary>
    /// <param name="AIStoreType">Defines the license store type to be instantiated.</param>
    /// <returns>The license store instance.</returns>
    ///  <exception cref="TLicenseException">Thrown if the license store type is not supported.</exception>
    internal static ILicenseContainerStore Create(TLicenseContainerStoreType AIStoreType)
    {
      // Only FileIO maps to a store. Any other value, including enum members added later, falls to
      // the default branch and throws a TLicenseException tagged for the license store service.
      switch (AIStoreType)
      {
        case TLicenseContainerStoreType.FileIO:
          return new TLicenseContainerStoreFileIO();

        default:
          throw new TLicenseException((uint)LicenseCommonResultCode.LicenseTechRunningError, 
            (uint)LicenseServiceResultCode.UnknownEntityType, 
            (uint)LicenseServiceType.LicenseStoreSevice);
      }
    }
    #endregion
  }
}
