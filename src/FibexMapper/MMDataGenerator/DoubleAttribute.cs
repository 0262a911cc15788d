/*
 * Numeric attribute holding a double. When it is built without a value, it is marked empty and
 * prints MFile's empty-numeric placeholder instead.
 */
using System;

namespace torneTec.fibex.canMMDataGenerator.mStructure
{
    internal class DoubleAttribute : AbstractAttribute
    {
        private double value;
        private bool isNull;

        public DoubleAttribute(String name, double value) : base(name)
        {
            this.value = value;
        }

        public DoubleAttribute(String name) : base(name)
        {
            // value stays 0 but is not printed while isNull is set.
            this.isNull = true; 
        }

        protected override string GetValueString()
        {
            if (this.isNull)
            {
                return MFile.emptyNumeric;
            }
            // The "R" round-trip format with en-US culture gives a dot as the decimal separator
            // and enough digits to reparse the same double.
            return value.ToString("R", MFile.cultureInfo);
        }
        #region ICloneable Members

        public override object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
