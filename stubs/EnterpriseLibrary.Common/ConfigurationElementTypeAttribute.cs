// Stand-in for Microsoft.Practices.EnterpriseLibrary.Common (Enterprise Library, not served by any registry here).
// Only what BELLATIA uses: the attribute naming the configuration element type of a custom handler
// (TCollectingExceptionHandler, TMessageBoxExceptionHandler).
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    /// <summary>Names the configuration element type that describes the marked class.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ConfigurationElementTypeAttribute : Attribute
    {
        public ConfigurationElementTypeAttribute(Type configurationType)
        {
        }
    }
}
