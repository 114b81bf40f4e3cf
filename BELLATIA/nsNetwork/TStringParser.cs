using System;
using System.IO;

namespace nsBELLATIA.nsNetwork {
	/// <summary>
	/// Zur Verfügung gestellte Funktionen zum String-Lesen.
	/// </summary>
	public class TStringParser {
		public TStringParser() {
		}

		/// <summary>
		/// Extrahiert die Zeichenfolge von Anfang der übergebenen Zeichenkette aus bis zum ersten Auftreten einer zuvor definierten Zeichenfolge.
		/// </summary>
		/// <param name="AValue">In dieser Zeichenfolge wird nach einer zuvor definierten Zeichenfolge gesucht. Die von Anfang an bis zu diesem Punkt enthaltenen Zeichen werden zurückgegeben. Falls die zu extrahierende Zeichenfolge nicht gefunden wird, wird die gesamte Zeichenfolge zurückgegeben und die übergebene Zeichenfolge auf eine leere Zeichenfolge gesetzt (&quot;&quot;).</param>
		/// <param name="ASeperator">Dies ist die zuvor definierte Zeichenfolge.</param>
		/// <returns>Gibt alle Zeichen von Anfang der übergebenen Zeichenkette bis zu diesem angegebenen Zeichen zurück und löscht diese in der übergebenen Zeichenkette.</returns>
		public static string ExtractNextValue(ref string AValue, string ASeperator) {
			// On null or empty input or separator, an empty string is returned and AValue is left
			// unchanged.
			string sBuffer;

			if(AValue == null) {
				return string.Empty;
			}

			if(AValue.Length == 0) {
				return string.Empty;
			}

			if(ASeperator == null) {
				return string.Empty;
			}

			if(ASeperator.Length == 0) {
				return string.Empty;
			}

			int iId = AValue.IndexOf(ASeperator);

			// With no separator present, the whole rest is returned and AValue becomes empty,
			// which ends a caller's loop over AValue.Length. Example: "a=b" with "&" returns
			// "a=b".
			if(iId == -1) {
				sBuffer = AValue;
				AValue = string.Empty;
				return sBuffer;
			}

			sBuffer = AValue.Substring(0, iId);
			// The separator itself is dropped. Example: "GET /x HTTP/1.1" with " " returns "GET"
			// and leaves "/x HTTP/1.1".
			AValue = AValue.Remove(0, iId + ASeperator.Length);
			return sBuffer;
		}

		/// <summary>
		/// Determines whether a specified byte[] occurs within stream. If so the start index of the
		/// occurrence is returned. The search is caps sensitive.
		/// </summary>
		/// <param name="AStream">The stream to search in.</param>
		/// <param name="ASeperator">The byte[] to find.</param>
		/// <returns>The index of the occurrence of the specified byte[] in stream if found; otherwise, -1.</returns>
		public static long IndexOf(Stream AStream, byte[] ASeperator) {
			// An empty separator never matches.
			if(ASeperator.Length == 0) {
				return -1;
			}

			// Position is restored in finally, so the search consumes nothing. The result is an
			// absolute stream position, not an offset from the start position.
			long lPosStart = AStream.Position;
			try {
				int i = 0;
				long j = -1;
				while(AStream.Position < AStream.Length) {
					byte b = (byte)AStream.ReadByte();

					if(ASeperator[i] == b) {
						if(i == 0) {
							// ReadByte has already advanced Position, so the candidate's first
							// byte lies one position back.
							j = AStream.Position-1;
						}
						i++;

						if(i >= ASeperator.Length) {
							return j;
						}
					} else {
						if(i > 0) {
							// After a partial match fails, scanning resumes one byte after the
							// candidate start so that overlapping candidates are retried. Example:
							// separator "aab" in "aaab" is found at 1.
							AStream.Seek(j+1, SeekOrigin.Begin);
							i = 0;
						}
					}
				}
				return -1;
			} finally{
				AStream.Seek(lPosStart, SeekOrigin.Begin);
			}
		}

