using System;
using System.Xml;
using nsBELLATIA.nsFramework.ns20.nsString;

namespace nsBELLATIA.nsFramework.ns20.nsHardware
{
    /// <summary>
    /// This config class is designed to be subclassed to detemine an individual combination of hardware devices.
    /// The idea is to determine a unique set of hardware devices reliably identifying a computer system.
    /// The implemented procedure is to create a key from static data of selected devices, which are serialized into an own xml string.
    /// The outer xml string containes the critical data encrypted, using the base creation date of the license file
    /// The aim is to discourage an attempt to persist the encrypted data in a legit way on a different computer.
    /// </summary>
    internal class THardwareIDConfigurationFileSystem : THardwareIDConfiguration
    {
        #region  Class Methods - ( + Public, - Private, # Protected)
        /// <summary>
        /// Used to deserialize an instance of THardwareIDFileSystem from its inner XML string returned by THardwareIDShell.GetHardwareID
        /// </summary>
        internal static THardwareIDConfigurationFileSystem Deserialize(string AIInnerXml)
        {
            // The string is stored as given and is not parsed or checked as XML. It must already
            // be in the compressed form that the other constructor produces.
            return new THardwareIDConfigurationFileSystem(AIInnerXml);
        }
        #endregion

        #region  Constructors - ( + Public, - Private, # Protected)
        private THardwareIDConfigurationFileSystem(string AIHardwareID)
            : base(AIHardwareID)
        {
        }

        internal THardwareIDConfigurationFileSystem(DateTime AICreationTimeLicensePath)
            : base(AICreationTimeLicensePath)
        {
        }
        #endregion

        #region  Method Overrides - ( + Public, - Private, # Protected)
        /// <summary>
        /// Creates the ID by using the creation time of the id file given.
        /// </summary>
        protected override string CreateID(DateTime AICreationTimeLicensePath)
        {
            // This is the root of the system directory, e.g. "C:\" for a system directory under
            // drive C.
            string lrsSystemDrive = System.IO.Path.GetPathRoot(Environment.SystemDirectory);
            uint luiID = TDeviceInfo.GetVolumeId(lrsSystemDrive);

            // The parts are joined with no separator, e.g. volume ID 1234 and ticks 5678 give
            // "12345678". A different license file creation time therefore gives a different code.
            string lsCode = luiID.ToString() + AICreationTimeLicensePath.Ticks.ToString();

            XmlDocument lrmDocument = new XmlDocument();
            XmlElement lreRoot = lrmDocument.CreateElement("HardwareID");
            lrmDocument.AppendChild(lreRoot);

            XmlElement lreV3 = lrmDocument.CreateElement("V3");
            lreV3.InnerText = lsCode;
            lreRoot.AppendChild(lreV3);

            // Returns "<HardwareID><V3>code</V3></HardwareID>". The base constructor compresses it
            // afterwards.
            return lrmDocument.InnerXml;
        }

        /// <summary>
        /// Checks if the given and this id are valid.
        /// </summary>
        public override TValidationResult IsValid(THardwareIDConfiguration AIHardwareID)
        {
            if (AIHardwareID == null)
            {
                throw new ArgumentNullException("AIHardwareID");
            }

            // A type mismatch is returned first, so the drive message only appears for
            // configurations of the same type.
            TValidationResult lvrResult = base.IsValid(AIHardwareID);
            if (!lvrResult.Success)
            {
                return lvrResult;
            }

            string lrsReducedFullHardwareID = AIHardwareID.HardwareID;
            TValidationResult lvrHardwareIDValid = new TValidationResult(true);
            // A given configuration with a null or empty ID passes without any comparison.
            if (string.IsNullOrEmpty(lrsReducedFullHardwareID))
            {
                return lvrHardwareIDValid;
            }

            // This is an exact string comparison of the stored forms. Any change in the volume ID
            // or in the creation ticks fails.
            if (lrsReducedFullHardwareID != HardwareID)
            {
                lvrHardwareIDValid.SetSuccess(false);
                lvrHardwareIDValid.AddMessage(THardwareIDConfigurationFileSystemRES.Info_SystemDriveChanged);
            }

            return lvrHardwareIDValid;
        }
        #endregion
    }
}
