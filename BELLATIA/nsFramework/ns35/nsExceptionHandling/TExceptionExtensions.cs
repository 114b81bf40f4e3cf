using System;

namespace nsBELLATIA.nsFramework.ns35.nsExceptionHandling
{
    /// <summary>
    /// Erweiterungsmethoden für Exceptions.
    /// </summary>
    public static class TExceptionExtensions
    {
        /// <summary>
        /// Behandelt die Exception mit der angegebenen Policy (siehe TExceptionPolicy.HandleException).
        /// </summary>
        /// <param name="AIException">Exception, die behandelt werden soll</param>
        /// <param name="AIPolicyName">Der Name der anzuwendenden Policy-Definition</param>
        public static bool HandleException(this Exception AIException, string AIPolicyName)
        {
            // Goes through TExceptionPolicy, so the fallback to the default policy applies. True
            // means the caller should rethrow.
            return TExceptionPolicy.HandleException(AIException, AIPolicyName);
        }
    }
}
