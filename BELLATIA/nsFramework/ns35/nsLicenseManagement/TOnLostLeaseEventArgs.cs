/*
 * Event data that carries a list of lost TLicenseLease objects; the constructor keeps the given
 * list reference, null included, and LostLeases returns that same list.
 */
using System;
using System.Collections.Generic;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  public class TOnLostLeaseEventArgs : EventArgs
  {
    private List<TLicenseLease> _lLostLeases;

    public TOnLostLeaseEventArgs(List<TLicenseLease> AILostLeases)
    {
      _lLostLeases = AILostLeases;
    }

    public List<TLicenseLease> LostLeases
    {
      get
      {
        return _lLostLeases;
      }
    }
  }
}
