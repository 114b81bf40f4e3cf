namespace nsBELLATIA.nsFramework.ns20.nsXml {
    using System;
    
    
    /// <summary>
    /// Strongly typed access to the nsXml helper messages. Callers fill the {0} placeholder, such
    /// as the rejected value or the XPath query, through string.Format.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class TXmlHelperRES {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TXmlHelperRES() {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("nsBELLATIA.nsFramework.ns20.nsXml.TXmlHelperRES", typeof(TXmlHelperRES).Assembly);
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
        ///   Looks up a localized string similar to Cannot parse boolean value. Value = &quot;{0}&quot;.
        /// </summary>
        internal static string Excepion_ParseBoolean {
            get {
                // The key string must stay identical to the resource name, including its exact
                // spelling. A mismatch makes GetString return null and the caller's message empty.
                return ResourceManager.GetString("Excepion_ParseBoolean", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot parse Byte value. Value = &quot;{0}&quot;.
        /// </summary>
        internal static string Excepion_ParseByte {
            get {
                return ResourceManager.GetString("Excepion_ParseByte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot parse DateTime value. Value = &quot;{0}&quot;.
        /// </summary>
        internal static string Excepion_ParseDateTime {
            get {
                return ResourceManager.GetString("Excepion_ParseDateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot parse double value. Value = &quot;{0}&quot;.
        /// </summary>
        internal static string Excepion_ParseDouble {
            get {
                return ResourceManager.GetString("Excepion_ParseDouble", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot parse Float value. Value = &quot;{0}&quot;.
        /// </summary>
        internal static string Excepion_ParseFloat {
            get {
                return ResourceManager.GetString("Excepion_ParseFloat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot parse Guid value. Value = &quot;{0}&quot;.
        /// </summary>
        internal static string Excepion_ParseGuid {
            get {
                return ResourceManager.GetString("Excepion_ParseGuid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot parse int value. {0}.
        /// </summary>
        internal static string Excepion_ParseInt {
            get {
                // Unlike the other parse messages, {0} here stands alone without a "Value ="
                // prefix, so callers supply the whole detail text.
                return ResourceManager.GetString("Excepion_ParseInt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Binary data could not be parsed.
        /// </summary>
        internal static string Exception_FromByteArray {
            get {
                // No placeholder, so no format arguments are needed.
                return ResourceManager.GetString("Exception_FromByteArray", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XPath query {0} would not match any document.
        /// </summary>
        internal static string Exception_NoDocument {
            get {
                // {0} receives the XPath query that found no document.
                return ResourceManager.GetString("Exception_NoDocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XPath query {0} would not match any nodes.
        /// </summary>
        internal static string Exception_NoResult {
            get {
                // {0} receives the XPath query that matched nothing.
                return ResourceManager.GetString("Exception_NoResult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Input parameter could not be serialized into binary format.
        /// </summary>
        internal static string Exception_ToByteArray {
            get {
                // No placeholder, so no format arguments are needed.
                return ResourceManager.GetString("Exception_ToByteArray", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XPath query {0} would match a non node result but an XmlDocument.
        /// </summary>
        internal static string Exception_WrongResultType {
            get {
                // {0} receives the XPath query whose result had the wrong type.
                return ResourceManager.GetString("Exception_WrongResultType", resourceCulture);
            }
        }
    }
}
