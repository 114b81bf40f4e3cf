namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
    /// <summary>
    /// This class provides means for opening a license container storage using different providers. All actions that are
    /// destruictive or manipulate a store or the container itself are provided by this class. This class is separated from
    /// the TLicenseContainerConnection class due to resource access restriction reasons.
    /// </summary>
    public class TLicenseManager : TLicenseContainerConnection
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="AIStoreType">Container store type.</param>
        /// <param name="AILicenseConnection">Container connection string.</param>
        public TLicenseManager(TLicenseContainerStoreType AIStoreType, string AILicenseConnection)
            : base(AIStoreType, AILicenseConnection)
        {
        }

        #region Public Methods . . .

        /// <summary>
        /// Create a backup of a license container.
        /// </summary>
        /// <param name="AIPath">Destination path.</param>
        public void CreateBackup(string AIPath)
        {
            // Going through LicenseStore means an unopened connection throws here. This call does
            // not check whether the container is destroyed.
            LicenseStore.CreateBackup(AIPath);
        }

        /// <summary>
        /// Restore the license container from a backup.
        /// </summary>
        /// <param name="AIPath">Backup file location.</param>
        public void RestoreBackup(string AIPath)
        {
            //Resource access restrictive!
            this.AssertNotDestroyed();

            // Reached only with an open store and a container that is not destroyed.
            LicenseStore.RestoreBackup(AIPath);
        }

        /// <summary>
        /// Reset a license container store to its initial state. All license information will be lost!
        /// </summary>
        /// <param name="AIProductID">Product identifier.</param>
        /// <param name="AIProductVersion">Product version.</param>
        public void Reset(string AIProductID, string AIProductVersion)
        {
            // This requires only an open store. There is no destroyed-container check, unlike
            // RestoreBackup.
            LicenseStore.Reset(new TProduct(AIProductID, AIProductVersion), false);
        }

        #endregion
    }
}
