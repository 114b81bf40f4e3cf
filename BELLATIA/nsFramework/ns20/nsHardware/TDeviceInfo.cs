using System;
using System.Runtime.InteropServices;
using System.Text;

namespace nsBELLATIA.nsFramework.ns20.nsHardware
{
	internal class TDeviceInfo
	{
		public const int SPDRP_FRIENDLYNAME = 12;
		public const int SPDRP_DEVICEDESC = 0;
		public const int SPDRP_HARDWAREID = 1;

		public const string CLASS_DISPLAY = "DISPLAY";
		public const string CLASS_NET = "NET";
		public const string CLASS_PROCESSOR = "PROCESSOR";

		private const int DIGCF_PRESENT = 0x00000002;
		private const int MAX_DEV_LEN = 1000;

		[DllImport("kernel32.dll")]
		static private extern long GetVolumeInformation(string PathName, StringBuilder VolumeNameBuffer, UInt32 VolumeNameSize, ref UInt32 VolumeSerialNumber, ref UInt32 MaximumComponentLength, ref UInt32 FileSystemFlags, StringBuilder FileSystemNameBuffer, UInt32 FileSystemNameSize);

		/*
		SetupDiClassGuidsFromName
		http://msdn.microsoft.com/library/default.asp?url=/library/en-us/setupapi/setupapi/setupdiclassguidsfromnamea.asp
		.-1 in the C++ IntPtr.ToInt32.
		.Return True if success, otherwise False
		Inputs: 
		1) ClassName: The display name of the class for which to retrieve GUIDs.
		the Device classes are : USB, USBDevice, Disk drives, Processor, HDC, Keyboard, FDC, IDE, USBClass, Image, Media, Modem, MTD, Net, NOdrv, PCMCIA, PORTS, Printer, SCSIAdapter, SmartCardReader, System, USBDevice, volume, WCEUSBS
		ClassNameSize: the size, in characters, of the ClassGuidList buffer.
		Output: 
		1)Guids: A pointer to a buffer that receives the list of GUIDs 
		2)ReqSize: If ClassNameSize is too small, ReqSize contains the required size for the ClassGuidList buffer. 
		See for reference and also for getting the names for the SPDRP_ correct: http://msdn.microsoft.com/library/default.asp?url=/library/en-us/setupapi/setupapi/setupdigetdeviceregistrypropertya.asp
		or for the C++ or VB type, parameters etc. http://pinvoke.net/default.aspx/setupapi.SetupDiGetDeviceRegistryProperty
		*/
		[DllImport("setupapi.dll")]
		static extern private bool SetupDiClassGuidsFromNameA(string ClassN,
		  ref Guid guids, UInt32 ClassNameSize, ref UInt32 ReqSize);

		/*
		gets the required device information set
		http://msdn.microsoft.com/library/default.asp?url=/library/en-us/setupapi/setupapi/setupdigetclassdevs.asp
		note returns a pointer to set
		*/
		[DllImport("setupapi.dll")]
		static extern private IntPtr SetupDiGetClassDevsA(
		   ref Guid ClassGuid,
		   UInt32 Enumerator,
		   IntPtr hwndParent,
		   UInt32 Flags
		  );

		/*
		gets the name of the device for the passed guid managed class
		returns false if no more
		http://msdn.microsoft.com/library/default.asp?url=/library/en-us/setupapi/setupapi/setupdienumdeviceinfo.asp
		*/
		[DllImport("setupapi.dll")]
		static extern private bool SetupDiEnumDeviceInfo(
		  IntPtr DeviceInfoSet, UInt32 MemberIndex,
		  TDevInfoData DeviceInfoData
		  );

		/*
		you must destroy the info list
		for pinvoke, see http://pinvoke.net/default.aspx/setupapi.SetupDiDestroyDeviceInfoList
		http://msdn.microsoft.com/library/default.asp?url=/library/en-us/setupapi/setupapi/setupdidestroydeviceinfolist.asp
		*/
		[DllImport("setupapi.dll")]
		static extern private bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

		/*
		gets the device info for each member in IntPtr
		returns true if more or false if no more
		use GetLastWin32Error to tell.
		to get a list of devices, scroll through 
		DeviceInfoSet for a given DeviceInfoData for each MemberIndex
		http://msdn.microsoft.com/library/default.asp?url=/library/en-us/setupapi/setupapi/setupdigetdeviceregistryproperty.asp
		*/

