/*
 * Collects per-network counts while messages and signal-data entries are generated, then renders
 * them as assignment lines into networkSize(n). Each MessageAdded or SignalDataAdded call appends
 * one entry. The list lengths therefore give the message and signal-data counts, and the entries
 * themselves give the per-item sizes.
 */
using System.Collections.Generic;
using System.Text;

namespace torneTec.fibex.canMMDataGenerator
{
    internal class ChannelMetaInfo
    {
        /// <summary>
        /// Write-only; it stays 0 if never set and is printed as AttrCount.
        /// </summary>
        private int numberOfAttributes;
        private IList<int> messageSignalList;
        private IList<int> signalDataList;

        public int NumberOfAttributes
        {
            set { this.numberOfAttributes = value; }
        }

        public ChannelMetaInfo()
        {
            this.messageSignalList = new List<int>();
            this.signalDataList = new List<int>();
        }

        public void MessageAdded(int numberOfContainedSignals)
        {
            this.messageSignalList.Add(numberOfContainedSignals);
        }

        public void SignalDataAdded(int numOfValues)
        {
            this.signalDataList.Add(numOfValues);
        }

        /// <summary>
        /// Vectors are printed space-separated. After every tenth value, a "..." continuation and
        /// an indentation start a new line; for example, 12 entries print ten values, a break, then
        /// two values before " ];". With no entries the vector prints as "[ ];". Both vectors
        /// follow the same layout, each followed by an empty line.
        /// </summary>
        public string ToString(int networkIdx)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("networkSize(" + networkIdx + ").MsgCount = " + this.messageSignalList.Count + ";");
            sb.AppendLine("networkSize(" + networkIdx + ").AttrCount = " + this.numberOfAttributes + ";");
            sb.Append("networkSize(" + networkIdx + ").MsgSignalCount = [");
            for (int i = 0; i < this.messageSignalList.Count; i++)
            {
                sb.Append(this.messageSignalList[i] + " ");

                if ((i + 1) % 10 == 0)
                {
                    sb.AppendLine("...");
                    sb.Append("                                ");
                }
            }
            sb.AppendLine(" ];");
            sb.AppendLine();

            sb.AppendLine("networkSize(" + networkIdx + ").SgnDataCount = " + this.signalDataList.Count + ";");
            sb.Append("networkSize(" + networkIdx + ").SgnDataVNPCount = [");
            for (int i = 0; i < this.signalDataList.Count; i++)
            {
                sb.Append(this.signalDataList[i] + " ");

                if ((i + 1) % 10 == 0)
                {
                    sb.AppendLine("...");
                    sb.Append("                                ");
                }
            }
            sb.AppendLine(" ];");
            sb.AppendLine();

            return sb.ToString();
        }
    }
}
