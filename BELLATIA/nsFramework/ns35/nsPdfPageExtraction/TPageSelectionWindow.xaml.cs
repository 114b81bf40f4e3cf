using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace nsBELLATIA.nsFramework.ns35.nsPdfPageExtraction
{
  /// <summary>
  /// Implements a simple Modal Window to select a page of a Pdf Document.
  /// </summary>
  public partial class TPageSelectionWindow : System.Windows.Window
  {
    #region Constructors, destructor
    public TPageSelectionWindow()
      : base()
    {
      InitializeComponent();
    }
    #endregion

    #region Private methods
    /// <summary>
    /// OK is ignored while nothing is selected. Setting DialogResult on a modal window closes it.
    /// </summary>
    private void _bOk_Click(object sender, RoutedEventArgs e)
    {
      if (_lbPages.SelectedIndex < 0)
        return;

      DialogResult = true;
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Shows the PageLabels and lets the user choose one.
    /// </summary>
    /// <param name="AIPageLabels">The PageLabels of the Pdf Document.</param>
    /// <param name="AIOwner">The owner window, or null.</param>
    /// <returns>The 0-based index of the chosen page, negative when cancelled.</returns>
    public static int Show(IEnumerable<string> AIPageLabels, Window AIOwner)
    {
      if (AIPageLabels == null)
        throw new ArgumentNullException("AIPageLabels");

      TPageSelectionWindow lWindow = new TPageSelectionWindow();
      if (AIOwner != null)
        lWindow.Owner = AIOwner;

      lWindow._lbPages.ItemsSource = AIPageLabels.ToList();
      // The first page is preselected so OK can be pressed right away.
      lWindow._lbPages.SelectedIndex = 0;

      // ShowDialog gives false or null when the window is closed without OK, and both return -1.
      if (lWindow.ShowDialog() != true)
        return -1;

      return lWindow._lbPages.SelectedIndex;
    }
    #endregion
  }
}
