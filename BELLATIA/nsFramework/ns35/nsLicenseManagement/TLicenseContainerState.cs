/*
 * Takes a snapshot of a license container and compares two snapshots. They count as equal only
 * when each license in either snapshot has a match in the other: same semantics by
 * IsSemanticalEqualTo, same runtime type and same user count. Duplicates are not counted, so a
 * snapshot holding license A twice equals one holding A once.
 */
using System;
using System.Linq;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
    internal class TLicenseContainerState
    {

        #region .Members

        TLicense[] _licenses;

        #endregion .Members
        
        #region .Ctor

        internal TLicenseContainerState(TLicenseContainer AIContainer)
        {
            if (AIContainer == null)
                throw (new ArgumentNullException("AIContainer"));

            // ToArray fixes which licenses belong to the snapshot, so later changes to the
            // container do not alter it.
            _licenses = AIContainer.GetLicenses().ToArray();
        }
        #endregion .Ctor

        internal bool IsDifferentFrom(TLicenseContainerState AIOtherState)
        {
            // A missing snapshot always counts as different.
            if (AIOtherState == null)
                return true;

            if (this.ContainsUnknownOrChangedLicenses(AIOtherState))
                return true;


            // The second direction is needed: with {A} against {A, B}, every license of the first
            // has a match, and only this check finds B.
            if (AIOtherState.ContainsUnknownOrChangedLicenses(this))
                return true;

            return false;
        }

        /// <summary>
        /// Returns true at the first license of this snapshot that has no match in the other; an
        /// empty snapshot never has one.
        /// </summary>
        private bool ContainsUnknownOrChangedLicenses(TLicenseContainerState AIOtherState)
        {
            foreach (TLicense myCurrentLicense in _licenses)
            {
                bool currentLicenseFound = false;

                foreach (TLicense otherCurrentLicense in AIOtherState._licenses)
                {
                    if (myCurrentLicense.IsSemanticalEqualTo(otherCurrentLicense)
                        && (myCurrentLicense.GetType() == otherCurrentLicense.GetType())
                        && (myCurrentLicense.UserCount == otherCurrentLicense.UserCount))
                    {
                        currentLicenseFound = true;
                        break;
                    }
                }

                if (!currentLicenseFound)
                    return true;
            }

            return false;
        }
    }
}
