/*
 * Holds the state of one deserialization pass: an array of already deserialized objects that
 * readers fetch by index, and a set of post-deserialization callbacks, each paired with its
 * SerializationInfo. SetFastSerializable must run before either GetFastSerializable overload,
 * which otherwise throws InvalidOperationException. Callbacks are registered through
 * AddPostDeserializer and run by DoPostDeserialisation in rounds, until a round ends with no new
 * callbacks registered.
 */
using System;
using System.Collections.Generic;

namespace nsBELLATIA.nsFramework.ns35.nsFastSerializer
{
    using System.Runtime.Serialization;
    using nsExceptionHandling;

	///<summary>
	///Kontextdaten, die beim de-serialisieren noetig ist.
	///</summary>
    public class TFastDeserializerContext
    {
        #region private Attribute

        /// <summary>
        /// Keyed by the delegate, so a given callback can be pending only once per round; delegate
        /// equality compares target object and method.
        /// </summary>
        private Dictionary<TOnPostDeserializer, SerializationInfo> _dictPostDeserializerCallbacks;
        private IFastSerializable[] _a_FastSerializable;

        #endregion

        #region private Methoden

        private void DoPostDeserialisationInternal()
        {
            //Dictionary sichern und zuruecksetzen,
            // da beim Ausfuehren der PostDeserializer-Methoden neue Objekte de-serialisiert werden koennen.
            // Das sichern ist noetig, damit die PostDeserializer-Methoden nicht doppelt aufgerufen werden.
            Dictionary<TOnPostDeserializer, SerializationInfo> dictPostDeserializerCallbacks = _dictPostDeserializerCallbacks;
            // Swapping in a fresh dictionary lets callbacks register new callbacks while the old
            // set is enumerated, without changing the collection being enumerated; the new ones
            // wait for the next round instead of running twice.
            _dictPostDeserializerCallbacks = new Dictionary<TOnPostDeserializer, SerializationInfo>();//zuruecksetzen!

            //PostDeserializer ausfuehren:
            foreach (TOnPostDeserializer callback in dictPostDeserializerCallbacks.Keys)
            {
                // A failing callback goes to the exception policy, and the loop then continues
                // with the remaining callbacks.
                try
                {
                    callback(dictPostDeserializerCallbacks[callback], this);
                }
                catch (Exception callbackError)
                {
                    TExceptionPolicy.HandleException(callbackError, TFastDeserializerContextRES.Exception_PolicyName);
                }
            }
        }

        #endregion

        #region internal Methoden

        internal void SetFastSerializable(IFastSerializable[] AIFastSerializableArray)
        {
            if (AIFastSerializableArray == null)
            {
                throw new ArgumentNullException("AIFastSerializableArray");//Exc
            }

            // The array is kept by reference, so later changes to it by the caller show up in
            // lookups.
            _a_FastSerializable = AIFastSerializableArray;
        }

        #endregion

        #region public Methoden

        public TFastDeserializerContext()
        {
            _dictPostDeserializerCallbacks = new Dictionary<TOnPostDeserializer, SerializationInfo>();
        }

        public void AddPostDeserializer(TOnPostDeserializer AICallback, SerializationInfo AIInfo)
        {
            if (AICallback == null)
            {
                throw new ArgumentNullException("AICallback");//Exc
            }
            if (AIInfo == null)
            {
                throw new ArgumentNullException("AIInfo");//Exc
            }

            // Registering the same delegate twice before it has run is an error rather than a
            // silent overwrite.
            if (_dictPostDeserializerCallbacks.ContainsKey(AICallback))
            {
                throw new Exception(TFastDeserializerContextRES.Exception_CallbackExist);
            }

            _dictPostDeserializerCallbacks.Add(AICallback, AIInfo);
        }

        public IFastSerializable GetFastSerializable(int AIIndex)
        {
            if (_a_FastSerializable == null)
            {
                throw new InvalidOperationException(TFastDeserializerContextRES.Exception_FastSerializableArrayNotSet);
            }
            if (AIIndex < 0 || AIIndex >= _a_FastSerializable.Length)
            {
                throw new ArgumentOutOfRangeException("AIIndex");//Exc
            }

            return _a_FastSerializable[AIIndex];
        }
        /// <summary>
        /// Results keep the order of the given indexes, a repeated index yields the same object
        /// twice, and an empty index array gives an empty result; one bad index throws before
        /// anything is returned.
        /// </summary>
        public IFastSerializable[] GetFastSerializable(int[] AIIndexArray)
        {
            if (AIIndexArray == null)
            {
                throw new ArgumentNullException("AIIndexArray");//Exc
            }
            if (_a_FastSerializable == null)
            {
                throw new InvalidOperationException(TFastDeserializerContextRES.Exception_FastSerializableArrayNotSet);
            }

            List<IFastSerializable> al_FastSerializable = new List<IFastSerializable>();
            foreach (int index in AIIndexArray)
            {
                if (index < 0 || index >= _a_FastSerializable.Length)
                {
                    throw new IndexOutOfRangeException(TFastDeserializerContextRES.Exception_IndexInArrayNotOutOfRange);
                }
                al_FastSerializable.Add(_a_FastSerializable[index]);
            }
            return al_FastSerializable.ToArray();
        }

        public void DoPostDeserialisation()
        {
            try
            {
                DoPostDeserialisationInternal();

                // Example: round one runs callback A, which registers B; the count is then 1, so B
                // runs in a second round; if B registers nothing, the count is 0 and the loop
                // ends.
                while (_dictPostDeserializerCallbacks.Count > 0)
                {
                    DoPostDeserialisationInternal();
                }
            }
            catch (Exception einternalError)
            {
                // Errors from the rounds themselves, outside the per-callback handling, also go to
                // the exception policy under the same policy name.
                TExceptionPolicy.HandleException(einternalError, TFastDeserializerContextRES.Exception_PolicyName);
            }
        }

        #endregion
    }
}
