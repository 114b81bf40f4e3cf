/*
 * Checks that serializable instances belong to the array given at construction and returns the
 * index each instance carries itself. Membership is tested with Enumerable.Contains, so the result
 * is the instance's Index property, not its position in the array.
 */
using System;
using System.Linq;



namespace nsBELLATIA.nsFramework.ns35.nsFastSerializer
{
  public class TFastSerializerContext
  {
    private IFastSerializable[] _a_FastSerializable;

    #region .c..

    public TFastSerializerContext(IFastSerializable[] AIList)
    {
      if (AIList == null)
      {
        throw new ArgumentNullException("AIList");
      }

      // The array is only read afterwards, for membership checks.
      _a_FastSerializable = AIList;
    }

    #endregion

    #region .m.internal.

    #endregion

    #region .m.public.

    public int GetFastSerializableIndex(IFastSerializable AIInstance)
    {
      if (AIInstance == null)
      {
        throw new ArgumentNullException("AIInstance");
      }

      if (! _a_FastSerializable.Contains(AIInstance))
      {
        throw new Exception(TFastSerializerContextRES.Exception_FastSerializableNotInArrayList);
      }

      return AIInstance.Index;
    }

    public int[] GetFastSerializableIndexArray(IFastSerializable[] AIInstanceList)
    {
      if (AIInstanceList == null)
      {
        throw new ArgumentNullException("AIInstanceList");
      }

      // One result slot per input entry, filled in input order; an empty input gives an empty
      // array, and one unknown entry aborts the whole call.
      int[] a_i = new int[AIInstanceList.Length];

      int l = 0;

      foreach (IFastSerializable fs in AIInstanceList)
      {
        if (! _a_FastSerializable.Contains(fs))
        {
          throw new Exception(TFastSerializerContextRES.Exception_InstanceFromListNotInArrayList);
        }

        a_i[l] = fs.Index;
        l++;
      }

      return a_i;
    }

    #endregion
  }
}
