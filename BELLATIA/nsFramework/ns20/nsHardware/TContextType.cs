/*
 * Lists the system areas a hardware context can query; THardwareIDConfigurationWMI creates one
 * context for every member.
 */
using System;
using System.Management;

using nsBELLATIA.nsFramework.ns20.nsLogging;
using nsBELLATIA.nsFramework.ns20.nsXml;

namespace nsBELLATIA.nsFramework.ns20.nsHardware
{
  internal enum TContextType
  {
    OperatingSystem,
    BIOS,
    ComputerSystemProduct,
    Processor,
    OnBoardDevice,
    PhysicalMedia,
    PhysicalMemory,
    NetworkAdapter,
    BaseBoard
  }
}
