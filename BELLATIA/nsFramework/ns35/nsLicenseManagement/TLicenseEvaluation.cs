using System;
using System.Runtime.Serialization;

namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
	/// <summary>
	/// Licence type Evaluation
	/// </summary>
	[Serializable]
	public sealed class TLicenseEvaluation : TLicense
	{
		/// <summary>
		/// These strings are the serialization keys for the fields below. Changing one means data
		/// already stored under the old key can no longer be read by constructor A.
		/// </summary>
		private const string cEXPIRATION_TOTAL = "2183B514-D17C-43e0-8736-F0B644FD77A7";
		private const string cAVAILABLE = "AEA0E6CF-6CBF-4304-8FF4-BD3AAB6051EA";
		private const string cISFIRSTTIMEUSE = "467B5A3A-BA60-4f19-B5B5-679EEC383437";

		private bool _bIsFirstTimeUse;
		private TimeSpan _tsExpirationTotal = TimeSpan.MinValue;
		private TimeSpan _tsAvailable = TimeSpan.MinValue;

		/// <summary>
		/// Licence type constant
		/// </summary>
		public const string cLICENSETYPE = "EVALUATION";

		/// <summary>
		/// Constructor A
		/// </summary>
		/// <param name="AIInfo">Serialization Info</param>
		/// <param name="AIContext">Serialization Context</param>
		private TLicenseEvaluation(SerializationInfo AIInfo, StreamingContext AIContext) 
            : base(AIInfo, AIContext)
		{
			if(AIInfo == null)
				throw new ArgumentNullException("AIInfo");

			_tsExpirationTotal = (TimeSpan)AIInfo.GetValue(cEXPIRATION_TOTAL, typeof(TimeSpan));
			_tsAvailable = (TimeSpan)AIInfo.GetValue(cAVAILABLE, typeof(TimeSpan));
			_bIsFirstTimeUse = AIInfo.GetBoolean(cISFIRSTTIMEUSE);
		}

		/// <summary>
		/// Constructor B
		/// </summary>
		/// <param name="AIActivationSettings">Activation Settings</param>
		/// <param name="AICorporation">Corporation Name</param>
		internal TLicenseEvaluation(TActivationSettings AIActivationSettings, string AICorporation)
			: base(AIActivationSettings, AICorporation)
		{
            // A zero or negative evaluation period is rejected before any field is set.
            if (AIActivationSettings.Response.ExpirationTotal <= TimeSpan.Zero)
                throw new TLicenseException(13u, 12u, 1u);

			_tsExpirationTotal = AIActivationSettings.Response.ExpirationTotal;
			_tsAvailable = AIActivationSettings.Response.ExpirationTotal;
			_bIsFirstTimeUse = true;
		}

		/// <summary>
		/// fct to update licence object
		/// </summary>
		/// <param name="AILastChange">Datetime to update</param>
		internal override void Update(DateTime AILastChange)
		{
			DateTime dtLastChange = AILastChange;

			// On first use the elapsed time is counted from the activation moment, not from the
			// passed date. The flag is cleared so this happens only once.
			if(_bIsFirstTimeUse)
			{
				RefreshActivated();
				RefreshHardwareID();
				_bIsFirstTimeUse = false;
				dtLastChange = Activated;
			}

			DateTime dtNow = DateTime.Now;

			TimeSpan tsLastChange = dtNow - dtLastChange;

			// A clock that reads earlier than the last change counts as unlimited elapsed time, so
			// the license ends up locked below.
			if(tsLastChange < TimeSpan.Zero)
				tsLastChange = TimeSpan.MaxValue;

			// Elapsed time beyond what remains is also raised to MaxValue. The subtraction then
			// lands at or below zero without overflowing, because _tsAvailable is never negative
			// here.
			if(tsLastChange > _tsAvailable)
				tsLastChange = TimeSpan.MaxValue;

			// Example: 30 days available and 2 days elapsed leaves 28 days.
			_tsAvailable -= tsLastChange;

			if(_tsAvailable > TimeSpan.Zero)
				return;

            // The license is locked once nothing remains. Available is clamped so it never reports
            // a negative span.
            IsLocked = true;
			_tsAvailable = TimeSpan.Zero;
		}

		/// <summary>
		/// fct to gather licence type ID
		/// </summary>
		/// <returns>Unique licence type ID</returns>
		protected override Guid GetLicenseTypeID()
		{
			// This fixed ID marks the evaluation type. The normal license returns a different one.
			return new Guid("D797C8B9-B05B-41e1-BB29-28588989A97C");
		}

		/// <summary>
		/// fct to populate the serialization data of the licence object
		/// </summary>
		/// <param name="AIInfo">Serialization Info</param>
		/// <param name="AIContext">Serialization Context</param>
		public override void GetObjectData(SerializationInfo AIInfo, StreamingContext AIContext)
		{
			if(AIInfo == null)
				throw new ArgumentNullException("AIInfo");

			// Base data is written first. The three fields then go under the same keys that
			// constructor A reads back.
			base.GetObjectData(AIInfo, AIContext);

			AIInfo.AddValue(cEXPIRATION_TOTAL, _tsExpirationTotal);
			AIInfo.AddValue(cAVAILABLE, _tsAvailable);
			AIInfo.AddValue(cISFIRSTTIMEUSE, _bIsFirstTimeUse);
		}

		/// <summary>
		/// Gets the expiration total time span
		/// </summary>
		public TimeSpan ExpirationTotal
		{
			get
			{
				return _tsExpirationTotal;
			}
		}

		/// <summary>
		/// Gets the expiration total left
		/// </summary>
		public TimeSpan Available
		{
			get
			{
				return _tsAvailable;
			}
		}
	}
}
