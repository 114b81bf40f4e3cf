/*
 * Contract for an add-on that a host attaches and detaches, and that reports whether it is
 * attached.
 */
using System;

namespace nsBELLATIA.nsFramework.ns20.nsAddOnFramework
{
  public interface IAddOn
  {
    void Attach(IAddOnHost AIHost);
    void Detach(IAddOnHost AIHost);
    Boolean IsAttached { get; }
  }
}
