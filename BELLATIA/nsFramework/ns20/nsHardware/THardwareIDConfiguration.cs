using System;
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
    internal abstract class THardwareIDConfiguration
    {
        private string _sHardwareID = string.Empty;

        /// <summary>
        /// Stores the given ID as is, without compressing it, and turns null into empty.
        /// Deserialize uses this path for an existing ID.
        /// </summary>
        protected THardwareIDConfiguration(string AIHardwareID)
        {
            this._sHardwareID = TStringHelper.NullAsEmpty(AIHardwareID);
        }

        /// <summary>
        /// CreateID is an abstract call made from the base constructor, so an override runs before
        /// the subclass constructor body and must not rely on subclass fields. The result is
        /// compressed, so HardwareID holds the compressed form.
        /// </summary>
        public THardwareIDConfiguration(DateTime AICreationTimeLicensePath)
        {
            _sHardwareID = (nsBELLATIA.nsFramework.ns20.nsCryptography.TCryptographyCompress.CompressString(CreateID(AICreationTimeLicensePath)));
        }

        /// <summary>
        /// Creates the ID by using the creation time of the id file given.
        /// </summary>
        protected abstract string CreateID(DateTime AICreationTimeLicensePath);

        /// <summary>
        /// The HardwareID string given to the constructor.
        /// </summary>
        internal string HardwareID
        {
            get
            {
                return this._sHardwareID;
            }
        }

        /// <summary>
        /// Checks if the given and this id are valid.
        /// </summary>
        public virtual TValidationResult IsValid(THardwareIDConfiguration AIHardwareIDConfiguration)
        {
            if (AIHardwareIDConfiguration == null)
            {
                throw new ArgumentNullException("AIHardwareIDConfiguration");
            }

            // The result starts as successful. Overrides read Success to decide whether to go on
            // checking.
            TValidationResult lvrResult = new TValidationResult(true);
            // This compares exact runtime types, so even a subclass of the same configuration does
            // not match. A mismatch is reported in the result and does not throw.
            if (GetType() != AIHardwareIDConfiguration.GetType())
            {
                lvrResult.SetSuccess(false);
                lvrResult.AddMessage(THardwareIDConfigurationRES.Info_HardwareIDTypesNotMatching);
            }
            return lvrResult;
        }
    }
}
