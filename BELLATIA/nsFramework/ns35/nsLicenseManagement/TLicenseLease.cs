using System;
using System.Linq;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  /// <summary>
  /// Serializable <see cref="TLicenseLease"/> class represents a lease on a locally stored <see cref="TLicense"/>.
  /// </summary>
  [Serializable]
  [KnownType(typeof(TLicense))]
  public sealed class TLicenseLease : ISerializable
  {
    #region Member

    /// <summary>
    /// Base <see cref="TLicense"/> of current <see cref="TLicenseLease"/>.
    /// </summary>
    private TLicense _license = null;

    /// <summary>
    /// String representing the identifier of the client assigned to this <see cref="TLicenseLease"/> object.
    /// </summary>
    private string _clientKey = null;

    /// <summary>
    /// Unique system-wide identifier of the current licence lease.
    /// </summary>
    private Guid _iD = Guid.Empty;

    /// <summary>
    /// Date time when the lease was acquired.
    /// </summary>
    private DateTime _acquired = DateTime.MinValue;

    /// <summary>
    /// Time the license is issued after acquisition.
    /// </summary>
    private TimeSpan _expiration = TimeSpan.Zero;
    #endregion

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="TLicenseLease"/> class from specified serialization information and context.
    /// </summary>
    /// <param name="AIInfo">
    /// Container holding relevant serialization information.
    /// </param>
    /// <param name="AIContext">
    /// Unused.
    /// </param>
    private TLicenseLease(SerializationInfo AIInfo, StreamingContext AIContext)
    {
      if (AIInfo == null)
      {
        throw new ArgumentNullException("AIInfo");
      }

      // The keys are the field names written in GetObjectData. Both sides must change together, or
      // stored leases cannot be read.
      _iD = (Guid)AIInfo.GetValue("_iD", typeof(Guid));
      _license = (TLicense)AIInfo.GetValue("_license", typeof(TLicense));
      _acquired = AIInfo.GetDateTime("_acquired");
      _expiration = (TimeSpan)AIInfo.GetValue("_expiration", typeof(TimeSpan));
      _clientKey = AIInfo.GetString("_clientKey");
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TLicenseLease"/> class.
    /// </summary>
    /// <param name="AILicense">
    /// <see cref="TLicense"/> of current <see cref="TLicenseLease"/>.
    /// </param>
    /// <param name="AILease">
    /// License's expiration after acquisiton.
    /// </param>
    /// <param name="AIClientKey">
    /// Unique identifier of the client who needs this lease.
    /// </param>
    internal TLicenseLease(TLicense AILicense, TimeSpan AILease, string AIClientKey)
    {
      if (AILicense == null)
      {
        // A missing license is reported as a TLicenseException whose code is composed from the
        // three enum values, not as an ArgumentNullException.
        throw new TLicenseException((uint)nsLicenseManagement.eExceptionCode.InstantiationFailure,
          (uint)nsLicenseManagement.eExceptionClass.TLicenseLease,
          (uint)nsLicenseManagement.eLicenseLeaseCase.NoLicense);
      }

      // Zero or negative spans are rejected.
      if (AILease <= TimeSpan.Zero)
      {
        throw new ArgumentOutOfRangeException("AILease");
      }

      if (string.IsNullOrEmpty(AIClientKey))
      {
        throw new ArgumentNullException("AIClientKey");
      }

      // A new Guid for each lease is its identity for ==, GetHashCode and the pool dictionary key.
      _iD = Guid.NewGuid();
      _license = AILicense;
      _expiration = AILease;
      // This is local time. IsTimedOut compares against DateTime.Now as well.
      _acquired = DateTime.Now;
      _clientKey = AIClientKey;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Assigns the given <see cref="TLicense"/> to this lease and resets the acquisition time.
    /// </summary>
    /// <param name="AILicense">
    /// The license to assign.
    /// </param>
    internal void Refresh(TLicense AILicense)
    {
      if (AILicense == null)
      {
        throw new ArgumentNullException("AILicense");
      }

      _license = AILicense;
      // A refreshed lease gets its full _expiration again from this moment.
      _acquired = DateTime.Now;
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// Returns <see cref="_clientKey"/>.
    /// </summary>
    internal string ClientKey
    {
      get
      {
        return _clientKey;
      }
    }

    /// <summary>
    /// Returns if object is timeouted or not.
    /// </summary>
    internal bool IsTimedOut
    {
      get
      {
        // Strict comparison. Example: acquired 10:00 with 30 minutes expiration, the lease times
        // out only after 10:30, not at 10:30 exactly.
        return (DateTime.Now > (_acquired + _expiration));
      }
    }

    #endregion

    #region Obsolete

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">
    /// Object to be tested for equality.
    /// </param>
    /// <returns>
    /// Returns whether the two objects are equal or not.
    /// </returns>
    public override bool Equals(object obj)
    {
      // This is reference equality, while == and GetHashCode use _iD. A deserialized copy with the
      // same ID is == to the original but not Equals.
      return base.Equals(obj);
    }

    /// <summary>
    /// Serves as a hash function for a particular type.
    /// </summary>
    /// <returns>
    /// A 32 bit unique identifier.
    /// </returns>
    public override int GetHashCode()
    {
      // The hash comes from the ID, matching the == operator rather than Equals.
      return _iD.GetHashCode();
    }
    #endregion

    #region ISerializable Member
    /// <summary>
    /// Gets the serialization object data.
    /// </summary>
    /// <param name="AIInfo">
    /// Container holding relevant serialization information.
    /// </param>
    /// <param name="AIContext">
    /// Unused.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// AIInfo == null.
    /// </exception>
    public void GetObjectData(SerializationInfo AIInfo, StreamingContext AIContext)
    {
      if (AIInfo == null)
      {
        throw new ArgumentNullException("AIInfo");
      }
      // The item names must stay identical to those read in the deserialization constructor.
      AIInfo.AddValue("_iD", _iD);
      AIInfo.AddValue("_license", _license);
      AIInfo.AddValue("_acquired", _acquired);
      AIInfo.AddValue("_expiration", _expiration);
      AIInfo.AddValue("_clientKey", _clientKey);
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Returns the <see cref="_iD"/>.
    /// </summary>
    public System.Guid ID
    {
      get
      {
        return _iD;
      }
    }

    /// <summary>
    /// Returns the <see cref="_license"/>.
    /// </summary>
    public TLicense License
    {
      get
      {
        return _license;
      }
    }

    /// <summary>
    /// Returns <see cref="_acquired"/> Date.
    /// </summary>
    public DateTime Acquired
    {
      get
      {
        return _acquired;
      }
    }

    /// <summary>
    /// Returns <see cref="_expiration"/>.
    /// </summary>
    public TimeSpan Expiration
    {
      get
      {
        return _expiration;
      }
    }

    #endregion
    #region Public Operators

    /// <summary>
    /// Equality operator.
    /// </summary>
    /// <param name="AILeaseA">
    /// Left side operator.
    /// </param>
    /// <param name="AILeaseB">
    /// Right side operator.
    /// </param>
    public static bool operator ==(TLicenseLease AILeaseA, TLicenseLease AILeaseB)
    {
      // object.Equals is used instead of == so the check does not recurse into this operator.
      if (object.Equals(AILeaseA, null) && object.Equals(AILeaseB, null))
      {
        return true;
      }
      if (object.Equals(AILeaseA, null) || object.Equals(AILeaseB, null))
      {
        return false;
      }

      // Two leases are equal when their IDs match, whatever their license, times or client key.
      return (AILeaseA._iD == AILeaseB._iD);
    }

    /// <summary>
    /// Inequality operator.
    /// </summary>
    /// <param name="AILeaseA">
    /// Left side operator.
    /// </param>
    /// <param name="AILeaseB">
    /// Right side operator.
    /// </param>
    public static bool operator !=(TLicenseLease AILeaseA, TLicenseLease AILeaseB)
    {
      return !(AILeaseA == AILeaseB);
    }
    #endregion
  }
}
