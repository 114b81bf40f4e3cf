/*
 * Position-indexed objects for fast serialization, and the callback type run after deserialization
 * with its context.
 */
using System;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns35.nsFastSerializer
{
  public interface IFastSerializable
  {
    int Index
    {
      get;
      set;
    }
  }
  public delegate void TOnPostDeserializer(SerializationInfo AIInfo, TFastDeserializerContext AIContext);
}
