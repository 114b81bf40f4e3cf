// Stand-in for Microsoft.Practices.EnterpriseLibrary.Logging (Enterprise Library, not served by any registry here).
// Only what BELLATIA calls (TEnterpriseLogger): Logger.Write(object) and Logger.Write(object, string category).
//
// Where messages go comes from the application's configuration file, in this section:
//   <configSections>
//     <section name="loggingConfiguration"
//              type="Microsoft.Practices.EnterpriseLibrary.Logging.Configuration.LoggingSettings, Microsoft.Practices.EnterpriseLibrary.Logging" />
//   </configSections>
//   <loggingConfiguration defaultCategory="General" fileName="app.log">
//     <category name="Error" fileName="error.log" />
//   </loggingConfiguration>
// A message is appended as one line "timestamp [category] message" to the file of its category, else to the
// section's fileName; relative file names are relative to the application base. Write(object) uses defaultCategory.
// With no logging configuration Write throws a ConfigurationErrorsException.
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public static class Logger
    {
        private const string SectionName = "loggingConfiguration";

        private static readonly object _lock = new object();

        /// <summary>Writes the message under the configured default category.</summary>
        public static void Write(object message)
        {
            Write(message, GetSection().GetAttribute("defaultCategory"));
        }

        /// <summary>Writes the message under the given category.</summary>
        public static void Write(object message, string category)
        {
            XmlElement section = GetSection();
            string fileName = section.GetAttribute("fileName");
            foreach (XmlNode node in section.SelectNodes("category"))
            {
                XmlElement categoryElement = (XmlElement)node;
                if (categoryElement.GetAttribute("name") == category && categoryElement.HasAttribute("fileName"))
                {
                    fileName = categoryElement.GetAttribute("fileName");
                }
            }
            if (fileName.Length == 0)
            {
                throw new ConfigurationErrorsException("No log file is configured for category '" + category + "'.");
            }
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            string line = DateTime.Now.ToString("o", CultureInfo.InvariantCulture) + " [" + category + "] " + Convert.ToString(message, CultureInfo.InvariantCulture) + Environment.NewLine;
            lock (_lock)
            {
                File.AppendAllText(path, line);
            }
        }

        private static XmlElement GetSection()
        {
            XmlElement section = ConfigurationManager.GetSection(SectionName) as XmlElement;
            if (section == null)
            {
                throw new ConfigurationErrorsException("The configuration section '" + SectionName + "' is missing.");
            }
            return section;
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    /// <summary>Section handler of the "loggingConfiguration" section: hands the section's XML to Logger.</summary>
    public class LoggingSettings : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            return section;
        }
    }
}
