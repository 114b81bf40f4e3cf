/*
 * Exposes an association's collection, identifier and target object, all read-only.
 */
using System;

namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsMetaDescription
{
  public interface IAssociationExtender
  {
    TAssociationCollection Collection { get; }

    Guid ID { get; }
    
    Object Target {get;}
  }
}
