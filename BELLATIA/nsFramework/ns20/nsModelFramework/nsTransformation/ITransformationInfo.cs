/*
 * Transformation bookkeeping that maps node IDs to nodes, looks nodes up by ID and records log
 * entries of a given TLogTypes severity.
 */
using System;
using nsBELLATIA.nsFramework.ns20.nsModelFramework.nsModel;

namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsTransformation
{
  public interface ITransformationInfo
  {
    void AddMapping(Guid AINodeID, INode AINode);
    INode SearchMapping(Guid AINodeID);

    void AddLog(TLogTypes AILogType, string AIMessage);
  }

  public enum TLogTypes
  {
    Info,
    Warning,
    Error
  }
}
