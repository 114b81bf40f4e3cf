using System;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
	/// <summary>
	/// Unwraps the RSA keys (XML form) the activation classes hold as string literals.
	/// </summary>
	internal static class TKeyWrapper
	{
		const string cKEY_BEGIN = "<RSAKeyValue>";
		const string cKEY_END = "</RSAKeyValue>";

		/// <summary>
		/// Returns the RSA key (XML form) held in the wrapped key; a literal without key ends in a TLicenseException (not found).
		/// </summary>
		internal static string ExtractKey(string AIWrappedKey)
		{
			int iBegin = AIWrappedKey.IndexOf(cKEY_BEGIN, StringComparison.Ordinal);
			int iEnd = AIWrappedKey.IndexOf(cKEY_END, StringComparison.Ordinal);
			// Both markers are required, with the end not before the start. The result spans from
			// the first begin tag to the end of the first end tag, both tags included.
			if (iBegin < 0 || iEnd < iBegin)
			{
				throw new TLicenseException(15, 21, 1, AIWrappedKey);
			}
			return AIWrappedKey.Substring(iBegin, iEnd + cKEY_END.Length - iBegin);
		}
	}
}
