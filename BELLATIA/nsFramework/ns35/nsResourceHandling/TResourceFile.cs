using System;

namespace nsBELLATIA.nsFramework.ns35.nsResourceHandling
{
    /// <summary>
    /// Class representing a resource file.
    /// </summary>
    /// <example>A designer might create xml files describing a data flow that should be read by a project developer. In this case a designer should use this class to describe the relative pah to the resource file.</example>
    public class TResourceFile
    {
        #region Members

        /// <summary>
        /// Starts empty; since the setter refuses empty strings, it can never be empty again once
        /// it has been set.
        /// </summary>
        string _relativeFilePath = string.Empty;

        #endregion Members

        public TResourceFile() { }

        #region Properties

        /// <summary>
        /// Gets or sets the path to the resource file relative to the exe's application base.
        /// </summary>
        /// <value>The path to the resource file relative to the exe's application base.</value>
        /// <exception cref="ArgumentNullException">if <paramref name="value"/> is null.</exception>
        public string RelativeFilePath
        {
            get => _relativeFilePath;
            set
            {
                // Both null and empty raise ArgumentNullException, with the parameter name
                // reported as "FilePath".
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("FilePath");
                }

                _relativeFilePath = value;
            }
        }

        #endregion Properties

    }
}
