/*
 * Read-only key and value pair, both typed as plain objects.
 */
using System;

namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsReferenceTypes
{
  public interface ILookup
  {
    Object Value
    {
      get;
    }

    Object Key
    {
      get;
    }
  }
}
