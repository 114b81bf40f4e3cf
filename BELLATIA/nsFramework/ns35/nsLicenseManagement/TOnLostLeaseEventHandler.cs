/*
 * Handler signature for LostLease, receiving the sender and the lost leases' event data.
 */
using System;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  public delegate void TOnLostLeaseEventHandler(Object AISender, TOnLostLeaseEventArgs AIEventArgs);
}
