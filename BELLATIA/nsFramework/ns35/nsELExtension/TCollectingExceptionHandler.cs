/*
 * Collects the message of every exception passed to this Enterprise Library handler into one
 * process-wide static list, then returns the same exception unchanged so the policy goes on with
 * it; callers read or replace the list through the static accessors.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace nsBELLATIA.nsFramework.ns35.nsELExtension
{
    [ConfigurationElementType(typeof(CustomHandlerData))]
    public class TCollectingExceptionHandler : IExceptionHandler
    {
        #region static(Errorlist)

        private static List<String> _errorList = new List<String>();
        private static readonly object _errorListLock = new object();

        //benötigt von outside the world um an die errorliste des collectingsexceptionhandler heran zu kommen:
        public static List<String> GetErrorList()
        {
            return _errorList;
        }
        /// <summary>
        /// Replaces the list with a new empty one rather than clearing it, so a list obtained
        /// earlier from GetErrorList keeps its old entries.
        /// </summary>
        public static void ResetErrorList()
        {
            _errorList = new List<string>();
        }

        #endregion
      
        public TCollectingExceptionHandler(NameValueCollection AIIgnore)
        {
        }

        public Exception HandleException(Exception AIException, Guid AIHandlingInstanceId)
        {
            if (AIException == null)
            {
                throw new ArgumentNullException("AIException");
            }

            lock (_errorListLock)
            {
                _errorList.Add(AIException.Message);
            }

            return AIException;
        }
    }
}
