using System;



namespace nsBELLATIA.nsFramework.ns35.nsWindowManagement.nsAttributes
{
  /// <summary>
  /// Die Klasse bestimmt das erforderliche Dokumentinhaltsobjekt für das Business-Objekt.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple=false)]
  public class TWindowContentConfigAttribute : Attribute
  {
    #region private fields

    private string _sWindowContentStrongName = string.Empty;

    #endregion private fields


    #region .public.

    /// <summary>
    /// Instanziiert das Attribut.
    /// </summary>
    /// <param name="AIWindowContentStrongName">Starke Klassenbezeichnung des Inhaltsobjektes.</param>
    public TWindowContentConfigAttribute(string AIWindowContentStrongName)
    {
      // An empty name is rejected like null. TWindowEntity.CreateContent resolves this value
      // through Type.GetType, so it must be a name that Type.GetType can find.
      if (string.IsNullOrEmpty(AIWindowContentStrongName))
      {
        throw new ArgumentNullException("AIWindowContentStrongName");
      }

      _sWindowContentStrongName = AIWindowContentStrongName;
    }

    /// <summary>
    /// Liest die Bezeichnung des Dokumentinhaltsobjektes aus.
    /// </summary>
    public string WindowContentStrongName
    {
      get
      {
        return _sWindowContentStrongName;
      }
    }

    #endregion .public.
  }
}
