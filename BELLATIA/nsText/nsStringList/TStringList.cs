using System.Collections.Generic;

namespace nsBELLATIA.nsText.nsStringList
{
	/// <summary>
	/// Liste von Einträgen der Form Name=Wert (z.B. Parameter eines Stylesheets)
	/// </summary>
	public class TStringList
	{
		private List<string> _lsItems = new List<string>();

		/// <summary>
		/// Splits at the first '=' only, so "a=b=c" gives name "a" and value "b=c"; an item without
		/// '=' yields an empty name and an empty value.
		/// </summary>
		private string GetPart(int AIndex, bool AValue)
		{
			string sItem = _lsItems[AIndex];
			int iPos = sItem.IndexOf('=');
			if (iPos < 0)
				return string.Empty;
			return AValue ? sItem.Substring(iPos + 1) : sItem.Substring(0, iPos);
		}

		/// <summary>
		/// Fügt einen Eintrag "Name=Wert" an
		/// </summary>
		/// <returns>Index des Eintrages</returns>
		public int Add(string AItem)
		{
			// Items are stored as given, duplicates and items without '=' included.
			_lsItems.Add(AItem);
			return _lsItems.Count - 1;
		}

		/// <summary>
		/// Name des Eintrages (Teil vor dem '=')
		/// </summary>
		public string NameOfIndex(int AIndex)
		{
			return GetPart(AIndex, false);
		}

		/// <summary>
		/// Wert des Eintrages (Teil nach dem '=')
		/// </summary>
		public string ValueOfIndex(int AIndex)
		{
			return GetPart(AIndex, true);
		}

		/// <summary>
		/// Anzahl der Einträge
		/// </summary>
		public int Count
		{
			get { return _lsItems.Count; }
		}
	}
}
