/*
 * Mutable progress state holding a percentage and message text.
 */
namespace nsBELLATIA.nsFramework.ns35.nsThreading
{
  public struct TWorkItemState
  {
    public int Percent;
    public string Message;    
  }
}
