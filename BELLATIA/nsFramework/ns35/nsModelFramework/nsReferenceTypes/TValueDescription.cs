/*
 * Serializable, read-only holder for a name, a Bezeichnung and an Einheit, each set once in the
 * constructor.
 */
using System;

using nsBELLATIA.nsFramework.ns20.nsString;



namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsReferenceTypes
{
  //**************************************************************** TValueDescription
  [Serializable]
  public class TValueDescription
  {
    private string _sName = string.Empty;
    private string _sBezeichnung = string.Empty;
    private string _sEinheit = string.Empty;

    public TValueDescription(string AIName, string AIBezeichnung, string AIEinheit)
    {
      // Each argument passes through TStringHelper.NullAsEmpty before it is stored; no other check
      // is made, so any name, including an empty one, is accepted.
      _sName = TStringHelper.NullAsEmpty(AIName);
      _sBezeichnung = TStringHelper.NullAsEmpty(AIBezeichnung);
      _sEinheit = TStringHelper.NullAsEmpty(AIEinheit);
    }

    public string Name 
    {
      get
      {
        return _sName;
      }
    }

    public string Bezeichnung
    {
      get
      {
        return _sBezeichnung;
      }
    }

    public string Einheit
    {
      get
      {
        return _sEinheit;
      }
    }
  }
}
