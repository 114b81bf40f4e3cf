/*
 * Event data carrying the exceptions collected during an import; only this assembly can construct
 * it, and Errors never changes afterwards.
 */
using System;
using System.Collections.Generic;
using nsBELLATIA.nsFramework.ns35.nsAddOnFramework.nsCSV;

namespace nsBELLATIA.nsFramework.ns35.nsAddOnFramework.nsCSV
{
  public class TImportErrorEventArgs: EventArgs
  {
    internal TImportErrorEventArgs(IEnumerable<Exception> AIErrors)
    {
      Errors = AIErrors;
    }

    public IEnumerable<Exception> Errors
    {
      get;
      private set;
    }
  }
}
