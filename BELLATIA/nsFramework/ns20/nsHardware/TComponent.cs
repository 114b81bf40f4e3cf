/*
 * Holds a list of properties and tests whether another component covers them, so the matching runs
 * one way only.
 */
using System;
using System.Collections.Generic;

namespace nsBELLATIA.nsFramework.ns20.nsHardware
{
	internal class TComponent
	{
		private List<TProperty> _lProperties;

		public TComponent()
		{
			_lProperties = new List<TProperty>();
		}

		public List<TProperty> Properties
		{
			get { return _lProperties; }
		}

		/// <summary>
		/// True when every own property finds a matching property in the target; an empty own list
		/// gives true, and extra target properties are ignored.
		/// </summary>
		public bool Matches(TComponent AITarget)
		{
			if (AITarget == null)
				throw new ArgumentNullException("AITarget");

			foreach (TProperty pSource in _lProperties)
			{
				TProperty pTarget = AITarget.Properties.Find(delegate(TProperty pCompareTarget)
				{
					return pCompareTarget.Matches(pSource);
				});
				if (pTarget == null)
					return false;
			}
			return true;
		}
	}
}
