/*
 * IFormatter over BinaryFormatter that writes two graphs in turn: an array of IFastSerializable
 * objects from GetFastSerializableList, each given its array position as Index, and then the
 * instance. A context object travels in the StreamingContext in both directions. On reading, the
 * array is handed to that context before the instance is read, and post-deserialization runs last.
 * TExceptionPolicy decides whether failures are rethrown.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;

namespace nsBELLATIA.nsFramework.ns35.nsFastSerializer
{
  public class TFastBinaryFormatter : IFormatter
  {
    /// <summary>
    /// DeserializeInternal reads the array first and the instance second, so these two writes must
    /// keep this order.
    /// </summary>
    private void SerializeInternal(Stream AIStream, object AIInstance, BinaryFormatter AIFormatter)
    {
      IFastSerializable[] _list = CreateFastSerializableList(AIInstance);
      TFastSerializerContext _context = new TFastSerializerContext(_list);
      AIFormatter.Context = new StreamingContext(StreamingContextStates.All, _context);
      AIFormatter.Serialize(AIStream, _list);
      AIFormatter.Serialize(AIStream, AIInstance);
    }

    private IFastSerializable[] CreateFastSerializableList(object AIInstance)
    {
      IFastSerializable[] _list = GetFastSerializableList(AIInstance);
      if(_list == null)
      {
        throw new Exception(TFastBinaryFormatterRES.Exception_FastSerializableArrayIsNull);
      }
      // Example: an array of three objects gets Index values 0, 1 and 2; an object listed twice
      // keeps the later position.
      for(int i = 0; i < _list.Length; i++)
      {
        _list[i].Index = i;
      }
      return _list;
    }

    private object DeserializeInternal(Stream AIStream, BinaryFormatter AIFormatter)
    { 
      TFastDeserializerContext _context = new TFastDeserializerContext();
      AIFormatter.Context = new StreamingContext(StreamingContextStates.All, _context);
      IFastSerializable[] _list = (IFastSerializable[])AIFormatter.Deserialize(AIStream);
      if(_list == null)
      {
        throw new Exception(TFastBinaryFormatterRES.Exception_DeserializedArrayIsNull);
      }
      // Handing the array over before the second Deserialize call means the context already holds
      // it while the instance is read.
      _context.SetFastSerializable(_list);
      object _obj = AIFormatter.Deserialize(AIStream);
      if(_obj == null)
      {
        throw new Exception(TFastBinaryFormatterRES.Exception_DeserializedObjectIsNull);
      }
      _context.DoPostDeserialisation();
      return _obj;
    }
    #region helper methods

    /// <summary>
    /// Copies Binder and SurrogateSelector when they are set; Context is not copied, because the
    /// internal methods replace the formatter's context anyway.
    /// </summary>
    private BinaryFormatter CreateBinaryFormatter()
    {
      BinaryFormatter _formatter = new BinaryFormatter();
      if(Binder != null)
      {
        _formatter.Binder = Binder;
      }
      if(SurrogateSelector != null)
      {
        _formatter.SurrogateSelector = SurrogateSelector;
      }
      return _formatter;
    }
    #endregion


    /// <summary>
    /// The default is an empty array, which is still written before the instance; an override that
    /// returns null triggers an exception.
    /// </summary>
    protected virtual IFastSerializable[] GetFastSerializableList(object AIInstance)
    {
      return new IFastSerializable[0];
    }
    #region IFormatter Implementation

    public TFastBinaryFormatter()
    {

    }

    #region IFormatter Implementation
    public void Serialize(Stream AIStream, object AIInstance)
    {
      // These argument checks sit outside the try block, so their exceptions bypass the policy.
      if(AIStream == null)
      {
        throw new ArgumentNullException("AIStream");
      }
      if(AIInstance == null)
      {
        throw new ArgumentNullException("AIInstance");
      }

      try
      {
        BinaryFormatter _formatter = CreateBinaryFormatter();
        if(_formatter == null)
        {
          throw new Exception(TFastBinaryFormatterRES.Exception_CouldNotCreateFormatter);
        }
        SerializeInternal(AIStream, AIInstance, _formatter);
      }
      catch(Exception ex)
      {
        // When the policy returns false, the exception is swallowed and Serialize returns
        // normally.
        if(TExceptionPolicy.HandleException(ex, TFastBinaryFormatterRES.Exception_PolicyName))
        {
          throw;
        }
      }
    }

    public object Deserialize(Stream AIStream)
    {
      if(AIStream == null)
      {
        throw new ArgumentNullException("AIStream");
      }
      try
      {
        BinaryFormatter _formatter = CreateBinaryFormatter();
        if(_formatter == null)
        {
          throw new Exception(TFastBinaryFormatterRES.Exception_CouldNotCreateFormatter);
        }
        return DeserializeInternal(AIStream, _formatter);
      }
      catch(Exception ex)
      {
        if(TExceptionPolicy.HandleException(ex, TFastBinaryFormatterRES.Exception_PolicyName))
        {
          throw;
        }
      }
      // Reached only when the policy swallows an exception, so callers must treat null as a failed
      // read.
      return null;
    }
    public SerializationBinder Binder
    {
      get;
      set;
    }
    public StreamingContext Context
    {
      get;
      set;
    }
    public ISurrogateSelector SurrogateSelector
    {
      get;
      set;
    }
    #endregion
    #endregion
  }
}
