/*
 * Describes a model by a type name and a version.
 */
using System;

namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsModel
{
  public interface IModelInfo
  {
    String ModelType { get; }
    Version ModelVersion { get; }
  }
}
