/*
 * Pairs request and response settings and serializes them through ISerializable under the short
 * keys A and B. The public constructor refuses null parts. The private constructor rebuilds both
 * parts from those keys during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  [Serializable]
  [KnownType(typeof(TRequestSettings))]
  [KnownType(typeof(TResponseSettings))]
  internal sealed class TActivationSettings: ISerializable
  {
    /// <summary>
    /// GetObjectData and the deserialization constructor share these keys, so renaming one breaks
    /// reading data written with the other.
    /// </summary>
    private const string cREQUEST_SETTINGS = "A";
    private const string cRESPONSE_SETTINGS = "B";

    private TRequestSettings _rsRequestSettings;
    private TResponseSettings _rsResponseSettings;

    private TActivationSettings(SerializationInfo AIInfo, StreamingContext AIContext)
    {
      if(null == AIInfo)
      {
        throw new ArgumentNullException("AIInfo");
      }
      // Values are read back without null checks, so the public constructor's non-null guarantee
      // does not apply to deserialized instances.
      _rsRequestSettings = (TRequestSettings)AIInfo.GetValue(cREQUEST_SETTINGS, typeof(TRequestSettings));
      _rsResponseSettings = (TResponseSettings)AIInfo.GetValue(cRESPONSE_SETTINGS, typeof(TResponseSettings));
    }

    internal TActivationSettings(TRequestSettings AIRequestSettings, TResponseSettings AIResponseSettings)
    {
      // The two null checks differ only in the last exception argument.
      if(null == AIRequestSettings)
      {
        throw new TLicenseException(11, 22, 1);
      }
      if(null == AIResponseSettings)
      {
        throw new TLicenseException(11, 22, 2);
      }

      _rsRequestSettings = AIRequestSettings;
      _rsResponseSettings = AIResponseSettings;
    }

    internal TRequestSettings Request
    {
      get
      {
        return _rsRequestSettings;
      }
    }

    internal TResponseSettings Response
    {
      get
      {
        return _rsResponseSettings;
      }
    }

    public void GetObjectData(SerializationInfo AIInfo, StreamingContext AIContext)
    {
      if(null == AIInfo)
      {
        throw new ArgumentNullException("AIInfo");
      }
      AIInfo.AddValue(cREQUEST_SETTINGS, _rsRequestSettings);
      AIInfo.AddValue(cRESPONSE_SETTINGS, _rsResponseSettings);
    }
  }
}
