using System.Collections.Generic;



namespace nsBELLATIA.nsFramework.ns35.nsAssistant
{
  /// <summary>
  /// Konfigurationsklasse eines Wizards/Assistanten.
  /// </summary>
  [System.Serializable]
  public class TAssistantConfig
  {
    #region .c..

    /// <summary>
    /// Instanziiert die Klasse.
    /// </summary>
    public TAssistantConfig()
    {
      // Steps starts as an empty list so steps can be added right away, but the public setter can
      // still replace it, including with null.
      Steps = new List<TAssistantStepConfig>();
    }

    #endregion

    #region .p.

    /// <summary>
    /// Gibt bzw. setzt den Fenstertitel.
    /// </summary>
    public string WindowTitle { get; set; }

    /// <summary>
    /// Gibt bzw. setzt den Standardwert für die Fensterbreite.
    /// </summary>
    public int DefaultWindowWidth { get; set; }

    /// <summary>
    /// Gibt bzw. setzt den Standardwert für die Fensterhöhe.
    /// </summary>
    public int DefaultWindowHeight { get; set; }

    /// <summary>
    /// Gibt bzw. setzt die Konfigurationsklassen der Assistentenschritte.
    /// </summary>
    public List<TAssistantStepConfig> Steps { get; set; }
    
    #endregion
  }
}
