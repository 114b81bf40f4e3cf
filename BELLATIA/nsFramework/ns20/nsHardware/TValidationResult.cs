/*
 * Holds a success flag and a list of messages. Code in the assembly sets the flag and adds
 * messages, and callers read the flag and a combined message text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace nsBELLATIA.nsFramework.ns20.nsHardware
{
  public class TValidationResult
  {
    #region Private fields

    private bool _bSuccess;
    private List<string> _lMessages;

    #endregion

    #region Internal methods

    /// <summary>
    /// Throws ArgumentNullException for an empty string as well as for null.
    /// </summary>
    internal void AddMessage(string AIMessage)
    {
      if(String.IsNullOrEmpty(AIMessage))
        throw new ArgumentNullException("AIMessage");

      _lMessages.Add(AIMessage);
    }

    internal void SetSuccess(bool AValue)
    {
      _bSuccess = AValue;
    }

    #endregion

    #region Public constructors

    public TValidationResult(Boolean AIInitialResult)
    {
      _bSuccess = AIInitialResult;
      _lMessages = new List<string>();
    }

    #endregion

    #region Public methods

    public String GetMessage()
    {
      // The text is empty when there are no messages; otherwise it is a header line followed by
      // one line per message. Success is tracked separately and does not depend on the messages.
      if(_lMessages.Count == 0)
        return String.Empty;

      StringBuilder sbBuilder = new StringBuilder();
      sbBuilder.AppendLine(TValidationResultRES.Info_MessageHeader);

      foreach(string sMessage in _lMessages)
        sbBuilder.AppendLine(sMessage);

      return sbBuilder.ToString();
    }

    #endregion

    #region Public properties

    public Boolean Success
    {
      get { return _bSuccess; }
    }

    #endregion
  }
}
