/*
 * Provides the command handlers for importing CSV from the clipboard or from a file. The
 * CanExecute handlers forward to abstract checks. The Execute handlers repeat the check, build a
 * TCSVReader with the matching separator properties from TCSVAddOn, and pass it to the abstract
 * ImportFromCSVReader. Subclasses report collected problems through RaiseImportError, which calls
 * OnImportError (by default an exception dialog listing the messages) and then raises the
 * ImportError event. An exception that escapes these handlers goes to the exception policy and is
 * rethrown only if the policy returns true.
 */
namespace nsBELLATIA.nsFramework.ns35.nsAddOnFramework.nsCSV
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows.Forms;
  using System.IO;

  using nsBELLATIA.nsFramework.ns20.nsData;
  using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;
  using nsBELLATIA.nsFramework.ns20.nsWinForms;

  public abstract class TImportCSVAddOn : TCSVAddOn
  {
    #region Constructors

    protected TImportCSVAddOn()
    {
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// standard import error handler used to show errors to the user
    /// </summary>
    /// <param name="AIEventArgs"></param>
    protected virtual void OnImportError(TImportErrorEventArgs AIEventArgs)
    {
      // ask framework to display all exceptions
      var loMessages = AIEventArgs.Errors.Select( ex => ex.Message );
      // Only each exception's Message is shown; types and stack traces are not passed to the
      // dialog.
      TExceptionDialog.ShowDialog( TImportCSVAddOnRES.Info_ExceptionDialogTitle, loMessages.ToArray() );
    }

    /// <summary>
    /// Builds a single event-args object and gives it to both OnImportError and the subscribers, so
    /// both see the same error list. If the dialog or a handler throws, the policy decides whether
    /// to rethrow.
    /// </summary>
    protected void RaiseImportError(IEnumerable<Exception> AIErrors)
    {
      try
      {
        TImportErrorEventArgs loArgs = new TImportErrorEventArgs(AIErrors);
        this.OnImportError(loArgs);

        // Subscribers run only after OnImportError has returned.
        if (this.ImportError != null) this.ImportError(this, loArgs);
      }
      catch (Exception exc)
      {
        // When the policy returns true, throw; rethrows the original exception with its stack
        // trace; otherwise the exception is swallowed here.
        if (TExceptionPolicy.HandleException(exc, TImportCSVAddOnRES.Exception_PolicyName)) throw;
      }
    }

    #endregion

    #region Abstract Methods

    protected abstract bool CanExecuteImportClipboard();
    protected abstract bool CanExecuteImportFile();
    protected abstract void ImportFromCSVReader(TCSVReader reader);

    #endregion
    #region Public Methods

    /// <summary>
    /// Public overload with the CanExecuteRoutedEventHandler signature, so it can be wired into a
    /// CommandBinding. Only its parameters set it apart from the abstract check.
    /// </summary>
    public void CanExecuteImportClipboard(object AISender, System.Windows.Input.CanExecuteRoutedEventArgs AIEventArgs)
    {
      AIEventArgs.CanExecute = this.CanExecuteImportClipboard();
    }

    public void CanExecuteImportFile(object AISender, System.Windows.Input.CanExecuteRoutedEventArgs AIEventArgs)
    {
      AIEventArgs.CanExecute = this.CanExecuteImportFile();
    }

    public void ExecuteImportClipboard(object AISender, System.Windows.Input.ExecutedRoutedEventArgs AIEventArgs)
    {
      try
      {
        // Execute can run without a prior CanExecute query, so the check is repeated here. A
        // failed check throws into the catch below and goes to the policy.
        if (!this.CanExecuteImportClipboard()) throw new InvalidOperationException("!CanExecuteImportClipboard");

        var loDataObject = Clipboard.GetDataObject();
        // If the clipboard no longer holds usable text at this point, the command ends without
        // importing.
        if (loDataObject == null) return;
        var lsData = loDataObject.GetData(typeof(string)) as string;
        if (string.IsNullOrEmpty(lsData)) return;

        // Clipboard text is split with the clipboard separators, a tab and a newline by default.
        TCSVReader loReader = new TCSVReader(lsData, this.ValueSeperatorClipboard, this.RecordSeperatorClipboard);
        this.ImportFromCSVReader(loReader);
      }
      catch (Exception exc)
      {
        if (TExceptionPolicy.HandleException(exc, TImportCSVAddOnRES.Exception_PolicyName)) throw;
      }
    }

    public void ExecuteImportFile(object AISender, System.Windows.Input.ExecutedRoutedEventArgs AIEventArgs)
    {
      try
      {
        if (!this.CanExecuteImportFile()) throw new InvalidOperationException("!CanExecuteImportFile");

        OpenFileDialog loFileDialog = new OpenFileDialog();
        loFileDialog.Filter = TImportCSVAddOnRES.Info_ImportFileFilter;
        loFileDialog.Title = TImportCSVAddOnRES.Info_ImportFileTitle;

        // Cancelling the dialog ends the command without importing anything.
        if (DialogResult.OK != loFileDialog.ShowDialog()) return;

        // The file stream stays open only while ImportFromCSVReader runs, so the reader cannot be
        // used after that call returns.
        using (FileStream file = File.OpenRead(loFileDialog.FileName))
        {
          TCSVReader loReader = new TCSVReader(file, this.ValueSeperatorFile, this.RecordSeperatorFile);
          this.ImportFromCSVReader(loReader);
        }
      }
      catch (Exception exc)
      {
        if (TExceptionPolicy.HandleException(exc, TImportCSVAddOnRES.Exception_PolicyName)) throw;
      }
    }

    #endregion

    #region Events

    /// <summary>
    /// Raised by RaiseImportError with the collected exceptions after OnImportError has run.
    /// </summary>
    public event EventHandler<TImportErrorEventArgs> ImportError;

    #endregion
  }
}
