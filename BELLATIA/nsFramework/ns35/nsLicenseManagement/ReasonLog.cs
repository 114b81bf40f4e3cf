namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
    /// <summary>
    /// Código de classe de TLicenseFactory.
    /// </summary>
    internal enum ReasonLog : uint
    {
        /// <summary>
        /// Explicit value, independent of member order or additions.
        /// </summary>
        INVALID_ACTIVATION_SETTING = 14
    }
}
