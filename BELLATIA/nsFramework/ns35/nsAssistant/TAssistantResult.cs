namespace nsBELLATIA.nsFramework.ns35.nsAssistant
{
	/// <summary>
	/// This class presents properties and functions for assistant result
	/// </summary>
	public class TAssistantResult<TypeResult>
	{
		// Constructor
		internal TAssistantResult(bool AIDialogResult, TypeResult AIResultObject)
		{
			// Both values are fixed here; the private setters stop code outside this class from
			// changing them later.
			DialogResult = AIDialogResult;
			ResultObject = AIResultObject;
		}

		/// <summary>
		/// Gets the result
		/// </summary>
		public bool DialogResult
		{
			get;
			private set;
		}


		/// <summary>
		/// Gets the result object
		/// </summary>
		public TypeResult ResultObject
		{
			get;
			private set;
		}
	}
}
