/*
 * Serializable store type enum whose only member is FileIO, with value 0.
 */
using System;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  [Serializable()]
  public enum TLicenseContainerStoreType
  {
    FileIO = 0
  }
}