		/// <summary>
		/// Extrahiert die Bytefolge von der aktuellen Position des MemoryStream aus bis zum ersten Auftreten einer zuvor definierten Bytefolge.
		/// </summary>
		/// <param name="AValue">In dieser MemoryStream wird nach einer zuvor definierten Bytefolge gesucht. Die bis zu diesem Punkt enthaltenen Bytes werden zurückgegeben. Falls die zu extrahierende Bytefolge nicht gefunden wird, wird der restliche Stream zurückgegeben.</param>
		/// <param name="ASeperator">Dies ist die zuvor definierte Bytefolge.</param>
		/// <returns>Gibt die Bytes im MemoryStream bis zu dieser angegebenen Bytefolge zurück und setzt die Position des übergebenen MemoryStream hinter die Bytefolge.</returns>
		public static byte[] ExtractNextValue(MemoryStream AValue, byte[] ASeperator) {
			if(AValue  == null) {
				return new byte[0];
			}

			if(AValue.Length == 0) {
				return new byte[0];
			}

			if(ASeperator == null) {
				return new byte[0];
			}

			if(ASeperator.Length == 0) {
				return new byte[0];
			}

			//Ende-Sequenz finden
			long lId = TStringParser.IndexOf(AValue, ASeperator);

			//Falls nicht gefunden wird der ganze Stream zurückgegeben
			if(lId == -1) {
				// When no separator is found, everything from the current position onward is
				// returned and the stream is left at its end.
				int iStreamLength = (int)(AValue.Length-AValue.Position);
				byte[] bBytesBuffer2 = new byte[iStreamLength];
				AValue.Read(bBytesBuffer2, 0, iStreamLength);
				AValue.Seek(0, SeekOrigin.End);
				return bBytesBuffer2;
			}

			//Die Zeichen lesen die bis zur Sequenz vorkommen
			int iBytesToRead = (int)(lId - AValue.Position);
			byte[] bBytesBuffer = new byte[iBytesToRead];
			AValue.Read(bBytesBuffer, 0, iBytesToRead);
      
			// This skips past the separator. With a 4-byte separator at 10, the next read starts
			// at 14.
			AValue.Seek(lId+ASeperator.Length, SeekOrigin.Begin);
			return bBytesBuffer;
		}

		/// <summary>
		/// Cuts the seperator till last occurence from the byte array.
		/// </summary>
		/// <param name="AByteBuffer">The byte array to search for the seperator.</param>
		/// <param name="ASeperator">The seperator.</param>
		/// <returns>The byte array from start till last occurence of seperator. Return [] if AByteBuffer is null. If ASeperator is invalid or nothing found returns complete array.</returns>
		public static byte[] ExtractCutLast(byte[] AByteBuffer, byte[] ASeperator) {
			if(AByteBuffer == null) {
				return new byte[0];
			}

			if(ASeperator == null) {
				return AByteBuffer;
			}

			if(ASeperator.Length == 0) {
				return AByteBuffer;
			}

			// The scan runs backwards, matching the separator from its last byte, so the last
			// occurrence is found first.
			int i = AByteBuffer.Length - 1;
			int iSeperatorLength = ASeperator.Length - 1;
			while(i > -1) {
				//Byte gleich?
				if(AByteBuffer[i] == ASeperator[iSeperatorLength]) {
					//Alles gleich?
					iSeperatorLength--;
					if(iSeperatorLength == -1) {
						// Here i is the index of the separator's first byte, so only the bytes
						// before it are kept. Example: "ab\r\n" cut at "\r\n" gives "ab".
						byte[] bBuffer = new byte[i];
						Array.Copy(AByteBuffer, bBuffer, i);
						return bBuffer;
					}
				} else {
					// This undoes the steps taken by the partial match; together with the i--
					// below, scanning restarts one byte left of where that match began.
					i += ASeperator.Length - 1 - iSeperatorLength;
					iSeperatorLength = ASeperator.Length - 1;
				}

				i--;
			}

			return AByteBuffer;
		}
	}
}
