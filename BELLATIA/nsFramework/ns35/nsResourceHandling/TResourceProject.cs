/*
 * Defines serializable resource settings that create resource handlers, and resource project
 * models that raise change notifications. Every property setter stores its value and calls
 * RaisePropertyChanged, which runs the overridable OnPropertyChanged hook before the
 * PropertyChanged event. The list-backed properties copy arrays on the way in and on the way out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace nsBELLATIA.nsFramework.ns35.nsResourceHandling
{
    #region TResourceSetting

    /// <summary>
    /// Subclasses supply the handler through CreateResourceHandler. The Serializable attribute is
    /// not inherited, so each derived setting must carry it as well to be binary-serialized.
    /// </summary>
    [Serializable]
    public abstract class TResourceSetting
    {
        public abstract IResourceHandler CreateResourceHandler();
    }

    #endregion

    public abstract class TResourceProject : INotifyPropertyChanged
    {
        #region Raise NotifyPropertyChanged

        /// <summary>
        /// Ignores null or empty names. The hook runs before subscribers are notified, so a derived
        /// class reacts to the new value first.
        /// </summary>
        protected void RaisePropertyChanged(String AIPropertyName)
        {
            if (String.IsNullOrEmpty(AIPropertyName))
            {
                return;
            }

            OnPropertyChanged(AIPropertyName);

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(AIPropertyName));
            }
        }

        protected virtual void OnPropertyChanged(String AIPropertyName)
        {
            // Derived classes can use "normal" C# event handler.
        }

        #endregion

        private List<TResourceFile> _resourceFiles;

        private Boolean _keepOnlyExistingKeys;
        private Boolean _exportEmptyStrings;

        public TResourceProject()
        {
            _resourceFiles = new List<TResourceFile>();
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        private String _baseDirectory = String.Empty;
        /// <summary>
        /// Rejects both null and empty strings with ArgumentNullException; since the default is
        /// empty, the property can be empty only before it is first set.
        /// </summary>
        public String BaseDirectory
        {
            get
            {
                return _baseDirectory;
            }

            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    const String ARGUMENT_NAME = "BaseDirectory";
                    throw new ArgumentNullException(ARGUMENT_NAME);
                }

                _baseDirectory = value;

                RaisePropertyChanged("BaseDirectory");
            }
        }

        /// <summary>
        /// The getter returns a new array each time and the setter copies the given array, so
        /// changing either array later does not affect the project, and only assigning a whole
        /// array raises a notification.
        /// </summary>
        public TResourceFile[] ResourceFiles
        {
            get
            {
                return _resourceFiles.ToArray();
            }

            set
            {
                if (value == null)
                {
                    const String ARGUMENT_NAME = "ResourceFiles";
                    throw new ArgumentNullException(ARGUMENT_NAME);
                }

                _resourceFiles = new List<TResourceFile>(value);

                RaisePropertyChanged("ResourceFiles");
            }
        }

        /// <summary>
        /// The notification fires on every assignment, even when the new value equals the old one.
        /// </summary>
        public Boolean KeepOnlyExistingKeys
        {
            get
            {
                return _keepOnlyExistingKeys;
            }

            set
            {
                _keepOnlyExistingKeys = value;

                RaisePropertyChanged("KeepOnlyExistingKeys");
            }
        }

        public Boolean ExportEmptyStrings
        {
            get
            {
                return _exportEmptyStrings;
            }

            set
            {
                _exportEmptyStrings = value;

                RaisePropertyChanged("ExportEmptyStrings");
            }
        }

        #endregion
    }

    /// <summary>
    /// Adds a resx prefix list and a flag for using it; the list follows the same copy-in, copy-out
    /// rule as ResourceFiles.
    /// </summary>
    public class TResourceProjectNet : TResourceProject
    {
        private Boolean _useResxPrefixList;
        private List<String> _resxPrefixList;

        public TResourceProjectNet()
        {
            _resxPrefixList = new List<String>();
        }


        #region Properties

        public Boolean UseResxPrefixList
        {
            get
            {
                return _useResxPrefixList;
            }

            set
            {
                _useResxPrefixList = value;

                RaisePropertyChanged("UseResxPrefixList");
            }
        }

        /// <summary>
        /// Null is rejected, while an empty array is accepted and gives an empty list.
        /// </summary>
        public String[] ResxPrefixList
        {
            get
            {
                return _resxPrefixList.ToArray();
            }

            set
            {
                if (value == null)
                {
                    const String ARGUMENT_NAME = "ResxPrefixList";
                    throw new ArgumentNullException(ARGUMENT_NAME);
                }

                _resxPrefixList = new List<String>(value);

                RaisePropertyChanged("ResxPrefixList");
            }
        }


        #endregion
    }
}
