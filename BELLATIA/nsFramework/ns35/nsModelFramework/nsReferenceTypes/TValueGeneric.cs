/*
 * Gives TValue typed properties by hiding its object properties with new ones that cast the stored
 * value; code holding a plain TValue reference still gets the object versions.
 */
using System;

namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsReferenceTypes
{
  [Serializable]
  public class TValueGeneric<TypeValue> : TValue
  {
    #region .Ctor

    public TValueGeneric(TValueDescription AIDesc, TypeValue AIMinValue, TypeValue AIMaxValue, TypeValue AICurrentValue)
      : base(AIDesc, AIMinValue, AIMaxValue, AICurrentValue)
    {
    }

    #endregion .Ctor

    #region .Properties

    public new TypeValue CurrentValue
    {
      // The cast throws if a callback returns another type, and unboxing null into a value type
      // throws too.
      get { return (TypeValue)base.CurrentValue; }
      set { base.CurrentValue = value; }
    }

    public new TypeValue MaxValue
    {
      get { return (TypeValue)base.MaxValue; }
    }

    public new TypeValue MinValue
    {
      get { return (TypeValue)base.MinValue; }
    }
    #endregion .Properties
  }
}
