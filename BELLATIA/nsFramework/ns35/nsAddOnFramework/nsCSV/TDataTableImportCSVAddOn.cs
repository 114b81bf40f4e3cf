/*
 * Imports CSV records into a DataTable that is bound to the host's DataContext. The base class
 * builds a TCSVReader from the clipboard or a file and calls ImportFromCSVReader. That method
 * reads the first line, turns the reader into a table with TDataTableSerializer, checks that every
 * parsed column exists in Data, and then copies the rows one by one. Failures are collected
 * instead of thrown and are reported together through RaiseImportError.
 */
namespace nsBELLATIA.nsFramework.ns35.nsAddOnFramework.nsCSV
{
  using System.Collections.Generic;
  using System.Data;
  using System.Windows;
  using System;
  using nsBELLATIA.nsFramework.ns20.nsData;
  using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;

  public class TDataTableImportCSVAddOn : TImportCSVAddOn
  {
    #region Constructors

    public TDataTableImportCSVAddOn()
    {
    }

    #endregion

    #region Dependency Properties

    /// <summary>
    /// Target of the binding that the base class sets on attach. While it is null, an import does
    /// nothing.
    /// </summary>
    public static readonly DependencyProperty DataProperty =
      DependencyProperty.Register("Data", typeof(DataTable), typeof(TDataTableImportCSVAddOn));

    #endregion
    #region Properties

    public DataTable Data
    {
      get
      {
        return (DataTable)this.GetValue(DataProperty);
      }
      set
      {
        this.SetValue(DataProperty, value);
      }
    }
    #endregion
    #region Private Methods

    /// <summary>
    /// Throws on the first imported column whose name is missing from Data. Extra columns in Data
    /// are allowed. Example: CSV columns A,B against Data columns A,B,C passes; CSV columns A,D
    /// throws and names D.
    /// </summary>
    private void AssertImportColumnsAvailable(DataColumnCollection AIImportColumns)
    {
      foreach (DataColumn loColumn in AIImportColumns)
      {
        if (!this.Data.Columns.Contains(loColumn.ColumnName)) throw new InvalidOperationException(string.Format(TDataTableImportCSVAddOnRES.Exception_ColumnNotFound, loColumn.ColumnName));
      }
    }

    #endregion

    #region Overridings

    protected override bool CanExecuteImportClipboard()
    {
      // Uses the same check as ExecuteImportClipboard, so the command is enabled only while the
      // clipboard holds non-empty text.
      var loDataObject = Clipboard.GetDataObject();
      if (loDataObject == null) return false;
      var lsData = loDataObject.GetData(typeof(string)) as string;
      if (string.IsNullOrEmpty(lsData)) return false;
      return true;
    }

    protected override bool CanExecuteImportFile()
    {
      return true;
    }

    protected override void ImportFromCSVReader(TCSVReader AIReader)
    {
      // This check comes before the reader check, so a missing target table skips the import
      // without an error.
      if (this.Data == null) return;
      if (AIReader == null) throw new ArgumentNullException("AIReader");

      // read first line to determine header columns
      if (!AIReader.ReadNextLine()) return;

      TDataTableSerializer loSerializer = new TDataTableSerializer();

      // Errors from parsing or from the column check stop the whole import and end up in the outer
      // catch. Errors from a single row are caught for that row only, so the remaining rows are
      // still imported.
      List<Exception> lErrors = new List<Exception>();
      try
      {
        DataTable loDataTable = loSerializer.FromCSV(AIReader);

        this.AssertImportColumnsAvailable(loDataTable.Columns);

        foreach (DataRow loRow in loDataTable.Rows)
        {
          try
          {
            // A row that fails here is recorded and skipped; rows imported before it stay in Data.
            this.Data.ImportRow(loRow);
          }
          catch (Exception ex)
          {
            lErrors.Add(ex);
          }
        }
      }
      catch (Exception ex)
      {
        lErrors.Add(ex);
      }

      // Sends at most one report per import, carrying every collected exception. Example: three
      // rejected rows give one report with three messages.
      if (lErrors.Count <= 0) return;
      this.RaiseImportError(lErrors.ToArray());
    }

    protected override DependencyProperty Target
    {
      get
      {
        return DataProperty;
      }
    }

    protected override string Path
    {
      get
      {
        // Resolves to the property name "DataContext", so with the host as binding source, Data
        // follows the host's DataContext.
        return FrameworkElement.DataContextProperty.Name;
      }
    }

    #endregion
  }
}
