/*
 * Attributes that declare an association from the decorated class to a target type, with a name, a
 * minimum and maximum count and a direction flag. A class may carry several of them. Create turns
 * the stored values into a TAssociationNode for a given model and source type. The forward
 * subclass fixes the direction flag to true.
 */
using System;

using nsBELLATIA.nsFramework.ns20.nsModelFramework.nsMetaDescription;


namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsMetaDescription.nsAssociationAttributes
{
  /// <summary>
  /// Basisklasse für Assoziationsattribute - Tangiert eine Business-Instanz im Quellbereich
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public abstract class TAssociationKnAttribute : Attribute
  {
    private Type      _tTargetType;
    private string    _sName = string.Empty;
    private int       _iMin;
    private int       _iMax;
    private bool      _bIsForward;
    internal bool     IsForward { get { return _bIsForward; } }
    ///<summary>
    ///Identifikationsbezeichnung der Assoziation
    ///</summary>
    internal string Name
    {
      get
      {
        return _sName;
      }
    }
    ///<summary>
    /// Konstruktor
    ///</summary>
    public TAssociationKnAttribute(string AIName, Type AITargetType, int AIMin, int   AIMax, bool  AIIsForward)
    {
      if(string.IsNullOrEmpty(AIName))
      {
        throw new ArgumentNullException("AIName");
      }
      if(AITargetType == null)
      {
        throw new ArgumentNullException("AITargetType");
      }
      // Counts must satisfy 0 <= AIMin <= AIMax: (0, 0) and (1, 1) pass, (-1, 2) fails on AIMin
      // and (3, 2) fails on AIMax; AIMax has no upper bound.
      if(AIMin < 0)
      {
        throw new ArgumentOutOfRangeException("AIMin");
      }
      if(AIMin > AIMax)
      {
        throw new ArgumentOutOfRangeException("AIMax");
      }

      _sName = AIName;
      _tTargetType = AITargetType;
      _iMin = AIMin;
      _iMax = AIMax;
      _bIsForward = AIIsForward;
    }
    ///<summary>
    /// Erzeugt in TAssociationKnAttribute instanzierte Assoziationsknoten
    ///</summary>
    public TAssociationNode Create(IAssociationModel AIAssociationModel, Type AISourceType)
    {
      if(AIAssociationModel == null)
      {
        throw new ArgumentNullException("AIAssociationModel");
      }

      if(AISourceType == null)
      {
        throw new ArgumentNullException("AISourceType");
      }
      // The source type is not stored on the attribute but passed per call, so the same attribute
      // values can build a node for whichever type the caller gives.
      return new TAssociationNode(_sName, _iMin, _iMax, AISourceType, _tTargetType, _bIsForward, AIAssociationModel);
    }
  }
    /// <summary>
    /// Assoziationsattribut - Tangiert eine Business-Instanz im Quellbereich - forward
    /// </summary>
    public class TAssociationKnForwardAttribute : TAssociationKnAttribute
    {
       /// <summary>
      ///Konstruktor
      /// </summary>
      public TAssociationKnForwardAttribute(string AIName, Type AITargetType, int AIMin, int   AIMax) : base(AIName, AITargetType, AIMin, AIMax, true)
      {

      }
    }
}
