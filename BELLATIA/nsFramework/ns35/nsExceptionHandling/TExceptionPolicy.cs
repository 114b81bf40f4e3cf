using System;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

namespace nsBELLATIA.nsFramework.ns35.nsExceptionHandling
{
    /// <summary>
    /// Eigene Exception Policy Base-Klasse
    /// </summary>
    public static class TExceptionPolicy
    {
        /// <summary>
        /// Last resort when Enterprise Library handling itself fails. It writes the full exception
        /// text to Trace with the category "Error".
        /// </summary>
        private static void LogException(Exception AIExceptionToLog)
        {
            // Tatsächliche Policy-Behandlung wäre deutlich aufwendiger

            // Die Norm Trace im .Net Framework ist noch ein wenig lame
            // keine Prüfung auf "LoggingEnabled", oder Auswertung der TraceSwitches
            Trace.Write(AIExceptionToLog.ToString(), TraceEventType.Error.ToString());
        }

        /// <summary>
        /// Die zentrale Behandlungsroutine der Exceptions
        /// </summary>
        /// <param name="AIExceptionToHandle">Exception, die behandelt werden soll</param>
        /// <param name="AIPolicyName">Der Name der anzuwendenden Policy-Definition</param>
        public static bool HandleException(Exception AIExceptionToHandle, string AIPolicyName)
        {
            try
            {
                // Enterprise Library returns true when the policy recommends rethrowing.
                return ExceptionPolicy.HandleException(AIExceptionToHandle, AIPolicyName);
            }
            catch (Exception exception)
            {
                try
                {
                    // If the named policy fails, for example because the name is unknown, the
                    // original exception goes to the default policy. The failure is then reported
                    // there as well. Only the first call's rethrow decision is returned.
                    bool blnReRaise = ExceptionPolicy.HandleException(AIExceptionToHandle, TExceptionPolicyRES.Default_ExecptionPolicyName);
                    ExceptionPolicy.HandleException(exception, TExceptionPolicyRES.Default_ExecptionPolicyName);
                    return blnReRaise;
                }
                catch (Exception exFail)
                {
                    // Logs the original exception, the failure of the named policy and the failure
                    // of the default policy.
                    TExceptionPolicy.LogException(AIExceptionToHandle);
                    TExceptionPolicy.LogException(exception);
                    TExceptionPolicy.LogException(exFail);
                }
            }
            // Reached only when both policies failed. True tells the caller to rethrow.
            return true;
        }
    }
}
