/*
 * Callback given the TValue sender and the proposed value, returning an object.
 */
using System;

namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsReferenceTypes
{
  public delegate Object TBeforeSetValue(TValue AISender, object AINewValue);
}
