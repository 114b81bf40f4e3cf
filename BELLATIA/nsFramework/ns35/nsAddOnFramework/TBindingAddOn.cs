/*
 * While attached, binds a dependency property chosen by the subclass to a path on the host:
 * OnAttach creates a Binding with the host as Source, and OnDetach clears it.
 */
namespace nsBELLATIA.nsFramework.ns35.nsAddOnFramework
{
  using System.Windows;
  using System.Windows.Data;

  public abstract class TBindingAddOn : TAddOnBase
  {
    #region Protected Properties

    protected abstract string Path { get; }
    protected abstract DependencyProperty Target { get; }

    #endregion

    #region Overridings

    protected override void OnAttach()
    {
      base.OnAttach();

      var loBinding = new Binding(this.Path);
      loBinding.Source = this.Host;

      var loExpression = BindingOperations.SetBinding(this, this.Target, loBinding);
      // A binding that is not Active right after SetBinding goes to HandleBindingError, which does
      // nothing unless overridden; attaching still completes.
      if (loExpression.Status != BindingStatus.Active) this.HandleBindingError(loExpression);
    }

    protected override void OnDetach()
    {
      base.OnDetach();

      BindingOperations.ClearBinding(this, this.Target);
    }

    #endregion

    #region Protected Methods

    protected virtual void HandleBindingError(BindingExpressionBase AIBindingResult)
    {
    }

    #endregion
  }
}
