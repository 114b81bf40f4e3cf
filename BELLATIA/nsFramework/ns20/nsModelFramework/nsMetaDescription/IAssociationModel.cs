/*
 * Registry of association nodes that can be added, removed and searched by source type.
 */
using System;

namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsMetaDescription
{
  public interface IAssociationModel
  {
    void RegisterAssociation(IAssociationNode AIAssociationNode);
    void UnregisterAssociation(IAssociationNode AIAssociationNode);
    IAssociationNode[] SearchAssociationsBySourceType(Type AISourceType);
  }
}