		[DllImport("setupapi.dll")]
		static extern private bool SetupDiGetDeviceRegistryPropertyA(
		  IntPtr DeviceInfoSet, TDevInfoData DeviceInfoData,
		  UInt32 Property, UInt32 PropertyRegDataType,
		  StringBuilder PropertyBuffer, UInt32 PropertyBufferSize,
		  IntPtr RequiredSize
		  );

		/*
		steps:
		  get the class guid
		  get device info set pointer
		  get device list string one by one and store in a string
		*/
		public static string EnumerateDevices(string AClassName, uint AProperty)
		{
			UInt32 ClassGuid_Size = 0;
			Guid[] GuidList_Ptr = new Guid[1];
			// The first call passes size 0 and only learns how many GUIDs the class name maps to.
			// A count of 0 means the name is unknown, so null is returned.
			bool bResult = SetupDiClassGuidsFromNameA(AClassName, ref GuidList_Ptr[0], ClassGuid_Size, ref ClassGuid_Size);
			if (ClassGuid_Size == 0)
				return null;
			if (!bResult)
			{
				// Sized to the reported count and called again, because the single-slot array was
				// too small.
				GuidList_Ptr = new Guid[ClassGuid_Size]; //now allocate an array of guids to hold each class type
				bResult = SetupDiClassGuidsFromNameA(AClassName, ref GuidList_Ptr[0], ClassGuid_Size, ref ClassGuid_Size);
				if (ClassGuid_Size == 0)
					return null;
				if (!bResult)
					return null;
			}
			// Only the first GUID is used. DIGCF_PRESENT limits the set to devices currently
			// present.
			IntPtr DeviceInfoSet_Ptr = SetupDiGetClassDevsA(ref GuidList_Ptr[0], 0, System.IntPtr.Zero,
				  DIGCF_PRESENT);
			// -1 (INVALID_HANDLE_VALUE) means no device information set was created, so there is
			// nothing to destroy.
			if (DeviceInfoSet_Ptr.ToInt32() == -1)
				return null;
			try
			{
				StringBuilder sReturn = new StringBuilder();
				//now we have a list of devices for the class.
				//enumerate through them one by one to device strings
				TDevInfoData DeviceInfoData = new TDevInfoData();
				UInt32 i = 0;
				// cbSize must match SP_DEVINFO_DATA, or the enumeration call fails. 28 is 4 + 16 +
				// 4 + 4 bytes, for the size, Guid, DevInst and Reserved fields in the 32-bit
				// layout.
				DeviceInfoData.cbSize = 28;
				DeviceInfoData.DevInst = 0;
				DeviceInfoData.ClassGuid = System.Guid.Empty;
				DeviceInfoData.Reserved = 0;
				while (true)
				{
					// A false result ends the enumeration, and the names collected so far are
					// returned. If no device is present, this gives an empty string.
					if (!SetupDiEnumDeviceInfo(DeviceInfoSet_Ptr, i, DeviceInfoData))
						//fail when no more devices
						return sReturn.ToString();
					StringBuilder DeviceName = new System.Text.StringBuilder(MAX_DEV_LEN);
					// The buffer holds MAX_DEV_LEN characters. If one device's property cannot be
					// read, the whole result is null and the names gathered so far are discarded.
					if (SetupDiGetDeviceRegistryPropertyA(DeviceInfoSet_Ptr, DeviceInfoData, AProperty, 0, DeviceName, MAX_DEV_LEN, System.IntPtr.Zero))
					{
						// Names are separated and terminated by CRLF, so callers can split on
						// "\r\n".
						sReturn.Append(DeviceName.ToString() + "\r\n");
					}
					else
						return null;
					i = i + 1; //increment to next device
				}
			}
			finally
			{
				// Runs on every exit from the try block, including the early null return, so the
				// set is always released.
				SetupDiDestroyDeviceInfoList(DeviceInfoSet_Ptr); //either way, destroy the list
			}
		}

		internal static uint GetVolumeId(string AIDriveLetter)
		{
			UInt32 VSerialNumb = 0, MCLength = 0, FileSF = 0;
			StringBuilder VolName = new StringBuilder(256);
			StringBuilder SysName = new StringBuilder(256);
			String Drive = AIDriveLetter;
			// The buffer capacities are passed as the sizes so the call writes at most 256
			// characters into each buffer. The return value is not checked; only the serial number
			// is returned.
			long Result = GetVolumeInformation(Drive, VolName, UInt32.Parse(VolName.Capacity.ToString()), ref VSerialNumb, ref MCLength, ref FileSF, SysName, UInt32.Parse(SysName.Capacity.ToString()));
			return VSerialNumb;
		}
	}
}
