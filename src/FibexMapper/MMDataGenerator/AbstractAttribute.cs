/*
 * Base for leaf values in a MATLAB-style output: each attribute prints one assignment line. The
 * line is built from the caller's path prefix, the attribute's own name and a value string that
 * the subclass supplies.
 */
using System;
using System.IO;

namespace torneTec.fibex.canMMDataGenerator.mStructure
{
    internal abstract class AbstractAttribute : IMStructElement
    {
        private string name;

        public AbstractAttribute(string name)
        {
            this.name = name;
        }

        #region IMStructElement Members

        /// <summary>
        /// A non-negative idx appends "(idx)" to the name. For example, path "Message(2)." with
        /// name "ID" and idx -1 prints "Message(2).ID = 5;". It returns false so that a containing
        /// Structure knows the output did not end on a paragraph break.
        /// </summary>
        public bool PrintElement(String path, int idx, bool newParagraph, StreamWriter stream)
        {
            if (idx >= 0)
            {
                stream.WriteLine(path + GetName()+"("+idx+") = "+GetValueString()+";");
            } else
            {
                stream.WriteLine(path + GetName() + " = " + GetValueString() + ";");
            } 
            return false;
        }

        public String GetName()
        {
            return name;
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        public int GetChildCount(string childName)
        {
            return 0;
        }

        #endregion

        #region ICloneable Members

        protected abstract string GetValueString();
        
        public abstract object Clone();

        #endregion

    }
}
