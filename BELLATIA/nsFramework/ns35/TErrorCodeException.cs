using System;
using System.Text;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns35
{
  /// <summary>
  /// Allows code writing exceptions to make use of error codes.
  /// </summary>
  [Serializable()]
  public abstract class TErrorCodeException : Exception
  {
    #region Members

    /// <summary>
    /// Name of serialization item 'error code'.
    /// </summary>
    private const string cERRORCODE = "2AEC50DA-50AD-4da8-8E44-E3E02EF8C435";

    /// <summary>
    /// Name of serialization item 'message'.
    /// </summary>
    private const string cMESSAGE = "96E5BD15-6196-4937-BF45-183FFA681C45";

    /// <summary>
    /// Error code.
    /// </summary>
    private uint _iErrorCode = 0;

    /// <summary>
    /// Message of the exception.
    /// </summary>
    private string _sMessage = string.Empty;

    #endregion

    #region Private Methods

    /// <summary>
    /// Generates an error code from the given parameters.
    /// Uses following formula:
    /// Error [9]00 [99]0 [9]-> 10.000[1.000][100][10][1]
    /// </summary>
    /// <param name="AIExceptionCode">Error code for affected exception type.</param>
    /// <param name="AIClassCode">Error code for affected class.</param>
    /// <param name="AIInstanceCode">Error code for the instance in some class where the exception was raised.</param>
    /// <returns>Unique error code.</returns>
    private uint GenerateErrorCode(uint AIExceptionCode, uint AIClassCode, uint AIInstanceCode)
    {
      // Each field occupies two decimal digits only while the instance and class codes stay below
      // 100. Example: exception 3, class 12, instance 5 gives 5 + 1200 + 30000 = 31205. A class
      // code of 100 or more spills into the exception digits, so different inputs can produce the
      // same code.
      return AIInstanceCode + (AIClassCode * 100) + (AIExceptionCode * 10000);
    }

    /// <summary>
    /// Generates the message of this exception.
    /// </summary>
    /// <param name="AIErrorCode">Error code.</param>
    /// <param name="AIMessage">Message.</param>
    private string GenerateMessage(uint AIErrorCode, string AIMessage)
    {
      // A null or empty message gives the bare code, e.g. "31205". Any other text is appended in
      // brackets, e.g. "31205 [text]".
      if (string.IsNullOrEmpty(AIMessage))
      {
        return AIErrorCode.ToString();
      }
      else
      {
        return AIErrorCode.ToString() + " [" + AIMessage + "]";
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Initializes a new instance of the TErrorCodeException class.
    /// Calculates an error code using the given paramters and without any message.
    /// </summary>
    /// <param name="AIExceptionCode">Error code for affected exception type.</param>
    /// <param name="AIClassCode">Error code for affected class.</param>
    /// <param name="AIInstanceCode">Error code for the instance in some class where the exception was raised.</param>
    internal TErrorCodeException(uint AIExceptionCode, uint AIClassCode, uint AIInstanceCode)
    {
      _iErrorCode = GenerateErrorCode(AIExceptionCode, AIClassCode, AIInstanceCode);
      // A null message makes the text the code alone.
      _sMessage = GenerateMessage(_iErrorCode, null);
    }

    /// <summary>
    /// Initializes a new instance of the TErrorCodeException class.
    /// Calculates an error code using the given paramters as well as the inner exception and without any message.
    /// </summary>
    /// <param name="AIExceptionCode">Error code for affected exception type.</param>
    /// <param name="AIClassCode">Error code for affected class.</param>
    /// <param name="AIInstanceCode">Error code for the instance in some class where the exception was raised.</param>
    /// <param name="AIInnerException">Inner exception instance that should have been catched earlier.</param>
    internal TErrorCodeException(uint AIExceptionCode, uint AIClassCode, uint AIInstanceCode, Exception AIInnerException)
      : base(string.Empty, AIInnerException)
    {
      // The base class gets an empty message. Message is overridden to return _sMessage, so the
      // text built here is what callers see.
      _iErrorCode = GenerateErrorCode(AIExceptionCode, AIClassCode, AIInstanceCode);
      _sMessage = GenerateMessage(_iErrorCode, null);
    }

    /// <summary>
    /// Initializes a new instance of the TErrorCodeException class.
    /// Calculates an error code using the given paramters and uses the given message as well.
    /// </summary>
    /// <param name="AIExceptionCode">Error code for affected exception type.</param>
    /// <param name="AIClassCode">Error code for affected class.</param>
    /// <param name="AIInstanceCode">Error code for the instance in some class where the exception was raised.</param>
    /// <param name="AIMessage">Message.</param>
    internal TErrorCodeException(uint AIExceptionCode, uint AIClassCode, uint AIInstanceCode, string AIMessage)
    {
      _iErrorCode = GenerateErrorCode(AIExceptionCode, AIClassCode, AIInstanceCode);
      _sMessage = GenerateMessage(_iErrorCode, AIMessage);
    }

    /// <summary>
    /// Initializes a new instance of the TErrorCodeException class.
    /// Calculates an error code using the given paramters as well as the inner exception and uses the given message as well.
    /// </summary>
    /// <param name="AIExceptionCode">Error code for affected exception type.</param>
    /// <param name="AIClassCode">Error code for affected class.</param>
    /// <param name="AIInstanceCode">Error code for the instance in some class where the exception was raised.</param>
    /// <param name="AIMessage">Message.</param>
    /// <param name="AIInnerException">Inner exception instance that should have been catched earlier.</param>
    internal TErrorCodeException(uint AIExceptionCode, uint AIClassCode, uint AIInstanceCode, string AIMessage, Exception AIInnerException)
      : base(string.Empty, AIInnerException)
    {
      _iErrorCode = GenerateErrorCode(AIExceptionCode, AIClassCode, AIInstanceCode);
      _sMessage = GenerateMessage(_iErrorCode, AIMessage);
    }

    /// <summary>
    /// Deserialization constructor. It reads back the two items written by GetObjectData under the
    /// same item names.
    /// </summary>
    protected TErrorCodeException(SerializationInfo AIInfo, StreamingContext AIContext)
      : base(AIInfo, AIContext)
    {
      if (AIInfo == null)
      {
        throw new ArgumentNullException("AIInfo");
      }
      // The item names must match those in GetObjectData. Renaming either constant stops
      // previously serialized data from being read.
      _iErrorCode = AIInfo.GetUInt32(cERRORCODE);
      _sMessage = AIInfo.GetString(cMESSAGE);
    }

    /// <summary>
    /// When overriden in a derived class, sets the SerializationInfo with information about the exception.
    /// </summary>
    /// <param name="AIInfo">
    /// The SerializationInfo that holds the serialized object data about the exception being thrown.
    /// </param>
    /// <param name="AIContext">
    /// The StreamingContext that contains contextual information about the source or destination.
    /// </param>
    public override void GetObjectData(SerializationInfo AIInfo, StreamingContext AIContext)
    {
      if (AIInfo == null)
      {
        throw new ArgumentNullException("AIInfo");
      }
      // The base data is stored first, so the standard exception fields travel together with the
      // code and message.
      base.GetObjectData(AIInfo, AIContext);
      AIInfo.AddValue(cERRORCODE, _iErrorCode);
      AIInfo.AddValue(cMESSAGE, _sMessage);
    }

    /// <summary>
    /// Returns string that represents the current object.
    /// </summary>
    /// <returns>String that represents the current object.</returns>
    public override string ToString()
    {
      // Unlike Exception.ToString, this contains no type name and no stack trace. It holds only
      // the message text.
      if (InnerException == null)
      {
        return _sMessage;
      }

      StringBuilder sb = new StringBuilder();

      sb.Append(_sMessage);

      // Walks the whole inner chain down to the innermost exception, e.g. "31205 [outer] --->
      // inner ---> innermost".
      for (Exception e = InnerException; e != null; e = e.InnerException)
      {
        sb.Append(" ---> " + e.Message);
      }

      return sb.ToString();
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the message describing the current exception.
    /// </summary>
    public override string Message
    {
      get
      {
        // This returns the text built from the error code, regardless of what message the base
        // class received.
        return this._sMessage;
      }
    }

    #endregion
  }
}
