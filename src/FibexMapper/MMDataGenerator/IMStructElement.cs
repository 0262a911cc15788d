/*
 * Common contract for printable tree nodes. PrintElement returns whether the output now ends on a
 * paragraph break, and Clone supports copying prototypes.
 */
using System;
using System.IO;

namespace torneTec.fibex.canMMDataGenerator.mStructure
{
    internal interface IMStructElement : ICloneable
    {

        String GetName();

        void SetName(String name);
        
        bool PrintElement(String path, int idx, bool newParagraph, StreamWriter writer);

        int GetChildCount(String childName);
    }
}
