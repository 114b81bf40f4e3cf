// Stand-in for Microsoft.Practices.EnterpriseLibrary.ExceptionHandling (Enterprise Library, not served by any
// registry here). Only what BELLATIA calls: ExceptionPolicy.HandleException, IExceptionHandler, CustomHandlerData.
//
// Policies come from the application's configuration file, in this section:
//   <configSections>
//     <section name="exceptionHandling"
//              type="Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration.ExceptionHandlingSettings, Microsoft.Practices.EnterpriseLibrary.ExceptionHandling" />
//   </configSections>
//   <exceptionHandling>
//     <policy name="Default" rethrow="false">
//       <handler type="Namespace.THandler, Assembly" anyOther="attributes" />
//     </policy>
//   </exceptionHandling>
// A handler is a type implementing IExceptionHandler, created through its (NameValueCollection) constructor with
// the handler element's attributes except "type". The handlers run in order, each getting the exception the one
// before returned. HandleException returns the policy's "rethrow" (whether the caller should rethrow; default true).
// A policy that is not configured (or no section at all) throws a ConfigurationErrorsException.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Xml;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    /// <summary>Handles one exception; returns the exception the next handler of the policy gets.</summary>
    public interface IExceptionHandler
    {
        Exception HandleException(Exception exception, Guid handlingInstanceId);
    }

    public static class ExceptionPolicy
    {
        private const string SectionName = "exceptionHandling";

        /// <summary>Runs the handlers of the named policy; true if the caller should rethrow.</summary>
        public static bool HandleException(Exception exceptionToHandle, string policyName)
        {
            if (exceptionToHandle == null) throw new ArgumentNullException("exceptionToHandle");
            if (string.IsNullOrEmpty(policyName)) throw new ArgumentNullException("policyName");

            XmlElement policy = FindPolicy(policyName);
            Guid handlingInstanceId = Guid.NewGuid();
            Exception current = exceptionToHandle;
            foreach (XmlNode node in policy.SelectNodes("handler"))
            {
                XmlElement handlerElement = (XmlElement)node;
                Type handlerType = Type.GetType(handlerElement.GetAttribute("type"), true);
                NameValueCollection attributes = new NameValueCollection();
                foreach (XmlAttribute attribute in handlerElement.Attributes)
                {
                    if (attribute.Name != "type") attributes.Add(attribute.Name, attribute.Value);
                }
                IExceptionHandler handler = (IExceptionHandler)Activator.CreateInstance(handlerType, attributes);
                current = handler.HandleException(current, handlingInstanceId);
            }
            string rethrow = policy.GetAttribute("rethrow");
            return rethrow.Length == 0 || XmlConvert.ToBoolean(rethrow);
        }

        private static XmlElement FindPolicy(string policyName)
        {
            XmlNode section = ConfigurationManager.GetSection(SectionName) as XmlNode;
            if (section == null)
            {
                throw new ConfigurationErrorsException("The configuration section '" + SectionName + "' is missing; policy '" + policyName + "' cannot be found.");
            }
            foreach (XmlNode node in section.SelectNodes("policy"))
            {
                if (((XmlElement)node).GetAttribute("name") == policyName) return (XmlElement)node;
            }
            throw new ConfigurationErrorsException("The exception policy '" + policyName + "' is not configured.");
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration
{
    /// <summary>Configuration element type of custom handlers (named by ConfigurationElementTypeAttribute).</summary>
    public class CustomHandlerData
    {
    }

    /// <summary>Section handler of the "exceptionHandling" section: hands the section's XML to ExceptionPolicy.</summary>
    public class ExceptionHandlingSettings : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            return section;
        }
    }
}
