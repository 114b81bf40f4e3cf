namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsPersistence {
    /// <summary>
    /// Generated from the .resx file by StronglyTypedResourceBuilder. Changes belong in the .resx,
    /// because regeneration overwrites this file.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class TModelWriterFactoryRES {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TModelWriterFactoryRES() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // There is no lock, so concurrent first calls may each create a manager. The last
                // assignment wins, and both read the same resources.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource name. Renaming the namespace
                    // or class breaks the lookup at run time.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("nsBELLATIA.nsFramework.ns20.nsModelFramework.nsPersistence.TModelWriterFactoryRES", typeof(TModelWriterFactoryRES).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // Null means the current thread's CurrentUICulture is used.
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Writer for the extension {0} could not be created..
        /// </summary>
        internal static string Exception_CreateReader {
            get {
                // Returns null when the key is missing from the resources.
                return ResourceManager.GetString("Exception_CreateReader", resourceCulture);
            }
        }
    }
}
