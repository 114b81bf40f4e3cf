namespace nsBELLATIA.nsFramework.ns35.nsViewer3D
{
    /// <summary>
    /// Stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class TPoint3DRES
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal TPoint3DRES()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("nsBELLATIA.nsFramework.ns35.nsViewer3D.TPoint3DRES", typeof(TPoint3DRES).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string Exception_XInf
        {
            get
            {
                return ResourceManager.GetString("Exception_XInf", resourceCulture);
            }
        }

        internal static string Exception_XNaN
        {
            get
            {
                return ResourceManager.GetString("Exception_XNaN", resourceCulture);
            }
        }

        internal static string Exception_YInf
        {
            get
            {
                return ResourceManager.GetString("Exception_YInf", resourceCulture);
            }
        }

        internal static string Exception_YNaN
        {
            get
            {
                return ResourceManager.GetString("Exception_YNaN", resourceCulture);
            }
        }

        internal static string Exception_ZInf
        {
            get
            {
                return ResourceManager.GetString("Exception_ZInf", resourceCulture);
            }
        }

        internal static string Exception_ZNaN
        {
            get
            {
                return ResourceManager.GetString("Exception_ZNaN", resourceCulture);
            }
        }
    }
}
