/*
 * Identifies a product by an ID and a version string, and serializes both under two key constants
 * through ISerializable. The public constructor rejects null or empty values. CreateEmpty makes a
 * placeholder with "?" for both fields, and IsEmpty recognizes exactly that pair.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement {
	[Serializable]
	public sealed class TProduct: ISerializable {
		#region create empty
		/// <summary>
		/// "?" passes the non-empty checks of the public constructor. IsEmpty tests for this pair,
		/// so any product whose ID and version are both "?" counts as empty.
		/// </summary>
		internal static TProduct CreateEmpty() { return new TProduct("?","?"); }
		#endregion
		#region members
		private const string cID = "60F7C4A6-FA43-4454-A507-6956B8C99C7A";
		private const string cVERSION = "74A62DD3-E91D-467a-8D98-AAF4244E8CEE";

		private string _sID = string.Empty;
		private string _sVersion = string.Empty;
		#endregion
		#region constructor
		/// <summary>
		/// Deserialization takes this path and stores the values without the non-empty checks of
		/// the public constructor.
		/// </summary>
		private TProduct(SerializationInfo AIInfo, StreamingContext AIContext) {
			if (AIInfo == null) {
				throw new ArgumentNullException("AIInfo");
			}

			_sID = AIInfo.GetString(cID);
			_sVersion = AIInfo.GetString(cVERSION);
		}
		public TProduct(string AIID,string AIVersion) {
			// Empty strings are rejected as well as null, and both cases raise
			// ArgumentNullException.
			if (string.IsNullOrEmpty(AIID)) {
				throw new ArgumentNullException("AIID");
			}
			if (string.IsNullOrEmpty(AIVersion)) {
				throw new ArgumentNullException("AIVersion");
			}

			_sID = AIID;
			_sVersion = AIVersion;
		}
		#endregion
		#region interface ISerializable
		public void GetObjectData(SerializationInfo AIInfo,StreamingContext AIContext) {
			if (AIInfo == null) {
				throw new ArgumentNullException("AIInfo");
			}

			AIInfo.AddValue(cID,_sID);
			AIInfo.AddValue(cVERSION,_sVersion);
		}
		#endregion
		#region properties
		public string ID {
			get {
				return _sID;
			}
		}
		public string Version {
			get {
				return _sVersion;
			}
		}

		public bool IsEmpty { get { return _sID == "?" && _sVersion == "?"; } }
		#endregion

	}
}
