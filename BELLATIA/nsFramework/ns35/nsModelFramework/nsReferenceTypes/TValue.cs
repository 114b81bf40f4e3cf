/*
 * Holds a value with its description, minimum and maximum, and lets callers hook into reads and
 * writes through optional callbacks. A write runs the before-set callback, stores the result, runs
 * the after-set callback and raises PropertyChanged. The event is not serialized, and the
 * callbacks are optional fields, so data saved without them still loads with them null.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsReferenceTypes
{
  [Serializable]
  public class TValue : INotifyPropertyChanged
  {
    #region .Members

    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    TValueDescription _desc;
    object _currentValue;
    object _maxValue;
    object _minValue;

    /// <summary>
    /// OptionalField lets data without these fields deserialize, with the callback left null.
    /// </summary>
    [OptionalField]
    TBeforeSetValue _beforeSetValueCallback;
    [OptionalField]
    TAfterSetValue _afterSetValueCallback;
    [OptionalField]
    TOnGetValue _onGetValueCallback;

    #endregion .Members

    #region .RaisePropertyChanged

    /// <summary>
    /// The OnPropertyChanged hook runs before the event; the handler is copied to a local first so
    /// that an unsubscribe between the check and the call cannot make it null.
    /// </summary>
    protected void RaisePropertyChanged(string AIPropertyName)
    {
      if (string.IsNullOrEmpty(AIPropertyName))
        throw new ArgumentNullException("AIPropertyName");

      this.OnPropertyChanged(AIPropertyName);

      PropertyChangedEventHandler handler = this.PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(AIPropertyName));
    }

    #endregion .RaisePropertyChanged

    protected virtual void OnPropertyChanged(string AIPropertyName)
    {

    }

    /// <summary>
    /// Returns the stored field and bypasses both the get callback and any override of
    /// CurrentValue; TRef uses this for its unlinked value.
    /// </summary>
    protected object GetCurrentValueDirect()
    {
      return _currentValue;
    }

    #region .Ctor

    /// <summary>
    /// Only the description is required; the minimum, maximum and current value are not checked
    /// against each other.
    /// </summary>
    public TValue(TValueDescription AIDesc, object AIMinValue, object AIMaxValue, object AICurrentValue)
    {
      if (AIDesc == null)
        throw new ArgumentNullException("AIDesc");

      _desc = AIDesc;
      _minValue = AIMinValue;
      _maxValue = AIMaxValue;
      _currentValue = AICurrentValue;
    }

    #endregion .Ctor

    public override string ToString()
    {
      // Reads the overridable CurrentValue, so callbacks and references apply; a value of 5 with
      // the unit kg gives "5 kg", and a null value gives " kg".
      return Convert.ToString(this.CurrentValue) + " " + Description.Einheit;
    }

    public virtual object CurrentValue
    {
      get
      {
        if (_onGetValueCallback == null)
          return _currentValue;

        return _onGetValueCallback(this, _currentValue);
      }

      set
      {
        // Limits are not enforced here; the before-set callback may replace the value, and the
        // after-set callback sees what was stored.
        object valueToSet = value;

        if (_beforeSetValueCallback != null)
          valueToSet = _beforeSetValueCallback(this, value);

        _currentValue = valueToSet;

        if (_afterSetValueCallback != null)
          _afterSetValueCallback(this, _currentValue);

        this.RaisePropertyChanged("CurrentValue");
      }
    }

    public virtual object MaxValue
    {
      get { return _maxValue; }
    }

    public virtual object MinValue
    {
      get { return _minValue; }
    }

    public virtual TValueDescription Description
    {
      get { return _desc; }
    }

    public TBeforeSetValue BeforeSetValueCallback
    {
      get { return _beforeSetValueCallback; }
      set { _beforeSetValueCallback = value; }
    }

    public TAfterSetValue AfterSetValueCallback
    {
      get { return _afterSetValueCallback; }
      set { _afterSetValueCallback = value; }
    }

    public TOnGetValue OnGetValueCallback
    {
      get { return _onGetValueCallback; }
      set { _onGetValueCallback = value; }
    }
  }
}
