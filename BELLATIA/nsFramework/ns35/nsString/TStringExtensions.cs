/*
 * Extension-method forms of three TStringHelper methods, each forwarding its arguments unchanged;
 * since extension methods may be called on a null reference, s.NullAsEmpty() can be called when s
 * is null.
 */
using nsBELLATIA.nsFramework.ns20.nsString;



namespace nsBELLATIA.nsFramework.ns35.nsString
{
  public static class TStringExtensions
  {
    #region .public.

    public static string NullAs(this string AIValue, string AIDefault)
    {
      return TStringHelper.NullAs(AIValue, AIDefault);
    }

    public static string NullAsEmpty(this string AIValue)
    {
      return TStringHelper.NullAsEmpty(AIValue);
    }

    public static string NullOrEmptyAs(this string AIValue, string AIDefault)
    {
      return TStringHelper.NullOrEmptyAs(AIValue, AIDefault);
    }

    #endregion
  }
}
