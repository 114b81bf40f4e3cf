/*
 * Holds a fixed name/value pair, set once at construction, and tests another pair for equality of
 * both parts.
 */
using System;
using nsBELLATIA.nsFramework.ns20.nsSecurity;
using nsBELLATIA.nsFramework.ns20.nsString;

namespace nsBELLATIA.nsFramework.ns20.nsHardware
{
    internal class TProperty
    {
        string _sValue = string.Empty;
        string _sName = string.Empty;

        public TProperty(string AIName, string AIValue)
        {
            // An empty name is rejected with ArgumentNullException as well as a null one; the
            // value is stored as given, null included.
            if (string.IsNullOrEmpty(AIName))
            {
                throw new ArgumentNullException("AIName");
            }
            this._sName = AIName;
            this._sValue = AIValue;
        }

        public string Name
        {
            get
            {
                return this._sName;
            }
        }

        public string Value
        {
            get
            {
                return this._sValue;
            }
        }

        /// <summary>
        /// Compares am another property to itself for value match.
        /// </summary>
        public bool Matches(TProperty AITarget)
        {
            if (AITarget == null)
            {
                return false;
            }

            // String == compares content ordinally, so a case difference fails the match, while
            // two null values match each other.
            return this._sName == AITarget.Name && this._sValue == AITarget.Value;
        }
    }
}
