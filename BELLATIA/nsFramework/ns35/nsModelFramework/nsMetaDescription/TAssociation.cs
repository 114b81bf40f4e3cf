using System;
using System.Collections.Generic;
using nsBELLATIA.nsFramework.ns20.nsModelFramework.nsMetaDescription;

namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsMetaDescription
{
    /// <summary>
    /// Association
    /// </summary>
    [Serializable]
    public class TAssociation
    {
        #region Attributes

        /// <summary>
        /// List which holds the references in object and extender form
        /// </summary>
        private TStackedByTypeCollection<object> _sbtcReferencedTargets = new TStackedByTypeCollection<object>();

        /// <summary>
        /// List which holds the references in extender form
        /// </summary>
        private List<IAssociationExtender> _lReferencedExtender = new List<IAssociationExtender>();

        /// <summary>
        /// Owner of Association
        /// </summary>
        IAssociationExtender _aeOwner;

        /// <summary>
        /// Information from XML, readonly
        /// </summary>
        IAssociationNode _anNode;

        #endregion Attributes

        /// <summary>
        /// Constructor of Association
        /// </summary>
        /// <param name="AIOwner">Owner of Association</param>
        /// <param name="AINode">Information from XML</param>
        public TAssociation(IAssociationExtender AIOwner, IAssociationNode AINode)
        {
            // Owner and node are both required. IsValid and the properties read them without null
            // checks.
            if (AIOwner == null)
            {
                throw new ArgumentNullException("AIOwner");
            }

            if (AINode == null)
            {
                throw new ArgumentNullException("AINode");
            }
            
            _aeOwner = AIOwner;
            _anNode = AINode;
        }

        internal bool IsValid()
        {
            // Valid when the reference count lies within Node.Min to Node.Max inclusive. For
            // example, Min 1 and Max 3 accept 1 to 3 references and reject 0 or 4.
            return ((_sbtcReferencedTargets.Count < _anNode.Min) || (_sbtcReferencedTargets.Count > _anNode.Max)) ? false : true;
        }

        /// <summary>
        /// Adds a reference
        /// </summary>
        /// <param name="AIReference">Reference to add</param>
        public void AddReference(IAssociationExtender AIReference)
        {
            if (AIReference == null)
            {
                throw new ArgumentNullException("AIReference");
            }

            // Duplicates are matched by Target, not by extender. Two extenders sharing one Target
            // count as the same reference.
            if (_sbtcReferencedTargets.Contains(AIReference.Target))
            {
                throw new InvalidOperationException(TAssociationRES.Exception_AddDuplicateEntry);
            }

            // The owner may not reference itself. Because the duplicate test runs first, a
            // duplicate reported for the owner shows the duplicate error.
            if (AIReference.Equals(_aeOwner))
            {
                throw new InvalidOperationException(TAssociationRES.Exception_AddSelf);
            }

            // Both collections are changed together on every add, remove and clear, so targets and
            // extenders describe the same references.
            _sbtcReferencedTargets.Add(AIReference.Target);
            _lReferencedExtender.Add(AIReference);
        }

        /// <summary>
        /// Removes Reference
        /// </summary>
        /// <param name="AIReferenceToRemove">Reference to be removed</param>
        public void RemoveReference(IAssociationExtender AIReferenceToRemove)
        {
            if (AIReferenceToRemove == null)
            {
                throw new ArgumentNullException("AIReferenceToRemove");
            }

            // Removing a reference that is absent raises no exception here. The call is passed to
            // both collections as is.
            _sbtcReferencedTargets.Remove(AIReferenceToRemove.Target);
            _lReferencedExtender.Remove(AIReferenceToRemove);
        }

        /// <summary>
        /// Checks if reference exists
        /// </summary>
        /// <param name="AITarget">Extender to search reference</param>
        /// <returns>true if object referenced otherwise false</returns>
        public bool Contains(IAssociationExtender AITarget)
        {
            if (AITarget == null)
            {
                throw new ArgumentNullException("AITarget");
            }

            return _sbtcReferencedTargets.Contains(AITarget.Target);
        }

        /// <summary>
        /// Remove all references
        /// </summary>
        public void Clear()
        {
            _sbtcReferencedTargets.Clear();
            _lReferencedExtender.Clear();
        }

        internal TypeElement[] GetReferencedTargets<TypeElement>()
        {
            return _sbtcReferencedTargets.GetElementsGeneric<TypeElement>();
        }

        internal IAssociationExtender[] GetReferencedExtender()
        {
            // ToArray returns a copy, so callers cannot change the internal list through it.
            return _lReferencedExtender.ToArray();
        }

        /// <summary>
        ///  Returns Description node of this Association
        /// </summary>
        public IAssociationNode Node
        {
            get
            {
                return _anNode;
            }
        }

        /// <summary>
        /// Returns owner of this association
        /// </summary>
        public IAssociationExtender Owner
        {
            get
            {
                return _aeOwner;
            }
        }
    }  
}
