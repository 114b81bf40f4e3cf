/*
 * Event handler signature receiving the sender and TLicenseServerOpeningEventArgs data.
 */
namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  public delegate void TLicenseServerOpeningEventHandler(object AISender, TLicenseServerOpeningEventArgs AREventArgs);
}
