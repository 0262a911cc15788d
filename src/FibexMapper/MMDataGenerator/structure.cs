/*
 * Named nested node that prints every child under a dotted path extended by its own name, with an
 * optional index. It deep-clones its child lists so that factory prototypes can be copied. A
 * newParagraph flag threads through the children, with each child reporting whether the output
 * ended on a paragraph break, to keep blank lines single.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace torneTec.fibex.canMMDataGenerator.mStructure
{
    class Structure : ComplexElement, IMStructElement
    {

        private string name;

        public Structure(String name) : base()
        {
            this.name = name;
        }

        #region IMStructElement Members

        /// <summary>
        /// idx indexes this structure within its parent's path, while idx2 indexes children within
        /// each same-name list. For example, two "Node" children inside "Net" printed with idx -1
        /// get the paths Net.Node(1). and Net.Node(2).
        /// </summary>
        public virtual bool PrintElement(String path, int idx, bool newParagraph, StreamWriter writer)
        {
            // Writes a leading blank line only when the previous output did not already end on
            // one.
            if (!newParagraph)
                writer.WriteLine();

            foreach (IList<IMStructElement> list in this.children.Values)
            {
                int idx2;
                if (list.Count > 1)
                    idx2 = 1;
                else
                    idx2 = -1;

                foreach (IMStructElement element in list)
                {
                    if (idx >= 0)
                    {
                        newParagraph = element.PrintElement(path + this.GetName() + "(" + idx + ").", idx2, newParagraph, writer);
                    }
                    else
                    {
                        newParagraph = element.PrintElement(path + this.GetName() + ".", idx2, newParagraph, writer);
                    }
                    if (idx2 != -1)
                        idx2++;
                }
            }

            // A trailing blank line closes the block. Returning true then lets the next sibling
            // structure skip its leading blank line.
            if (!newParagraph)
                writer.WriteLine();

            return true;
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone alone would share the children dictionary, so a new dictionary and new
        /// lists are built with each child cloned. Leaf attributes copy shallowly, and nested
        /// structures recurse through this method.
        /// </summary>
        public object Clone()
        {
            Structure clone = (Structure)MemberwiseClone();
            clone.children = new Dictionary<string, IList<IMStructElement>>();
            foreach (string key in this.children.Keys)
            {
                IList<IMStructElement> list = new List<IMStructElement>();
                foreach (IMStructElement structElement in this.children[key])
                {
                    list.Add((IMStructElement)structElement.Clone());
                }
                clone.children.Add(key, list);
            }
            return clone;
        }

        #endregion

    }
}
