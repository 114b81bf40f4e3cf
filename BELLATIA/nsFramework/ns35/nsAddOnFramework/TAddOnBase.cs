/*
 * Base for add-ons that a host attaches and detaches, where the stored host reference is the only
 * attached state. Attach checks that the add-on is detached and that the host is non-null, stores
 * the host, then calls OnAttach. Detach calls OnDetach while the host is still stored and only
 * then clears it, so overrides of both hooks can read Host.
 */
namespace nsBELLATIA.nsFramework.ns35.nsAddOnFramework
{
  using System.Windows;

  using nsBELLATIA.nsFramework.ns20.nsAddOnFramework;
  using System;

  public abstract class TAddOnBase : DependencyObject, IAddOn
  {
    #region Constructors

    protected TAddOnBase()
    {
    }

    #endregion

    #region Fields

    private IAddOnHost _host;

    #endregion

    #region Protected Methods

    protected void AssertDetached()
    {
      // Makes a second Attach without a Detach in between throw instead of replacing the current
      // host.
      if (this.IsAttached) throw new InvalidOperationException("IsAttached");
    }

    protected void AssertAttached()
    {
      if (!this.IsAttached) throw new InvalidOperationException("!IsAttached");
    }

    protected virtual void OnAttach()
    {
    }

    protected virtual void OnDetach()
    {
    }

    #endregion

    #region Protected Properties

    /// <summary>
    /// Throws when detached, so subclasses can read the host only between Attach and Detach.
    /// </summary>
    protected IAddOnHost Host
    {
      get
      {
        this.AssertAttached();
        return this._host;
      }
    }

    #endregion

    #region IAddOn

    #region Methods

    public void Attach(IAddOnHost AIHost)
    {
      this.AssertDetached();

      if (AIHost == null) throw new ArgumentNullException("AIHost");

      this._host = AIHost;
      this.OnAttach();
    }

    public void Detach(IAddOnHost AIHost)
    {
      this.AssertAttached();

      this.OnDetach();
      this._host = null;
    }

    #endregion

    #region Properties

    public bool IsAttached
    {
      get
      {
        return null != this._host;
      }
    }

    #endregion

    #endregion
  }
}
