/*
 * Event data for a cancellable step, carrying a Reason text that both constructors set to an empty
 * string rather than null; AICancel presets the Cancel flag.
 */
using System.ComponentModel;



namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  public class TLicenseServerOpeningEventArgs : CancelEventArgs
  {
    #region .construction.
    
    public TLicenseServerOpeningEventArgs() : base()
    {
      Reason = string.Empty;
    }


    public TLicenseServerOpeningEventArgs(bool AICancel) : base(AICancel)
    {
      Reason = string.Empty;
    }

    #endregion


    #region .property.

    public string Reason { get; set; }

    #endregion
  }
}
