/*
 * Enumerations for byte order, data types, attribute names, and the structure kinds that
 * StructureFactory uses as prototype keys. The explicit values fix the number of each member.
 */
namespace torneTec.fibex.canMMDataGenerator
{
    enum EndianTypes
    {
        BIG_ENDIAN = 0,
        LITTLE_ENDIAN = 1
    }

    enum DataTypes
    {
        FLOAT = 1,
        INT = 2,
        STRING = 3,
        HEX = 4,
        ENUM = 5
    }

    enum Attributes
    {
        GenMsgCycleTime = 0,
        GenMsgSendType = 1,
        GenMsgDebounceTimeRange = 2,
        GenSigStartValue = 3,
        GenMsgDelayTime = 4
    }

    /// <summary>
    /// Every member used with CreateStructure needs a prototype registered in StructureFactory;
    /// otherwise the dictionary lookup throws.
    /// </summary>
    enum StructureTypes
    {
        Node = 1,
        Message = 2,
        Signal = 3,
        SignalData = 4,
        Attributes = 5,
        AttrDefault = 6,
        AttrDefine = 7
    }
}
