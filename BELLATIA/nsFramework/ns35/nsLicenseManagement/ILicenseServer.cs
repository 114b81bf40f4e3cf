/*
 * Server contract for listing licenses, locking them into leases, and unlocking or refreshing
 * leases; RefreshLease replaces the lease by reference, and the heartbeat treats null as lost.
 */
using System.Collections.Generic;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  public interface ILicenseServer
  {
    IEnumerable<TLicense> GetAvailableLicenses();
    IEnumerable<TLicense> GetAvailableLicensesForProductApplication(TProduct AIProduct, string AIApplicationName);
    TLicenseLease LockLicense(TLicense AILicense);
    void UnlockLicense(TLicenseLease AILease);
    void RefreshLease(ref TLicenseLease AILease);
    void Open();
    void Close();
    bool IsOpen { get; }
  }
}
