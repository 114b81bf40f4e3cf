/*
 * Contract for an object that appends its own text to a dump being built.
 */
using System.Text;

namespace nsBELLATIA.nsFramework.ns35.nsELExtension
{
  public interface IAttachment
  {
    void Write(StringBuilder ARDump);
  }
}
