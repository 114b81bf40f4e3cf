using System;
using System.Resources;
using System.Windows;

namespace nsBELLATIA.nsFramework.ns35.nsModelFramework.nsReferenceTypes
{
    /// <summary>
    /// Reference Class supporting generic return types.
    /// </summary>
    [Serializable]
    public class TRefGeneric<TypeValue> : TRef
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TRefGeneric&lt;TypeValue&gt;" /> class.
        /// </summary>
        /// <param name="AIDesc">The AI desc.</param>
        /// <param name="AIMinValue">The AI min value.</param>
        /// <param name="AIMaxValue">The AI max value.</param>
        /// <param name="AICurrentValue">The AI current value.</param>
        public TRefGeneric(TValueDescription AIDesc, TypeValue AIMinValue, TypeValue AIMaxValue, TypeValue AICurrentValue)
            : base(AIDesc, AIMinValue, AIMaxValue, AICurrentValue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TRefGeneric&lt;TypeValue&gt;" /> class.
        /// </summary>
        /// <param name="AIReference">The AI reference.</param>
        public TRefGeneric(TRefGeneric<TypeValue> AIReference)
            : base(AIReference)
        {
        }

        /// <summary>
        /// Get/Set's the current value of this reference.
        /// </summary>
        public new TypeValue CurrentValue
        {
            // A stored value of another type throws InvalidCastException. When TypeValue is a
            // value type, a null stored value throws NullReferenceException on unboxing.
            get => (TypeValue)base.CurrentValue;
            set => base.CurrentValue = value;
        }

        /// <summary>
        /// Gets the max value.
        /// </summary>
        /// <value><see cref="TypeValue"/>The max value.</value>
        public new TypeValue MaxValue => (TypeValue)base.MaxValue;

        /// <summary>
        /// Gets the min value.
        /// </summary>
        /// <value><see cref="TypeValue"/>The min value.</value>
        public new TypeValue MinValue => (TypeValue)base.MinValue;

        /// <summary>
        /// Sets/Gets a generic reference instance.
        /// </summary>
        /// <value>The typed reference.</value>
        public new TRefGeneric<TypeValue> Ref
        {
            // Throws InvalidCastException if the base reference is not a TRefGeneric of the same
            // TypeValue.
            get => (TRefGeneric<TypeValue>)base.Ref;
            set
            {
                // Null is rejected here, before the base setter sees it.
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(Ref));
                }

                base.Ref = value;
            }
        }
    }
}
