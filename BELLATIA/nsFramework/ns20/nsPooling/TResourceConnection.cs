using System;
using System.Collections.Generic;
using System.Text;

namespace nsBELLATIA.nsFramework.ns20.nsPooling
{
    /// <summary>
    /// The TResourceConnection objects can be used to define equal/unequal connections of rssource pools.
    /// </summary>
    public class TResourceConnection
    {
        #region fields
        private Dictionary<string, string> _dssKeyValueList;
        #endregion

        #region constructor
        /// <summary>
        /// A constructor to be called by sub class constructors. The parameter AIConnection is the key/value list defining the connection parameter. 
        /// </summary>
        /// <param name="AIConnection">Key value list defining the connection parameter.</param>
        public TResourceConnection(Dictionary<string, string> AIConnection)
        {
            if (AIConnection == null)
            {
                throw new ArgumentNullException("AConnection");
            }
            // The dictionary is copied, so later changes to the caller's dictionary do not affect
            // this connection.
            _dssKeyValueList = new Dictionary<string, string>(AIConnection);
        }

        public TResourceConnection()
        {
            _dssKeyValueList = new Dictionary<string, string>();
        }

        public TResourceConnection(string AIConnection)
        {
            if (string.IsNullOrEmpty(AIConnection))
            {
                // Null or empty input throws. A non-empty string without any key=value pair gives
                // an empty set.
                throw new ArgumentException(TResourceConnectionRES.Exception_AIConnectionInvalid, "AConnection");
            }

            // "Server = a; Port=1;;x" gives Server→a and Port→1. Empty parts are dropped and "x"
            // is skipped because it has no "=".
            string[] lsKeyPairs = AIConnection.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            _dssKeyValueList = new Dictionary<string, string>();
            string lsKeyValue = string.Empty;
            foreach (string lsKeyPair in lsKeyPairs)
            {
                lsKeyValue = lsKeyPair.Trim();
                // Splitting at most in two keeps later "=" in the value, so "Key=a=b" gives
                // Key→"a=b".
                string[] lsKeyValueList = lsKeyValue.Split(new string[] { "=" }, 2, StringSplitOptions.None);
                if (lsKeyValueList != null && lsKeyValueList.Length >= 2)
                {
                    // Keys and values are trimmed. A repeated key keeps its last value, and keys
                    // are case-sensitive.
                    _dssKeyValueList[lsKeyValueList[0].Trim()] = lsKeyValueList[1].Trim();
                }
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Compares this instance to another object.
        /// </summary>
        public override bool Equals(object AIObj)
        {
            // Defers to operator ==. Any object that is not a TResourceConnection becomes null and
            // compares unequal.
            return this == (AIObj as TResourceConnection);
        }

        /// <summary>
        /// Get hash code.
        /// </summary>
        public override int GetHashCode()
        {
            lock (_dssKeyValueList)
            {
                int liHash = 0;
                foreach (KeyValuePair<string, string> lrmPair in _dssKeyValueList)
                {
                    // XOR over all pairs does not depend on enumeration order, so equal
                    // connections hash equally. The hash changes after SetValue, so an instance
                    // must not be changed while it is a key in a hashed collection.
                    liHash ^= lrmPair.Key.GetHashCode() ^ (lrmPair.Value == null ? 0 : lrmPair.Value.GetHashCode());
                }
                return liHash;
            }
        }

        /// <summary>
        /// A string describing the connection parameter, which is identical for equal connections.
        /// </summary>
        public override string ToString()
        {
            StringBuilder lrmSB = new StringBuilder();
            int i = 1;
            lock (_dssKeyValueList)
            {
                foreach (KeyValuePair<string, string> lrmPair in _dssKeyValueList)
                {
                    lrmSB.Append(lrmPair.Key);
                    lrmSB.Append("=");
                    lrmSB.Append(lrmPair.Value);
                    // The separator goes only between pairs: "a=1;b=2", with no trailing ";".
                    if (i < this._dssKeyValueList.Count)
                    {
                        lrmSB.Append(";");
                    }
                    i++;
                }
            }
            return lrmSB.ToString();
        }

        /// <summary>
        /// Gets the value of a given key. Throws an ArgumentNullException, if key is invalid.
        /// </summary>
        /// <param name="AKey"></param>
        /// <returns></returns>
        public string GetValue(string AKey)
        {
            if (string.IsNullOrEmpty(AKey))
            {
                throw new ArgumentNullException("AKey");
            }
            string lrsResult;
            lock (this._dssKeyValueList)
            {
                if (!this._dssKeyValueList.ContainsKey(AKey))
                {
                    // A missing key returns an empty string, the same as a key stored with an
                    // empty value. A stored null is returned as null.
                    lrsResult = string.Empty;
                }
                else
                {
                    lrsResult = this._dssKeyValueList[AKey];
                }
            }
            return lrsResult;
        }

        /// <summary>
        /// Sets the value of a given key. Throws an ArgumentNullException, if key is invalid.
        /// </summary>
        /// <param name="AKey"></param>
        /// <param name="AValue"></param>
        public void SetValue(string AKey, string AValue)
        {
            if (string.IsNullOrEmpty(AKey))
            {
                throw new ArgumentNullException("AKey");
            }
            lock (this._dssKeyValueList)
            {
                // An existing key is overwritten. Null values are allowed.
                if (this._dssKeyValueList.ContainsKey(AKey))
                {
                    this._dssKeyValueList[AKey] = AValue;
                }
                else
                {
                    this._dssKeyValueList.Add(AKey, AValue);
                }
            }
        }
        #endregion

        #region operators
        /// <summary>
        /// Compares two ressource connections for equality.
        /// </summary>
        /// <param name="AIRessource1"></param>
        /// <param name="AIRessource2"></param>
        /// <returns>True if equal</returns>
        public static bool operator ==(TResourceConnection AIRessource1, TResourceConnection AIRessource2)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(AIRessource1, AIRessource2))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)(AIRessource1) == null) || ((object)(AIRessource2) == null))
            {
                return false;
            }

            // Return true if the fields match (the second list is copied first, so no two locks are held at once):
            Dictionary<string, string> ldssKeyValueList2;
            // Holding one lock at a time means a == b and b == a running on two threads cannot
            // deadlock.
            lock (AIRessource2._dssKeyValueList)
            {
                ldssKeyValueList2 = new Dictionary<string, string>(AIRessource2._dssKeyValueList);
            }
            lock (AIRessource1._dssKeyValueList)
            {
                // Equal counts plus every key of the copy found in the first list means both hold
                // the same key set.
                if (AIRessource1._dssKeyValueList.Count != ldssKeyValueList2.Count)
                {
                    return false;
                }
                foreach (KeyValuePair<string, string> lrmPair in ldssKeyValueList2)
                {
                    if (!AIRessource1._dssKeyValueList.ContainsKey(lrmPair.Key))
                    {
                        return false;
                    }
                    // Values are compared ordinally and case-sensitively. A null value equals only
                    // null.
                    if (AIRessource1._dssKeyValueList[lrmPair.Key] != lrmPair.Value)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Compares two ressource connections for inequality. 
        /// </summary>
        /// <param name="AIRessource1"></param>
        /// <param name="AIRessource2"></param>
        /// <returns>True, if unequal</returns>
        public static bool operator !=(TResourceConnection AIRessource1, TResourceConnection AIRessource2)
        {
            return !(AIRessource1 == AIRessource2);
        }
        #endregion
    }
}
