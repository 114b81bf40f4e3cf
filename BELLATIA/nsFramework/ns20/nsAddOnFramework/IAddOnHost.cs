/*
 * Contract for a host that registers and unregisters add-ons and looks one up by type.
 */
namespace nsBELLATIA.nsFramework.ns20.nsAddOnFramework
{
  public interface IAddOnHost
  {
    void RegisterAddOn(IAddOn AIAddOn);
    void UnregisterAddOn(IAddOn AIAddOn);
    T GetAddOn<T>()
      where T: class, IAddOn;
  }
}
