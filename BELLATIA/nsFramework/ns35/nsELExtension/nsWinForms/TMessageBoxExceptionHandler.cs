/*
 * Enterprise Library exception handler that shows an exception to the user in TExceptionDialog,
 * titled with the application's product name. It returns the exception so that it passes along the
 * handler chain. Before showing it, the handler rebuilds the inner-exception chain so that a
 * generic FaultException whose Detail is itself an Exception is replaced by that detail.
 */
namespace nsBELLATIA.nsFramework.ns35.nsELExtension.nsWinForms
{
  using System;
  using System.Collections.Specialized;
  using System.Reflection;
  using System.Windows.Forms;

  using nsBELLATIA.nsFramework.ns20.nsWinForms;

  using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
  using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
  using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration;

  [ConfigurationElementType(typeof(CustomHandlerData))]
  public class TMessageBoxExceptionHandler : IExceptionHandler
  {
    #region Privat Methods

    /// <summary>
    /// Recurses down InnerException and wraps each outer level in a plain Exception with the same
    /// message, which drops the outer types and stack traces. Only the innermost exception is
    /// examined: a FaultException&lt;T&gt; whose Detail is a non-null Exception is replaced by that
    /// detail, and anything else is kept unchanged. Example: A wrapping FaultException&lt;X&gt;
    /// with Detail D gives Exception(A.Message, D).
    /// </summary>
    private Exception RemoveAllFaultExceptions(Exception AIException)
    {
      if (AIException.InnerException != null) return new Exception(AIException.Message, RemoveAllFaultExceptions(AIException.InnerException));
      var loType = AIException.GetType();
      if (!loType.IsGenericType) return AIException;
      if (loType.GetGenericTypeDefinition() != typeof(System.ServiceModel.FaultException<>)) return AIException;
      var loPropertyInfo = loType.GetProperty("Detail");
      if (loPropertyInfo == null) return AIException;
      var loFaultDetail = loPropertyInfo.GetValue(AIException, null);
      if (loFaultDetail == null) return AIException;
      var loDetail = loFaultDetail as Exception;
      if (loDetail == null) return AIException;
      return loDetail;
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Custom handlers configured through CustomHandlerData are constructed with a
    /// NameValueCollection of attributes; this handler ignores them.
    /// </summary>
    public TMessageBoxExceptionHandler(NameValueCollection AIIgnore)
    {
    }

    #endregion

    #region IExceptionHandler

    public Exception HandleException(Exception AIException, Guid AIHandlingInstanceId)
    {
      if (AIException == null) throw new ArgumentNullException("AIException");

      var loFaultException = this.RemoveAllFaultExceptions(AIException);

      TExceptionDialog.ShowDialog(Application.ProductName, loFaultException);

      // Returning the rebuilt exception makes it the exception that later handlers in the chain
      // receive.
      return loFaultException;
    }

    #endregion
  }
}
