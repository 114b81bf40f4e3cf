/*
 * Generic window content that wraps a typed, non-null content object together with a required
 * title and entity.
 */
using System;
using nsBELLATIA.nsFramework.ns35.nsWindowManagement.nsBase;

namespace nsBELLATIA.nsFramework.ns35.nsWindowManagement.nsBase
{
  public class TWindowContent<TypeContent> : TWindowContent where TypeContent : class
  {
    private TypeContent _Content = null;
    /// <summary>
    /// Checks run in the order content, entity, title; an empty title also throws
    /// ArgumentNullException.
    /// </summary>
    public TWindowContent(TypeContent AIContent, string AITitle, TWindowEntityBase AIEntity)
    {
      if(AIContent == null)
      {
        throw new ArgumentNullException("AIContent");
      }
      if(AIEntity == null)
      {
        throw new ArgumentNullException("AIEntity");
      }
      if(String.IsNullOrEmpty(AITitle))
      {
        throw new ArgumentNullException("AITitle");
      }
      Title = AITitle;
      Entity = AIEntity;
      _Content = AIContent;      
    }
    public TypeContent Content
    {
      get
      {
        return _Content;
      }
    }
    /// <summary>
    /// Empty override, so messages dispatched to this content are ignored.
    /// </summary>
    protected override void DispatchMessage(TWindowContentMessage AIMessage)
    {
    }
  }
}
