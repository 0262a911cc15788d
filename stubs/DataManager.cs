// Stand-in for the FlexRayMM host program: the DataManager interfaces that CANMMDataGenerator calls,
// and a plain in-memory data model that implements them.
using System.Collections.Generic;
using torneTec.FlexRayMM.DataManager.Interfaces;

namespace torneTec.FlexRayMM.DataManager.Interfaces
{
    public enum EElementType
    {
        PROJECT,
        CAN_CHANNEL,
        CAN_CONNECTOR,
        CAN_NODE,
        CAN_NODE_INSTANCE,
        CAN_FRAME,
        CAN_FRAME_TRIGGERING,
        CAN_PDU_INSTANCE,
        CAN_SIGNAL_INSTANCE,
        CAN_PHYSICAL_SIGNAL,
        CAN_CODED_SIGNAL,
        CODED_PHYS_CONVERSION,
        TEXT_PHYS_CONVERSION,
        SCALE_CONSTRAINT,
        MULTIPLEXER,
        MULTIPLEXER_GROUP,
        PERIODIC_TIMING_SPECIFICATION,
        RESPONSE_TIMING_SPECIFICATION,
        FAULT_CONFINEMENT_TIMING_SPECIFICATION
    }

    public enum ECodedToPhysConversionType
    {
        LINEAR,
        TABULAR_PHYS
    }

    public enum EScaleConstraintType
    {
        NORMAL
    }

    public enum EScaleConstraintValidityType
    {
        VALID,
        NOT_VALID
    }

    public enum EIntervalType
    {
        OPEN,
        CLOSED
    }

    /// <summary>
    /// FIBEX's coded base data types, without their A_ prefix.
    /// </summary>
    public enum EDataTypes
    {
        UINT8,
        UINT16,
        UINT32,
        UINT64,
        INT8,
        INT16,
        INT32,
        INT64,
        FLOAT32,
        FLOAT64,
        ASCIISTRING,
        UNICODE2STRING,
        BYTEFIELD,
        BITFIELD
    }

    public interface IParameter
    {
        object Value { get; }
    }

    public interface IElement
    {
        string ShortName { get; }

        IParameter GetParameter(string name);

        IList<IElement> GetChildren(EElementType type);

        IList<IElement> GetParents(EElementType type);
    }

    public interface IDataStructure
    {
        IList<IElement> GetElements(EElementType type);

        IElement GetRootElement();
    }
}

namespace torneTec.FlexRayMM.DataManager
{
    public class DataStructure : IDataStructure
    {
        private Element root = new Element(EElementType.PROJECT, "");
        private List<IElement> elements = new List<IElement>();

        public Element Root
        {
            get { return this.root; }
        }

        /// <summary>
        /// Creates an element of this data structure, found by GetElements afterwards.
        /// </summary>
        public Element CreateElement(EElementType type, string shortName)
        {
            Element element = new Element(type, shortName);
            this.elements.Add(element);
            return element;
        }

        public IList<IElement> GetElements(EElementType type)
        {
            return Element.OfType(this.elements, type);
        }

        public IElement GetRootElement()
        {
            return this.root;
        }
    }

    public class Element : IElement
    {
        private EElementType type;
        private string shortName;
        private Dictionary<string, object> parameters = new Dictionary<string, object>();
        private List<IElement> parents = new List<IElement>();
        private List<IElement> children = new List<IElement>();

        public Element(EElementType type, string shortName)
        {
            this.type = type;
            this.shortName = shortName;
        }

        public string ShortName
        {
            get { return this.shortName; }
        }

        public Element Set(string name, object value)
        {
            this.parameters[name] = value;
            return this;
        }

        /// <summary>
        /// Links the child to this element on both sides and returns the child.
        /// </summary>
        public Element AddChild(Element child)
        {
            this.children.Add(child);
            child.parents.Add(this);
            return child;
        }

        public IParameter GetParameter(string name)
        {
            object value;
            this.parameters.TryGetValue(name, out value);
            return new Parameter(value);
        }

        public IList<IElement> GetChildren(EElementType type)
        {
            return OfType(this.children, type);
        }

        public IList<IElement> GetParents(EElementType type)
        {
            return OfType(this.parents, type);
        }

        internal static IList<IElement> OfType(IList<IElement> elements, EElementType type)
        {
            List<IElement> found = new List<IElement>();
            foreach (IElement element in elements)
                if (((Element)element).type == type)
                    found.Add(element);
            return found;
        }
    }

    public class Parameter : IParameter
    {
        private object value;

        public Parameter(object value)
        {
            this.value = value;
        }

        public object Value
        {
            get { return this.value; }
        }
    }
}
