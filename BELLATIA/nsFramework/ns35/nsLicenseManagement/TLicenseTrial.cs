using System;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
	/// <summary>
	/// Licence type Trial: usable until its expiration total has passed since activation
	/// </summary>
	[Serializable]
	public sealed class TLicenseTrial : TLicense
	{
		/// <summary>
		/// This is the serialization key for the expiration total. Changing it means trial licences
		/// stored earlier can no longer be read.
		/// </summary>
		private const string cEXPIRATION_TOTAL = "0E5B7A3C-62D9-4f1e-9C84-B27A13F5D6E0";

		private TimeSpan _tsExpirationTotal = TimeSpan.MinValue;

		/// <summary>
		/// Licence type constant
		/// </summary>
		public const string cLICENSETYPE = "TRIAL";

		/// <summary>
		/// Constructor A
		/// </summary>
		/// <param name="AIInfo">Serialization Info</param>
		/// <param name="AIContext">Serialization Context</param>
		private TLicenseTrial(SerializationInfo AIInfo, StreamingContext AIContext)
			: base(AIInfo, AIContext)
		{
			// A stored licence that lacks this key throws during deserialization.
			_tsExpirationTotal = (TimeSpan)AIInfo.GetValue(cEXPIRATION_TOTAL, typeof(TimeSpan));
		}

		/// <summary>
		/// Constructor B
		/// </summary>
		/// <param name="AIActivationSettings">Activation Settings</param>
		/// <param name="AICorporation">Corporation Name</param>
		internal TLicenseTrial(TActivationSettings AIActivationSettings, string AICorporation)
			: base(AIActivationSettings, AICorporation)
		{
			// A zero or negative total is rejected. Otherwise Update would lock the licence on its
			// first call, since tsUsed >= 0.
			if (AIActivationSettings.Response.ExpirationTotal <= TimeSpan.Zero)
				throw new TLicenseException(13u, 11u, 1u);

			_tsExpirationTotal = AIActivationSettings.Response.ExpirationTotal;
		}

		/// <summary>
		/// fct to update licence object: locked once the expiration total has passed since activation (or the clock went back)
		/// </summary>
		/// <param name="AILastChange">Datetime to update</param>
		internal override void Update(DateTime AILastChange)
		{
			// Elapsed local wall-clock time since activation. For example, with a 30-day total,
			// the licence locks once 30 days have passed.
			TimeSpan tsUsed = DateTime.Now - Activated;

			// Once set, IsLocked is never cleared here.
			if (tsUsed < TimeSpan.Zero || tsUsed >= _tsExpirationTotal)
				IsLocked = true;
		}

		/// <summary>
		/// fct to gather licence type ID
		/// </summary>
		/// <returns>Unique licence type ID</returns>
		protected override Guid GetLicenseTypeID()
		{
			return new Guid("A3C81F5E-7B24-4d96-8E0A-5D1F9C6B2E47");
		}

		/// <summary>
		/// fct to populate the serialization data of the licence object
		/// </summary>
		/// <param name="AIInfo">Serialization Info</param>
		/// <param name="AIContext">Serialization Context</param>
		public override void GetObjectData(SerializationInfo AIInfo, StreamingContext AIContext)
		{
			base.GetObjectData(AIInfo, AIContext);

			AIInfo.AddValue(cEXPIRATION_TOTAL, _tsExpirationTotal);
		}
	}
}
