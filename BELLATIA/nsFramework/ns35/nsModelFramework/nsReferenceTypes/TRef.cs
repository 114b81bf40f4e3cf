/*
 * Extends TValue with a value that either holds its own data or mirrors another TRef. While
 * linked, CurrentValue, MinValue, MaxValue and Description are read from the target, and the
 * target's CurrentValue change notifications are raised again by this object. Setting CurrentValue
 * detaches it but keeps the target, RestoreReference links it again, and the Ref setter switches
 * to a new target.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsReferenceTypes
{
  [Serializable]
  public class TRef : TValue 
  {
    #region .Members

    /// <summary>
    /// The target is kept after detaching so that RestoreReference can link again; the subscription
    /// stays active and is filtered by _bIsReference.
    /// </summary>
    TRef _rReference;
    bool _bIsReference;
    
    #endregion .Members

    /// <summary>
    /// Unsubscribing from the previous target first stops its changes from still being forwarded
    /// after a switch.
    /// </summary>
    private void SetReferenceInternal(TRef AIReference)
    {
      if (_rReference != null)
        _rReference.PropertyChanged -= new PropertyChangedEventHandler(Reference_PropertyChanged);

      _rReference = AIReference;
      // Clearing the local value through the base setter also runs TValue's set callbacks and
      // raises CurrentValue changed for this object's listeners.
      _bIsReference = true;
      
      //set to null to avoid caching the value in the direct-value field
      base.CurrentValue = null;

      _rReference.PropertyChanged +=new PropertyChangedEventHandler(Reference_PropertyChanged);
    }

    /// <summary>
    /// Only CurrentValue changes of the target are forwarded, and only while linked.
    /// </summary>
    private void Reference_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName != "CurrentValue")
        return;

      if (!_bIsReference)
        return;

      this.RaisePropertyChanged("CurrentValue");
     }

    /// <summary>
    /// The event subscription is not serialized, so after deserialization it has to be made again
    /// on the target.
    /// </summary>
    [OnDeserialized]
    void OnDeserializedMethod(StreamingContext context)
    {
      if (_rReference != null)
        _rReference.PropertyChanged += new PropertyChangedEventHandler(Reference_PropertyChanged);
    }

    #region .Ctor

    public TRef(TValueDescription AIDesc, object AIMinValue, object AIMaxValue, object AICurrentValue)
      : base(AIDesc, AIMinValue, AIMaxValue, AICurrentValue)
    {
      _bIsReference = false;
    }

    /// <summary>
    /// The base fields take a copy of the target's description, limits and value, and these become
    /// visible once the object is detached.
    /// </summary>
    public TRef(TRef AIReference)
      : base(AIReference.Description, AIReference.MinValue, AIReference.MaxValue, AIReference.CurrentValue)
    {
      if (AIReference == null)
        throw new ArgumentNullException("AIReference");

      _rReference = AIReference;
      _bIsReference = true;
      _rReference.PropertyChanged += new PropertyChangedEventHandler(Reference_PropertyChanged);
    }

    #endregion .Ctor

    /// <summary>
    /// Does nothing when no target was ever set.
    /// </summary>
    public virtual void RestoreReference()
    {
      if (_rReference == null)
        return;

      _bIsReference = true;
      //set to null to avoid caching the value in the direct-value field
      base.CurrentValue = null;
    }

    #region .Properties

    public override object CurrentValue
    {
      get 
      {
        object result = null;

        // When linked, the target's own getter, including its callback, runs first, and this
        // object's callback is then applied to that result as well.
        if (_bIsReference)
          result = _rReference.CurrentValue;
        else
          result = this.GetCurrentValueDirect();

        if (this.OnGetValueCallback == null)
          return result;

        return this.OnGetValueCallback(this, result);
      }
      set 
      {
        // Any assignment detaches, even one with the same value; the base setter then stores the
        // value and raises the change.
        _bIsReference = false;
        base.CurrentValue = value; 
      }
    }

    public override object MaxValue
    {
      get
      {
        if (_bIsReference)
          return _rReference.MaxValue;
        else
          return base.MaxValue;
      }
    }

    public override object MinValue
    {
      get
      {
        if (_bIsReference)
          return _rReference.MinValue;
        else
          return base.MinValue;
      }
    }

    public override TValueDescription Description
    {
      get 
      {
        if (_bIsReference)
          return _rReference.Description;
        else
          return base.Description;
      }
    }

    public bool IsReference
    {
      get { return _bIsReference; }
    }
    
    public TRef Ref
    {
      get
      {
        // Returns null while detached, even if a target is still remembered.
        if (!_bIsReference)
          return null;

        return _rReference;
      }

      set 
      {
        // Null is rejected; to detach, assign CurrentValue instead.
        if (value == null)
          throw new ArgumentNullException("Ref");

        this.SetReferenceInternal(value); 
      }
    }

    #endregion .Properties
  }
}
