/*
 * Logon provider kinds, valued 0 to 3 in declaration order.
 */
namespace nsBELLATIA.nsFramework.ns20.nsSecurity
{
  internal enum TNativeProviderType
  {
    LOGON32_PROVIDER_DEFAULT,
    LOGON32_PROVIDER_WINNT35,
    LOGON32_PROVIDER_WINNT40,
    LOGON32_PROVIDER_WINNT50
  }
}
