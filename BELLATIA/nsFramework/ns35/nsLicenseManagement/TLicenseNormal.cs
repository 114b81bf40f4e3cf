using System;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
	/// <summary>
	/// Licence type Normal
	/// </summary>
	[Serializable]
	public sealed class TLicenseNormal : TLicense
	{
		/// <summary>
		/// Licence type constant
		/// </summary>
		public const string cLICENSETYPE = "NORMAL";

		/// <summary>
		/// Constructor A
		/// </summary>
		/// <param name="AIInfo">Serialization Info</param>
		/// <param name="AIContext">Serialization Context</param>
		private TLicenseNormal(SerializationInfo AIInfo, StreamingContext AIContext) 
            : base(AIInfo, AIContext)
		{
		}

		/// <summary>
		/// Constructor B
		/// </summary>
		/// <param name="AIActivationSettings">Activation Settings</param>
		/// <param name="AICorporation">Corporation Name</param>
		internal TLicenseNormal(TActivationSettings AIActivationSettings, string AICorporation) 
            : base(AIActivationSettings, AICorporation)
		{
		}

		/// <summary>
		/// fct to gather licence type ID
		/// </summary>
		/// <returns>Unique licence type ID</returns>
		protected override Guid GetLicenseTypeID()
		{
			// Normal licenses add no fields of their own. Apart from the base state, only this
			// fixed ID, which differs from the evaluation type's, sets them apart.
			return new Guid("5B80F61C-ED92-4C2C-A968-D65FB83D1E0A");
		}
	}
}
