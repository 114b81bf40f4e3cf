/*
 * Carries one license entry, an identifier plus an array of data strings, and stores both through
 * ISerializable under two key constants. The internal constructor builds entries in code; the
 * private one is called by the formatter on deserialization, so it must read the same keys that
 * GetObjectData writes.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement {
	[Serializable]
	[KnownType(typeof(string[]))]
	public sealed class TLicenseElement : ISerializable {

		#region members
		private const string cID = "4AA2FF2F-CF75-4219-B02C-D17CD067FF9C";
		private const string cDATA = "F85B2848-9184-438e-BA02-20164D6CFE77";

		private string[] _a_sData;
		private string _sID = string.Empty;
		#endregion

		#region constructor
		private TLicenseElement(SerializationInfo AIInfo, StreamingContext AIContext) {
			if (AIInfo == null) {
				throw new ArgumentNullException("AIInfo");
			}

			_sID = AIInfo.GetString(cID);
			_a_sData = (string[])AIInfo.GetValue(cDATA,typeof(string[]));
		}
		/// <summary>
		/// params lets callers list values inline. A null array becomes an empty one, so Data never
		/// returns null for entries built here; AIID is stored as given.
		/// </summary>
		internal TLicenseElement(string AIID, params string[] AIData) {
			_sID = AIID;
			_a_sData = AIData;

			if (_a_sData == null) {
				_a_sData = new string[] { };
			}
		}
		#endregion
		#region interface ISerializable
		public void GetObjectData(SerializationInfo AIInfo,StreamingContext AIContext) {
			if (AIInfo == null) {
				throw new ArgumentNullException("AIInfo");
			}

			AIInfo.AddValue(cID,_sID);
			AIInfo.AddValue(cDATA,_a_sData);
		}
		#endregion
		#region properties
		public string ID {
			get {
				return _sID;
			}
		}
		public string[] Data {
			get {
				return _a_sData;
			}
		}
		#endregion

	}
}
