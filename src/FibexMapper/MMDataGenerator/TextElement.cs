/*
 * Free-text node that prints its text after a blank line, with no path or index. Its text also
 * serves as its name, so identical texts added to a ComplexElement end up in the same list.
 */
using System;
using System.IO;

namespace torneTec.fibex.canMMDataGenerator.mStructure
{
    public class TextElement : IMStructElement
    {
        private String text;

        public TextElement(string text)
        {
            this.text = text;
        }

        #region IMStructElement Members

        public bool PrintElement(String path, int idx, bool newParagraph, StreamWriter writer)
        {
            // Prefixing writer.NewLine before WriteLine produces a blank line ahead of the text.
            // Returning false makes a containing Structure add a trailing blank line after it.
            writer.WriteLine(writer.NewLine + this.text);
            return false;
        }

        public String GetName()
        {
            return this.text;
        }

        public void SetName(string name)
        {
            this.text = name;
        }

        public int GetChildCount(string childName)
        {
            return 0;
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
}
