/*
 * Internal license container storage: initialized from a connection string, it adds, removes and
 * resets licenses, backs up, restores and reports changes.
 */
namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  internal interface ILicenseContainerStore
  {
    void Init(string AILicenseConnection);
    void AddLicense(TLicense AILicense);
    void RemoveLicense(TLicense AILicense);
    void Reset(TProduct AIProduct, bool AIIsDestroyed);
    void DeInit();
    void CreateBackup(string AIPath);
    void RestoreBackup(string AIPath);
    TLicenseContainer GetLicenseContainer();
    bool IsInitialized();
    bool HasChanged();
  }
}
