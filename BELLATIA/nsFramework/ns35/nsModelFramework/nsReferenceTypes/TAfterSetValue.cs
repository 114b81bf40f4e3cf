/*
 * Callback receiving the TValue sender and its new value; it returns nothing.
 */
namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsReferenceTypes
{
  public delegate void TAfterSetValue(TValue AISender, object AINewValue);
}
