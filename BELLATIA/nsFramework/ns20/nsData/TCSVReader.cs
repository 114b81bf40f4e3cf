using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace nsBELLATIA.nsFramework.ns20.nsData
{
	/// <summary>
	/// Kapselt einen CSV Reader. Der Constructor nimmt die Source entgegen.
	/// 
	/// Mit Hilfe von HasNextValue() wird geprüft, ob es noch einen Wert gibt.
	/// Mit ReadNextValue() wird der Wert gelesen und intern der Index auf den
	/// nächsten Wert verlegt.
	/// Wenn mehrere Zeilen zurückgegeben werden, so muss der Reader explizit mit
	/// ReadNextLine() auf die nächste Zeile geschaltet werden!
	/// 
	/// Ein Reset/Rewind auf die erste Zeile gibt es nicht. Dieser Reader liest immer
	/// nur vorwärts und hält nur eine Zeile im Speicher.
	/// 
	/// gelesene Werde werden von Doppelhöchkommata entfernt und diese Escapen 
	/// wiederum um ein weiteres Hochkomma -> Daher immer! mit Escape-Sequenzen lesen!
	/// </summary>
	public class TCSVReader
	{
		#region variable

		private string[] _a_sBufferLines;
		private string[] _a_sCurrentValues;

		/// <summary>
		/// -1 means "before the first line". ReadNextLine must be called once before any value can
		/// be read.
		/// </summary>
		private int _iLinesIndex = -1;
		private int _iValueIndex = -1;

		private string _sValueSeparator;
		private string _sLineSeparator;

		#endregion

		#region public methods

		public TCSVReader(Stream AIStream, string AIValueSeparator, string AILineSeparator)
		{
			if (AIStream == null)
				throw new ArgumentNullException("AIStream");
			if (String.IsNullOrEmpty(AIValueSeparator))
				throw new ArgumentNullException("AIValueSeparator");
			if (String.IsNullOrEmpty(AILineSeparator))
				throw new ArgumentNullException("AILineSeparator");

			_sValueSeparator = AIValueSeparator;
			_sLineSeparator = AILineSeparator;
			// The whole stream is read from its start, whatever its current position. This means
			// the stream must support seeking.
			AIStream.Seek(0, SeekOrigin.Begin);
			// Without an explicit encoding, StreamReader reads UTF-8 and switches only if a byte
			// order mark says otherwise.
			StreamReader Reader = new StreamReader(AIStream);
			string sBuffer = Reader.ReadToEnd();
			// Empty entries are dropped, so blank lines never become rows. For example,
			// "a;b\r\n\r\nc" gives two lines. As a result, every stored line has at least one
			// character.
			_a_sBufferLines = sBuffer.Split(new string[] {_sLineSeparator}, StringSplitOptions.RemoveEmptyEntries);
		}


		public TCSVReader(Stream AIStream, Encoding AIEncoding, string AIValueSeparator, string AILineSeparator)
		{
			if (AIStream == null)
				throw new ArgumentNullException("AIStream");
			if (AIEncoding == null)
				throw new ArgumentNullException("AIEncoding");
			if (String.IsNullOrEmpty(AIValueSeparator))
				throw new ArgumentNullException("AIValueSeparator");
			if (String.IsNullOrEmpty(AILineSeparator))
				throw new ArgumentNullException("AILineSeparator");

			_sValueSeparator = AIValueSeparator;
			_sLineSeparator = AILineSeparator;
			AIStream.Seek(0, SeekOrigin.Begin);
			StreamReader Reader = new StreamReader(AIStream, AIEncoding);
			string sBuffer = Reader.ReadToEnd();
			_a_sBufferLines = sBuffer.Split(new string[] {_sLineSeparator}, StringSplitOptions.RemoveEmptyEntries);
		}

		public TCSVReader(string AIStream, string AIValueSeparator, string AILineSeparator)
		{
			if (String.IsNullOrEmpty(AIStream))
				throw new ArgumentNullException("AIStream");
			if (String.IsNullOrEmpty(AIValueSeparator))
				throw new ArgumentNullException("AIValueSeparator");
			if (String.IsNullOrEmpty(AILineSeparator))
				throw new ArgumentNullException("AILineSeparator");

			_sValueSeparator = AIValueSeparator;
			_sLineSeparator = AILineSeparator;
			_a_sBufferLines = AIStream.Split(new string[] {_sLineSeparator}, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Springt in die nächste Linie, falls vorhanden.
		/// Gibt es nicht, so wird false zurückgegeben
		/// </summary>
		/// <returns>true, falls es ein nächste Linie gibt, sonst false</returns>
		public bool ReadNextLine()
		{
			if (_iLinesIndex + 1 >= _a_sBufferLines.Length)
				return false;

			_iLinesIndex++;
			_a_sCurrentValues = ReadLineValues();
			// Reset to "before the first value" so the next ReadNextValue returns the first value
			// of the new line.
			_iValueIndex = -1;
			return true;
		}

		/// <summary>
		/// Gibt den nächsten Wert in der Linie zurück. Wenn alle
		/// Werte gelesen wurden, so wird string.Empty geliefert.
		/// </summary>
		/// <returns></returns>
		public string ReadNextValue()
		{
			if (!HasNextValue())
				return String.Empty;

			_iValueIndex++;
			return ReadValue(_iValueIndex);
		}

		/// <summary>
		/// prüft, ob ein nächster Wert vorhanden ist.
		/// </summary>
		/// <returns></returns>
		public bool HasNextValue()
		{
			// Before the first ReadNextLine, _a_sCurrentValues is still null. This guard keeps
			// HasNextValue and ReadNextValue from touching it.
			if(_iLinesIndex < 0)
				return false;
		  
			if(_iValueIndex + 1 >= _a_sCurrentValues.Length)
				return false;

		  return true;
		}
 
		#endregion

		private string ReadValue(int AIIndex)
		{
			string sBuffer = _a_sCurrentValues[AIIndex];
			// The outer quotes are stripped only when both are present, and doubled quotes then
			// collapse. For example, "a""b" becomes a"b.
			if (sBuffer.StartsWith("\"") && sBuffer.EndsWith("\""))
				sBuffer = sBuffer.Substring(1, sBuffer.Length - 2);

			return sBuffer.Replace("\"\"", "\"");
		}

		private string[] ReadLineValues()
		{
			List<string> a_Return = new List<string>();

			string sBuffer = _a_sBufferLines[_iLinesIndex];
			bool bInQuote = false;

			StringBuilder sResult = new StringBuilder();
			while (sBuffer.Length > 0)
			{
				// A separator inside quotes stays part of the value. Quotes are kept in the raw
				// value and removed later by ReadValue. With ";", the line "x;y";z splits into
				// "x;y" and z.
				if (!bInQuote && sBuffer.StartsWith(_sValueSeparator))
				{
					sBuffer = sBuffer.Substring(_sValueSeparator.Length);
					a_Return.Add(sResult.ToString());
					sResult = new StringBuilder();
					continue;
				}

				char cChar = sBuffer[0];
				if (sBuffer.Length > 1)
				{
					sBuffer = sBuffer.Substring(1);
				}
				else
					sBuffer = string.Empty;

				// An escaped "" toggles twice, so the in-quote state is unchanged after it.
				if (cChar == '\"')
					bInQuote = !bInQuote;

				sResult.Append(cChar);
			}
			// The last value is added after the loop. A trailing separator therefore yields a
			// final empty value: "a;" gives a and "".
			a_Return.Add(sResult.ToString());
			return a_Return.ToArray();
		}
	}
}
