/*
 * Builds an in-memory CAN network as a tree of elements, hands it to CANMMDataGenerator to write
 * the .m file, and then prints whatever the generator reported into the shared MessageManager.
 * BuildNetwork composes the Add helpers. Each helper chains AddChild and Set calls and returns the
 * element that later helpers attach to. The same element is often linked under several parents.
 * Order matters because AddSignal looks up the message's frame parent, and AddConversion needs the
 * coded signal that AddSignal creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using torneTec.FlexRayMM.DataManager;
using torneTec.FlexRayMM.DataManager.Interfaces;
using torneTec.FlexRayMM.MessageManager;
using torneTec.FlexRayMM.MessageManager.Interfaces;

namespace torneTec.fibex.canMMDataGenerator.example
{
    /// <summary>
    /// Does the host's part: builds a small CAN network in the stand-in data model, as FlexRayMM holds it
    /// after reading a FIBEX file, and writes it to the .m file given on the command line.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Expects exactly one argument, the output path, and returns 1 if given any other count.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: dotnet run --project example -- <name>.m");
                return 1;
            }

            // The same MessageManager is passed to both the constructor and CreateMFile, so
            // everything either step reports lands in AllMessages below.
            MessageManager messageManager = new MessageManager();
            new CANMMDataGenerator(messageManager).CreateMFile(BuildNetwork(), messageManager, new FileInfo(args[0]));

            // The exit code stays 0 whatever messages were reported here.
            foreach (IMessage message in messageManager.AllMessages)
                Console.WriteLine(message.PriorityText + " " + message.SourceModul + ": " + message.MessageText);
            Console.WriteLine("written: " + Path.GetFullPath(args[0]));
            return 0;
        }

        /// <summary>
        /// Assembles one channel with a speed of 500, two nodes and three frames, after setting the
        /// header attributes on the root.
        /// </summary>
        public static DataStructure BuildNetwork()
        {
            DataStructure model = new DataStructure();
            model.Root.Set("ECUNetworkFileName", "powertrain.xml").Set("ECUNetworkFileFormat", "FIBEX");
            model.Root.Set("ECUNetworkFileVersion", "3.1.0").Set("RevisionLabel", "1.0");

            Element channel = AddChannel(model, "PowertrainCAN", 500);
            Element engine = AddNode(model, channel, "Engine");
            Element dashboard = AddNode(model, channel, "Dashboard");

            // EngineData has ID 0x100 and 8 payload bytes, is sent by Engine to Dashboard, and
            // repeats every 0.1 s.
            Element engineData = AddMessage(model, channel, engine, dashboard, "EngineData", 0x100, 8);
            engineData.Set("LongNameEn", "Engine data");
            AddCycleTime(model, engineData, 0.1);
            Element engineSpeed = AddSignal(model, engineData, null, "EngineSpeed", EDataTypes.UINT16, 16, 0);
            engineSpeed.Set("DefaultValue", "800");
            // With scale 0.25 and offset 0, the 16-bit raw maximum of 65535 gives 65535 × 0.25 =
            // 16383.75, which is the upper limit used here.
            AddScaleConstraint(model, AddLinearConversion(model, engineSpeed, "rpm", 0, 0.25), 0, 16383.75);
            // Gear takes 4 bits starting at bit 16, just after EngineSpeed's bits 0 to 15. Its
            // table names raw values 0, 1 and 2.
            Element gears = AddValueTable(model, AddSignal(model, engineData, null, "Gear", EDataTypes.UINT8, 4, 16));
            AddValueName(model, gears, 0, "Neutral");
            AddValueName(model, gears, 1, "First");
            AddValueName(model, gears, 2, "Second");

            Element display = AddMessage(model, channel, dashboard, engine, "Display", 0x200, 2);
            // The 8-bit selector sits at bit 0. Brightness and Contrast both occupy bits 8 to 15,
            // and the group's SwitchCode of 1 or 2 tells which one the bits carry.
            Element page = AddMultiplexer(model, display, "Page", 8, 0);
            Element page1 = page.AddChild(model.CreateElement(EElementType.MULTIPLEXER_GROUP, "Page1"));
            AddSignal(model, display, page1.Set("SwitchCode", 1), "Brightness", EDataTypes.UINT8, 8, 8);
            Element page2 = page.AddChild(model.CreateElement(EElementType.MULTIPLEXER_GROUP, "Page2"));
            AddSignal(model, display, page2.Set("SwitchCode", 2), "Contrast", EDataTypes.UINT8, 8, 8);

            // 0x18DAF100 is larger than an 11-bit identifier can hold (at most 0x7FF), so the
            // message is marked for extended addressing.
            Element diagnosis = AddMessage(model, channel, engine, dashboard, "Diagnosis", 0x18DAF100, 8);
            diagnosis.Set("CANExtendedAddressing", true);
            AddCycleTime(model, diagnosis, 1);
            Element temperature = AddSignal(model, diagnosis, null, "Temperature", EDataTypes.INT8, 8, 0);
            temperature.Set("DefaultValue", "20");
            // With offset -40 and scale 1, raw 0 maps to -40 and raw 127 to 87, which are the
            // limits given.
            AddScaleConstraint(model, AddLinearConversion(model, temperature, "degC", -40, 1), -40, 87);

            return model;
        }

        /// <summary>
        /// The connector holds the speed. The channel is created beneath it and returned, so
        /// callers reach the connector only through the channel.
        /// </summary>
        public static Element AddChannel(DataStructure model, string name, double speed)
        {
            Element connector = model.CreateElement(EElementType.CAN_CONNECTOR, name + "Connector").Set("Speed", speed);
            return connector.AddChild(model.CreateElement(EElementType.CAN_CHANNEL, name));
        }

        /// <summary>
        /// Returns the node itself, while its instance is what gets linked under the channel.
        /// </summary>
        public static Element AddNode(DataStructure model, Element channel, string name)
        {
            Element ecu = model.CreateElement(EElementType.CAN_NODE, name);
            channel.AddChild(ecu.AddChild(model.CreateElement(EElementType.CAN_NODE_INSTANCE, name)));
            return ecu;
        }

        /// <summary>
        /// Adds a frame sent by the sender and received by the receiver, and returns its message.
        /// </summary>
        public static Element AddMessage(DataStructure model, Element channel, Element sender, Element receiver, string name, uint id, int size)
        {
            // Sender and receiver differ only in where things land: the frame goes under the
            // channel and the receiver, while the triggering goes under the sender. The returned
            // PDU instance sits under both the triggering and the frame.
            Element frame = channel.AddChild(model.CreateElement(EElementType.CAN_FRAME, name));
            receiver.AddChild(frame);
            Element triggering = sender.AddChild(model.CreateElement(EElementType.CAN_FRAME_TRIGGERING, name));
            Element message = triggering.AddChild(model.CreateElement(EElementType.CAN_PDU_INSTANCE, name));
            frame.AddChild(message);
            return message.Set("CANIdentifier", id).Set("PayloadLength", size);
        }

        /// <summary>
        /// The timing element is named after the message, and its repeat time is given in seconds.
        /// </summary>
        public static Element AddCycleTime(DataStructure model, Element message, double seconds)
        {
            Element timing = model.CreateElement(EElementType.PERIODIC_TIMING_SPECIFICATION, message.ShortName);
            return message.AddChild(timing).Set("RepeatingTimeRange", seconds);
        }

        /// <summary>
        /// Adds a little endian signal to the message, or to the multiplexer group if one is given, and returns it.
        /// </summary>
        public static Element AddSignal(DataStructure model, Element message, Element muxGroup, string name, EDataTypes dataType, int bitLength, uint bitPosition)
        {
            // The instance is linked under the message, under the message's first frame parent,
            // and under the mux group if one is given. The message must already have a frame
            // parent, as AddMessage provides, or the [0] lookup fails.
            Element instance = model.CreateElement(EElementType.CAN_SIGNAL_INSTANCE, name);
            instance.Set("Endianess", "LITTLE_ENDIAN").Set("BitPosition", bitPosition);
            message.AddChild(instance);
            ((Element)message.GetParents(EElementType.CAN_FRAME)[0]).AddChild(instance);
            if (muxGroup != null)
                muxGroup.AddChild(instance);

            // Returns the physical signal. Type and bit length live on its coded child, which
            // AddConversion later looks up.
            Element signal = model.CreateElement(EElementType.CAN_PHYSICAL_SIGNAL, name);
            signal.AddChild(instance);
            Element codedSignal = signal.AddChild(model.CreateElement(EElementType.CAN_CODED_SIGNAL, name));
            codedSignal.Set("CodedDataType", dataType).Set("CodedBitLength", bitLength);
            return signal;
        }

        /// <summary>
        /// The numerator list holds the offset first and the scale second. Returns the conversion
        /// so a constraint can be attached to it.
        /// </summary>
        public static Element AddLinearConversion(DataStructure model, Element signal, string unit, double offset, double scale)
        {
            Element conversion = AddConversion(model, signal, ECodedToPhysConversionType.LINEAR).Set("UnitDisplayName", unit);
            Element entry = conversion.AddChild(model.CreateElement(EElementType.TEXT_PHYS_CONVERSION, signal.ShortName));
            entry.Set("CompuNumerators_V", new List<double>(new double[] { offset, scale }));
            return conversion;
        }

        public static Element AddScaleConstraint(DataStructure model, Element conversion, double lowerLimit, double upperLimit)
        {
            // The constraint is named after the conversion and is NORMAL. The limits are set on
            // the constraint, which is what gets returned.
            Element constraint = model.CreateElement(EElementType.SCALE_CONSTRAINT, conversion.ShortName);
            constraint.Set("ConstraintType", EScaleConstraintType.NORMAL);
            return conversion.AddChild(constraint).Set("LowerLimit", lowerLimit).Set("UpperLimit", upperLimit);
        }

        /// <summary>
        /// Creates an empty tabular conversion, which AddValueName then fills one entry at a time.
        /// </summary>
        public static Element AddValueTable(DataStructure model, Element signal)
        {
            return AddConversion(model, signal, ECodedToPhysConversionType.TABULAR_PHYS);
        }

        /// <summary>
        /// Adds a table entry that names one value, in a closed interval.
        /// </summary>
        public static Element AddValueName(DataStructure model, Element valueTable, double value, string name)
        {
            // Lower and upper limits are equal and both closed, so exactly one raw value maps to
            // the name; for example, 1 maps to "First".
            Element entry = valueTable.AddChild(model.CreateElement(EElementType.TEXT_PHYS_CONVERSION, name));
            entry.Set("LowerLimit", value).Set("UpperLimit", value).Set("CompuConst_VT", name);
            return entry.Set("LowerLimitIntervalType", EIntervalType.CLOSED).Set("UpperLimitIntervalType", EIntervalType.CLOSED);
        }

        public static Element AddMultiplexer(DataStructure model, Element message, string name, int length, uint bitPosition)
        {
            // The multiplexer sits directly under the message. The caller adds its groups, each
            // carrying a SwitchCode.
            Element multiplexer = message.AddChild(model.CreateElement(EElementType.MULTIPLEXER, name));
            return multiplexer.Set("Endianess", "LITTLE_ENDIAN").Set("Length", length).Set("BitPosition", bitPosition);
        }

        private static Element AddConversion(DataStructure model, Element signal, ECodedToPhysConversionType type)
        {
            // Uses the first coded-signal child, so the signal must come from AddSignal. The
            // conversion is named after the signal and placed under its coded signal.
            Element codedSignal = (Element)signal.GetChildren(EElementType.CAN_CODED_SIGNAL)[0];
            Element conversion = model.CreateElement(EElementType.CODED_PHYS_CONVERSION, signal.ShortName);
            return codedSignal.AddChild(conversion).Set("CodedToPhysConversionType", type);
        }
    }
}
