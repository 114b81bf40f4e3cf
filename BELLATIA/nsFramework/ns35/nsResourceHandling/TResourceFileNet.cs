/*
 * Extends the base resource file type with a settable key file path that starts as an empty string
 * and is stored without any checks.
 */
using System.Diagnostics.CodeAnalysis;
////////////////////////////////////////////////////////////////////////////////
namespace nsBELLATIA.nsFramework.ns35.nsResourceHandling
{
    public class TResourceFileNet : TResourceFile
    {
        public TResourceFileNet()
            : base()
        { 
        }
        /// <summary>
        /// Null is accepted and stored as it is.
        /// </summary>
        public string KeyFilePath
        {
            get { return _keyFilePath; }
            set { _keyFilePath = value; }
        }//KeyFilePath(TResourceFileNet)
        private string _keyFilePath = string.Empty;
    }//TResourceFileNet
//------------------------------------------------------------------------------
}//nsBELLATIA.nsFramework.ns35.nsResourceHandling
