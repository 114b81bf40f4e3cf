using System;

namespace nsBELLATIA.nsFramework.ns20.nsPooling
{
    /// <summary>
    /// The user of a TResource: created by the resource (OnCreateUser) when it is acquired and closed by it when it is released.
    /// Sub classes reach their resource through the Resource property while they are acquired.
    /// </summary>
    public abstract class TResourceUser
    {
        private TResource _rResource;

        /// <summary>
        /// The resource is mandatory, so a user always starts out bound to a non-null resource.
        /// </summary>
        protected TResourceUser(TResource AIResource)
        {
            if (AIResource == null)
            {
                throw new ArgumentNullException("AIResource");
            }
            _rResource = AIResource;
        }

        /// <summary>
        /// The resource this user works on, or null once the resource has released the user.
        /// </summary>
        protected TResource Resource
        {
            get { return _rResource; }
        }

        /// <summary>
        /// Called by the resource on release: the user no longer holds the resource.
        /// </summary>
        internal void Close()
        {
            // From here on Resource returns null, so a sub class must not use it after release.
            _rResource = null;
        }
    }
}
