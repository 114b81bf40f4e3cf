/*
 * Adds a TransformCamera flag to TTool3D, false until set, which derived tools can read.
 */
namespace nsBELLATIA.nsFramework.ns35.nsViewer3D
{
  public abstract class TTransformToolBase : TTool3D
  {
    #region Constructors

    public TTransformToolBase()
    {
    }

    #endregion
    #region Properties

    public bool TransformCamera { get; set; }

    #endregion
  }
}
