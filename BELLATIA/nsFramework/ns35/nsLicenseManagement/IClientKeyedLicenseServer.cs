/*
 * License server variant whose listing and locking calls also take a client key string, alongside
 * the keyless ILicenseServer members.
 */
using System.Collections.Generic;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  public interface IClientKeyedLicenseServer: ILicenseServer
  {
    IEnumerable<TLicense> GetAvailableLicenses(string AIClientKey);

    IEnumerable<TLicense> GetAvailableLicensesForProductApplication(TProduct AIProduct, string AIApplicationName, string AIClientKey);

    TLicenseLease LockLicense(TLicense AILicenseToLock, string AIClientKey);
  }
}
