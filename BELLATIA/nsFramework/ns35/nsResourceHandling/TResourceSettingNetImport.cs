/*
 * Serializable resource setting whose CreateResourceHandler returns a TResourceHandlerNet built
 * from this instance; it holds a source file, a base directory and an optional prefix list.
 */
using System;
using System.Collections.Generic;

namespace nsBELLATIA.nsFramework.ns35.nsResourceHandling
{
  [Serializable]
  public class TResourceSettingNetImport: TResourceSetting
  {
    private bool _useResxPrefixList;
    private List<string> _resxPrefixList;
    /// <summary>
    /// Both paths start empty, and their setters reject null or empty values, so once assigned they
    /// cannot be cleared.
    /// </summary>
    private string _sourceFile = String.Empty;
    private string _baseDirectory = String.Empty;
    #region constructors
    
    public TResourceSettingNetImport()
    {
      _resxPrefixList = new List<string>();
    }
    #endregion

    #region TResourceSetting Members

    public override IResourceHandler CreateResourceHandler()
    {
      return new TResourceHandlerNet(this);
    }

    public string SourceFile
    {
      get
      {
        return _sourceFile;
      }
      set
      {
        if(String.IsNullOrEmpty(value))
        {
          throw new ArgumentNullException("SourceFile");
        }
        _sourceFile = value;
      }
    }

    public string BaseDirectory
    {
      get
      {        
        return _baseDirectory;
      }
      set
      {
        if(String.IsNullOrEmpty(value))
        {
          throw new ArgumentNullException("BaseDirectory");
        }
        _baseDirectory = value;
      }
    }

    /// <summary>
    /// Defaults to false because the field is never initialized.
    /// </summary>
    public bool UseResxPrefixList
    {
      get
      {
        return _useResxPrefixList;
      }
      set
      {
        _useResxPrefixList = value;
      }
    }

    /// <summary>
    /// The getter returns the live list, so callers edit it in place; the setter refuses null but
    /// keeps the caller's list without copying it.
    /// </summary>
    public List<string> ResxPrefixList
    {
      get
      {
        return _resxPrefixList;
      }
      set
      {
        if(null == value)
        {
          throw new ArgumentNullException("ResxPrefixList");
        }
        _resxPrefixList = value;
      }
    }
    #endregion
  }
}
