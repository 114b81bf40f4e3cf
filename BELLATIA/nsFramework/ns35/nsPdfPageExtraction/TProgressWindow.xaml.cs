/*
 * A WPF window with one method of its own, SetProgressValue, which writes a value from 0 to 100 to
 * the _pbBar control.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace nsBELLATIA.nsFramework.ns35.nsPdfPageExtraction
{
  /// <summary>
  /// Implements a simple Modal Progress Window.
  /// </summary>
  public partial class TProgressWindow : System.Windows.Window
  {
    #region Constructors, destructor
    public TProgressWindow()
      : base()
    {
      InitializeComponent();
    }
    #endregion

    #region Public methods
    public void SetProgressValue(int AIValue)
    {
      // Values outside 0 to 100, such as -1 or 101, throw before the bar is changed, so it keeps
      // its previous value.
      if (AIValue < 0 || AIValue > 100)
        throw new ArgumentOutOfRangeException("AIValue");

      _pbBar.Value = AIValue;
    }
    #endregion
  }
}
