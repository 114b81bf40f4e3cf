/*
 * Callback given the TValue sender and the current value, returning an object.
 */
using System;

namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsReferenceTypes
{
  public delegate Object TOnGetValue(TValue AISender, Object AICurrentValue);
}
