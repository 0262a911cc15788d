/*
 * Text attribute printed as a single-quoted literal with single quotes doubled. A null value
 * prints as the empty literal ''.
 */
using System;

namespace torneTec.fibex.canMMDataGenerator.mStructure
{
    class StringAttribute : AbstractAttribute
    {

        private string value;

        public StringAttribute(String name, string value) : base(name)
        {
            this.value = value;
        }

        protected override string GetValueString()
        {
            if (this.value != null)
            {
                this.value = this.value.Replace("\'", "\'\'");
                // Text containing newlines is wrapped in sprintf('...'), with each newline turned
                // into \n. For example, a'b followed by a newline and c prints sprintf('a''b\nc').
                if (this.value.IndexOf('\n')!= -1)
                {
                    this.value = this.value.Replace("\n","\\n");
                    return "sprintf('" + this.value + "')";
                }
                else
                {          
                    return "\'" + this.value + "\'";
                }
            }
            return "\'\'";
        }
    
        #region ICloneable Members

        public override object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
