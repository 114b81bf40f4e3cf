/*
 * Describes one association from a source type to a target type, with name, min and max counts and
 * a direction flag.
 */
using System;

using nsBELLATIA.nsFramework.ns20.nsModelFramework.nsModel;

namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsMetaDescription
{
  public interface IAssociationNode
  {
    int Max { get; }
    int Min { get; }
    String Name { get; }
    Type SourceType { get; }
    Type TargetType { get; }
    Boolean IsForward { get; }
  }
}
