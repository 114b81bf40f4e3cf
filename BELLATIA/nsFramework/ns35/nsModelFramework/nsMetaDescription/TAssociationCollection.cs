/*
 * Tracks, for one owner extender, the references it holds under each named association that the
 * model defines for the runtime type of the owner's target, keyed by association name. Public
 * bidirectional methods keep two collections in step by calling the private one-sided methods on
 * both this collection and the target's collection. Checks on both sides run before either side is
 * changed. Clearing has two halves: the external clear reads this collection's references to reach
 * the other collections, so it must run before the internal clear empties them.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;

using nsBELLATIA.nsFramework.ns20.nsModelFramework.nsMetaDescription;

namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsMetaDescription
{
	[Serializable]
	public class TAssociationCollection
	{
		private IAssociationModel _iAssociationModel = null;
		private IAssociationExtender _aeOwner = null;
		private Dictionary<string, TAssociation> _dAssociations = new Dictionary<string, TAssociation>();
		private List<TAssociation> _lAssociations = new List<TAssociation>();

		#region internal methods

		/// <summary>
		/// Changes only this side; callers that need both ends consistent go through
		/// AddReferenceBiDi.
		/// </summary>
		private void AddReferenceUniDi(string AIName, IAssociationExtender AIReference)
		{
			if (string.IsNullOrEmpty(AIName))
			{
				throw new ArgumentNullException("AIName");
			}
			if (AIReference == null)
			{
				throw new ArgumentNullException("AIReference");
			}
			AssertKeyExists(AIName);
			_dAssociations[AIName].AddReference(AIReference);
		}

		private void RemoveReferenceUniDi(string AIName, IAssociationExtender AIReference)
		{
			if (string.IsNullOrEmpty(AIName))
			{
				throw new ArgumentNullException("AIName");
			}
			if (AIReference == null)
			{
				throw new ArgumentNullException("AIReference");
			}
			AssertKeyExists(AIName);
			_dAssociations[AIName].RemoveReference(AIReference);
		}

		/// <summary>
		/// Turns an unknown association name into KeyNotFoundException carrying the name, ahead of
		/// any dictionary indexing by that name.
		/// </summary>
		private void AssertKeyExists(string AIName)
		{
			if (!_dAssociations.ContainsKey(AIName))
			{
				throw new KeyNotFoundException(AIName);
			}
		}

		/// <summary>
		/// Assumes the name exists, so AssertKeyExists must run first or the indexer throws.
		/// </summary>
		private void AssertIsForwardAssociation(string AISourceName)
		{
			if (!_dAssociations[AISourceName].Node.IsForward)
			{
				throw new InvalidOperationException(TAssociationCollectionRES.Exception_AddRemoveOnBackward);
			}
		}

		private void AssertItemIsNotReferenced(string AISourceName, IAssociationExtender AITarget)
		{
			if (IsItemReferenced(AISourceName, AITarget))
			{
				throw new InvalidOperationException(string.Format(TAssociationCollectionRES.Exception_DuplicateEntry, AISourceName));
			}
		}

		private bool IsItemReferenced(string AISourceName, IAssociationExtender AITarget)
		{
			return _dAssociations[AISourceName].Contains(AITarget);
		}

		/// <summary>
		/// Removes the reference from every association of this collection, whatever its name,
		/// which is how another collection detaches its owner from here.
		/// </summary>
		private void RemoveReferencesTo(IAssociationExtender AIReference)
		{
			foreach (var asso in _dAssociations.Values)
			{
				asso.RemoveReference(AIReference);
			}
		}

		#endregion

		#region public methods

		/// <summary>
		/// Returns a new array, so callers can change the array without touching the dictionary.
		/// </summary>
		internal TAssociation[] GetAssociations()
		{
			var list = new List<TAssociation>();

			foreach (TAssociation a in _dAssociations.Values)
			{
				list.Add(a);
			}

			return list.ToArray();
		}

		public TAssociationCollection(IAssociationModel AIModel, IAssociationExtender AIOwner)
		{
			if (AIModel == null)
			{
				throw new ArgumentNullException("AIModel");
			}
			if (AIOwner == null)
			{
				throw new ArgumentNullException("AIOwner");
			}

			_iAssociationModel = AIModel;
			_aeOwner = AIOwner;

			// One TAssociation is created per node the model returns; if two nodes share a name,
			// Dictionary.Add throws ArgumentException and construction fails.
			IAssociationNode[] associationArray = AIModel.SearchAssociationsBySourceType(AIOwner.Target.GetType());
			foreach (IAssociationNode nodesAssociation in associationArray)
			{
				TAssociation tAssociation = new TAssociation(AIOwner, nodesAssociation);
				_dAssociations.Add(nodesAssociation.Name, tAssociation);
			}
		}

		public void AddReferenceBiDi(string AISourceName, IAssociationExtender AITarget, string AITargetName)
		{
			if (string.IsNullOrEmpty(AISourceName))
			{
				throw new ArgumentNullException("AISourceName");
			}
			if (AITarget == null)
			{
				throw new ArgumentNullException("AITarget");
			}
			if (string.IsNullOrEmpty(AITargetName))
			{
				throw new ArgumentNullException("AITargetName");
			}
			// All checks on both sides run before either side is changed, so a duplicate or
			// unknown name leaves both collections untouched.
			AssertKeyExists(AISourceName);
			AssertIsForwardAssociation(AISourceName);
			AssertItemIsNotReferenced(AISourceName, AITarget);

			// Private members of the target's collection are reachable here because it is the same
			// class.
			AITarget.Collection.AssertKeyExists(AITargetName);
			AITarget.Collection.AssertItemIsNotReferenced(AITargetName, _aeOwner);

			AddReferenceUniDi(AISourceName, AITarget);
			AITarget.Collection.AddReferenceUniDi(AITargetName, _aeOwner);
		}

		public void RemoveReferenceBiDi(string AISourceName, IAssociationExtender AITarget, string AITargetName)
		{
			if (string.IsNullOrEmpty(AISourceName))
			{
				throw new ArgumentNullException("AISourceName");
			}
			if (AITarget == null)
			{
				throw new ArgumentNullException("AITarget");
			}
			if (string.IsNullOrEmpty(AITargetName))
			{
				throw new ArgumentNullException("AITargetName");
			}
			AssertKeyExists(AISourceName);
			AssertIsForwardAssociation(AISourceName);
			// Removal tolerates a missing reference on either side and removes only what is
			// present.
			if (IsItemReferenced(AISourceName, AITarget))
			{
				RemoveReferenceUniDi(AISourceName, AITarget);
			}

			// The target name is checked only after this side has already been changed, so an
			// unknown target name throws with this side's reference removed.
			AITarget.Collection.AssertKeyExists(AITargetName);
			if (AITarget.Collection.IsItemReferenced(AITargetName, _aeOwner))
			{
				AITarget.Collection.RemoveReferenceUniDi(AITargetName, _aeOwner);
			}
		}

		/// <summary>
		/// Must be called before ClearReferencesInternalUniDi, because it walks this collection's
		/// references to find the collections that point back at the owner.
		/// </summary>
		public void ClearReferencesExternalUniDi()
		{
			foreach (var asso in _dAssociations.Values)
			{
				foreach (IAssociationExtender extender in asso.GetReferencedExtender())
				{
					extender.Collection.RemoveReferencesTo(_aeOwner);
				}
			}
		}

		public void ClearReferencesInternalUniDi()
		{
			foreach (var asso in _dAssociations.Values)
			{
				asso.Clear();
			}
		}

		public TypeElement[] GetReferences<TypeElement>(string AIName)
		{
			if (string.IsNullOrEmpty(AIName))
			{
				throw new ArgumentNullException("AIName");
			}
			AssertKeyExists(AIName);
			// AssertKeyExists guarantees the dictionary lookup succeeds; filtering to TypeElement
			// is left to the association.
			return _dAssociations[AIName].GetReferencedTargets<TypeElement>();
		}
		#endregion
	}
}
