/*
 * Holds the separators that split CSV text into values and records, as four string dependency
 * properties that can be set or bound on each add-on. Text read from files defaults to a semicolon
 * between values and Environment.NewLine between records. Clipboard text defaults to a tab between
 * values and Environment.NewLine between records.
 */
namespace nsBELLATIA.nsFramework.ns35.nsAddOnFramework.nsCSV
{
  using System;
  using System.Windows;

  public abstract class TCSVAddOn : TBindingAddOn
  {
    #region Constructors

    protected TCSVAddOn()
    {
    }

    #endregion

    #region Dependency Properties

    /// <summary>
    /// Each property keeps the default from its UIPropertyMetadata until a value is set or bound.
    /// </summary>
    public static readonly DependencyProperty ValueSeperatorFileProperty =
      DependencyProperty.Register("ValueSeperatorFile", typeof(string), typeof(TCSVAddOn),
      new UIPropertyMetadata(";"));

    public static readonly DependencyProperty RecordSeperatorFileProperty =
      DependencyProperty.Register("RecordSeperatorFile", typeof(string), typeof(TCSVAddOn),
      new UIPropertyMetadata(Environment.NewLine));

    /// <summary>
    /// A tab is the clipboard default, matching the tab-separated text that spreadsheet
    /// applications commonly put on the clipboard.
    /// </summary>
    public static readonly DependencyProperty ValueSeperatorClipboardProperty =
      DependencyProperty.Register("ValueSeperatorClipboard", typeof(string), typeof(TCSVAddOn),
      new UIPropertyMetadata("\t"));

    public static readonly DependencyProperty RecordSeperatorClipboardProperty =
      DependencyProperty.Register("RecordSeperatorClipboard", typeof(string), typeof(TCSVAddOn),
      new UIPropertyMetadata(Environment.NewLine));

    #endregion
    #region Properties

    /// <summary>
    /// Wrapper over the dependency property. The cast in the getter relies on the registration as
    /// typeof(string), which makes SetValue reject values of other types.
    /// </summary>
    public string ValueSeperatorFile
    {
      get
      {
        return (string)this.GetValue(ValueSeperatorFileProperty);
      }
      set
      {
        this.SetValue(ValueSeperatorFileProperty, value);
      }
    }

    public string RecordSeperatorFile
    {
      get
      {
        return (string)this.GetValue(RecordSeperatorFileProperty);
      }
      set
      {
        this.SetValue(RecordSeperatorFileProperty, value);
      }
    }

    public string ValueSeperatorClipboard
    {
      get
      {
        return (string)this.GetValue(ValueSeperatorClipboardProperty);
      }
      set
      {
        this.SetValue(ValueSeperatorClipboardProperty, value);
      }
    }

    public string RecordSeperatorClipboard
    {
      get
      {
        return (string)this.GetValue(RecordSeperatorClipboardProperty);
      }
      set
      {
        this.SetValue(RecordSeperatorClipboardProperty, value);
      }
    }
    #endregion
  }
}
