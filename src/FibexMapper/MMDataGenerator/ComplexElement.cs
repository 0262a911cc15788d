/*
 * Groups named children in a dictionary from name to list, so a name can hold either one value or
 * an indexed list; subclasses walk children.Values to print them. AddElement gives replace
 * semantics for single values, and AddListElement gives append semantics. The two must not be
 * mixed once a name holds two or more elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace torneTec.fibex.canMMDataGenerator.mStructure
{
    internal abstract class ComplexElement  
    {

        /// <summary>
        /// Keyed by element.GetName(). A list is created only together with its first element, so
        /// stored lists are not empty.
        /// </summary>
        protected IDictionary<String, IList<IMStructElement>> children = new Dictionary<string, IList<IMStructElement>>();
        
        public void AddListElements(IList<IMStructElement> elementList)
        {
            if (elementList != null)
            {
                foreach (IMStructElement structElement in elementList)
                {
                    AddListElement(structElement);
                }
            }
        }

        /// <summary>
        /// Appends under the element's name, and a null element is ignored. Repeated calls with the
        /// same name build a list that the printers index from 1.
        /// </summary>
        public virtual void AddListElement(IMStructElement element)
        {
            if (element != null)
            {
                IList<IMStructElement> list;
                if (children.TryGetValue(element.GetName(), out list))
                {
                    list.Add(element);
                }
                else
                {
                    list = new List<IMStructElement>();
                    list.Add(element);
                    children.Add(element.GetName(), list);
                }
            }
        }

        /// <summary>
        /// Replaces an existing single element of the same name, which is how a field in a cloned
        /// prototype gets filled in. It throws if the name already holds two or more elements,
        /// because such a list came from AddListElement. A null element is ignored.
        /// </summary>
        public virtual void AddElement(IMStructElement element)
        {
            if (element != null)
            {
                IList<IMStructElement> list;
                if (children.TryGetValue(element.GetName(), out list))
                {
                    if (list.Count < 2)
                    {
                        list.Clear();
                        list.Add(element);
                    }
                    else if (list.Count >= 2)
                    {
                        throw new ArgumentException("A list of elements with name '" + element.GetName() + "' already exists! Please use AddListElement(element) to add the gicen element to this list!");
                    }
                 
                }
                else
                {
                    list = new List<IMStructElement>();
                    list.Add(element);
                    children.Add(element.GetName(), list);
                }
            
            }
        }

        /// <summary>
        /// Returns 0 for a name that has no entry.
        /// </summary>
        public int GetChildCount(String childName)
        {
            IList<IMStructElement> list;
            int count = 0;
            if (children.TryGetValue(childName, out list))
            {
                count = list.Count;
            }

            return count;
        }
    }
}
