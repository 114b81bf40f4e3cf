using System;
using System.Linq;

using nsBELLATIA.nsFramework.ns35.nsWindowManagement.nsAttributes;



namespace nsBELLATIA.nsFramework.ns35.nsWindowManagement.nsBase
{
  /// <summary>
  /// Die Entitätsklasse des Fenstersystems.
  /// <remarks>
  /// Ableitungen von dieser Klassen stehen für spezifische Geschäftsprozesse.
  /// </remarks>
  /// </summary>
  /// <typeparam name="TypeEntity">Der infrage kommende Entitätstyp.</typeparam>
  public class TWindowEntity<TypeEntity> : TWindowEntityBase
    where TypeEntity: class
  {
    #region private fields

    /// <summary>
    /// Set only in the constructor, which rejects null.
    /// </summary>
    private TypeEntity _Entity = null;

    #endregion private fields


    #region .private property.

    /// <summary>
    /// Liest den Namen der starken Klassenbezeichnung des Inhaltsobjektes aus.
    /// </summary>
    private string GetWindowContentStrongName(object AIContentObject)
    {
      // The lookup includes inherited attributes. Because AllowMultiple is false, at most one is
      // expected, and a missing attribute throws.
      Type tBusinessClass = AIContentObject.GetType();
      TWindowContentConfigAttribute dcca = (TWindowContentConfigAttribute)tBusinessClass.GetCustomAttributes(typeof(TWindowContentConfigAttribute), true).FirstOrDefault();
      if(dcca == null)
      {
        throw new Exception(TWindowEntityRES.Exception_WindowContentConfigAttributeIsNull);
      }

      return dcca.WindowContentStrongName;
    }

    #endregion .private property.


    #region .protected.

    protected override void DispatchMessage(TWindowContentMessage AIMessage)
    {
    }


    /// <summary>
    /// Erstellt ein passendes Fensterinhaltsobjekt.
    /// </summary>
    /// <param name="AIContentObject">Ein universelles Geschäftsprozessobjekt, welches den Businesskontext darstellt.</param>
    /// <returns>Ein Fensterinhaltsobjekt.</returns>
    protected TWindowContent CreateContent(object AIContentObject)
    {
      if (AIContentObject == null)
      {
        throw new ArgumentNullException("AIContentObject");
      }

      // Lese starke Klassenbezeichnung aus.
      string sWindowContentStrongName = GetWindowContentStrongName(AIContentObject);

      // The attribute constructor rejects empty names, so this only catches names that are empty
      // anyway.
      if (string.IsNullOrEmpty(sWindowContentStrongName))
      {
        throw new Exception(TWindowEntityRES.Exception_WindowContentStrongNameIsNull);
      }

      // Laden des Inhaltstypes
      Type tWindowDocumentContent = Type.GetType(sWindowContentStrongName);
      // Type.GetType returns null when the type is not found. Unless the type lives in the calling
      // assembly or mscorlib, the name must be assembly-qualified.
      if (tWindowDocumentContent == null)
      {
        throw new Exception(string.Format(TWindowEntityRES.Exception_WindowDocumentContentTypeNotFound, sWindowContentStrongName));
      }

      // Inhaltobjekt erstellen.
      TWindowContent dwc = (TWindowContent)Activator.CreateInstance(tWindowDocumentContent, new object[]{AIContentObject, tWindowDocumentContent.Name, this});
      // The content type needs a public constructor taking the content object, its own short type
      // name and this entity, in that order. It must also derive from TWindowContent, or the cast
      // throws.
      if (dwc == null)
      {
        throw new Exception(TWindowEntityRES.Exception_CoudNotCreateWindowContent);
      }

      return dwc;
    }

    #endregion


    #region .public.

    /// <summary>
    /// Instanziiert die Klasse.
    /// </summary>
    /// <param name="AIEntity">Typisierte Geschäftsprozessobjekt.</param>
    /// <param name="AIInstanceName">Name der Instanz.</param>
    /// <param name="AIWindowContext">Systemkontext für die Kommunikation im Fenstersystem.</param>
    public TWindowEntity(TypeEntity AIEntity, string AIInstanceName, TWindowContext AIWindowContext) :
      base(AIInstanceName, AIWindowContext)
    {
      // With the class constraint, default(TypeEntity) is null, so this is a null check.
      if (AIEntity == default(TypeEntity))
      {
        throw new ArgumentNullException("AIEntity");
      }

      _Entity = AIEntity;
    }
    #endregion

    /// <summary>
    /// Definiert die typisierte Entität.
    /// </summary>
    public TypeEntity Entity { get { return _Entity; } }
  }
}
