/*
 * Two process states; psStopping is first and therefore the default value.
 */
namespace nsBELLATIA.nsFramework.ns20.nsProcessControl
{
  #region Enumerations

  //Prozeß-Zustände
  public enum TProcessState
  {
    psStopping,
    psRunning
  }
  #endregion
}
