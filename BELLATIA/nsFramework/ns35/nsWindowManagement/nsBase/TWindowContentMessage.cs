/*
 * Message object that holds the object it came from, which must be non-null and is fixed at
 * construction.
 */
using System;

namespace nsBELLATIA.nsFramework.ns35.nsWindowManagement.nsBase {
	public class TWindowContentMessage {

		private object _oSource;

		public TWindowContentMessage(object AISource) {
			if (AISource == null) {
				throw new ArgumentNullException("AISource");
			}
			_oSource = AISource;
		}

		public object Source {
			get {
				return _oSource;
			}
		}
	}
}
