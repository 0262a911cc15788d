/*
 * Builds one prototype Structure per StructureTypes member at construction time and hands out deep
 * clones of it. Callers therefore get a fresh structure with every field present and the defaults
 * filled in. Each prototype field is added with AddElement, so a caller can later replace any
 * field by name with AddElement without hitting the list exception.
 */
using System;
using System.Collections.Generic;
using torneTec.fibex.canMMDataGenerator.mStructure;

namespace torneTec.fibex.canMMDataGenerator
{
    class StructureFactory
    {
        /// <summary>
        /// After construction this holds an entry for each StructureTypes member. The prototypes
        /// themselves are never returned, only clones of them.
        /// </summary>
        private Dictionary<StructureTypes, Structure> prototypes;

        public StructureFactory()
        {
            createPrototypes();
        }

        /// <summary>
        /// Throws KeyNotFoundException for a type without a prototype. Structure.Clone rebuilds the
        /// child lists and clones each element, so changing the result leaves the prototype
        /// untouched.
        /// </summary>
        public Structure CreateStructure(StructureTypes type)
        {
            return (Structure)prototypes[type].Clone();
        }

        /// <summary>
        /// Each Structure's name becomes its prefix in printed paths. For example, a Message clone
        /// printed at index 3 yields lines such as Message(3).ID = [];. Registering a structure
        /// before filling it is fine, because the dictionary holds the same reference.
        /// </summary>
        private void createPrototypes()
        {
            prototypes = new Dictionary<StructureTypes, Structure>();

            Structure message = new Structure("Message");
            prototypes.Add(StructureTypes.Message, message);
            // String fields start as null, which prints as ''. Numeric fields built without a
            // value print as [].
            message.AddElement(new StringAttribute("comment", null));
            message.AddElement(new IntAttribute("ID"));
            message.AddElement(new StringAttribute("Name", null));
            message.AddElement(new StringAttribute("SenderName", null));
            message.AddElement(new CellArrayAttribute("MsgSendNodes"));
            message.AddElement(new IntAttribute("Size"));

            // The printed prefix is "Signals", while the dictionary key is StructureTypes.Signal.
            Structure signal = new Structure("Signals");
            prototypes.Add(StructureTypes.Signal, signal);
            signal.AddElement(new StringAttribute("comment", null));
            signal.AddElement(new IntAttribute("LayoutType"));
            signal.AddElement(new StringAttribute("Mode", null));
            signal.AddElement(new IntAttribute("Length"));
            signal.AddElement(new DoubleAttribute("MinValue"));
            signal.AddElement(new DoubleAttribute("MaxValue"));
            // Offset and Scale are the only numeric defaults here with actual values, so an
            // unfilled signal prints 0 and 1 for them rather than [].
            signal.AddElement(new DoubleAttribute("Offset", 0));
            signal.AddElement(new DoubleAttribute("Scale", 1));
            signal.AddElement(new StringAttribute("Unit", null));
            signal.AddElement(new StringAttribute("Name", null));

            Structure node = new Structure("Node");
            prototypes.Add(StructureTypes.Node, node);
            node.AddElement(new StringAttribute("NodeName", null));

            Structure signalData = new Structure("SignalData");
            prototypes.Add(StructureTypes.SignalData, signalData);
            signalData.AddElement(new IntAttribute("MesID"));
            signalData.AddElement(new StringAttribute("SignalName", null));
            signalData.AddElement(new StringAttribute("EnvName", null));
            signalData.AddElement(new DoubleAttribute("CountValues"));

            Structure attributes = new Structure("Attributes");
            prototypes.Add(StructureTypes.Attributes, attributes);
            attributes.AddElement(new DoubleAttribute("DefaultValDouble"));
            attributes.AddElement(new IntAttribute("DefaultValInt"));
            attributes.AddElement(new StringAttribute("DefaultValStr", null));
            attributes.AddElement(new IntAttribute("MsgId"));
            attributes.AddElement(new StringAttribute("Name", null));
            attributes.AddElement(new StringAttribute("NodeName", null));
            attributes.AddElement(new StringAttribute("SignalName", null));
            attributes.AddElement(new StringAttribute("Type", null));
            attributes.AddElement(new StringAttribute("VarType", null));

            Structure attrDefault = new Structure("AttrDefault");
            prototypes.Add(StructureTypes.AttrDefault, attrDefault);
            attrDefault.AddElement(new DoubleAttribute("DefaultDoubleValue"));
            attrDefault.AddElement(new IntAttribute("DefaultIntValue"));
            attrDefault.AddElement(new StringAttribute("DefaultCharValue", null));
            attrDefault.AddElement(new StringAttribute("Name", null));
            attrDefault.AddElement(new StringAttribute("VarType", null));

            Structure attrDefine = new Structure("AttrDefine");
            prototypes.Add(StructureTypes.AttrDefine, attrDefine);
            attrDefine.AddElement(new DoubleAttribute("AttrMax"));
            attrDefine.AddElement(new DoubleAttribute("AttrMin"));
            attrDefine.AddElement(new StringAttribute("AttrName", null));
            attrDefine.AddElement(new StringAttribute("AttrType", null));
            attrDefine.AddElement(new CellArrayAttribute("EnumList"));
            attrDefine.AddElement(new StringAttribute("Type", null));
        }

    }
}
