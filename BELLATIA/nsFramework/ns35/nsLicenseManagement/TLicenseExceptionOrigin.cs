/*
 * Defines the numeric codes used to identify errors of the license container stores as uint enums:
 * one class code, three exception codes and a numbered list of instance codes.
 */
namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
    /// <summary>
    /// Class codes of the license container stores.
    /// </summary>
    internal enum TLicenseExceptionOrigin : uint
    {
        LICENSE_CONTAINER_STORE_FILE_IO = 18
    }

    /// <summary>
    /// Exception codes of the license container stores.
    /// </summary>
    internal enum TLicenseExceptionCode : uint
    {
        /// <summary>
        /// The values are explicit and leave gaps (12 and 13 are not members), so casting another
        /// number to this type yields an unnamed value.
        /// </summary>
        INTERNAL_ERROR = 10,
        INVALID_ARGUMENTS = 11,
        INVALID_OPERATION = 14
    }

    /// <summary>
    /// Instance codes of the license container stores.
    /// </summary>
    internal enum TLicenseExceptionType : uint
    {
        /// <summary>
        /// Only this member has an explicit value; each following member is the previous one plus
        /// one, so the last member is 27, and inserting or reordering members would change the
        /// number of every later one.
        /// </summary>
        INVALID_ARGUMENT_LICENSE_CONNECTION = 1,
        COULD_NOT_RESET_LICENSE_CONTAINER_AFTER_INTERNAL_CREATION,
        LICENSE_CONTAINER_INIT_FAILED,
        NULL_ARGUMENT_AILICENSE,
        COULD_NOT_ADD_LICENSE,
        NULL_ARGUMENT_AILICENSE_TO_REMOVE,
        COULD_NOT_REMOVE_LICENSE,
        NULL_ARGUMENT_AIPRODUCT,
        COULD_NOT_RESET_LICENSE_CONTAINER_ON_DEMAND,
        INVALID_ARGUMENT_AIPATH,
        COULD_NOT_CREATE_BACKUP,
        INVALID_ARGUMENT_AIPATH_RESTORE,
        COULD_NOT_RESTORE_BACKUP_BECAUSE_DESTROYED,
        COULD_NOT_RESTORE_BACKUP_BECAUSE_INVALID_PARENT,
        COULD_NOT_RESTORE_BACKUP,
        LICENSE_CONTAINER_ALREADY_INITIALIZED,
        LICENSE_CONTAINER_NOT_INITIALIZED,
        COULD_NOT_CREATE_LICENSE_CONTAINER,
        COULD_NOT_WRITE_LICENSE_CONTAINER,
        COULD_NOT_EXTRACT_PRODUCT,
        COULD_NOT_EXTRACT_LICENSES,
        COULD_NOT_SERIALIZE_OBJECT,
        COULD_NOT_DESERIALIZE_OBJECT,
        COULD_NOT_EXTRACT_LICENSE_CONTAINER,
        COULD_NOT_READ_LICENSE_CONTAINER,
        COULD_NOT_RESET_LICENSE_CONTAINER_WITH_BACKUP,
        COULD_NOT_RESET_LICENSE_CONTAINER_BECAUSE_BACKUP_DESTROYED
    }
}
