/*
 * Shared strings: a day-first, 24-hour date-time pattern and an equals-sign delimiter line.
 */
namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
  internal static class TConstants
  {
    internal const string cDATETIME_FORMAT = "dd-MM-yyyy, HH:mm:ss";
    internal const string cREQUEST_RESPONSE_DELIMITER = "========================================";
  }
}
