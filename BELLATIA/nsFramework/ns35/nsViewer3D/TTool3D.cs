/*
 * Base for interactive tools on a TViewer3D. Subclasses connect to and disconnect from a viewer
 * and respond to mouse down, move, up and wheel events on a Viewport3D. The public Mouse methods
 * reject null arguments and then forward to protected virtual hooks that do nothing by default, so
 * a tool overrides only the events it needs. Tools start enabled; the forwarding methods do not
 * read IsEnabled.
 */
namespace nsBELLATIA.nsFramework.ns35.nsViewer3D
{
  using System;
  using System.Windows.Controls;
  using System.Windows.Input;

  public abstract class TTool3D
  {
    #region Constructors

    public TTool3D()
    {
      // A tool is enabled from creation until IsEnabled is set to false.
      this._bIsEnabled = true;
    }

    #endregion
    #region Fields

    private bool _bIsEnabled;

    #endregion
    #region Protected Properties

    /// <summary>
    /// Only the tool and its subclasses can set this. Nothing in this class assigns it, so it is
    /// null until a subclass does.
    /// </summary>
    protected TViewer3D Viewer { get; set; }

    #endregion
    #region Methods

    /// <summary>
    /// Each tool decides how to connect and disconnect, including whether to store the viewer in
    /// Viewer.
    /// </summary>
    public abstract void ConnectViewer(TViewer3D AIViewer);

    public abstract void DisconnectViewer();

    protected virtual void OnMouseDown(Viewport3D AIViewSource, MouseButtonEventArgs AIMouseArgs)
    {
    }

    protected virtual void OnMouseMove(Viewport3D AIViewSource, MouseEventArgs AIMouseArgs)
    {
    }

    protected virtual void OnMouseUp(Viewport3D AIViewSource, MouseButtonEventArgs AIMouseArgs)
    {
    }

    protected virtual void OnMouseWheel(Viewport3D AIViewSource, MouseWheelEventArgs AIMouseArgs)
    {
    }

    /// <summary>
    /// Checks both arguments before the hook, so overrides can use them without null checks.
    /// MouseMove, MouseUp and MouseWheel follow the same pattern.
    /// </summary>
    public void MouseDown(Viewport3D AIViewSource, MouseButtonEventArgs AIMouseArgs)
    {
      if (AIViewSource == null) throw new ArgumentNullException("AIViewSource");

      if (AIMouseArgs == null) throw new ArgumentNullException("AIMouseArgs");

      this.OnMouseDown(AIViewSource, AIMouseArgs);
    }

    public void MouseMove(Viewport3D AIViewSource, MouseEventArgs AIMouseArgs)
    {
      if (AIViewSource == null) throw new ArgumentNullException("AIViewSource");

      if (AIMouseArgs == null) throw new ArgumentNullException("AIMouseArgs");

      this.OnMouseMove(AIViewSource, AIMouseArgs);
    }

    public void MouseUp(Viewport3D AIViewSource, MouseButtonEventArgs AIMouseArgs)
    {
      if (AIViewSource == null) throw new ArgumentNullException("AIViewSource");

      if (AIMouseArgs == null) throw new ArgumentNullException("AIMouseArgs");

      this.OnMouseUp(AIViewSource, AIMouseArgs);
    }

    public void MouseWheel(Viewport3D AIViewSource, MouseWheelEventArgs AIMouseArgs)
    {
      if (AIViewSource == null) throw new ArgumentNullException("AIViewSource");

      if (AIMouseArgs == null) throw new ArgumentNullException("AIMouseArgs");

      this.OnMouseWheel(AIViewSource, AIMouseArgs);
    }

    #endregion
    #region Properties

    public bool IsEnabled
    {
      get
      {
        return this._bIsEnabled;
      }
      set
      {
        this._bIsEnabled = value;
      }
    }
    #endregion
  }
}
