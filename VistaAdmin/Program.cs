using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace nsVistaAdmin
{
    /// <summary>
    /// Starts the program named in the first argument from this program's own directory and passes
    /// on the second argument, if any. Further arguments are ignored.
    /// </summary>
    class Program
    {
        private const int cVISTA_MAJOR_VERSION=6;

        static void Main(string[] AArgs)
        {
            //Prüfung Anzahl Aufrufargumente
            if(AArgs.Length<1)
            {
                MessageBox.Show("Exe-Name wurde nicht als Argument übergeben!");
                return;
            }

            //zu startendes Programm ermitteln, Admin-Flag abhängig vom Betriebssystem setzen
            //self start vermeiden, wenn Exe-Name fehlt (Exception)
            try
            {
                ProcessStartInfo LProcessInfo=new ProcessStartInfo();
                //Wird seit Win7 benötigt, damit der Prozess mit Elevated Privileges gestartet wird
                if (Environment.OSVersion.Version.Major >= cVISTA_MAJOR_VERSION)
                {
                    // The runas verb asks the shell to start the process elevated. Major version 6
                    // and above covers Vista and later.
                    LProcessInfo.Verb="runas";
                }
                LProcessInfo.FileName=System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AArgs[0]);
                if(AArgs.Length>1)
                {
                    LProcessInfo.Arguments=AArgs[1];
                }
                Process.Start(LProcessInfo);
            }
            catch (Exception LException)
            {
                // AArgs[0] exists here because of the length check above.
                MessageBox.Show("Fehler beim starten von ["+AArgs[0]+"].\r\n\r\n"+LException.ToString());
            }

        }//Main
    }//class
}//namespace
