namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsMetaDescription
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Gathers collections by instance so their associations can be checked together. It neither
    /// creates nor links them.
    /// </summary>
    [System.SerializableAttribute()]
    public class TAssociationManager
    {

        #region Member

        private List<TAssociationCollection> _lAssociationCollections = new List<TAssociationCollection>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Initialize a new instance of the TAssociationManager class.
        /// </summary>
        public TAssociationManager()
        {
        }

        /// <summary>
        /// Adds a collection to the association manager.
        /// </summary>
        /// <param name="AICollection">Collection to add.</param>
        public void AddCollection(TAssociationCollection AICollection)
        {
            // Check preconditions
            if (AICollection == null)
            {
                throw new ArgumentNullException("AICollection");
            }

            // Check for adding a duplicate collection
            if (_lAssociationCollections.IndexOf(AICollection) >= 0)
            {
                throw new InvalidOperationException(TAssociationManagerRES.Exception_AddDuplicateEntry);
            }

            _lAssociationCollections.Add(AICollection);
        }

        /// <summary>
        /// Removes a collection from the association manager.
        /// </summary>
        /// <param name="AICollection">Collection to remove.</param>
        public void RemoveCollection(TAssociationCollection AICollection)
        {
            // Check preconditions
            if (AICollection == null)
            {
                throw new ArgumentNullException("AICollection");
            }

            // A collection that was never added is ignored, because List.Remove just returns
            // false.
            _lAssociationCollections.Remove(AICollection);
        }

        /// <summary>
        /// Search for invaild association in all collections.
        /// </summary>
        /// <returns>Array with all invalid associations.</returns>
        /// <remarks>
        /// An association IS INVALID when one or all pins are missing.
        /// </remarks>
        public TAssociation[] SearchInvaildAssociations()
        {
            // Results follow insertion order of the collections. The array is empty when none are
            // registered or all associations are valid.
            List<TAssociation> lInvalidAssociations = new List<TAssociation>();

            foreach (TAssociationCollection lCollection in _lAssociationCollections)
            {
                foreach (TAssociation lAssociation in lCollection.GetAssociations())
                {
                    if (lAssociation.IsValid() == false)
                    {
                        lInvalidAssociations.Add(lAssociation);
                    }
                }
            }

            return lInvalidAssociations.ToArray();
        }

        #endregion
    }
}
