/*
 * Contract for moving resources out of and into a TResourceDataTable.
 */
namespace nsBELLATIA.nsFramework.ns35.nsResourceHandling
{
  public interface IResourceHandler
  {
    void Export(TResourceDataTable AITable);

    void Import(TResourceDataTable AITable);
  }
}
