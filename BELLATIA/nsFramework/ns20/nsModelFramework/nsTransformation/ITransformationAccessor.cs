/*
 * Typed reading and writing of fields addressed by name.
 */
namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsTransformation
{
  public interface ITransformationAccessor
  {
    void SetField<TypeField>(string AIFieldName, TypeField AIValue);
    TypeField GetField<TypeField>(string AIFieldName);
  }
}
