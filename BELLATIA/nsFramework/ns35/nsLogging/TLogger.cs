using System;
using System.Diagnostics;
using nsBELLATIA.nsFramework.ns20.nsLogging;

namespace nsBELLATIA.nsFramework.ns35.nsLogging
{
  /// <summary>
  /// The public Logger Interface.
  /// </summary>
  public static class TLogger
  {
    #region Private fields
    /// <summary>
    /// Created on first use and kept for the rest of the process; once set, it is never replaced or
    /// retried.
    /// </summary>
    private static ILogger _loggerInstance;
    private static readonly object _loggerLock = new object();
    #endregion

    #region Private methods
    private static ILogger GetLoggerInstance()
    {
      // Every call takes the lock, so two threads cannot both create a logger. The null check and
      // the assignment both happen under it.
      lock (_loggerLock)
      {
        //Wurde die Instance schon mal erstellt?
        if (_loggerInstance == null)
        {
          //noch nicht
          try
          { 
            // If this constructor throws for any reason, the trace logger takes over for good and
            // the enterprise logger is not tried again.
            _loggerInstance = new TEnterpriseLogger(); 
          }
          catch (Exception e)
          { 
            //Wenn kein Enterprise Lib Initialize File vorhanden ist, oder aus sunst einem Grund eine Exception geworfen wird,
            //wird beim Erkennen derselben der Trace Logger instanziiert.
            _loggerInstance = new TTraceLogger();
            // The failure is logged through the fallback itself, so the fallback must already be
            // assigned at this point.
            _loggerInstance.Write(String.Format(TLoggerRES.Exception_EnterpriseLoggerInitFailed, e), TraceEventType.Error);
          }
        }
      }

      //gebe den internen Logger zurück..
      return _loggerInstance;
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Writes a Message in the Log File.
    /// </summary>
    /// <param name="AIMessage">The Message to store.</param>
    /// <param name="AIEventType">The Event Type of the Message.</param>
    public static void Write(string AIMessage, TraceEventType AIEventType)
    {
      // The event type is passed as its enum name. For example, TraceEventType.Error becomes the
      // category "Error".
      GetLoggerInstance().Write(AIMessage, AIEventType.ToString());
    }

    /// <summary>
    /// Writes a Value in the Log File.
    /// </summary>
    /// <param name="AIValue">The Value to store.</param>
    /// <param name="AIEventType">The Event Type of the Message.</param>
    public static void Write(object AIValue, TraceEventType AIEventType)
    {
      GetLoggerInstance().Write(AIValue, AIEventType.ToString());
    }

    /// <summary>
    /// Writes a Message in the Log File.
    /// </summary>
    /// <param name="AIMessage">The Message to store.</param>
    /// <param name="AICategory">The category of the Message.</param>
    public static void Write(string AIMessage, string AICategory)
    {
      GetLoggerInstance().Write(AIMessage, AICategory);
    }

    /// <summary>
    /// Writes a Value in the Log File.
    /// </summary>
    /// <param name="AIValue">The Value to store.</param>
    /// <param name="AICategory">The category of the Message.</param>
    public static void Write(object AIValue, string AICategory)
    {
      GetLoggerInstance().Write(AIValue, AICategory);
    }

    /// <summary>
    /// Writes a Message in the Log File.
    /// </summary>
    /// <param name="AIMessage">The Message to store.</param>
    public static void Write(string AIMessage)
    {
      GetLoggerInstance().Write(AIMessage);
    }

    /// <summary>
    /// Writes a Value in the Log File.
    /// </summary>
    /// <param name="AIValue">The Value to store.</param>
    public static void Write(object AIValue)
    {
      GetLoggerInstance().Write(AIValue);
    }
    #endregion
  }
}
