/*
 * Declares a parameterless delegate that returns a value of type TOutput.
 */
namespace nsBELLATIA.nsFramework.ns20
{
  internal delegate TOutput TFunc<TOutput>();
}
