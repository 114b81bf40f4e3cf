using System;
using System.IO;
using System.Linq;
using System.Xml;

using Mvp.Xml.XInclude;



namespace nsBELLATIA.nsFramework.ns35.nsXml
{
  public static class TXmlDocumentExtensions
  {
    #region .private.

    /// <summary>
    /// XPath matching every xml:base attribute anywhere in the document.
    /// </summary>
    private const string    cXMLBASE_ATTR                 = "//@xml:base";



    private static void LoadXIncluding(XmlDocument AIDocument, string AIFileName, bool AIRemoveXmlBaseAttribute)
    {
      if (AIDocument == null)
      {
        throw new ArgumentNullException("AIDocument");
      }

      if (string.IsNullOrEmpty(AIFileName))
      {
        throw new ArgumentNullException("AIFileName");
      }


      // XIncludingReader resolves XInclude elements while reading. Relative includes resolve
      // against the file's location.
      XmlReader xr = new XIncludingReader(AIFileName);
      try
      {
        AIDocument.Load(xr);

        // Removal happens after Load because xml:base attributes that come from inclusion exist
        // only in the loaded tree.
        if (AIRemoveXmlBaseAttribute)
        {
          RemoveXmlBaseAttributes(AIDocument);
        }
      }
      finally
      {
        // The reader is closed in finally, so it is released even when Load throws.
        xr.Close();
      }
    }



    private static void LoadXIncluding(XmlDocument AIDocument, Stream AIDocumentStream, bool AIRemoveXmlBaseAttributes)
    {
      if (AIDocument == null)
      {
        throw new ArgumentNullException("AIDocument");
      }
      if (AIDocumentStream == null)
      {
        throw new ArgumentNullException("AIDocumentStream");
      }

      XmlReader xr = new XIncludingReader(AIDocumentStream);
      try
      {
        AIDocument.Load(xr);

        if (AIRemoveXmlBaseAttributes)
        {
          RemoveXmlBaseAttributes(AIDocument);
        }
      }
      finally
      {
        xr.Close();
      }
    }



    private static void RemoveXmlBaseAttributes(XmlDocument AIDocument)
    {
      // Every XmlNamespaceManager has the xml prefix bound, so an empty manager is enough for this
      // query.
      XmlNodeList lst_XmlBase = AIDocument.SelectNodes(cXMLBASE_ATTR, new XmlNamespaceManager(AIDocument.NameTable));
      // OfType keeps only attribute nodes, and each is removed from its owning element.
      foreach (XmlAttribute attr in lst_XmlBase.OfType<XmlAttribute>())
      {
        attr.OwnerElement.RemoveAttributeNode(attr);
      }
    }

    #endregion

    #region .public.



    /// <summary>
    /// Lädt ein XML-Dokument und verarbeitet alle XInclude.
    /// </summary>
    /// <param name="AIDocument">Zieldokument. (not null)</param>
    /// <param name="AIFileName">Name der Datei, die geladen werden soll (not null, not empty)</param>
    public static void LoadXIncluding(this XmlDocument AIDocument, string AIFileName)
    {
      LoadXIncluding(AIDocument, AIFileName, false);
    }

    /// <summary>
    /// Läd ein XML-Dokument und verarbeitet alle XInclude. Entfernt alle XmlBase-Attribute.
    /// </summary>
    /// <param name="AIDocument">Zieldokument. (not null)</param>
    /// <param name="AIFileName">Name der Datei, die geladen werden soll (not null, not empty)</param>
    public static void LoadXIncludingAndRemoveXmlBaseAttributes(this XmlDocument AIDocument, string AIFileName)
    {
      LoadXIncluding(AIDocument, AIFileName, true);
    }

    /// <summary>
    /// Lädt ein XML-Dokument und verarbeitet alle XInclude.
    /// </summary>
    /// <param name="AIDocument">Zieldokument. (not null)</param>
    /// <param name="AIDocumentStream">Inhalt des XML-Dokument (not null)</param>
    public static void LoadXIncluding(this XmlDocument AIDocument, Stream AIDocumentStream)
    {
      LoadXIncluding(AIDocument, AIDocumentStream, false);
    }

    /// <summary>
    /// Läd ein XML-Dokument und verarbeitet alle XInclude. Entfernt alle XmlBase-Attribute.
    /// </summary>
    /// <param name="AIDocument">Zieldokument. (not null)</param>
    /// <param name="AIDocumentStream">Inhalt des XML-Dokument (not null)</param>
    public static void LoadXIncludingAndRemoveXmlBaseAttributes(this XmlDocument AIDocument, Stream AIDocumentStream)
    {
      LoadXIncluding(AIDocument, AIDocumentStream, true);
    }

    #endregion
  }
}
