/*
 * Turns a data model of CAN channels and a set of log messages into one text file made of an
 * embedded header, a nested structure tree and an embedded footer. CreateMFile is the only public
 * entry point: it adds file and project info, one bus structure per CAN channel, and one log entry
 * per message, then writes everything through an ISO-8859-1 writer. For each channel,
 * CreateCanBusStruct resets three per-channel lists, collects nodes and messages (building a
 * message also records its signals), then builds value tables, message and signal attributes, and
 * one definition and default per distinct recorded attribute. The per-channel lists, the channel
 * meta-info list read by the footer, and a counter that inserts a progress statement into every
 * fifth counted element are shared instance state, so the call order inside CreateCanBusStruct
 * matters.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using torneTec.FlexRayMM.DataManager.Interfaces;

using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.fibex.canMMDataGenerator.mStructure;
using torneTec.fibex.canMMDataGenerator.exceptions;

namespace torneTec.fibex.canMMDataGenerator
{
    public class CANMMDataGenerator
    {

        /// <summary>
        /// Data-model messages whose message structure was built on the current channel.
        /// CreateMessageStruct fills it and CreateCanBusStruct later reads it to build timing
        /// attributes.
        /// </summary>
        private IList<IElement> exportedMessages;
        /// <summary>
        /// Each physical signal written into a message structure, paired with its message
        /// identifier. CreateSignalStruct fills it; later it drives the value tables and the
        /// start-value attributes.
        /// </summary>
        private IList<SignalDataStruct> exportedSignals;
        /// <summary>
        /// Every attribute name and kind generated on the current channel, duplicates included.
        /// CreateCanBusStruct deduplicates it at the end to emit definitions and defaults.
        /// </summary>
        private IList<DefinedAttributeStruct> createdAttributes;
        private StructureFactory factory;
        /// <summary>
        /// One entry per exported channel, in channel order. Only the constructor creates the list
        /// and nothing in this class removes entries, so the footer's network-size text covers
        /// every channel this instance has built.
        /// </summary>
        private IList<ChannelMetaInfo> ChannelMetaInfoList; 
        /// <summary>
        /// Counts progress-relevant elements since the last reset; AdvanceStatusBar rolls it over
        /// at 5.
        /// </summary>
        private int statusBarCount;
        
        /// <summary>
        /// Receives user-facing notices about skipped messages, values that could not be
        /// interpreted and missing embedded resources.
        /// </summary>
        private IMessageManagerMessageSaver messageSaver;


        /// <summary>
        /// The per-channel lists are not created here. InitializeExportLists must run before any
        /// method that appends to them, and CreateCanBusStruct does this first.
        /// </summary>
        public CANMMDataGenerator(IMessageManagerMessageSaver messageSaver)
        {
            this.messageSaver = messageSaver;
            ChannelMetaInfoList = new List<ChannelMetaInfo>();
            factory = new StructureFactory();
        }

        /// <summary>
        /// This must be invoked before each structure creation for exported messages, signals and attributes
        /// </summary>
        private void InitializeExportLists()
        {
            exportedMessages = new List<IElement>();
            exportedSignals = new List<SignalDataStruct>();
            createdAttributes = new List<DefinedAttributeStruct>();
        }

        /// <summary>
        /// dataModel may be null: the file and project info then stay empty and no bus is written,
        /// but log entries still are. AllMessages is read twice, once for the log entries and once
        /// for the footer count.
        /// </summary>
        public void CreateMFile(IDataStructure dataModel, IMessageManagerMessageProvider messageProvider, FileInfo mFile)
        {


            // The root holds a single "fibexData" structure; every other element is a child or
            // list element of it.
            MFile root_element = new MFile();
            Structure fibexData = new Structure("fibexData");
            root_element.AddElement(fibexData);


            // File info and project info come first, then the buses, then the log entries; this is
            // also their order in the output.
            fibexData.AddElement(CreateFileInfo(dataModel));
            fibexData.AddElement(CreateProjectInfo(dataModel));


            if (dataModel != null)
            {
                IList<IElement> dataModelChildren = dataModel.GetElements(EElementType.CAN_CHANNEL);
                foreach (IElement dmChannel in dataModelChildren)
                    fibexData.AddListElement(CreateCanBusStruct(dmChannel));
            }

            // Progress statements among the log entries start counting from zero, whatever count
            // the channel building left behind.
            ResetStatusBarCount();

            foreach (IMessage message in messageProvider.AllMessages)
                fibexData.AddListElement(CreateLogStructure(message));

            // The inner StreamWriter opens the file at the given path, creating or overwriting it.
            // Only its base stream is reused, so the text is encoded as ISO-8859-1 instead of the
            // inner writer's default encoding.
            StreamWriter writer = new StreamWriter(new StreamWriter(mFile.ToString()).BaseStream, Encoding.GetEncoding("iso-8859-1"));
            string name = mFile.Name;
            // Drops everything from the last dot on, e.g. "bus.v2.m" becomes "bus.v2". A name
            // without a dot is used unchanged as the header's file-name placeholder.
            if (name.LastIndexOf(".") != -1)
                name = name.Remove(name.LastIndexOf("."));
            // Header, body, footer. The footer reads the channel meta info gathered while the
            // structures were built, so it must come after them.
            WriteHeader(writer, name, mFile.FullName);
            root_element.Write(writer);
            WriteFooter(writer, messageProvider.AllMessages.Count);
            writer.Flush();
            // Closing the outer writer also closes the file stream it shares with the inner
            // writer.
            writer.Close();

        }



        /// <summary>
        /// Order matters here: messages must be built before the value tables, because building a
        /// message fills exportedSignals and exportedMessages. Attributes must come next, and
        /// definitions last, because every attribute builder appends to createdAttributes.
        /// </summary>
        private IMStructElement CreateCanBusStruct(IElement dmChannel)
        {

            // Fresh lists, so signals and attributes of earlier channels are not exported again
            // under this bus.
            InitializeExportLists();


            // The entry is added to the list before it is filled. It is filled below through
            // MessageAdded, SignalDataAdded and NumberOfAttributes.
            ChannelMetaInfo channelMetaInfo = new ChannelMetaInfo();
            ChannelMetaInfoList.Add(channelMetaInfo);

            Structure can_struct = new Structure("can");
            can_struct.AddElement(new StringAttribute("BusName", dmChannel.ShortName));
            
            string speed;
            try
            {
                // Speed comes from the first CAN connector parent and is scaled by 1000 and
                // truncated, e.g. "500" gives 500000. A missing connector (index out of range), a
                // missing parameter, or a null or non-numeric value all land in the catch.
                speed = dmChannel.GetParents(EElementType.CAN_CONNECTOR)[0].GetParameter("Speed").Value.ToString();
                can_struct.AddElement(new IntAttribute("BusSpeed", (int)(Convert.ToDouble(speed) * 1000)));
            }
            catch (Exception e)
            {
                // A BusSpeed attribute without a value is the fallback, so the bus structure still
                // carries the entry.
                can_struct.AddElement(new IntAttribute("BusSpeed"));
            }


            // ECUs are reached through the channel's node instances. Contains keeps each ECU once
            // even if several instances lead to it, and nodes appear in first-seen order.
            IList<IElement> ecuList = new List<IElement>();
            foreach (IElement instance in dmChannel.GetChildren(EElementType.CAN_NODE_INSTANCE))
                foreach (IElement ecu in instance.GetParents(EElementType.CAN_NODE))
                    if (!ecuList.Contains(ecu))
                    {
                        ecuList.Add(ecu);
                        Structure node_struct = factory.CreateStructure(StructureTypes.Node);
                        node_struct.AddElement(new StringAttribute("NodeName", ecu.ShortName));
                        can_struct.AddListElement(node_struct);
                    }
            // Restarts the progress count before the messages of this channel.
            ResetStatusBarCount();




            // PDU instances are gathered under both frames and frame triggerings and merged
            // without duplicates, with the ones reached through frames first.
            IList<IElement> frames = dmChannel.GetChildren(EElementType.CAN_FRAME);
            IList<IElement> msgInstances = dmChannel.GetChildren(EElementType.CAN_FRAME_TRIGGERING);
            IList<IElement> dmMessages = new List<IElement>();
            foreach (IElement frameOrMessageInstance in frames)
                foreach (IElement clusterElement in frameOrMessageInstance.GetChildren(EElementType.CAN_PDU_INSTANCE))
                    if(!dmMessages.Contains(clusterElement))
                        dmMessages.Add(clusterElement);

            foreach (IElement mInst in msgInstances)
                foreach (IElement clusterElement in mInst.GetChildren(EElementType.CAN_PDU_INSTANCE))
                    if (!dmMessages.Contains(clusterElement))
                        dmMessages.Add(clusterElement);

            foreach (IElement dmMessage in dmMessages)
            {
                // Null means CreateMessageStruct skipped the message. A skipped message is neither
                // added nor counted in the meta info.
                IMStructElement message_struct = CreateMessageStruct(dmMessage);
                if (message_struct != null)
                {
                    can_struct.AddListElement(message_struct);
                    // The meta info records how many list children named "Signals" the message
                    // structure holds.
                    channelMetaInfo.MessageAdded(message_struct.GetChildCount("Signals"));
                }
            }


            // This must follow the message loop, which fills exportedSignals.
            // CreateSignalDataStruct returns null for signals without a value table.
            foreach (SignalDataStruct signalDataStruct in exportedSignals)
                can_struct.AddListElement(CreateSignalDataStruct(signalDataStruct, channelMetaInfo));

            // Restarts the progress count before the attribute elements.
            ResetStatusBarCount();

            // exportedMessages holds only messages built without being skipped, so skipped
            // messages get no timing attributes.
            foreach (IElement dmFibexMessage in exportedMessages)
                can_struct.AddListElements(CreateMessageAttributes(dmFibexMessage));

            foreach (SignalDataStruct signalDataStruct in exportedSignals)
                can_struct.AddListElements(CreateSignalAttributes(signalDataStruct));

            // Counted after the message and signal attributes, but before the definitions and
            // defaults below are added.
            channelMetaInfo.NumberOfAttributes = can_struct.GetChildCount("Attributes");


            #region rm dup
            // The dictionary serves only as a seen-set. DefinedAttributeStruct has no custom
            // equality, so the default struct comparison matches on both name and kind. The list
            // keeps first-occurrence order, e.g. GenMsgCycleTime recorded by three messages yields
            // one definition.
            Dictionary<DefinedAttributeStruct, int> createdAttributesDuplDictionary = new Dictionary<DefinedAttributeStruct, int>();
            List<DefinedAttributeStruct> createdAttributesWithoutDupl = new List<DefinedAttributeStruct>();
            foreach (DefinedAttributeStruct attributeInfo in this.createdAttributes)
            {
                if (!createdAttributesDuplDictionary.ContainsKey(attributeInfo))
                {
                    createdAttributesDuplDictionary.Add(attributeInfo, 0);
                    createdAttributesWithoutDupl.Add(attributeInfo);
                }
            }

            foreach (DefinedAttributeStruct attributeInfo in createdAttributesWithoutDupl)
            {
                // Each distinct attribute gets its definition followed immediately by its default.
                can_struct.AddListElement(CreateAttributeDefinition(attributeInfo));
                can_struct.AddListElement(CreateAttributeDefault(attributeInfo));
            }
            #endregion


            return can_struct;
        }


        /// <summary>
        /// Returns null only when CancelFrameExportException is raised. Other exceptions, such as
        /// the ArgumentException for an unknown endianness, propagate to the caller.
        /// </summary>
        private IMStructElement CreateMessageStruct(IElement dmMessage)
        {
            try
            {
                Structure message_struct = factory.CreateStructure(StructureTypes.Message);

                message_struct.AddElement(CreateLongNameAttribute(dmMessage));
                // The identifier already carries the extended-addressing bit added by
                // GetCanMessageIdentifier.
                message_struct.AddElement(new IntAttribute("ID", GetCanMessageIdentifier(dmMessage)));
                message_struct.AddElement(new StringAttribute("Name", dmMessage.ShortName));


                // There is one entry per triggering/node pair, without deduplication. The first
                // entry becomes SenderName; with no entries the message gets no SenderName.
                IList<IElement> sendingEcus = GetSendingECUS(dmMessage);
                CellArrayAttribute msgSendNodes_array = new CellArrayAttribute("MsgSendNodes");
                foreach (IElement ecu in sendingEcus)
                {
                    msgSendNodes_array.AddValue(ecu.ShortName);
                }
                message_struct.AddElement(msgSendNodes_array);

                if (sendingEcus.Count > 0)
                    message_struct.AddElement(new StringAttribute("SenderName", sendingEcus[0].ShortName));

                // The unboxing cast works only if the stored value is exactly an int.
                message_struct.AddElement(new IntAttribute("Size", (int)dmMessage.GetParameter("PayloadLength").Value));

                // Only signal instances outside any multiplexer group are written here, with a
                // null Mode.
                foreach (IElement dmSignalInstance in dmMessage.GetChildren(EElementType.CAN_SIGNAL_INSTANCE))
                    if (dmSignalInstance.GetParents(EElementType.MULTIPLEXER_GROUP).Count == 0) // ist nicht Teil von einem Multiplexer
                        message_struct.AddListElement(CreateSignalStruct(GetCanMessageIdentifier(dmMessage), dmSignalInstance, null));

                IList<IElement> dmMultiplexers = dmMessage.GetChildren(EElementType.MULTIPLEXER);
                if (dmMultiplexers.Count > 0)
                {
                    // The first multiplexer child is the master and is written with Mode "M".
                    // Signals of its groups get "m" plus the group's switch code, e.g. switch code
                    // 3 gives "m3".
                    IElement masterMux = dmMultiplexers[0];
                    message_struct.AddListElement(CreateMultiplexerSignalStruct(masterMux, false));

                    foreach (IElement muxGroup in masterMux.GetChildren(EElementType.MULTIPLEXER_GROUP))
                        foreach (IElement signal in muxGroup.GetChildren(EElementType.CAN_SIGNAL_INSTANCE))
                            message_struct.AddListElement(CreateSignalStruct(GetCanMessageIdentifier(dmMessage), signal, "m" + muxGroup.GetParameter("SwitchCode").Value));

                    // slave muxes are treated as signals
                    for (int i = 1; i < dmMultiplexers.Count; i++)
                    {
                        // Multiplexers after the first are written as plain signal structures
                        // without a Mode; signals in their groups are not written here.
                        IElement slaveMux = dmMultiplexers[i];
                        message_struct.AddListElement(CreateMultiplexerSignalStruct(slaveMux, true));
                    }
                }

                // Progress is counted once the whole message is built, so skipped messages do not
                // advance it.
                AdvanceStatusBar(message_struct);
                // The message is recorded only on success; the timing attributes are later built
                // from this list.
                exportedMessages.Add(dmMessage);

                return message_struct;
            }
            catch (CancelFrameExportException e)
            {
                //just dont export the message:
                messageSaver.SendMessage(MessageIDList.CanMMCouldNotExportMessage, MessagePriority.IMPORTANT, this, dmMessage.ShortName);
                return null;
            }

        }


        /// <summary>
        /// Numbers a message's timing attributes through a running index. For example, a message
        /// with one periodic spec (repeating 0.1, starting 0.02) yields GenMsgCycleTime 100,
        /// GenMsgSendType "cyclic" and GenMsgDelayTime 20, all without a suffix.
        /// </summary>
        private IList<IMStructElement> CreateMessageAttributes(IElement dmMessage)
        {
            
            IList<IMStructElement> attributes = new List<IMStructElement>();

            IList<IElement> repTimeElements = dmMessage.GetChildren(EElementType.PERIODIC_TIMING_SPECIFICATION);
            IList<IElement> respTimeElements = dmMessage.GetChildren(EElementType.RESPONSE_TIMING_SPECIFICATION);
            IList<IElement> debounceTimeElements = dmMessage.GetChildren(EElementType.FAULT_CONFINEMENT_TIMING_SPECIFICATION);
            // This counts timing elements, not non-null values, so a spec whose values are all
            // null still triggers the extra leading attribute.
            int totalNumberOfTimings = repTimeElements.Count + respTimeElements.Count + debounceTimeElements.Count;

            // Index 1 maps to an empty suffix, so the first timing carries the bare attribute
            // name.
            int timingIndex = 1;

            // if more then one timing specification, the attribute being the most scrutinizing must be the main timing
            if (totalNumberOfTimings > 1)
            {
                // With more than one spec, index 1 is taken by a debounce-named attribute with
                // default 0 and a "triggered" send type, so the real specs start at suffix "2".
                String MsgDebounceTime = Attributes.GenMsgDebounceTimeRange.ToString() + GetTimingIndex(timingIndex);

                Structure attributeDefinition = factory.CreateStructure(StructureTypes.Attributes);
                attributeDefinition.AddElement(new DoubleAttribute("DefaultValDouble",0));
                attributeDefinition.AddElement(new IntAttribute("MsgId", GetCanMessageIdentifier(dmMessage)));
                attributeDefinition.AddElement(new StringAttribute("Name", MsgDebounceTime));
                attributeDefinition.AddElement(new IntAttribute("Type", 2)); // 2 = message
                attributeDefinition.AddElement(new IntAttribute("VarType", 1)); // 1 = float;

                // Recorded under the delay-time kind. CreateAttributeDefinition and
                // CreateAttributeDefault produce the same output for that kind and for the
                // debounce kind.
                createdAttributes.Add(new DefinedAttributeStruct(MsgDebounceTime, Attributes.GenMsgDelayTime));
                attributes.Add(attributeDefinition);
                AdvanceStatusBar(attributeDefinition);

                attributes.Add(CreateSendTypeAttribute(dmMessage, "triggered", timingIndex));
                timingIndex++;
            }
            
            foreach (IElement repTime in repTimeElements)
            {
                // The value is unboxed as a double and scaled by 1000, e.g. 0.1 gives 100.
                object repTimeValue = repTime.GetParameter("RepeatingTimeRange").Value;

                if (repTimeValue != null)
                {
                    // For example "GenMsgCycleTime" at index 1 and "GenMsgCycleTime2" at index 2.
                    String MsgCycleTimeAttrName = Attributes.GenMsgCycleTime.ToString() + GetTimingIndex(timingIndex);

                    Structure attributeDefinition = factory.CreateStructure(StructureTypes.Attributes);
                    attributeDefinition.AddElement(new DoubleAttribute("DefaultValDouble", (double)repTimeValue * 1000));
                    attributeDefinition.AddElement(new IntAttribute("MsgId", GetCanMessageIdentifier(dmMessage)));
                    attributeDefinition.AddElement(new StringAttribute("Name", MsgCycleTimeAttrName));
                    attributeDefinition.AddElement(new IntAttribute("Type", 2)); // 2 = message
                    attributeDefinition.AddElement(new IntAttribute("VarType", 1)); // 1 = float;

                    createdAttributes.Add(new DefinedAttributeStruct(MsgCycleTimeAttrName, Attributes.GenMsgCycleTime));
                    attributes.Add(attributeDefinition);
                    AdvanceStatusBar(attributeDefinition);

                    // The "cyclic" send type shares the index of the cycle time it belongs to.
                    attributes.Add(CreateSendTypeAttribute(dmMessage, "cyclic", timingIndex));
                }

                object startingTime = repTime.GetParameter("StartingTimeRange").Value;
                if (startingTime != null)
                {
                    // The starting time uses the same index as this spec's cycle time and gets no
                    // send type of its own.
                    String MsgDelayTimeAttrName = Attributes.GenMsgDelayTime.ToString() + GetTimingIndex(timingIndex);

                    Structure attributeDefinition = factory.CreateStructure(StructureTypes.Attributes);
                    attributeDefinition.AddElement(new DoubleAttribute("DefaultValDouble", (double)startingTime * 1000));
                    attributeDefinition.AddElement(new IntAttribute("MsgId", GetCanMessageIdentifier(dmMessage)));
                    attributeDefinition.AddElement(new StringAttribute("Name", MsgDelayTimeAttrName));
                    attributeDefinition.AddElement(new IntAttribute("Type", 2)); // 2 = message
                    attributeDefinition.AddElement(new IntAttribute("VarType", 1)); // 1 = float;

                    createdAttributes.Add(new DefinedAttributeStruct(MsgDelayTimeAttrName, Attributes.GenMsgDelayTime));
                    attributes.Add(attributeDefinition);
                    AdvanceStatusBar(attributeDefinition);
                }
                // The index advances for every periodic spec, even when both values are null. The
                // debounce and response loops advance it only when a value is present.
                timingIndex++;
            }
            

            foreach (IElement debounceTime in debounceTimeElements)
            {
                // Only specs with a debounce value produce attributes; the others leave the index
                // unchanged.
                object debounceTimeValue = debounceTime.GetParameter("DebounceTimeRange").Value;

                if (debounceTimeValue != null)
                {
                    String MsgDebounceTimeAttrName = Attributes.GenMsgDebounceTimeRange.ToString() + GetTimingIndex(timingIndex);

                    Structure attributeDefinition = factory.CreateStructure(StructureTypes.Attributes);
                    attributeDefinition.AddElement(new DoubleAttribute("DefaultValDouble", (double)debounceTimeValue * 1000));
                    attributeDefinition.AddElement(new IntAttribute("MsgId", GetCanMessageIdentifier(dmMessage)));
                    attributeDefinition.AddElement(new StringAttribute("Name", MsgDebounceTimeAttrName));
                    attributeDefinition.AddElement(new IntAttribute("Type", 2)); // 2 = message
                    attributeDefinition.AddElement(new IntAttribute("VarType", 1)); // 1 = float;

                    createdAttributes.Add(new DefinedAttributeStruct(MsgDebounceTimeAttrName, Attributes.GenMsgDebounceTimeRange));
                    attributes.Add(attributeDefinition);
                    AdvanceStatusBar(attributeDefinition);

                    attributes.Add(CreateSendTypeAttribute(dmMessage, "triggered", timingIndex));
                    timingIndex++;
                }
            }

            foreach (IElement respTime in respTimeElements)
            {
                object responseTimeValue = respTime.GetParameter("ResponseTimeRange").Value;

                if (responseTimeValue != null)
                {
                    // Response-time attributes reuse the debounce-range base name, told apart only
                    // by their index suffix.
                    String MsgResponseTimeAttrName = Attributes.GenMsgDebounceTimeRange.ToString() + GetTimingIndex(timingIndex);
                    
                    Structure attributeDefinition = factory.CreateStructure(StructureTypes.Attributes);
                    attributeDefinition.AddElement(new DoubleAttribute("DefaultValDouble", (double)responseTimeValue * 1000));
                    attributeDefinition.AddElement(new IntAttribute("MsgId", GetCanMessageIdentifier(dmMessage)));
                    attributeDefinition.AddElement(new StringAttribute("Name", MsgResponseTimeAttrName ));
                    attributeDefinition.AddElement(new IntAttribute("Type", 2)); // 2 = message
                    attributeDefinition.AddElement(new IntAttribute("VarType", 1)); // 1 = float;

                    // Recorded under the delay-time kind, like the leading attribute above.
                    createdAttributes.Add(new DefinedAttributeStruct(MsgResponseTimeAttrName, Attributes.GenMsgDelayTime));
                    attributes.Add(attributeDefinition);
                    AdvanceStatusBar(attributeDefinition);

                    attributes.Add(CreateSendTypeAttribute(dmMessage, "triggered", timingIndex));
                    timingIndex++;
                }
            }

            
            
            return attributes;
        }


        /// <summary>
        /// The attribute is named from the send-type base name plus the index suffix, e.g.
        /// "GenMsgSendType" or "GenMsgSendType3". It is also recorded, so a definition and default
        /// are emitted later.
        /// </summary>
        private IMStructElement CreateSendTypeAttribute(IElement dmMessage, string sendType, int timingIdx)
        {
            string MsgSendType = Attributes.GenMsgSendType.ToString() + GetTimingIndex(timingIdx);

            Structure attributeDefinition = factory.CreateStructure(StructureTypes.Attributes);
            attributeDefinition.AddElement(new StringAttribute("DefaultValStr", sendType));
            attributeDefinition.AddElement(new IntAttribute("MsgId", GetCanMessageIdentifier(dmMessage)));
            attributeDefinition.AddElement(new StringAttribute("Name", MsgSendType));
            attributeDefinition.AddElement(new IntAttribute("Type", 2)); // 2 = message
            attributeDefinition.AddElement(new IntAttribute("VarType", 1)); // 1 = string
            createdAttributes.Add(new DefinedAttributeStruct(MsgSendType, Attributes.GenMsgSendType));
            AdvanceStatusBar(attributeDefinition);
            return attributeDefinition;
        }

        

        /// <summary>
        /// 1 gives an empty string and any other value gives its decimal text, e.g. 2 gives "2".
        /// </summary>
        private string GetTimingIndex(int timingIdx)
        {
            if (timingIdx == 1)
                return "";
            else
                return "" + timingIdx;
        }

        /// <summary>
        /// mode is null for plain signals and "m" plus a switch code for multiplexed ones.
        /// messageId is stored with each signal, so later value tables and start values refer to
        /// the same identifier as the message.
        /// </summary>
        private IMStructElement CreateSignalStruct(UInt32 messageId, IElement dmSignalInstance, string mode)
        {
            Structure signalStruct = factory.CreateStructure(StructureTypes.Signal);

            // The parameter's text is compared with the EndianTypes names. Any other value throws
            // ArgumentException, which CreateMessageStruct does not catch.
            signalStruct.AddElement(GetEndianessAttribute("" + dmSignalInstance.GetParameter("Endianess").Value));
            signalStruct.AddElement(new StringAttribute("Mode", mode));


            // Each physical-signal parent adds its long name, coding details, name and one
            // exportedSignals entry to this structure.
            foreach (IElement dmSignal in dmSignalInstance.GetParents(EElementType.CAN_PHYSICAL_SIGNAL))
            {
                signalStruct.AddElement(CreateLongNameAttribute(dmSignal));
                foreach (IElement dmParentDesignSignal in dmSignal.GetChildren(EElementType.CAN_CODED_SIGNAL))
                {
                    // A signal is exportable when its coded type name starts with INT, UINT or
                    // FLOAT, or its bit length is at most 64. Otherwise a notice is sent and the
                    // throw makes CreateMessageStruct skip the whole message.
                    if (!CheckSignalExportable(dmParentDesignSignal.GetParameter("CodedDataType"), dmParentDesignSignal.GetParameter("CodedBitLength")))
                    {
                        messageSaver.SendMessage(MessageIDList.CanMMSignalNotMappedToMessage, MessagePriority.IMPORTANT, this, dmSignal.ShortName);
                        throw new CancelFrameExportException();
                    }

                    signalStruct.AddElement(CreateIntAttribute(dmParentDesignSignal, "CodedBitLength", "Length"));

                    // These accumulators are reset for each coded signal, so the limits cover only
                    // that coded signal's conversions.
                    bool scaleConstraintFound = false;
                    double minValue = 0;
                    double maxValue = 0;
                    bool scaleFound = false;

                    IList<IElement> codedPhysConversions = dmParentDesignSignal.GetChildren(EElementType.CODED_PHYS_CONVERSION);
                    foreach (IElement codedPhysConversion in codedPhysConversions)
                    {
                        // A Unit is added from every conversion processed before a scale has been
                        // found.
                        if (!scaleFound)
                            signalStruct.AddElement(CreateStringAttribute(codedPhysConversion, "UnitDisplayName", "Unit"));

                        // Only LINEAR conversions are searched for scale and offset.
                        if ((ECodedToPhysConversionType)codedPhysConversion.GetParameter("CodedToPhysConversionType").Value == ECodedToPhysConversionType.LINEAR)
                        {
                            IList<IElement> physConvEntries = codedPhysConversion.GetChildren(EElementType.TEXT_PHYS_CONVERSION);
                            foreach (IElement physConvEntry in physConvEntries)
                            {
                                try
                                {
                                    // The first numerator is read as the offset and the second as
                                    // the scale, e.g. [5, 0.5] gives Offset 5 and Scale 0.5. Fewer
                                    // than two values, a null or a different list type lands in
                                    // the catch.
                                    double offset = ((IList<double>)physConvEntry.GetParameter("CompuNumerators_V").Value)[0];
                                    double scale = ((IList<double>)physConvEntry.GetParameter("CompuNumerators_V").Value)[1];
                                    signalStruct.AddElement(new DoubleAttribute("Scale", scale));
                                    signalStruct.AddElement(new DoubleAttribute("Offset", offset));
                                    signalStruct.AddElement(CreateStringAttribute(codedPhysConversion, "UnitDisplayName", "Unit"));
                                    scaleFound = true;
                                    // Both the success and the failure path break, so only the
                                    // first entry of each linear conversion is ever tried.
                                    break;
                                }
                                catch (Exception)
                                {
                                    break;
                                }
                            }
                        }

                        IList<IElement> scaleConstraints = codedPhysConversion.GetChildren(EElementType.SCALE_CONSTRAINT);
                        foreach (IElement scaleConstraint in scaleConstraints)
                        {
                            // Only constraints with no validity type or a VALID one are
                            // considered, and the switch handles only NORMAL constraints.
                            if (scaleConstraint.GetParameter("ValidityType").Value == null || (EScaleConstraintValidityType)scaleConstraint.GetParameter("ValidityType").Value == EScaleConstraintValidityType.VALID)
                                switch ((EScaleConstraintType)scaleConstraint.GetParameter("ConstraintType").Value)
                                {
                                    case EScaleConstraintType.NORMAL:
                                        double lowerLimit = 0;
                                        double upperLimit = 0;
                                        try
                                        {
                                            lowerLimit = Convert.ToDouble(scaleConstraint.GetParameter("LowerLimit").Value);
                                            upperLimit = Convert.ToDouble(scaleConstraint.GetParameter("UpperLimit").Value);

                                            // The first parsed constraint sets both limits, and
                                            // later ones only widen them. For example, [0,100]
                                            // then [-10,50] gives min -10 and max 100. A
                                            // constraint whose limits fail to convert is skipped
                                            // and does not set the flag.
                                            if (maxValue < upperLimit || !scaleConstraintFound)
                                                maxValue = upperLimit;
                                            if (minValue > lowerLimit || !scaleConstraintFound)
                                                minValue = lowerLimit;

                                            scaleConstraintFound = true;
                                        }
                                        catch (Exception exception)
                                        {

                                        }
                                        break;

                                    
                                }
                        }
                    }



                    // Min and max are written only if at least one constraint was parsed;
                    // otherwise both are omitted.
                    if(scaleConstraintFound)
                    {
                        signalStruct.AddElement(new DoubleAttribute("MinValue", minValue));
                        signalStruct.AddElement(new DoubleAttribute("MaxValue", maxValue));
                    }
                    
                    // Sign is taken from the coded data type; see CreateSignAttribute.
                    signalStruct.AddElement(CreateSignAttribute(dmParentDesignSignal.GetParameter("CodedDataType")));
                }

                signalStruct.AddElement(new StringAttribute("Name", dmSignal.ShortName));

                // Recorded once per physical signal, however many coded signals it has.
                exportedSignals.Add(new SignalDataStruct(dmSignal, messageId));
            }

            CellArrayAttribute receiversAttribute = new CellArrayAttribute("Receiver");
            // Receivers are the nodes that are parents of the frames containing this signal
            // instance.
            foreach (IElement frame in dmSignalInstance.GetParents(EElementType.CAN_FRAME))
                foreach (IElement ecu in frame.GetParents(EElementType.CAN_NODE))
                {
                    receiversAttribute.AddValue(ecu.ShortName);
                }

            signalStruct.AddElement(receiversAttribute);

            // The bit position must be stored as a uint for this unboxing cast to work.
            signalStruct.AddElement(new IntAttribute("StartBit", (uint)dmSignalInstance.GetParameter("BitPosition").Value));



            return signalStruct;
        }

        /// <summary>
        /// treatAsStandardSignal false writes Mode "M" for the master multiplexer; true omits Mode
        /// for slave multiplexers. Offset 0 and Scale 1 are fixed for both.
        /// </summary>
        private IMStructElement CreateMultiplexerSignalStruct(IElement dmMux, bool treatAsStandardSignal)
        {
            Structure muxSignalStruct = factory.CreateStructure(StructureTypes.Signal);

            muxSignalStruct.AddElement(GetEndianessAttribute("" + dmMux.GetParameter("Endianess").Value));
            if (!treatAsStandardSignal)
                muxSignalStruct.AddElement(new StringAttribute("Mode", "M")); // "M" = Master
            // The length comes from the multiplexer's own "Length" parameter. On a failed
            // conversion the attribute is null and a notice is sent.
            muxSignalStruct.AddElement(CreateIntAttribute(dmMux, "Length", "Length"));
            muxSignalStruct.AddElement(new IntAttribute("Offset", 0));
            muxSignalStruct.AddElement(new DoubleAttribute("Scale", 1));
            muxSignalStruct.AddElement(new StringAttribute("Name", dmMux.ShortName));
            muxSignalStruct.AddElement(new IntAttribute("StartBit", (uint)dmMux.GetParameter("BitPosition").Value));

            muxSignalStruct.AddElement(CreateIntAttribute(dmMux, "BitPosition", "StartBit"));

            return muxSignalStruct;
        }



        /// <summary>
        /// For example, a type name starting with INT, UINT or FLOAT is always accepted. Any other
        /// type with bit length 32 passes, while one with bit length 128 is rejected.
        /// </summary>
        private bool CheckSignalExportable(IParameter dataType, IParameter bitLength)
        {
            if (dataType.Value.ToString().StartsWith("INT") ||
                dataType.Value.ToString().StartsWith("UINT") ||
                dataType.Value.ToString().StartsWith("FLOAT"))
                return true;
            else if (Convert.ToInt32(bitLength.Value.ToString()) <= 64)
                return true;
            else
                return false;
        }

        /// <summary>
        /// An INT prefix gives -1, FLOAT gives 2 and anything else gives 1. "UINT" does not start
        /// with "INT", so unsigned types get 1. A null type yields a Sign attribute without a
        /// value.
        /// </summary>
        private IMStructElement CreateSignAttribute(IParameter dataType)
        {
            IMStructElement sign = null;
            if (dataType.Value != null)
            {
                if (dataType.Value.ToString().StartsWith("INT"))
                    sign = new IntAttribute("Sign", -1);
                else if (dataType.Value.ToString().StartsWith("FLOAT"))
                    sign = new IntAttribute("Sign", 2);
                else
                    sign = new IntAttribute("Sign", 1);
            }
            else
            {
                sign = new IntAttribute("Sign");
            }
            return sign;
        }

        /// <summary>
        /// Builds the value table of one exported signal from its first coded signal; a signal
        /// without a coded signal child throws at the index access.
        /// </summary>
        private IMStructElement CreateSignalDataStruct(SignalDataStruct signalDataStruct, ChannelMetaInfo metaInfo)
        {
            Structure signalData_struct = new Structure("SignalData");

            signalData_struct.AddElement(new IntAttribute("MesID", signalDataStruct.messageId));
            signalData_struct.AddElement(new StringAttribute("SignalName", signalDataStruct.signal.ShortName));

            // get deign signal
            IElement dmDesignSignal = signalDataStruct.signal.GetChildren(EElementType.CAN_CODED_SIGNAL)[0];
            
            // lediglich auf Enums in CANalyzer ausgelegt, Standardsignale verhalten sich neutral auf ValueEncodings
            EDataTypes dataType = (EDataTypes)dmDesignSignal.GetParameter("CodedDataType").Value;
            // Only integer coded types get value tables; every other type returns null.
            if (dataType.ToString().StartsWith("UINT") || dataType.ToString().StartsWith("INT"))
            {
                IDictionary<Int64, string> valueEncodings = new Dictionary<Int64, string>();
                IList<IElement> allPhysConversions = dmDesignSignal.GetChildren(EElementType.CODED_PHYS_CONVERSION);
                foreach (IElement physConversion in allPhysConversions)
                {
                    // Only TABULAR_PHYS conversions contribute table entries.
                    if (        (ECodedToPhysConversionType)physConversion.GetParameter("CodedToPhysConversionType").Value ==
                            ECodedToPhysConversionType.TABULAR_PHYS)
                    {
                        IList<IElement> physConvTableEntries = physConversion.GetChildren(EElementType.TEXT_PHYS_CONVERSION);
                        foreach (IElement physConvTableEntry in physConvTableEntries)
                        {
                            // only value encoding tables are exported, not SYMBOLIC_TEXT or ASCII encodings

                            Object upperLimitVal = physConvTableEntry.GetParameter("UpperLimit").Value;
                            Object lowerLimitVal = physConvTableEntry.GetParameter("LowerLimit").Value;
                            if (upperLimitVal != null && lowerLimitVal != null)
                            {
                                double upperLimit = (double)upperLimitVal;
                                double lowerLimit = (double)lowerLimitVal;
                                // Only point entries count: lower equal to upper, with both
                                // interval types present and CLOSED. Range entries are skipped.
                                if (upperLimit.Equals(lowerLimit))
                                {
                                    Object upperLimitIntervalVal = 
                                        physConvTableEntry.GetParameter("UpperLimitIntervalType").Value;
                                    Object lowerLimitIntervalVal =
                                        physConvTableEntry.GetParameter("LowerLimitIntervalType").Value;

                                    if (upperLimitIntervalVal != null && (EIntervalType)upperLimitIntervalVal ==
                                        EIntervalType.CLOSED && lowerLimitIntervalVal != null 
                                        && (EIntervalType)lowerLimitIntervalVal == EIntervalType.CLOSED)
                                    {
                                        // The limit is truncated to a whole number, e.g. 3.0 gives
                                        // key 3.
                                        Int64 valueEncodingKey = (Int64)upperLimit;

                                        // Text constants are preferred over numeric ones, and an
                                        // entry with neither is skipped. A repeated key makes
                                        // Dictionary.Add throw ArgumentException, which is not
                                        // caught here.
                                        if (physConvTableEntry.GetParameter("CompuConst_VT").Value != null)
                                        {
                                            valueEncodings.Add(valueEncodingKey,
                                                (string)physConvTableEntry.GetParameter("CompuConst_VT").Value);
                                        }
                                        else if (physConvTableEntry.GetParameter("CompuConst_V").Value != null)
                                        {
                                            valueEncodings.Add(valueEncodingKey,
                                                Convert.ToString(physConvTableEntry.GetParameter("CompuConst_V").Value));
                                        }
                                    }
                                }
                            }
                            
                        }
                    }
                }
                // Each key becomes one ValueNamePairs list element holding its Name and Value.
                foreach (Int64 valueEncodingKey in valueEncodings.Keys)
                {
                    Structure valueNamePair = new Structure("ValueNamePairs");
                    signalData_struct.AddListElement(valueNamePair);

                    valueNamePair.AddListElement(new StringAttribute("Name", valueEncodings[valueEncodingKey]));
                    valueNamePair.AddListElement(new IntAttribute("Value", valueEncodingKey));
                }
                // For example, entries {0:"Off", 1:"On"} give two ValueNamePairs and CountValues
                // 2.
                signalData_struct.AddElement(new IntAttribute("CountValues", valueEncodings.Count));

                // Empty tables return null, so only signals with at least one encoding are counted
                // in the channel meta info.
                if (valueEncodings.Count == 0)
                    return null;
                else
                {
                    metaInfo.SignalDataAdded(valueEncodings.Count);
                    return signalData_struct;
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Yields at most one start-value attribute per signal, and only when its default value
        /// parses as a number.
        /// </summary>
        private IList<IMStructElement> CreateSignalAttributes(SignalDataStruct signalData)
        {
            IList<IMStructElement> attributes = new List<IMStructElement>();

            Object defaultValue = signalData.signal.GetParameter("DefaultValue").Value;
            if (defaultValue != null)
            {
                try
                {
                    double defaultVal = Convert.ToDouble((string)defaultValue);

                    Structure StartValue_attribute = factory.CreateStructure(StructureTypes.Attributes);
                    StartValue_attribute.AddElement(new DoubleAttribute("DefaultValDouble", defaultVal));
                    StartValue_attribute.AddElement(new IntAttribute("MsgId", signalData.messageId));
                    StartValue_attribute.AddElement(new StringAttribute("Name", Attributes.GenSigStartValue.ToString()));
                    StartValue_attribute.AddElement(new IntAttribute("Type", 3)); // 3 = signal
                    StartValue_attribute.AddElement(new IntAttribute("VarType", 1)); // 1 = float;
                    StartValue_attribute.AddElement(new StringAttribute("SignalName", signalData.signal.ShortName));
                    // Recorded with the bare enum name, so after deduplication all signals share
                    // one start-value definition.
                    createdAttributes.Add(new DefinedAttributeStruct(Attributes.GenSigStartValue));

                    attributes.Add(StartValue_attribute);
                    AdvanceStatusBar(StartValue_attribute);
                }
                catch (Exception exception)
                {
                    // On failure the value and the signal name are reported as an error, and no
                    // attribute is produced for that signal.
                    messageSaver.SendMessage(MessageIDList.CanMMCouldNotInterpretValue, MessagePriority.ERROR, this, "DefaultValue",
                        "Value was: " + defaultValue,
                        "Signal short-name: " + signalData.signal.ShortName);
                }
            }

            return attributes;
        }

        /// <summary>
        /// Message kinds get Type 2 and the signal start value gets Type 3; every known kind gets
        /// the FLOAT type name. An unknown kind returns null.
        /// </summary>
        private IMStructElement CreateAttributeDefinition(DefinedAttributeStruct attributeInfo)
        {
            int varType, type;
            string attrType;

            if (attributeInfo.attribute == Attributes.GenMsgCycleTime)
            {
                attrType = "" + DataTypes.FLOAT;
                varType = 2;
            }
            else if (attributeInfo.attribute == Attributes.GenMsgDelayTime)
            {
                attrType = "" + DataTypes.FLOAT;
                varType = 2;
            }
            else if (attributeInfo.attribute == Attributes.GenMsgSendType)
            {
                attrType = "" + DataTypes.FLOAT;
                varType = 2;
            }
            else if (attributeInfo.attribute == Attributes.GenMsgDebounceTimeRange)
            {
                attrType = "" + DataTypes.FLOAT;
                varType = 2;
            }
            else if (attributeInfo.attribute == Attributes.GenSigStartValue)
            {
                attrType = "" + DataTypes.FLOAT;
                varType = 3;
            }
            else
                return null;

            Structure attributeDefinition = factory.CreateStructure(StructureTypes.AttrDefine);
            attributeDefinition.AddElement(new StringAttribute("AttrName", attributeInfo.name));
            attributeDefinition.AddElement(new StringAttribute("AttrType", attrType));
            attributeDefinition.AddElement(new IntAttribute("Type", varType));

            return attributeDefinition;
        }

        /// <summary>
        /// All five known kinds get VarType 1, and an unknown kind returns null.
        /// </summary>
        private IMStructElement CreateAttributeDefault(DefinedAttributeStruct attributeInfo)
        {
            int varType;
            if (attributeInfo.attribute == Attributes.GenMsgCycleTime)
                varType = 1;
            else if (attributeInfo.attribute == Attributes.GenMsgDelayTime)
                varType = 1;
            else if (attributeInfo.attribute == Attributes.GenMsgDebounceTimeRange)
                varType = 1;
            else if (attributeInfo.attribute == Attributes.GenMsgSendType)
                varType = 1;
            else if (attributeInfo.attribute == Attributes.GenSigStartValue)
                varType = 1;
            else
                return null;

            Structure attributeDefault = factory.CreateStructure(StructureTypes.AttrDefault);
            attributeDefault.AddElement(new StringAttribute("Name", attributeInfo.name));
            attributeDefault.AddElement(new IntAttribute("VarType", varType));
            return attributeDefault;
        }

        /// <summary>
        /// Collects the nodes of every triggering parent without deduplication, so an ECU reached
        /// through two triggerings appears twice.
        /// </summary>
        private IList<IElement> GetSendingECUS(IElement frame)
        {
            List<IElement> sendingEcus = new List<IElement>();
            foreach (IElement dmFrameTriggering in frame.GetParents(EElementType.CAN_FRAME_TRIGGERING))
                foreach (IElement dmEcu in dmFrameTriggering.GetParents(EElementType.CAN_NODE))
                    sendingEcus.Add(dmEcu);
            return sendingEcus;
        }



        private IMStructElement GetEndianessAttribute(string endianess)
        {
            if (endianess.Equals("" + EndianTypes.BIG_ENDIAN))
                return new IntAttribute("LayoutType", (int)EndianTypes.BIG_ENDIAN);
            else if (endianess.Equals("" + EndianTypes.LITTLE_ENDIAN))
                return new IntAttribute("LayoutType", (int)EndianTypes.LITTLE_ENDIAN);
            else
                throw new ArgumentException("Endianess '" + endianess + "' not known!");
        }

        /// <summary>
        /// Extended addressing sets the top bit, e.g. 0x123 becomes 0x80000123. A null identifier
        /// converts to 0, and a missing or null addressing flag leaves the value unchanged.
        /// </summary>
        private UInt32 GetCanMessageIdentifier(IElement dmMessage)
        {
            UInt32 canMessageIdentifier = Convert.ToUInt32(dmMessage.GetParameter("CANIdentifier").Value);

            Object extendedAddressingVal = dmMessage.GetParameter("CANExtendedAddressing").Value;
            if (extendedAddressingVal != null)
                if ((bool) extendedAddressingVal == true)
                    canMessageIdentifier += 0x80000000;

            return canMessageIdentifier;
        }


        /// <summary>
        /// Concatenates each channel's text with a 1-based index, e.g. two channels give
        /// ToString(1) followed by ToString(2). With no channels the placeholder becomes
        /// "networkSize = [];".
        /// </summary>
        private string GetNetworkMetaInfo()
        {
            StringBuilder builder = new StringBuilder();
            if (ChannelMetaInfoList.Count > 0)
            {
                int i = 1;
                foreach (ChannelMetaInfo channelMetaInfo in ChannelMetaInfoList)
                {
                    builder.Append(channelMetaInfo.ToString(i));
                    i++;
                }
            }
            else
                builder.Append("networkSize = [];");

            return builder.ToString();
        }


        /// <summary>
        /// Writes one entry per log message, and each entry counts toward the progress statements.
        /// </summary>
        private IMStructElement CreateLogStructure(IMessage message)
        {
            Structure logMessage = new Structure("LogMessage");
            logMessage.AddElement(new IntAttribute("ID", (int)message.MessageID));
            logMessage.AddElement(new IntAttribute("Type", (int)message.Priority));
            logMessage.AddElement(new StringAttribute("TypeTxt", message.PriorityText));
            logMessage.AddElement(new StringAttribute("Source", "" + message.SourceModul));
            logMessage.AddElement(new StringAttribute("Message", message.MessageText));

            AdvanceStatusBar(logMessage);
            return logMessage;
        }


        /// <summary>
        /// With a null model the ProjectInfo structure stays empty.
        /// </summary>
        private IMStructElement CreateProjectInfo(IDataStructure dmStructure)
        {
            Structure projectInfo = new Structure("ProjectInfo");
            if(dmStructure != null)
                projectInfo.AddElement(CreateStringAttribute(dmStructure.GetRootElement(), "RevisionLabel", "Revision"));
            return projectInfo;
        }

        /// <summary>
        /// With a null model the FileInfo structure stays empty. A missing root parameter adds the
        /// null returned by CreateStringAttribute.
        /// </summary>
        private IMStructElement CreateFileInfo(IDataStructure dmStructure)
        {
            Structure fileInfo = new Structure("FileInfo");
            if (dmStructure != null)
            {
                fileInfo.AddElement(CreateStringAttribute(dmStructure.GetRootElement(), "ECUNetworkFileName", "Name"));
                fileInfo.AddElement(CreateStringAttribute(dmStructure.GetRootElement(), "ECUNetworkFileFormat", "Format"));
                fileInfo.AddElement(CreateStringAttribute(dmStructure.GetRootElement(), "ECUNetworkFileVersion", "Version"));
                fileInfo.AddElement(CreateStringAttribute(dmStructure.GetRootElement(), "ECUNetworkFileTime", "Time"));
            }
            return fileInfo;
        }



        /// <summary>
        /// Returns null when the parameter value is null, or when the lookup throws; the exception
        /// is only printed to the console.
        /// </summary>
        private IMStructElement CreateStringAttribute(IElement element, string paramName, string attributeName)
        {
            IMStructElement returnVal = null;
            try
            {
                object paraVal = element.GetParameter(paramName).Value;
                if (paraVal != null)
                    returnVal = new StringAttribute(attributeName, "" + paraVal);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return returnVal;
        }

        /// <summary>
        /// Convert.ToInt32 turns a null value into 0, so a missing value yields 0 rather than a
        /// failure. A non-numeric or out-of-range value is reported and returns null.
        /// </summary>
        private IMStructElement CreateIntAttribute(IElement element, string paramName, string attributeName)
        {
            IMStructElement returnVal = null;
            try
            {
                int val = Convert.ToInt32(element.GetParameter(paramName).Value);
                returnVal = new IntAttribute(attributeName, val);
            }
            catch (Exception e)
            {
                messageSaver.SendMessage(MessageIDList.CanMMCouldNotInterpretValue, MessagePriority.ERROR, this, paramName,
                    "Value: " + element.GetParameter(paramName).Value,
                    "Element: " + element.ShortName);
            }
            return returnVal;
        }

        /// <summary>
        /// Tries "LongNameDe" first and falls back to "LongNameEn"; returns null if neither gives a
        /// value.
        /// </summary>
        private IMStructElement CreateLongNameAttribute(IElement dmElement)
        {
            IMStructElement comment = CreateStringAttribute(dmElement, "LongNameDe", "comment");
            if (comment == null)
                comment = CreateStringAttribute(dmElement, "LongNameEn", "comment");
            return comment;
        }


        private void WriteHeader(StreamWriter writer, string mFileName, string mFilePath)
        {
            try
            {
                // If the resource is missing the stream is null and the StreamReader constructor
                // throws ArgumentNullException. That exception is reported as critical and no
                // header text is written.
                Stream s = GetType().Assembly.GetManifestResourceStream("CANMMDataGenerator.mFiles.fibex4CanMM_header.m");
                StreamReader reader = new StreamReader(s);
                string txt = reader.ReadToEnd();
                // The placeholders are replaced with the name without extension and with the full
                // path.
                txt = txt.Replace("%--FILE_NAME--", mFileName);
                txt = txt.Replace("%--FILE_PATH--", mFilePath);
                writer.Write(txt);
            }
            catch (ArgumentNullException e)
            {
                this.messageSaver.SendMessage(MessageIDList.CanMMGeneric, MessagePriority.CRITICAL, this, e.Message);
            }
        }

        private void WriteFooter(StreamWriter writer, int numOfLogMessages)
        {
            try
            {
                Stream s = GetType().Assembly.GetManifestResourceStream("CANMMDataGenerator.mFiles.fibex4CanMM_footer.m");
                StreamReader reader = new StreamReader(s);
                string txt = reader.ReadToEnd();
                // The network-size placeholder is replaced with the channel meta info and the
                // log-size placeholder with the number of log messages.
                txt = txt.Replace("%--NETWORK_SIZE--", GetNetworkMetaInfo());
                txt = txt.Replace("%--LOG_SIZE--", Convert.ToString(numOfLogMessages));
                writer.Write(txt);
            }
            catch (ArgumentNullException e)
            {
                this.messageSaver.SendMessage(MessageIDList.CanMMGeneric, MessagePriority.CRITICAL, this, e.Message);
            }
        }


        private void ResetStatusBarCount()
        {
            statusBarCount = 0;
        }

        /// <summary>
        /// Calls one to four only count. The fifth appends the progress statement to the element
        /// passed in and resets the counter. Counting continues across the different builder
        /// methods until one of the explicit resets.
        /// </summary>
        private void AdvanceStatusBar(ComplexElement mStructElement)
        {
            statusBarCount++;
            if (statusBarCount == 5)
            {
                mStructElement.AddElement(new TextElement("OPTS = i_waitbar2(OPTS);"));
                statusBarCount = 0;
            }
        }

        /// <summary>
        /// This Class is used in order to save all Signal that are to be exported for later use.
        /// </summary>
        private struct SignalDataStruct
        {
            /// <summary>
            /// The physical signal element, together with the message identifier (extended bit
            /// included) of the message it was exported in.
            /// </summary>
            internal IElement signal;
            internal uint messageId;

            public SignalDataStruct(IElement signal, uint messageId)
            {
                this.signal = signal;
                this.messageId = messageId;
            }
        }


        /// <summary>
        /// This Class is used in order to save all Attributes that are to be exported for later use.
        /// </summary>
        private struct DefinedAttributeStruct
        {
            /// <summary>
            /// name is the full attribute name including any index suffix; attribute is the kind
            /// that selects the definition and default format.
            /// </summary>
            internal string name;
            internal Attributes attribute;

            public DefinedAttributeStruct(string name, Attributes attribute)
            {
                this.name = name;
                this.attribute = attribute;
            }

            public DefinedAttributeStruct(Attributes attribute)
            {
                // The name is the enum member's name, so every attribute built with this
                // constructor for a given kind shares one name.
                this.name = ""+attribute;
                this.attribute = attribute;
            }
        }
    }
}
