using System;

namespace nsBELLATIA.nsFramework.ns35.nsJobTransaction
{
	/// <summary>
	/// Summary for the TJobBase class
	/// </summary>
	public abstract class TJobBase
	{
		/// <summary>
		/// Name of the Job
		/// </summary>
		private string _name = string.Empty;

		/// <summary>
		/// Last Job
		/// </summary>
		private bool _islastJob;

		/// <summary>
		/// Execute the job
		/// </summary>
		public abstract void Execute();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="AIName">Name of the Job</param>
		public TJobBase(string AIName)
		{
			// An empty name is also rejected, with ArgumentNullException.
			if(string.IsNullOrEmpty(AIName))
				throw new ArgumentNullException("AIName");

			_name = AIName;
		}

		/// <summary>
		/// Method override to string
		/// </summary>
		/// <returns>
		/// Job name
		/// </returns>
		public override string ToString()
		{
            // base.ToString() gives the full type name, so a job named "Load" of type nsX.TMyJob
            // shows as "nsX.TMyJob Load".
            return base.ToString() + " " + _name;
		}

		#region Public properties
		/// <summary>
		/// Gets the job name
		/// </summary>
		public string Name
		{
			get
			{
				return _name;
			}
		}

		/// <summary>
		/// Gets and sets if it's the last job 
		/// </summary>
		public bool IsLastJob
		{
			get
			{
				return _islastJob;
			}
			set
			{
				// A plain flag. Nothing in this class reads it.
				_islastJob = value;
			}
		}

		#endregion
	}
}
