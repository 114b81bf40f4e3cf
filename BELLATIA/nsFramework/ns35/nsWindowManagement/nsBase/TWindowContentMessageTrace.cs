/*
 * Trace hooks called when window-content messages are sent and delivered. Each Write method is
 * marked Conditional("DEBUG"), so calls to it are compiled away in builds without DEBUG. Each hook
 * runs the timestamp step and then checks, through reflection on a private Dispatcher field,
 * whether the given dispatcher has processing disabled.
 */
namespace nsBELLATIA.nsFramework.ns35.nsWindowManagement.nsBase
{
  using System;
  using System.Diagnostics;
  using System.IO;
  using System.Reflection;
  using System.Windows.Threading;

  using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;

  internal class TWindowContentMessageTrace
  {
    #region Constructors

    internal TWindowContentMessageTrace()
    {
    }

    #endregion

    #region Privat Methods
    
    /// <summary>
    /// Adds a TextWriterTraceListener on a new text file whose name comes from a resource format
    /// string and a fresh Guid, so each call writes to a different file.
    /// </summary>
    [Conditional("DEBUG")]
    private void SetListener()
    {
      TextWriterTraceListener loListener = new TextWriterTraceListener(File.CreateText(string.Format(TWindowContentMessageTraceRES.Value_TraceFile, Guid.NewGuid().ToString())));
      Debug.Listeners.Add(loListener);
    }

    private void WriteTimestampLine()
    {
    }

    /// <summary>
    /// Reads a non-public int instance field of the Dispatcher, named by a resource string, and
    /// treats any count above zero as disabled: 2 gives true, 0 gives false. If the field is not
    /// found, the result is false. A reflection failure is passed to the exception policy, and the
    /// method then also returns false.
    /// </summary>
    private bool IsDispatcherDisabled(Dispatcher AIDispatcher)
    {
      try
      {
        var loFrameworkType = AIDispatcher.GetType();
        var loDisableProcessingField = loFrameworkType.GetField(TWindowContentMessageTraceRES.Value_DispatcherDisableField, BindingFlags.NonPublic | BindingFlags.Instance);
        if (loDisableProcessingField == null) return false;

        var lnDisableProcessingCount = (int)loDisableProcessingField.GetValue(AIDispatcher);
        return (0 < lnDisableProcessingCount);
      }
      catch (Exception exc)
      {
        TExceptionPolicy.HandleException(exc, TWindowContentMessageTraceRES.Exception_PolicyName);
      }

      return false;
    }

    private void WriteDispatcherDisabled(Dispatcher AIDispatcher)
    {
      this.IsDispatcherDisabled(AIDispatcher);
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Conditional("DEBUG") removes calls to this method, including the evaluation of their
    /// arguments, from callers compiled without DEBUG.
    /// </summary>
    [Conditional("DEBUG")]
    internal void WriteBeginDeliverMessage(TWindowContentMessage AIMessage, Dispatcher AIDispatcher)
    {
      this.WriteTimestampLine();
      this.WriteDispatcherDisabled(AIDispatcher);
    }

    [Conditional("DEBUG")]
    internal void WriteEndDeliverMessage(TWindowContentMessage AIMessage, Dispatcher AIDispatcher)
    {
      this.WriteTimestampLine();
      this.WriteDispatcherDisabled(AIDispatcher);
    }

    [Conditional("DEBUG")]
    internal void WriteNewSendAsyncMessage(TWindowContentMessage AIMessage, Dispatcher AIDispatcher)
    {
      this.WriteTimestampLine();
      this.WriteDispatcherDisabled(AIDispatcher);
    }

    [Conditional("DEBUG")]
    internal void WriteNewSendSyncMessage(TWindowContentMessage AIMessage, Dispatcher AIDispatcher)
    {
      this.WriteTimestampLine();
      this.WriteDispatcherDisabled(AIDispatcher);
    }

    #endregion
  }
}
