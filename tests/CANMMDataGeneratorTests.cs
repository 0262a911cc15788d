/*
 * Checks the MATLAB file that CANMMDataGenerator.CreateMFile writes, by building a small CAN data
 * model, exporting it to a temporary .m file, reading the text back and searching it for whole
 * assignment lines. The generator receives the same MessageManager twice, once in its constructor
 * and once in CreateMFile. Messages sent to it before the export therefore end up in the file, and
 * messages logged during the export can be checked afterwards. xUnit builds a new instance of the
 * class for each test, so each test starts with its own model, message manager and file name. Most
 * tests extend the constructor's one-message network, and some export Program.BuildNetwork() or
 * null instead.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using torneTec.FlexRayMM.DataManager;
using torneTec.FlexRayMM.DataManager.Interfaces;
using torneTec.FlexRayMM.MessageManager;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.fibex.canMMDataGenerator.example;
using Xunit;

namespace torneTec.fibex.canMMDataGenerator.tests
{
    public class CANMMDataGeneratorTests
    {
        private MessageManager messageManager = new MessageManager();
        private DataStructure model = new DataStructure();
        private Element channel;
        private Element sender;
        private Element receiver;
        private Element message;
        /// <summary>
        /// The 32 hex digits of the "N" format hold no hyphens, and the name starts with a letter.
        /// WrittenFileIsMatlabFunctionReturningItsData checks that this name is also the function
        /// name in the file's first line.
        /// </summary>
        private string fileName = "fibexTest" + Guid.NewGuid().ToString("N");
        private string path;

        public CANMMDataGeneratorTests()
        {
            this.path = Path.Combine(Path.GetTempPath(), this.fileName + ".m");
            // Shared network for the tests that extend it: channel CAN1 with the nodes Sender and
            // Receiver, and one message named Msg from Sender to Receiver.
            this.channel = Program.AddChannel(this.model, "CAN1", 250);
            this.sender = Program.AddNode(this.model, this.channel, "Sender");
            this.receiver = Program.AddNode(this.model, this.channel, "Receiver");
            this.message = Program.AddMessage(this.model, this.channel, this.sender, this.receiver, "Msg", 0x10, 8);
        }

        /// <summary>
        /// The file is read as Latin-1, so the 'ü' expected in StringsAreQuotedForMatlab only
        /// matches if the generator writes that encoding. The file is deleted before the text is
        /// returned, so no test leaves its file behind after a successful export.
        /// </summary>
        private string Export(DataStructure dataModel)
        {
            new CANMMDataGenerator(this.messageManager).CreateMFile(dataModel, this.messageManager, new FileInfo(this.path));
            string text = File.ReadAllText(this.path, Encoding.Latin1);
            File.Delete(this.path);
            return text;
        }

        /// <summary>
        /// Each expected line is wrapped in a preceding "\n" and a trailing ";\n", so it matches
        /// whole statements only. For example, "Length = 16" cannot match "Length = 160". The
        /// wrapping also requires Unix line ends and cannot match the file's very first line.
        /// </summary>
        private static void AssertLines(string text, params string[] lines)
        {
            foreach (string line in lines)
                Assert.Contains("\n" + line + ";\n", text);
        }

        /// <summary>
        /// A '|' follows each text in the order sent, so two messages "A" and "B" give "A|B|", and
        /// StartsWith can check the order.
        /// </summary>
        private string MessageTexts()
        {
            StringBuilder texts = new StringBuilder();
            foreach (IMessage sent in this.messageManager.AllMessages)
                texts.Append(sent.MessageText).Append('|');
            return texts.ToString();
        }

        [Fact]
        public void ExportsCanNetwork()
        {
            string text = Export(Program.BuildNetwork());

            string signal = "fibexData.can.Message(1).Signals(1).";
            // 16383.75 equals 65535 × 0.25, the largest unsigned 16-bit raw value times the
            // signal's Scale with Offset 0.
            AssertLines(text,
                "fibexData.FileInfo.Name = 'powertrain.xml'",
                "fibexData.can.BusName = 'PowertrainCAN'",
                "fibexData.can.BusSpeed = 500000",
                "fibexData.can.Node(2).NodeName = 'Dashboard'",
                "fibexData.can.Message(1).comment = 'Engine data'",
                "fibexData.can.Message(1).SenderName = 'Engine'",
                "fibexData.can.Message(1).Size = 8",
                "fibexData.can.Message(3).ID = 2564485376", // 0x18DAF100 and the extended flag 0x80000000
                signal + "LayoutType = 1",
                signal + "Length = 16",
                signal + "Scale = 0.25",
                signal + "Offset = 0",
                signal + "MinValue = 0",
                signal + "MaxValue = 16383.75",
                signal + "Unit = 'rpm'",
                signal + "Sign = 1",
                signal + "Receiver = {'Dashboard'}",
                "fibexData.can.Message(1).Signals(2).StartBit = 16",
                "fibexData.can.Message(2).Signals(1).Mode = 'M'",
                "fibexData.can.Message(2).Signals(3).Mode = 'm2'",
                "fibexData.can.Message(2).Signals(3).Name = 'Contrast'",
                "fibexData.can.SignalData.SignalName = 'Gear'",
                "fibexData.can.SignalData.ValueNamePairs(3).Name = 'Second'",
                "fibexData.can.SignalData.ValueNamePairs(3).Value = 2",
                "fibexData.can.SignalData.CountValues = 3");
        }

        [Fact]
        public void ExportsAttributesWithTheirDefinitionsOnce()
        {
            string text = Export(Program.BuildNetwork());

            AssertLines(text,
                "fibexData.can.Attributes(1).Name = 'GenMsgCycleTime'",
                "fibexData.can.Attributes(1).DefaultValDouble = 100",
                "fibexData.can.Attributes(2).DefaultValStr = 'cyclic'",
                "fibexData.can.Attributes(3).DefaultValDouble = 1000",
                "fibexData.can.Attributes(5).SignalName = 'EngineSpeed'",
                "fibexData.can.Attributes(5).DefaultValDouble = 800",
                "fibexData.can.Attributes(6).DefaultValDouble = 20",
                "fibexData.can.AttrDefine(3).Type = 3",
                "networkSize(1).AttrCount = 6");
            // Each attribute name must be defined and given a default exactly once, however many
            // messages or signals carry it. \d matches one digit, so only indices 1 to 9 count.
            foreach (string name in new string[] { "GenMsgCycleTime", "GenMsgSendType", "GenSigStartValue" })
            {
                Assert.Single(Regex.Matches(text, @"AttrDefine\(\d\)\.AttrName = '" + name + "';"));
                Assert.Single(Regex.Matches(text, @"AttrDefault\(\d\)\.Name = '" + name + "';"));
            }
        }

        [Fact]
        public void LeavesOutFrameThatCannotBeExportedAndReportsIt()
        {
            // A 128-bit string signal cannot fit Msg's 8 bytes. It is reported as not mapped, and
            // then the whole frame Msg is reported and left out.
            Program.AddSignal(this.model, this.message, null, "Text", EDataTypes.ASCIISTRING, 128, 0);
            Element status = Program.AddMessage(this.model, this.channel, this.sender, this.receiver, "Status", 0x20, 1);
            // "high" is not a number, so the default value is reported, but Status itself is still
            // exported.
            Program.AddSignal(this.model, status, null, "Level", EDataTypes.UINT8, 8, 0).Set("DefaultValue", "high");

            string text = Export(this.model);

            // With only one message left, the generator writes Message without an index, not
            // Message(1).
            AssertLines(text, "fibexData.can.Message.Name = 'Status'", "networkSize(1).MsgCount = 1");
            // The quotes keep names such as MsgCount from matching.
            Assert.DoesNotContain("'Msg'", text);
            // The stub MessageManager joins the texts with ", " after the ID, so "DefaultValue"
            // and "Value was: high" form the third text.
            Assert.StartsWith("CanMMSignalNotMappedToMessage: Text|CanMMCouldNotExportMessage: Msg|"
                + "CanMMCouldNotInterpretValue: DefaultValue, Value was: high", MessageTexts());
            Assert.Equal(3, this.messageManager.AllMessages.Count);
        }

        [Fact]
        public void CarriesLogMessagesIntoFile()
        {
            // Sent before the export, so it must be copied into the file even though no data model
            // is exported.
            this.messageManager.SendMessage(MessageIDList.CanMMGeneric, MessagePriority.ERROR, this, "read", "failed");

            string text = Export(null);

            // ID 0 and Type 1 are the positions of CanMMGeneric and ERROR in their enums. Source
            // is the sender's type name, as the stub MessageManager records it.
            AssertLines(text,
                "fibexData.LogMessage.ID = 0",
                "fibexData.LogMessage.Type = 1",
                "fibexData.LogMessage.TypeTxt = 'ERROR'",
                "fibexData.LogMessage.Source = 'CANMMDataGeneratorTests'",
                "fibexData.LogMessage.Message = 'CanMMGeneric: read, failed'",
                "logSize = 1");
        }

        [Fact]
        public void WritesFileWithoutDataModel()
        {
            // A null model still produces a file: networkSize is written as the empty MATLAB
            // array, and nothing is logged.
            string text = Export(null);

            Assert.DoesNotContain("fibexData.", text);
            AssertLines(text, "networkSize = []", "logSize = 0");
            Assert.Empty(this.messageManager.AllMessages);
        }

        [Fact]
        public void WrittenFileIsMatlabFunctionReturningItsData()
        {
            // IDs 0 to 4 differ from Msg's 0x10, so together with the constructor's message
            // MsgCount becomes 6.
            for (int i = 0; i < 5; i++)
                Program.AddMessage(this.model, this.channel, this.sender, this.receiver, "Msg" + i, (uint)i, 8);

            string text = Export(this.model);

            Assert.StartsWith("function [fibexData, networkSize, logSize] = " + this.fileName + "()\n", text);
            Assert.Contains(this.path, text);
            Assert.DoesNotContain("%--", text);
            // The progress counter must be set before the first status update uses it.
            Assert.True(text.IndexOf("OPTS.step = 0;") < text.IndexOf("OPTS = i_waitbar2(OPTS);"));
            AssertLines(text, "networkSize(1).MsgCount = 6", "logSize = 0");
            // The helper function is appended after the main function's code, and the file ends
            // with "end".
            Assert.Contains("\nfunction OPTS = i_waitbar2(OPTS)\n", text);
            Assert.EndsWith("\nend\n", text);
            Assert.Empty(this.messageManager.AllMessages);
        }

        [Fact]
        public void WritesDoublesInFull()
        {
            Element current = Program.AddSignal(this.model, this.message, null, "Current", EDataTypes.UINT16, 16, 0);
            // The two numbers are given as offset first and then factor, as the expected Offset
            // 0.0625 and Scale 0.0001 show. 0.0001 must appear in decimal form.
            Program.AddLinearConversion(this.model, current, "A", 0.0625, 0.0001);

            string text = Export(this.model);

            AssertLines(text, "fibexData.can.Message.Signals.Scale = 0.0001", "fibexData.can.Message.Signals.Offset = 0.0625");
        }

        [Fact]
        public void ValueNamesComeOnlyFromClosedSingleValuesOfIntegerSignals()
        {
            // Of the four State entries, the entry with an open upper limit and the entry with an
            // upper limit of 5.0 are not single closed values and are dropped. That leaves -1 and
            // 7.
            Element table = Program.AddValueTable(this.model, Program.AddSignal(this.model, this.message, null, "State", EDataTypes.INT8, 8, 0));
            Program.AddValueName(this.model, table, -1, "Error");
            Program.AddValueName(this.model, table, 1, "Open").Set("UpperLimitIntervalType", EIntervalType.OPEN);
            Program.AddValueName(this.model, table, 2, "Range").Set("UpperLimit", 5.0);
            // A value name without text is written with its value as the name, as '7'.
            Program.AddValueName(this.model, table, 7, null).Set("CompuConst_V", 7.0);
            Element ratio = Program.AddSignal(this.model, this.message, null, "Ratio", EDataTypes.FLOAT32, 32, 8);
            // Ratio is a FLOAT32 signal, so its value table produces no SignalData. The single
            // remaining block is therefore written without an index.
            Program.AddValueName(this.model, Program.AddValueTable(this.model, ratio), 0, "Zero");

            string text = Export(this.model);

            AssertLines(text,
                "fibexData.can.SignalData.SignalName = 'State'",
                "fibexData.can.SignalData.ValueNamePairs(1).Name = 'Error'",
                "fibexData.can.SignalData.ValueNamePairs(1).Value = -1",
                "fibexData.can.SignalData.ValueNamePairs(2).Name = '7'",
                "fibexData.can.SignalData.ValueNamePairs(2).Value = 7",
                "fibexData.can.SignalData.CountValues = 2");
        }

        [Fact]
        public void LimitsComeFromTheWidestValidConstraints()
        {
            Element speed = Program.AddSignal(this.model, this.message, null, "Speed", EDataTypes.UINT8, 8, 0);
            Element conversion = Program.AddLinearConversion(this.model, speed, "km/h", 0, 1);
            // The two valid constraints give the lowest lower limit, -10, and the highest upper
            // limit, 100. The NOT_VALID range -500 to 500 is ignored even though it is wider.
            Program.AddScaleConstraint(this.model, conversion, 0, 100);
            Program.AddScaleConstraint(this.model, conversion, -10, 50);
            Program.AddScaleConstraint(this.model, conversion, -500, 500).Set("ValidityType", EScaleConstraintValidityType.NOT_VALID);

            string text = Export(this.model);

            AssertLines(text, "fibexData.can.Message.Signals.MinValue = -10", "fibexData.can.Message.Signals.MaxValue = 100");
        }

        [Fact]
        public void SignAndExportFollowTheCodedDataType()
        {
            Program.AddSignal(this.model, this.message, null, "Signed", EDataTypes.INT16, 16, 0);
            Program.AddSignal(this.model, this.message, null, "Real", EDataTypes.FLOAT32, 32, 16);
            Program.AddSignal(this.model, this.message, null, "Bytes", EDataTypes.BYTEFIELD, 64, 0);

            string text = Export(this.model);

            // INT16 gives Sign -1, FLOAT32 gives 2 and BYTEFIELD gives 1.
            AssertLines(text,
                "fibexData.can.Message.Signals(1).Sign = -1",
                "fibexData.can.Message.Signals(2).Sign = 2",
                "fibexData.can.Message.Signals(3).Sign = 1",
                "fibexData.can.Message.Signals(3).Length = 64");
            // Bytes spans all 64 bits and overlaps the other two signals, yet nothing is logged.
            Assert.Empty(this.messageManager.AllMessages);
        }

        [Fact]
        public void SeveralTimingsAreNumberedAfterTheMainTiming()
        {
            // Seconds are written as milliseconds: 0.05 becomes 50 and the starting time range
            // 0.01 becomes 10.
            Program.AddCycleTime(this.model, this.message, 0.05).Set("StartingTimeRange", 0.01);
            // Built by hand: CreateElement registers the element with the model, and AddChild
            // links it under the message on both sides.
            Element debounce = this.model.CreateElement(EElementType.FAULT_CONFINEMENT_TIMING_SPECIFICATION, "Debounce");
            this.message.AddChild(debounce).Set("DebounceTimeRange", 0.002);

            string text = Export(this.model);

            // Attributes 1 and 2 hold the defaults, 0 and 'triggered'. The two timings are
            // numbered 2 and 3 in the order they were added, and the debounce range 0.002 s
            // becomes 2.
            AssertLines(text,
                "fibexData.can.Attributes(1).Name = 'GenMsgDebounceTimeRange'",
                "fibexData.can.Attributes(1).DefaultValDouble = 0",
                "fibexData.can.Attributes(2).DefaultValStr = 'triggered'",
                "fibexData.can.Attributes(3).Name = 'GenMsgCycleTime2'",
                "fibexData.can.Attributes(3).DefaultValDouble = 50",
                "fibexData.can.Attributes(4).Name = 'GenMsgSendType2'",
                "fibexData.can.Attributes(5).Name = 'GenMsgDelayTime2'",
                "fibexData.can.Attributes(5).DefaultValDouble = 10",
                "fibexData.can.Attributes(6).Name = 'GenMsgDebounceTimeRange3'",
                "fibexData.can.Attributes(6).DefaultValDouble = 2",
                "fibexData.can.AttrDefine(7).AttrName = 'GenMsgSendType3'");
        }

        [Fact]
        public void StatusLineFollowsEveryFifthElement()
        {
            // "" + i turns the number into the string that the params array expects.
            for (int i = 1; i <= 11; i++)
                this.messageManager.SendMessage(MessageIDList.CanMMGeneric, MessagePriority.IMPORTANT, this, "" + i);

            string text = Export(null);

            // With 11 elements, a status update follows only the 5th and 10th, so exactly two
            // updates appear.
            Assert.Equal(2, Regex.Matches(text, @"OPTS = i_waitbar2\(OPTS\);").Count);
            Assert.Contains("fibexData.LogMessage(10).Message = 'CanMMGeneric: 10';\n\nOPTS = i_waitbar2(OPTS);", text);
        }

        [Fact]
        public void StringsAreQuotedForMatlab()
        {
            // The LongNameDe text becomes the comment even though an English name is also set. Its
            // apostrophe and newline test MATLAB quoting.
            this.message.Set("LongNameDe", "Fahrer's\nTür").Set("LongNameEn", "Driver");
            Program.AddMessage(this.model, this.channel, Program.AddNode(this.model, this.channel, "Driver's"), this.receiver, "Seat", 0x11, 8);

            string text = Export(this.model);

            // A single quote is doubled inside MATLAB strings, and the newline is written as the
            // two characters \n inside sprintf. The node name gets the same doubling in
            // MsgSendNodes.
            AssertLines(text, "fibexData.can.Message(1).comment = sprintf('Fahrer''s\\nTür')",
                "fibexData.can.Message(2).MsgSendNodes = {'Driver''s'}");
        }
    }
}
