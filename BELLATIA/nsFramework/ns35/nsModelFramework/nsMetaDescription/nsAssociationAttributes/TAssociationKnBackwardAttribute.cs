using System;



namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsMetaDescription.nsAssociationAttributes
{
  /// <summary>
  /// Assoziationsattribut - Tangiert eine Business-Instanz im Quellbereich - backward
  /// </summary>
  public class TAssociationKnBackwardAttribute : TAssociationKnAttribute
  {
     /// <summary>
    ///Konstruktor
    /// </summary>
    public TAssociationKnBackwardAttribute(string AIName, Type AITargetType, int AIMin, int   AIMax) : base(AIName, AITargetType, AIMin, AIMax, false)
    {

    }
  }
}
