/*
 * Logging contract that writes an object or message, optionally tagged with a category string or a
 * TraceEventType.
 */
using System;

namespace nsBELLATIA.nsFramework.ns20.nsLogging
{
  public interface ILogger
  {
    void Write(Object AIValue);
    void Write(String AIMessage);
    void Write(Object AIValue, String AICategory);
    void Write(String AIMessage, String AICategory);
    void Write(object AIValue, System.Diagnostics.TraceEventType AIEventType);
    void Write(string AIMessage, System.Diagnostics.TraceEventType AIEventType);
  }
}
