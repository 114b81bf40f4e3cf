namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsPersistence {
    /// <summary>
    /// Strongly typed access to the reader's resource strings. The properties return the text of
    /// the current culture, or of Culture when it is set.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class TModelReaderRES {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TModelReaderRES() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Created on first use without locking. Concurrent first calls may each create a
                // manager, and the last assignment is kept.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must equal the embedded resource name. Otherwise every lookup
                    // throws MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("nsBELLATIA.nsFramework.ns20.nsModelFramework.nsPersistence.TModelReaderRES", typeof(TModelReaderRES).Assembly);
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
                // Null, the default, makes lookups use the current thread's CurrentUICulture.
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Model could not be read into typed object from File: {0}..
        /// </summary>
        internal static string Exception_ReadFile {
            get {
                // The key must stay identical to the resource name. A missing key makes GetString
                // return null.
                return ResourceManager.GetString("Exception_ReadFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Model could not be read into typed object from Stream.
        /// </summary>
        internal static string Exception_ReadStream {
            get {
                // No placeholder in this text, so it needs no format arguments.
                return ResourceManager.GetString("Exception_ReadStream", resourceCulture);
            }
        }
    }
}
