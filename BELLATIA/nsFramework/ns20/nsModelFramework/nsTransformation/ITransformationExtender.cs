/*
 * Exposes an accessor for reading and writing a transformation's named fields.
 */
namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsTransformation
{
  public interface ITransformationExtender
  {
    ITransformationAccessor Accessor { get; }
  }
}
