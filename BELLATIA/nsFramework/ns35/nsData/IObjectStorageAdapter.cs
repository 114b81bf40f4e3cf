/*
 * Storage back end contract: opening reports a queue limit and a check interval, and batches are
 * processed until closing.
 */
using System;

namespace nsBELLATIA.nsFramework.ns35.nsData
{
  public interface IObjectStorageAdapter<TypeObjectStorage>
  {
    void OpenStorage(out int AOMaxQueueSize, out TimeSpan AOCheckStorageIntervall);

    void ProcessStorage(TypeObjectStorage[] AObjectStorageList);

    void CloseStorage();
  }
}
