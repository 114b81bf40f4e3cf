using System;
using System.Runtime.InteropServices;

namespace nsBELLATIA.nsFramework.ns20.nsHardware
{
	/// <summary>
	/// SP_DEVINFO_DATA, the device entry TDeviceInfo passes to setupapi (cbSize 28).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal class TDevInfoData
	{
		/// <summary>
		/// Sequential layout follows the field order, so the fields must keep the native order.
		/// cbSize has to be set before the call.
		/// </summary>
		public int cbSize;
		public Guid ClassGuid;
		public int DevInst;
		public int Reserved;
	}
}
