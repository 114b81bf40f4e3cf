using System;
using System.ComponentModel;
using System.Security.Cryptography;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  /// <summary>
  /// Represents a License Info Data Type.
  /// </summary>
  public sealed class TLicenseInfo : TLicenseContainerConnection
  {
    #region Constructors, Destructors ...
    /// <summary>
    /// The class constructor.
    /// </summary>
    /// <param name="AIStoreType">The type of the License Store.</param>
    /// <param name="AILicenseConnection">The license connection string.</param>
    public TLicenseInfo(TLicenseContainerStoreType AIStoreType, string AILicenseConnection)
      : base(AIStoreType, AILicenseConnection)
    {}
    #endregion

    #region Public methods
    /// <summary>
    /// Asks the store, which the base class builds from the store type and connection string, on
    /// every call. Nothing is cached here.
    /// </summary>
    public TLicenseContainer GetLicenseContainer()
    {
      return this.LicenseStore.GetLicenseContainer();
    }
    #endregion
  }
}
