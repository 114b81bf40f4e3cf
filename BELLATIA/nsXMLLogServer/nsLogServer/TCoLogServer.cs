using System;
using System.IO;
using nsXMLLayer.nsConfig;
using nsXMLLogServer.nsTypes;
using nsXMLLogServer.nsLogEntrys;

namespace nsXMLLogServer
{
namespace nsLogServer
{
/// <summary>
/// Factory methods. Every server they build is handed out only through a TLogServerDispatcher.
/// </summary>
public class TCoLogServer
    {
    /// <summary>
    /// prüft den übergebenen Dateipfad und liefert ggf. ein gefülltes FileInfo-Objekt
    /// </summary>
    /// <param name="AFileNamePath">der zu prüfende Dateipfad, wenn er nicht zugreifbar ist, dann kommt eine Exception</param>
    /// <param name="AErrorText">bei ungültigem Dateipfad wird der Fehler hier zurückgegeben</param>
    /// <returns>gefülltes FileInfo-Objekt oder null wenn der Dateipfad ungültig ist</returns>
    static private FileInfo CheckFileNamePath(string AFileNamePath, out String AErrorText)
        {
        // AErrorText stays empty on success and holds the full exception text on failure.
        AErrorText = string.Empty;
        try
            {
            // The FileInfo constructor checks only the form of the path and opens nothing.
            // Exceptions for bad characters, paths that are too long or denied access become null
            // here.
            return new FileInfo(AFileNamePath);
            } // try
        catch (Exception e)
            { 
            AErrorText = e.ToString();
            return null;
            } // catch (Exception e)
        } // CheckFileNamePath

    public static ILogServerDispatcher CreateLogServer(ILogConfig ALogConfig)
        {
        // A memory-only server takes no file. TLogServer reads the path only for the file types,
        // so null is allowed here.
        ILogServer lsLogServer = new TLogServer(TLogServerType.lstMem, null, ALogConfig);
        return new TLogServerDispatcher(lsLogServer);
        } // CreateLogServer

    public static ILogServerDispatcher CreateLogServerDispatcher(ILogServer ALogServer)
        {
        if (ALogServer == null)
            throw new ArgumentNullException("ALogServer", "ALogServer darf nicht null sein");
        return new TLogServerDispatcher(ALogServer);
        } // CreateLogServerDispatcher

    /// <summary>
    /// If ALogConfig is null, the server creates its own TLogConfig and loads it.
    /// </summary>
    public static ILogServerDispatcher CreateTxtLogServer(String ALogFileNamePath, ILogConfig ALogConfig)
        {
        if (ALogFileNamePath == null)
            throw new ArgumentNullException("ALogFileNamePath");

        // noch extra prüfen, da der FileInfo bei Exception die Datei nicht sperrt. Ist wichtig falls irgendwas schief geht.
        String sErrorText;
        // The path is checked before TLogServer is built, so a bad path fails here as an
        // ArgumentException that carries the original exception text.
        FileInfo fiLogFile = CheckFileNamePath(ALogFileNamePath, out sErrorText);
        if (fiLogFile == null)
            throw new ArgumentException("Der in ALogFileNamePath übergebene Dateipfad ist ungültig [" + sErrorText + "]", "ALogFileNamePath");
        
        ILogServer lsLogServer = new TLogServer(TLogServerType.lstText, fiLogFile, ALogConfig);
        return new TLogServerDispatcher(lsLogServer);
        } // CreateTxtLogServer

    public static ILogServerDispatcher CreateXMLLogServer(String ALogFileNamePath, ILogConfig ALogConfig)
        {
        if (ALogFileNamePath == null)
            throw new ArgumentNullException("ALogFileNamePath");

        // noch extra prüfen, da der FileInfo bei Exception die Datei nicht sperrt. Ist wichtig falls irgendwas schief geht.
        String sErrorText;
        FileInfo fiLogFile = CheckFileNamePath(ALogFileNamePath, out sErrorText);
        if (fiLogFile == null)
            throw new ArgumentException("Der in ALogFileNamePath übergebene Dateipfad ist ungültig [" + sErrorText + "]", "ALogFileNamePath");

        // Same check as for the text server. The XML file itself is loaded only when the log is
        // first saved.
        ILogServer lsLogServer = new TLogServer(TLogServerType.lstXML, fiLogFile, ALogConfig);
        return new TLogServerDispatcher(lsLogServer);
        } // CreateXMLLogServer
    } // TCoLogServer

}
}
