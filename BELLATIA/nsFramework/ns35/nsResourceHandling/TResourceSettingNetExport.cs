/*
 * Settings for a resource export whose handler is a TResourceHandlerNet built from this instance.
 * Each string property starts as an empty string and rejects null or empty values with an
 * ArgumentNullException named after the property, so once set it cannot be cleared. TargetCulture
 * starts as null and also rejects the invariant culture; ExportEmptyStrings starts false and takes
 * any value.
 */
using System;
using System.Globalization;



namespace nsBELLATIA.nsFramework.ns35.nsResourceHandling
{
  //****************************************************************** TResourceSettingNetExport
  [Serializable]
  public class TResourceSettingNetExport : TResourceSetting
  {
    #region .private.

    private string _sourceFile = string.Empty;
    private string _baseDirectory = string.Empty;
    private string _targetDirectory = string.Empty;
    /// <summary>
    /// No initializer: TargetCulture reads null until a culture is assigned.
    /// </summary>
    private CultureInfo _targetCulture;
    private string _signKeyFile = string.Empty;
    private string _pathToSN = string.Empty;
    private bool _exportEmptyStrings = false;

    #endregion

    #region .construction.

    public TResourceSettingNetExport()
      : base()
    { }

    #endregion

    #region constructing

    public override IResourceHandler CreateResourceHandler()
    {
      // The handler is given this settings object itself rather than separate values.
      return new TResourceHandlerNet(this);
    }

    #endregion .constructing.

    #region  .property.

    public string SourceFile
    {
      get
      {
        return _sourceFile;
      }

      set
      {
        // Rejecting empty here means the default empty value can only be seen before the first
        // assignment.
        if (string.IsNullOrEmpty(value))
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
        if (string.IsNullOrEmpty(value))
        {
          throw new ArgumentNullException("BaseDirectory");
        }

        _baseDirectory = value;
      }
    }

    public string TargetDirectory
    {
      get
      {
        return _targetDirectory;
      }

      set
      {
        if (string.IsNullOrEmpty(value))
        {
          throw new ArgumentNullException("TargetDirectory");
        }

        _targetDirectory = value;
      }
    }

    public string SignKeyFile
    {
      get
      {
        return _signKeyFile;
      }

      set
      {
        if (string.IsNullOrEmpty(value))
        {
          throw new ArgumentNullException("SignKeyFile");
        }

        _signKeyFile = value;
      }
    }

    public string PathToSN
    {
      get
      {
        return _pathToSN;
      }

      set
      {
        if (string.IsNullOrEmpty(value))
        {
          throw new ArgumentNullException("PathToSN");
        }

        _pathToSN = value;
      }
    }

    public CultureInfo TargetCulture
    {
      get
      {
        return _targetCulture;
      }

      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("TargetCulture");
        }

        // The comparison is by LCID, so any culture reporting the invariant culture's LCID is
        // refused with an ArgumentException, not only CultureInfo.InvariantCulture itself.
        if (value.LCID == CultureInfo.InvariantCulture.LCID)
        {
          throw new ArgumentException("TargetCulture");
        }

        _targetCulture = value;
      }
    }

    public bool ExportEmptyStrings
    {
      get
      {
        return _exportEmptyStrings;
      }

      set
      {
        _exportEmptyStrings = value;
      }
    }

    #endregion .property.
  }
}
