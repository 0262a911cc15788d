/*
 * Collects strings and renders them as a brace-enclosed, comma-separated list of single-quoted
 * items, doubling any embedded single quote. Clone gives the copy its own list.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace torneTec.fibex.canMMDataGenerator.mStructure
{
    internal class CellArrayAttribute : AbstractAttribute
    {
        private IList<String> values;

        public CellArrayAttribute(String name) : base(name)
        { 
            values = new List<String>();
        }

        public void AddValue(string value)
        {
            values.Add(value);
        }

        #region ICloneable Members

        /// <summary>
        /// Values "a" and "it's" yield {'a', 'it''s'}, and an empty list yields {}.
        /// </summary>
        protected override string GetValueString()
        {
            StringBuilder sb = new StringBuilder();
            int i = 1;
            sb.Append("{");
            foreach (string s in values)
            {
                sb.Append("'").Append(s.Replace("'", "''")).Append("'");
                // i counts items from 1, so no separator follows the last one.
                if (i < values.Count)
                {
                    sb.Append(", ");
                }
                i++;
            }
            sb.Append("}");

            return sb.ToString();
        }

        public override object Clone()
        {
            CellArrayAttribute clone = (CellArrayAttribute)MemberwiseClone();
            // MemberwiseClone shares the list reference, so a new list stops AddValue on the clone
            // from changing the original.
            clone.values = new List<string>();
            foreach (string str in this.values)
            {
                clone.values.Add(str);
            }
            return clone;
        }

        #endregion
    }
}
