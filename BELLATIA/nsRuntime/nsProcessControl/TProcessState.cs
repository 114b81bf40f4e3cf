/*
 * States that TProcessControl.AktState reports; psStopping also covers a process that was never
 * started.
 */
namespace nsBELLATIA.nsRuntime.nsProcessControl {
  public enum TProcessState {
    psStopping= 0,
    psRunning= 1,
  }
}
