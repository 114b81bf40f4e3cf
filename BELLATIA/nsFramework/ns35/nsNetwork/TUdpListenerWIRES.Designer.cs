namespace nsBELLATIA.nsFramework.ns35.nsNetwork {
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;
    using System.Runtime.CompilerServices;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Nachschlagen lokalisierter Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [DebuggerNonUserCodeAttribute()]
    [CompilerGeneratedAttribute()]
    internal class TUdpListenerWIRES {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TUdpListenerWIRES() {
        }
        
        /// <summary>
        ///   Ruft die zwischengespeicherte ResourceManager-Instanz ab, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("nsBELLATIA.nsFramework.ns35.nsNetwork.TUdpListenerWIRES", typeof(TUdpListenerWIRES).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen mithilfe dieser stark typisierten Ressourcenklasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Comm - Acknowledge Response {0} Appending to buffer. ähnelt.
        /// </summary>
        internal static string Logger_Info_AppendingResponse {
            get {
                return ResourceManager.GetString("Logger_Info_AppendingResponse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Comm - UdpClient - Receiver Closed. ähnelt.
        /// </summary>
        internal static string Logger_Info_Closed {
            get {
                return ResourceManager.GetString("Logger_Info_Closed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Comm - UdpClient - Datagram recieved. ähnelt.
        /// </summary>
        internal static string Logger_Info_DataRecieved {
            get {
                return ResourceManager.GetString("Logger_Info_DataRecieved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Comm - UdpClient - Receiver Opened. ähnelt.
        /// </summary>
        internal static string Logger_Info_Opened {
            get {
                return ResourceManager.GetString("Logger_Info_Opened", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Comm - UDP Request Port:{0}. ähnelt.
        /// </summary>
        internal static string Logger_Info_SendRequest {
            get {
                return ResourceManager.GetString("Logger_Info_SendRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Comm - Start Listening with Timeout:{0} Port:{1}. ähnelt.
        /// </summary>
        internal static string Logger_Info_StartListening {
            get {
                return ResourceManager.GetString("Logger_Info_StartListening", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Comm - Comm - Stop Listening. ähnelt.
        /// </summary>
        internal static string Logger_Info_StopListening {
            get {
                return ResourceManager.GetString("Logger_Info_StopListening", resourceCulture);
            }
        }
    }
}
