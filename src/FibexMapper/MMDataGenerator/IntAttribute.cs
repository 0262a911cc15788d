/*
 * Integer attribute stored as a long and printed with the invariant culture. When it is
 * constructed without a value, it prints as the empty-numeric placeholder.
 */
using System;
using System.Globalization;

namespace torneTec.fibex.canMMDataGenerator.mStructure
{
    internal class IntAttribute : AbstractAttribute
    {

        private long value;
        private bool isNull;

        public IntAttribute(String name, long value) : base(name)
        {
            this.value = value;
        }

        public IntAttribute(String name)
            : base(name)
        {
            // StructureFactory uses this name-only form for prototype fields that stay empty until
            // a caller replaces them.
            this.isNull = true; 
        }

        protected override string GetValueString()
        {
            if (this.isNull)
            {
                return MFile.emptyNumeric;
            }
            return this.value.ToString(CultureInfo.InvariantCulture);
        }
    
        #region ICloneable Members

        /// <summary>
        /// A shallow copy suffices because the fields are value types plus the base's name string.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
