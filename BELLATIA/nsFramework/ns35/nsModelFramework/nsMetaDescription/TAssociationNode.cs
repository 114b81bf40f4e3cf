using System;
using nsBELLATIA.nsFramework.ns20.nsModelFramework.nsMetaDescription;

namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsMetaDescription
{
  /// <summary>
  /// Describes an association from SourceType to TargetType with a Min to Max count.
  /// </summary>
  [Serializable]
  public class TAssociationNode: IAssociationNode
  {
    private Guid _gID = Guid.NewGuid();
    private string _sName = string.Empty;
    private IAssociationModel _iAssociationModel;
    private int _iMax;
    private int _iMin;
    private Type _tSourceType;
    private Type _tTargetType;
    private bool _bIsForward;
    /// <summary>
    /// Rejects a null or empty name, a negative Min, Min above Max, and a null type or model. Equal
    /// bounds pass, e.g. Min 1 and Max 1.
    /// </summary>
    public TAssociationNode(string AIName, int AIMin, int AIMax, Type AISourceType, Type AITargetType, bool AIIsForward, IAssociationModel AIAssociationModel)
    {
      if(string.IsNullOrEmpty(AIName))
      {
        throw new ArgumentNullException("AIName");
      }
      if(AIMin < 0)
      {
        throw new ArgumentOutOfRangeException("AIMin");
      }
      // Reported against AIMax, since Max is the bound that is too small for Min.
      if(AIMin > AIMax)
      {
        throw new ArgumentOutOfRangeException("AIMax");
      }
      if(null == AISourceType)
      {
        throw new ArgumentNullException("AISourceType");
      }
      if(null == AITargetType)
      {
        throw new ArgumentNullException("AITargetType");
      }
      if(null == AIAssociationModel)
      {
        throw new ArgumentNullException("AIAssociationModel");
      }

      // Fields are set only here and exposed read-only, so a node never changes after
      // construction.
      _sName = AIName;
      _iMin = AIMin;
      _iMax = AIMax;
      _tSourceType = AISourceType;
      _tTargetType = AITargetType;
      _bIsForward = AIIsForward;
      _iAssociationModel = AIAssociationModel;
    }
    #region IAssociationNode
    /// <summary>
    /// This is the max count of value
    /// </summary>
    public int Max
    {
      get
      {
        return _iMax;
      }
    }
    /// <summary>
    /// This is the min count of value
    /// </summary>
    public int Min
    {
      get
      {
        return _iMin;
      }
    }
    /// <summary>
    /// This is the relation name description of value
    /// </summary>
    public string Name
    {
      get
      {
        return _sName;
      }
    }
    /// <summary>
    /// This is the type who contains the reference property
    /// </summary>
    public Type SourceType
    {
      get
      {
        return _tSourceType;
      }
    }
    /// <summary>
    /// This is the target type of the association
    /// </summary>
    public Type TargetType
    {
      get
      {
        return _tTargetType;
      }
    }
    public bool IsForward
    {
      get
      {
        return _bIsForward;
      }
    }
    #endregion
  }
}
