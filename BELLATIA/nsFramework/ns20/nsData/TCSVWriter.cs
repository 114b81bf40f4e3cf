/*
 * Builds CSV text in memory. WriteValue appends a quoted value and puts the value separator before
 * every value except the first of a line. WriteLineEnd closes the line with the line separator. A
 * flag shared by both methods tracks whether the current line is still empty. ExportTo writes the
 * whole buffer to a stream and ToString returns it. The buffer is never cleared, so repeated
 * exports repeat all earlier output.
 */
using System;
using System.IO;
using System.Text;

using nsBELLATIA.nsFramework.ns20.nsLogging;

namespace nsBELLATIA.nsFramework.ns20.nsData
{
  public class TCSVWriter
  {
    #region Private fields

    private String _sValueSeparator;
    private String _sLineSeparator;
    private StringBuilder _sbBuffer;

    #endregion

    #region Private methods

    /// <summary>
    /// An empty string is returned unquoted. Any other value has its quotes doubled and is wrapped
    /// in quotes, so a"b becomes "a""b". Null cannot reach this method because WriteValue rejects
    /// it.
    /// </summary>
    private String PrepareValue(String AIValue)
    {
      if(String.IsNullOrEmpty (AIValue))
        return AIValue;

      String sNewValue = AIValue.Replace("\"", "\"\"");
      return String.Format("\"{0}\"", sNewValue);
    }
    #endregion

    #region Private fields

    /// <summary>
    /// True until a value is written on the current line, and set back to true by WriteLineEnd.
    /// </summary>
    private bool _bFirstValueInLine = true;

    #endregion

    #region Public constructors

    public TCSVWriter(String AIValueSeparator, String AILineSeparator)
    {
      if(String.IsNullOrEmpty (AIValueSeparator))
        throw new ArgumentNullException ("AIValueSeparator");

      if(String.IsNullOrEmpty (AILineSeparator))
        throw new ArgumentNullException ("AILineSeparator");

      _sValueSeparator = AIValueSeparator;
      _sLineSeparator = AILineSeparator;
      _sbBuffer = new StringBuilder();
    }

    #endregion

    #region Public methods

    public void WriteLineEnd()
    {
      // A line holding no values gets no separator, so calling this twice in a row or before any
      // value adds nothing. Empty lines cannot be produced.
      if(_bFirstValueInLine)
        return;

      _sbBuffer.Append(_sLineSeparator);
      _bFirstValueInLine = true;
    }

    public void WriteValue(String AIValue)
    {
      if(AIValue == null)
        throw new ArgumentNullException ("AIValue");

      if(!_bFirstValueInLine)
        _sbBuffer.Append(_sValueSeparator);
      
      _sbBuffer.Append(PrepareValue(AIValue));
      _bFirstValueInLine = false;
    }

    public void ExportTo (Stream AIStream)
    {
      if(AIStream == null)
        throw new ArgumentNullException ("AIStream");

      // The writer is flushed but not disposed, so the caller's stream stays open. Without an
      // explicit encoding, StreamWriter's default of UTF-8 is used.
      StreamWriter sw = new StreamWriter(AIStream);
      sw.Write(_sbBuffer.ToString ());
      sw.Flush ();
    }

    public void ExportTo (Stream AIStream, Encoding AIEncoding)
    {
      if(AIStream == null)
        throw new ArgumentNullException ("AIStream");

      if(AIEncoding == null)
        throw new ArgumentNullException ("AIEncoding");

      StreamWriter sw = new StreamWriter(AIStream, AIEncoding);
      sw.Write(_sbBuffer.ToString ());
      sw.Flush ();
    }

    public override String ToString()
    {
      return _sbBuffer.ToString();
    }
    #endregion
  }
}
