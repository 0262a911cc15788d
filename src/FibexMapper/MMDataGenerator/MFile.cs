/*
 * Root of the generated output. Top-level elements are added through ComplexElement, and Write
 * prints each one at an empty path prefix. A name holding several elements prints as a list
 * indexed from 1; a single element prints without an index.
 */
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace torneTec.fibex.canMMDataGenerator.mStructure
{
    class MFile : ComplexElement
    {
    
        /// <summary>
        /// Shared formatting settings: en-US culture for doubles, and "[]" as the value printed for
        /// absent numbers.
        /// </summary>
        public static CultureInfo cultureInfo = CultureInfo.GetCultureInfo("en-US");
        public static string emptyNumeric = "[]";

        public MFile() : base()
        { 
            
        }

        public void Write(StreamWriter writer)
        {
            foreach (IList<IMStructElement> list in this.children.Values)
            {
                int idx;
                if (list.Count > 1)
                    idx = 1;
                else 
                    idx = -1;
                
                foreach ( IMStructElement element in list)
                {
                    // Passing true as newParagraph means a Structure skips its leading blank line
                    // and relies on the trailing one of the block before it.
                    element.PrintElement("", idx, true, writer);
                    if (idx != -1)
                        idx++;
                }
            }
 
        }

    }
}
