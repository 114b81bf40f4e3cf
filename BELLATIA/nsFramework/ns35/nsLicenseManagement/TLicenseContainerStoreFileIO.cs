/*
 * Persists a product's licenses in one file under the common application data folder. The file
 * holds a compressed XML document in which each License element carries a
 * BinaryFormatter-serialized license encoded as Base64. Init fixes the file path and, when the
 * file is missing, creates it and writes an empty container; the other public operations first
 * check that the path is set and the file exists. Each operation reads the whole document through
 * ReadLicenseContainerDocument, edits it in memory and writes it back through
 * WriteLicenseContainerDocument, which stamps Created and Changed. Reading a container also
 * updates, re-serializes and validates every license and saves the result, so even read calls
 * rewrite the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml;
using nsBELLATIA.nsFramework.ns20.nsCryptography;
using nsBELLATIA.nsFramework.ns20.nsString;
using nsBELLATIA.nsFramework.ns20.nsXml;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
    #region Using
    using Xml = System.Xml;
    #endregion

    /// <summary>
    /// Keeps no open file handle, only the container path and the last snapshot taken by
    /// GetLicenseContainer, so every call works on a fresh read of the file.
    /// </summary>
    internal sealed class TLicenseContainerStoreFileIO : ILicenseContainerStore
    {
        /// <summary>
        /// Written to the root Version attribute of every new document; no method here reads it
        /// back.
        /// </summary>
        const String cLC_VERSION = "1.0";
        const String cLC_FILENAME = "lc.dat";
        /// <summary>
        /// Element and attribute names of the container document. The XPath expressions below spell
        /// LicenseContainer, LicenseList, Product and the attribute names as literals, so renaming
        /// a constant here also requires editing those strings.
        /// </summary>
        const String cELEMENT_ROOT = "LicenseContainer";
        const String cELEMENT_PRODUCT = "Product";
        const String cELEMENT_LICENSELIST = "LicenseList";
        const String cELEMENT_LICENSE = "License";
        const String cATTRIBUTE_LC_VERSION = "Version";
        const String cATTRIBUTE_LC_CREATED = "Created";
        const String cATTRIBUTE_LC_CHANGED = "Changed";
        const String cATTRIBUTE_LC_ISDESTROYED = "IsDestroyed";
        const String cATTRIBUTE_LC_REASON_FOR_DESTROY = "ReasonForDestroy";
        const String cATTRIBUTE_PRODUCT_ID = "ID";
        const String cATTRIBUTE_PRODUCT_VERSION = "Version";
        const String cATTRIBUTE_PRODUCT_PATH = "Path";
        const String cATTRIBUTE_LICENSE_ID = "ID";
        const String cATTRIBUTE_LICENSE_STREAM = "Stream";

        /// <summary>
        /// Full path of lc.dat; null or empty means not initialized. Init sets it before creating
        /// the file and sets it to null again if initialization fails, and DeInit clears it without
        /// touching the file.
        /// </summary>
        private String _sLicenseContainerPath = String.Empty;
        /// <summary>
        /// Snapshot from the last public GetLicenseContainer call; HasChanged compares a fresh read
        /// against it and reports true while it is still null.
        /// </summary>
        private TLicenseContainerState _lastAcquiredContainerState;


        #region ILicenseContainerStore Members

        #region Init / DeInit

        /// <summary>
        /// Resolves the container path and makes sure a readable container exists. A missing file
        /// is created and at once filled by Reset with an empty product, because the freshly
        /// created file is zero-length and would fail decompression on the next read.
        /// </summary>
        public void Init(String AILicenseConnection)
        {
            // Initialization counts as done only when the path is set and the file exists, so Init
            // may run again after DeInit or after the file was deleted.
            AssertIsNotInitialized();

            if (String.IsNullOrEmpty(AILicenseConnection))
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INVALID_ARGUMENTS;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.INVALID_ARGUMENT_LICENSE_CONNECTION;
                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE);
            }

            try
            {
                String lCommonAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                // For a connection such as MyVendor\MyApp the file becomes
                // <CommonApplicationData>\MyVendor\MyApp\lc.dat. Path.Combine returns its second
                // part alone when that part is rooted, so an absolute connection string bypasses
                // the common data folder.
                String lLicenseContainerPath = Path.Combine(lCommonAppDataPath, AILicenseConnection);
                _sLicenseContainerPath = Path.Combine(lLicenseContainerPath, cLC_FILENAME);

                // An existing file is accepted without being read or validated; a damaged file
                // only shows up later, as a destroyed container returned by GetLicenseContainer.
                if (File.Exists(_sLicenseContainerPath))
                {
                    return;
                }

                try
                {
                    // The order matters: Reset asserts initialization, which needs the file that
                    // CreateLicenseContainer has just made.
                    CreateLicenseContainer();
                    Reset(TProduct.CreateEmpty(), false);
                }
                catch (Exception lException)
                {
                    // Deletes the half-made file so that a later Init does not find it and take
                    // the early return with an empty, unreadable container.
                    if (File.Exists(_sLicenseContainerPath))
                    {
                        File.Delete(_sLicenseContainerPath);
                    }

                    const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                    const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;

                    const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.
                        COULD_NOT_RESET_LICENSE_CONTAINER_AFTER_INTERNAL_CREATION;

                    throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException);
                }
            }
            catch (Exception lException)
            {
                // Clears the path so IsInitialized reports false. An exception from the inner
                // block also arrives here and ends up nested inside this
                // LICENSE_CONTAINER_INIT_FAILED exception.
                _sLicenseContainerPath = null;

                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.LICENSE_CONTAINER_INIT_FAILED;

                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException);
            }
        }

        /// <summary>
        /// Only forgets the path; the file on disk and the last snapshot stay, so a later Init on
        /// the same connection picks up the existing file.
        /// </summary>
        public void DeInit()
        {
            _sLicenseContainerPath = null;
        }

        #endregion

        #region Add / Remove

        /// <summary>
        /// Appends a License element holding the license ID and its Base64 stream to LicenseList
        /// and rewrites the file. IDs are not checked against existing entries, so adding the same
        /// license twice leaves two License elements.
        /// </summary>
        public void AddLicense(TLicense AILicense)
        {
            AssertIsInitialized();

            if (AILicense == null)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INVALID_ARGUMENTS;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.NULL_ARGUMENT_AILICENSE;
                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE);
            }

            try
            {
                Xml.XmlDocument lDocument = ReadLicenseContainerDocument(_sLicenseContainerPath);
                // The fixed path needs a LicenseContainer root with a LicenseList child, the shape
                // that Reset writes.
                Xml.XmlElement lRootLicenseList = TXmlHelper.SelectSingleNode<Xml.XmlElement>(lDocument,
                    "//LicenseContainer/LicenseList");

                // Serialized before the element is built, so a serialization failure aborts before
                // anything is written and the file stays unchanged.
                String lBase64String = SerializeToBase64String(AILicense);

                Xml.XmlElement lLicenseElement = lDocument.CreateElement(cELEMENT_LICENSE);
                lLicenseElement.SetAttribute(cATTRIBUTE_LICENSE_ID, AILicense.ID.ToString());
                lLicenseElement.SetAttribute(cATTRIBUTE_LICENSE_STREAM, lBase64String);

                lRootLicenseList.AppendChild(lLicenseElement);

                WriteLicenseContainerDocument(lDocument, _sLicenseContainerPath);
            }
            catch (Exception lException)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_ADD_LICENSE;

                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException);
            }
        }

        /// <summary>
        /// Removes the License element whose ID attribute equals the license's ID, searched
        /// anywhere in the document. A missing element is not an error, since false allows a null
        /// result, and the file is still rewritten, which moves the Changed timestamp to now.
        /// </summary>
        public void RemoveLicense(TLicense AILicense)
        {
            AssertIsInitialized();

            if (AILicense == null)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INVALID_ARGUMENTS;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.NULL_ARGUMENT_AILICENSE_TO_REMOVE;
                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE);
            }

            try
            {
                Xml.XmlDocument lDocument = ReadLicenseContainerDocument(_sLicenseContainerPath);
                Xml.XmlElement lLicenseElement = TXmlHelper.SelectSingleNode<Xml.XmlElement>(lDocument,
                    "//License[@ID='" + AILicense.ID.ToString() + "']", false);

                if (lLicenseElement != null && lLicenseElement.ParentNode != null)
                {
                    lLicenseElement.ParentNode.RemoveChild(lLicenseElement);
                }

                WriteLicenseContainerDocument(lDocument, _sLicenseContainerPath);
            }
            catch (Exception lException)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_REMOVE_LICENSE;

                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException);
            }
        }

        #endregion

        /// <summary>
        /// Replaces the whole file with a new document holding only the given product and destroy
        /// flag and an empty LicenseList, so every stored license is dropped. Created and Changed
        /// start as DateTime.MinValue placeholders and are overwritten when the document is
        /// written.
        /// </summary>
        public void Reset(TProduct AIProduct, Boolean AIIsDestroyed)
        {
            AssertIsInitialized();

            if (AIProduct == null)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INVALID_ARGUMENTS;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.NULL_ARGUMENT_AIPRODUCT;
                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE);
            }

            try
            {
                // The reason is always passed empty, so a reset also clears any stored reason for
                // destroy.
                Xml.XmlDocument lLicenseContainerDocument = CreateLicenseContainerDocument(AIProduct, AIIsDestroyed,
                    String.Empty);

                WriteLicenseContainerDocument(lLicenseContainerDocument, _sLicenseContainerPath);
            }
            catch (Exception lException)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;

                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_RESET_LICENSE_CONTAINER_ON_DEMAND;

                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException);
            }
        }

        /// <summary>
        /// Copies the compressed container file byte for byte, so the backup has the same format
        /// and RestoreBackup can read it with the same code.
        /// </summary>
        public void CreateBackup(String AIPath)
        {
            AssertIsInitialized();

            if (String.IsNullOrEmpty(AIPath))
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INVALID_ARGUMENTS;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.INVALID_ARGUMENT_AIPATH;
                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE);
            }

            try
            {
                // Replace if exists.
                File.Copy(_sLicenseContainerPath, AIPath, true);
            }
            catch (Exception lException)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_CREATE_BACKUP;

                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException);
            }
        }

        /// <summary>
        /// Merges a backup into the current container. If the current container has no licenses,
        /// its LicenseList is replaced by a copy of the backup's list. Otherwise the current
        /// evaluation and trial licenses stay, its other licenses are dropped, and the backup's
        /// licenses that are neither evaluation nor trial are appended. Example: current {trial A,
        /// full B} and backup {full C, evaluation D} give {trial A, full C}.
        /// </summary>
        public void RestoreBackup(String AIPath)
        {
            AssertIsInitialized();

            if (String.IsNullOrEmpty(AIPath))
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INVALID_ARGUMENTS;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.INVALID_ARGUMENT_AIPATH_RESTORE;
                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE);
            }

            try
            {
                // Requires both containers to read as not destroyed and copies the backup's
                // product into an empty current container. Each read inside also rewrites the file
                // it read, the backup included.
                TLicenseContainer lCurrent = ResetToBackupIfEmpty(AIPath);

                if (lCurrent.IsDestroyed)
                {
                    const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                    const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                    const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_RESTORE_BACKUP_BECAUSE_DESTROYED;

                    throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE);
                }

                // The documents are read after ResetToBackupIfEmpty, so the current one already
                // contains any product taken from the backup.
                Xml.XmlDocument lLicenseContainerCurrentDocument = ReadLicenseContainerDocument(_sLicenseContainerPath);
                Xml.XmlDocument lLicenseContainerBackupDocument = ReadLicenseContainerDocument(AIPath);

                Xml.XmlElement lLicenseContainerCurrentLicenseList = TXmlHelper.SelectSingleNode<Xml.XmlElement>(
                    lLicenseContainerCurrentDocument, "//LicenseContainer/LicenseList");
                Xml.XmlElement lLicenseContainerBackupLicenseList = TXmlHelper.SelectSingleNode<Xml.XmlElement>(
                    lLicenseContainerBackupDocument, "//LicenseContainer/LicenseList");

                // The complete restore swaps LicenseList through its parent, so a list that has no
                // element as parent cannot be restored.
                Xml.XmlElement lLicenseListParent = lLicenseContainerCurrentLicenseList.ParentNode as System.Xml.XmlElement;

                if (lLicenseListParent == null)
                {
                    const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                    const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INVALID_OPERATION;

                    const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_RESTORE_BACKUP_BECAUSE_INVALID_PARENT;

                    throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE);
                }

                // The branch uses the license count of the container returned by
                // ResetToBackupIfEmpty, which was read from the same file as the current document.
                if (lCurrent.GetLicenses().Count <= 0)
                {
                    RestoreCompleteBackup(lLicenseListParent, lLicenseContainerCurrentLicenseList, 
                        lLicenseContainerBackupLicenseList);
                }
                else
                {
                    RestorePartialBackup(lLicenseListParent, lLicenseContainerCurrentLicenseList, 
                        lLicenseContainerBackupLicenseList);
                }

                // Only the current document is written; the backup document only supplies nodes.
                WriteLicenseContainerDocument(lLicenseContainerCurrentDocument, _sLicenseContainerPath);
            }
            catch (Exception lException)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_RESTORE_BACKUP;

                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException);
            }
        }

        /// <summary>
        /// Removal runs first; if the order were reversed, the appended backup licenses would be
        /// removed again by the same filter.
        /// </summary>
        private void RestorePartialBackup(Xml.XmlElement AIParent, Xml.XmlElement AILicenseListCurrent, 
            Xml.XmlElement AILicenseListBackup)
        {
            RemoveBackupableLicenseTypes(AIParent, AILicenseListCurrent);
            AppendBackupableLicenseTypes(AILicenseListCurrent, AILicenseListBackup);
        }

        /// <summary>
        /// ImportNode with a deep copy is needed because the backup list belongs to another
        /// XmlDocument and cannot be appended directly. The imported list becomes the last child of
        /// the root.
        /// </summary>
        private void RestoreCompleteBackup(Xml.XmlElement AIParent, Xml.XmlElement AILicenseListRemove, 
            Xml.XmlElement AILicenseListImport)
        {
            AIParent.RemoveChild(AILicenseListRemove);
            AIParent.AppendChild(AIParent.OwnerDocument.ImportNode(AILicenseListImport, true));
        }

        /// <summary>
        /// Drops from the current list every child that IsBackupableLicenseType accepts. ToArray
        /// takes a snapshot first, because removing children while enumerating the live child list
        /// would skip elements.
        /// </summary>
        private void RemoveBackupableLicenseTypes(Xml.XmlElement AIParent, Xml.XmlElement AILicenseList)
        {
            foreach (Xml.XmlElement lLicenseElement in AILicenseList.OfType<Xml.XmlElement>().ToArray())
            {
                if (IsBackupableLicenseType(lLicenseElement))
                {
                    AILicenseList.RemoveChild(lLicenseElement);
                }
            }
        }

        /// <summary>
        /// AIParent receives the current LicenseList and AILicenseList the backup's. Each
        /// backupable backup license is deep-imported into the current document and appended after
        /// the evaluation and trial licenses that were kept.
        /// </summary>
        private void AppendBackupableLicenseTypes(Xml.XmlElement AIParent, Xml.XmlElement AILicenseList)
        {
            foreach (Xml.XmlElement lLicenseElement in AILicenseList)
            {
                if (IsBackupableLicenseType(lLicenseElement))
                {
                    AIParent.AppendChild(AIParent.OwnerDocument.ImportNode(lLicenseElement, true));
                }
            }
        }

        /// <summary>
        /// Decides whether a License element is taken over from a backup: evaluation and trial
        /// licenses are not, everything else is. An empty Stream, or one that does not deserialize
        /// to a TLicense, counts as backupable. A Stream that is not valid Base64 or not a
        /// serialized object makes deserialization throw, which aborts the restore.
        /// </summary>
        private Boolean IsBackupableLicenseType(Xml.XmlElement AILicenseElement)
        {
            String lLicenseString = TXmlHelper.SelectAsString<Xml.XmlAttribute>(AILicenseElement, "@Stream",
                String.Empty);

            if (String.IsNullOrEmpty(lLicenseString))
            {
                return true;
            }

            TLicense lLicenseDeserialized = DeserializeFromBase64String(lLicenseString) as TLicense;

            if (lLicenseDeserialized == null)
            {
                return true;
            }

            if (lLicenseDeserialized is TLicenseEvaluation)
            {
                return false;
            }

            if (lLicenseDeserialized is TLicenseTrial)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads, validates and saves the container, then keeps a snapshot of the result for
        /// HasChanged.
        /// </summary>
        public TLicenseContainer GetLicenseContainer()
        {
            AssertIsInitialized();

            TLicenseContainer lContainer = GetLicenseContainer(_sLicenseContainerPath);
            _lastAcquiredContainerState = new TLicenseContainerState(lContainer);

            return lContainer;
        }

        /// <summary>
        /// Reads the file again, which also rewrites it, and compares that state with the snapshot
        /// from the last public GetLicenseContainer call. The snapshot is not refreshed here, so
        /// repeated calls keep comparing against the same earlier read.
        /// </summary>
        public Boolean HasChanged()
        {
            AssertIsInitialized();

            if (_lastAcquiredContainerState == null)
            {
                // Catch this strange situation, shouldn't happen anyway.
                return true;
            }

            TLicenseContainer lCurrent = GetLicenseContainer(_sLicenseContainerPath);
            TLicenseContainerState lCurrentState = new TLicenseContainerState(lCurrent);

            return lCurrentState.IsDifferentFrom(_lastAcquiredContainerState);
        }

        public Boolean IsInitialized()
        {
            return IsInitializedInternal();
        }

        #endregion

        #region Assertions

        /// <summary>
        /// Stops a second Init while the path is set and the file still exists.
        /// </summary>
        private void AssertIsNotInitialized()
        {
            if (IsInitializedInternal())
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INVALID_OPERATION;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.LICENSE_CONTAINER_ALREADY_INITIALIZED;

                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE);
            }
        }

        /// <summary>
        /// Guard for every operation except Init, DeInit and IsInitialized; it fails as soon as the
        /// file is deleted, even though the path is still set.
        /// </summary>
        private void AssertIsInitialized()
        {
            if (!IsInitializedInternal())
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INVALID_OPERATION;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.LICENSE_CONTAINER_NOT_INITIALIZED;

                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE);
            }
        }

        private Boolean IsInitializedInternal()
        {
            return (!String.IsNullOrEmpty(_sLicenseContainerPath) && File.Exists(_sLicenseContainerPath));
        }

        #endregion

        #region Create

        /// <summary>
        /// Creates the folder chain and an empty file whose access control list grants FullControl
        /// to the world SID. The stream is closed at once, which leaves a zero-length file for the
        /// following Reset to fill.
        /// </summary>
        private void CreateLicenseContainer()
        {
            try
            {
                FileSecurity lFileSecurity = new FileSecurity();
                SecurityIdentifier lWorldSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                lFileSecurity.AddAccessRule(new FileSystemAccessRule(lWorldSid, FileSystemRights.FullControl,
                    AccessControlType.Allow));

                // CreateDirectory creates every missing folder along the path and does nothing for
                // folders that already exist.
                Directory.CreateDirectory(Path.GetDirectoryName(_sLicenseContainerPath));
                File.Create(_sLicenseContainerPath, 1024, FileOptions.None,
                    lFileSecurity).Close();
            }
            catch (Exception lException)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_CREATE_LICENSE_CONTAINER;
                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException);
            }
        }

        #endregion

        #region Create Document

        /// <summary>
        /// Builds a LicenseContainer root carrying Version, Created, Changed, IsDestroyed and
        /// ReasonForDestroy, with a Product element (ID, Version, Path) and an empty LicenseList.
        /// ID and Version are trimmed, so a product whose ID or Version is null throws here. Path
        /// records this store's container file path.
        /// </summary>
        private Xml.XmlDocument CreateLicenseContainerDocument(TProduct AIProduct, Boolean AIIsDestroyed,
            String AIReasonForDestroy)
        {
            Xml.XmlDocument lXmlDocument = new Xml.XmlDocument();

            Xml.XmlElement lRootElement = lXmlDocument.CreateElement(cELEMENT_ROOT);

            lRootElement.SetAttribute(cATTRIBUTE_LC_VERSION, cLC_VERSION);
            lRootElement.SetAttribute(cATTRIBUTE_LC_CREATED, XmlConvert.ToString(DateTime.MinValue,
                "dd-MM-yyyy, HH:mm:ss"));
            lRootElement.SetAttribute(cATTRIBUTE_LC_CHANGED, XmlConvert.ToString(DateTime.MinValue,
                "dd-MM-yyyy, HH:mm:ss"));
            // XmlConvert writes the flag as lowercase true or false.
            lRootElement.SetAttribute(cATTRIBUTE_LC_ISDESTROYED, XmlConvert.ToString(AIIsDestroyed));
            lRootElement.SetAttribute(cATTRIBUTE_LC_REASON_FOR_DESTROY, TStringHelper.NullAsEmpty(AIReasonForDestroy));

            lXmlDocument.AppendChild(lRootElement);

            Xml.XmlElement lProductElement = lXmlDocument.CreateElement(cELEMENT_PRODUCT);

            lProductElement.SetAttribute(cATTRIBUTE_PRODUCT_ID, AIProduct.ID.Trim());
            lProductElement.SetAttribute(cATTRIBUTE_PRODUCT_VERSION, AIProduct.Version.Trim());
            lProductElement.SetAttribute(cATTRIBUTE_PRODUCT_PATH, _sLicenseContainerPath);

            lRootElement.AppendChild(lProductElement);

            Xml.XmlNode lLicenseListElement = lXmlDocument.CreateElement(cELEMENT_LICENSELIST);

            lRootElement.AppendChild(lLicenseListElement);

            return lXmlDocument;
        }

        #endregion

        #region Update Document

        /// <summary>
        /// Stamps the root element before each write. Created gets the creation time of the file at
        /// the container path, and Changed gets the current local time, both in the dd-MM-yyyy,
        /// HH:mm:ss form that GetLicenseContainer parses back. When a lookup finds nothing, a new
        /// attribute is attached to the root; SetAttributeNode replaces any attribute of the same
        /// name, so the root never holds two.
        /// </summary>
        private void UpdateFileChangeDateTime(Xml.XmlDocument AIDocument)
        {
            try
            {
                // Use file timestamp for created.
                Xml.XmlAttribute lCreatedAttribute = TXmlHelper.SelectSingleNode<Xml.XmlAttribute>(AIDocument,
                    "//LicenseContainer/Created", false);
                if (lCreatedAttribute == null)
                {
                    lCreatedAttribute = AIDocument.CreateAttribute(cATTRIBUTE_LC_CREATED);
                    AIDocument.DocumentElement.SetAttributeNode(lCreatedAttribute);
                }

                lCreatedAttribute.Value = XmlConvert.ToString(File.GetCreationTime(_sLicenseContainerPath),
                    "dd-MM-yyyy, HH:mm:ss");

                // Use current date time for changed.
                Xml.XmlAttribute lChangedAttribute = TXmlHelper.SelectSingleNode<Xml.XmlAttribute>(AIDocument,
                    "//LicenseContainer/Changed", false);
                if (lChangedAttribute == null)
                {
                    lChangedAttribute = AIDocument.CreateAttribute(cATTRIBUTE_LC_CHANGED);
                    AIDocument.DocumentElement.SetAttributeNode(lChangedAttribute);
                }

                lChangedAttribute.Value = XmlConvert.ToString(DateTime.Now, "dd-MM-yyyy, HH:mm:ss");
            }
            catch (Exception lException)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_WRITE_LICENSE_CONTAINER;
                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException);
            }
        }

        #endregion

        #region Parse Document

        /// <summary>
        /// Builds a TProduct from the ID and Version attributes of the Product element; the stored
        /// Path attribute is not read. A null document throws ArgumentNullException unwrapped,
        /// because the check sits outside the try.
        /// </summary>
        private TProduct ParseProduct(Xml.XmlDocument AILicenseContainerDocument)
        {
            if (AILicenseContainerDocument == null)
            {
                const String ARGUMENT_NAME = "AILicenseContainerDocument";
                throw new ArgumentNullException(ARGUMENT_NAME);
            }

            try
            {
                Xml.XmlElement lProductElement = TXmlHelper.SelectSingleNode<Xml.XmlElement>(AILicenseContainerDocument,
                    "//LicenseContainer/Product");

                String lProductID = TXmlHelper.SelectAsString<Xml.XmlAttribute>(lProductElement, "@ID");
                String lProductVersion = TXmlHelper.SelectAsString<Xml.XmlAttribute>(lProductElement, "@Version");

                return new TProduct(lProductID, lProductVersion);
            }
            catch (Exception lException)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_EXTRACT_PRODUCT;
                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException);
            }
        }

        /// <summary>
        /// Takes every child element of LicenseList, whatever its name, and deserializes its Stream
        /// into a TLicense. The license is then updated against the container's last change time
        /// and written back, re-serialized, into its element. One bad entry aborts the whole parse,
        /// so the read fails rather than returning a partial list.
        /// </summary>
        private TLicense[] ParseLicenses(Xml.XmlDocument xdLicenseContainer, DateTime AILastChange)
        {
            try
            {
                Xml.XmlElement[] lLicenseElements = TXmlHelper.SelectNodes<Xml.XmlElement>(xdLicenseContainer,
                    "//LicenseContainer/LicenseList/*");
                // Capacity is preset to the element count; an empty LicenseList gives an empty
                // array.
                List<TLicense> lLicenses = new List<TLicense>(lLicenseElements.Length);

                foreach (Xml.XmlElement lLicenseElement in lLicenseElements)
                {
                    String lBase64String = TXmlHelper.SelectAsString<Xml.XmlAttribute>(lLicenseElement, "@Stream");
                    TLicense lLicense = DeserializeFromBase64String<TLicense>(lBase64String);
                    UpdateLicense(lLicense, lLicenseElement, AILastChange);
                    lLicenses.Add(lLicense);
                }

                return lLicenses.ToArray();
            }
            catch (Exception lException)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_EXTRACT_LICENSES;
                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException);
            }
        }

        #endregion

        #region Update License

        /// <summary>
        /// Changes the license in place, then replaces the element's Stream with the new
        /// serialization, so the change reaches the file on the next write of this document.
        /// </summary>
        private void UpdateLicense(TLicense AILicense, Xml.XmlElement AILicenseElement, DateTime AILastChange)
        {
            AILicense.Update(AILastChange);

            Xml.XmlAttribute lStreamAttribute = TXmlHelper.SelectSingleNode<Xml.XmlAttribute>(AILicenseElement, "@Stream");
            lStreamAttribute.Value = SerializeToBase64String(AILicense);
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Serializes with BinaryFormatter into memory and returns the whole buffer as Base64, the
        /// form kept in the Stream attribute.
        /// </summary>
        private String SerializeToBase64String(ISerializable AIObject)
        {
            try
            {
                BinaryFormatter lFormatter = new BinaryFormatter();
                MemoryStream lStream = new MemoryStream();

                try
                {
                    lFormatter.Serialize(lStream, AIObject);
                    lStream.Seek(0, SeekOrigin.Begin);

                    return Convert.ToBase64String(lStream.ToArray());
                }
                finally
                {
                    lStream.Close();
                }
            }
            catch (Exception lException)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_SERIALIZE_OBJECT;
                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException);
            }
        }

        /// <summary>
        /// Decodes Base64 and deserializes one object. A stream holding another type fails the cast
        /// and is reported as COULD_NOT_DESERIALIZE_OBJECT, just like invalid Base64 or a corrupt
        /// stream.
        /// </summary>
        private TypeObject DeserializeFromBase64String<TypeObject>(String AIBase64String)
        {
            try
            {
                MemoryStream lStream = new MemoryStream(Convert.FromBase64String(AIBase64String));

                try
                {
                    lStream.Seek(0, SeekOrigin.Begin);

                    BinaryFormatter lFormatter = new BinaryFormatter();
                    return (TypeObject)lFormatter.Deserialize(lStream);
                }
                finally
                {
                    lStream.Close();
                }
            }
            catch (Exception lException)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_DESERIALIZE_OBJECT;
                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException);
            }
        }

        /// <summary>
        /// Same steps as the generic overload, but the object comes back uncast, so callers can
        /// test its type with as instead of getting an exception.
        /// </summary>
        private Object DeserializeFromBase64String(String AIBase64String)
        {
            try
            {
                MemoryStream lStream = new MemoryStream(Convert.FromBase64String(AIBase64String));

                try
                {
                    lStream.Seek(0, SeekOrigin.Begin);

                    BinaryFormatter lFormatter = new BinaryFormatter();
                    return lFormatter.Deserialize(lStream);
                }
                finally
                {
                    lStream.Close();
                }
            }
            catch (Exception lException)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_DESERIALIZE_OBJECT;
                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException);
            }
        }

        #endregion

        #region Helper

        /// <summary>
        /// Reverses the write path: raw bytes, then DecompressData, then an XmlDocument. A
        /// zero-length or damaged file fails here. The failure text is passed on as a string rather
        /// than as the exception object, and GetLicenseContainer keeps it as the reason of a
        /// destroyed container.
        /// </summary>
        private Xml.XmlDocument ReadLicenseContainerDocument(String AILicenseContainerPath)
        {
            try
            {
                Byte[] lCompressed = File.ReadAllBytes(AILicenseContainerPath);
                Byte[] lDecompressed = TCryptographyCompress.DecompressData(lCompressed);
                Xml.XmlDocument lDocument = TXmlHelper.FromByteArray(lDecompressed);

                return lDocument;
            }
            catch (Exception lException)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_EXTRACT_LICENSE_CONTAINER;

                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException.ToString());
            }
        }

        /// <summary>
        /// Stamps Created and Changed, saves the XML into memory, compresses it and overwrites the
        /// target file in one WriteAllBytes call. The position is reset to zero after Save so that
        /// CompressData reads the document from its start.
        /// </summary>
        private void WriteLicenseContainerDocument(Xml.XmlDocument AILicenseContainerDocument, 
            String AILicenseContainerPath)
        {
            try
            {
                UpdateFileChangeDateTime(AILicenseContainerDocument);

                MemoryStream lUncompressedStream = new MemoryStream();
                AILicenseContainerDocument.Save(lUncompressedStream);
                lUncompressedStream.Seek(0, SeekOrigin.Begin);

                using (MemoryStream lCompressedStream = TCryptographyCompress.CompressData(lUncompressedStream))
                {
                    File.WriteAllBytes(AILicenseContainerPath, lCompressedStream.ToArray());
                }

                lUncompressedStream.Close();
            }
            catch (Exception lException)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_CREATE_LICENSE_CONTAINER;
                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException);
            }
        }

        /// <summary>
        /// Loads the container at any path, validates it and saves it back to that same path. An
        /// unreadable file does not throw: it yields a destroyed container with an empty product,
        /// no licenses, the current time for both dates and the read error as its reason.
        /// </summary>
        private TLicenseContainer GetLicenseContainer(String AILicenseContainerPath)
        {
            AssertIsInitialized();

            try
            {
                Xml.XmlDocument lDocument = null;

                try
                {
                    lDocument = ReadLicenseContainerDocument(AILicenseContainerPath);
                }
                catch (Exception lException)
                {
                    return new TLicenseContainer(TProduct.CreateEmpty(), new TLicense[0], DateTime.Now, DateTime.Now, 
                        true, lException.ToString());
                }

                // Read before anything is written, so it is the time of the previous write, not of
                // this call; it becomes both each license's update time and the returned Changed
                // value.
                DateTime lContainerChanged = TXmlHelper.SelectAsDateTime<Xml.XmlAttribute>(lDocument.DocumentElement,
                    "@Changed", "dd-MM-yyyy, HH:mm:ss");

                TProduct lProduct = ParseProduct(lDocument);
                TLicense[] lLicenses = ParseLicenses(lDocument, lContainerChanged);

                // Stays null unless a license fails validation; only then is the stored
                // IsDestroyed attribute overridden with true.
                Nullable<Boolean> lIsDestroyed = null;

                foreach (TLicense lLicense in lLicenses)
                {
                    String lMessage = String.Empty;
                    // Every license is validated even after one has failed, and each failure
                    // overwrites ReasonForDestroy, so the message of the last failing license is
                    // kept. Example: with licenses A, B and C where A and C fail, C's message
                    // remains.
                    if (!lLicense.Validate(lProduct, ref lMessage))
                    {
                        lIsDestroyed = true;

                        Xml.XmlAttribute lReasonForDestroyAttribute =
                            TXmlHelper.SelectSingleNode<Xml.XmlAttribute>(lDocument.DocumentElement, "@ReasonForDestroy");
                        lReasonForDestroyAttribute.Value = TStringHelper.NullAsEmpty(lMessage).Trim();
                    }
                }

                // Taken from the file as it was read; the write below restamps the stored value
                // from the file's creation time.
                DateTime lContainerCreated = TXmlHelper.SelectAsDateTime<Xml.XmlAttribute>(lDocument.DocumentElement,
                    "@Created", "dd-MM-yyyy, HH:mm:ss");

                // The license container is marked as "IsDestroyed" if any license is not valid for some reason.
                lIsDestroyed = lIsDestroyed ?? TXmlHelper.SelectAsBoolean<Xml.XmlAttribute>(lDocument.DocumentElement,
                    "@IsDestroyed");

                // Read after the loop, so it holds the newly written message when a license
                // failed, and the stored reason otherwise. The write below then saves the
                // re-serialized licenses, this reason and fresh timestamps.
                String lReasonForDestroy = TXmlHelper.SelectAsString<Xml.XmlAttribute>(lDocument.DocumentElement,
                    "@ReasonForDestroy");

                // Save any "move" / "IsDestroyed" changes due "DateTime.Now".
                WriteLicenseContainerDocument(lDocument, AILicenseContainerPath);

                return new TLicenseContainer(lProduct, lLicenses, lContainerCreated, lContainerChanged,
                    lIsDestroyed.Value, lReasonForDestroy);
            }
            catch (Exception lException)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.COULD_NOT_READ_LICENSE_CONTAINER;
                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE, lException);
            }
        }

        /// <summary>
        /// Checks that the current container and the backup both read as not destroyed and throws a
        /// different error type for each. When the current product is empty, as in a freshly
        /// initialized file, the current file is reset with the backup's product, which drops any
        /// licenses it held.
        /// </summary>
        private TLicenseContainer ResetToBackupIfEmpty(String AIPath)
        {
            TLicenseContainer lCurrent = GetLicenseContainer(_sLicenseContainerPath);

            if (lCurrent.IsDestroyed)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;

                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.
                    COULD_NOT_RESET_LICENSE_CONTAINER_WITH_BACKUP;

                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE);
            }

            TLicenseContainer lBackup = GetLicenseContainer(AIPath);

            if (lBackup.IsDestroyed)
            {
                const UInt32 EXCEPTION_ORIGIN = (UInt32)TLicenseExceptionOrigin.LICENSE_CONTAINER_STORE_FILE_IO;
                const UInt32 EXCEPTION_CODE = (UInt32)TLicenseExceptionCode.INTERNAL_ERROR;
                const UInt32 EXCEPTION_TYPE = (UInt32)TLicenseExceptionType.
                    COULD_NOT_RESET_LICENSE_CONTAINER_BECAUSE_BACKUP_DESTROYED;

                throw new TLicenseException(EXCEPTION_CODE, EXCEPTION_ORIGIN, EXCEPTION_TYPE);
            }

            if (lCurrent.Product.IsEmpty)
            {
                // lBackup.IsDestroyed is false at this point, so the reset always writes a
                // container that is not destroyed.
                Reset(lBackup.Product, lBackup.IsDestroyed);
            }

            // Read again rather than reusing lCurrent, since the reset may have replaced the
            // product and dropped the licenses.
            return GetLicenseContainer(_sLicenseContainerPath);
        }

        #endregion
    }
}
