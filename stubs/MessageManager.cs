// Stand-in for the FlexRayMM host program: the MessageManager interfaces that CANMMDataGenerator calls,
// and a plain message manager that keeps the messages sent to it.
using System.Collections.Generic;
using torneTec.FlexRayMM.MessageManager.Interfaces;

namespace torneTec.FlexRayMM.MessageManager.Interfaces
{
    public enum MessageIDList
    {
        CanMMGeneric,
        CanMMCouldNotExportMessage,
        CanMMSignalNotMappedToMessage,
        CanMMCouldNotInterpretValue
    }

    public enum MessagePriority
    {
        IMPORTANT,
        ERROR,
        CRITICAL
    }

    public interface IMessage
    {
        MessageIDList MessageID { get; }

        MessagePriority Priority { get; }

        string PriorityText { get; }

        string SourceModul { get; }

        string MessageText { get; }
    }

    public interface IMessageManagerMessageSaver
    {
        void SendMessage(MessageIDList messageId, MessagePriority priority, object source, params string[] texts);
    }

    public interface IMessageManagerMessageProvider
    {
        IList<IMessage> AllMessages { get; }
    }
}

namespace torneTec.FlexRayMM.MessageManager
{
    public class MessageManager : IMessageManagerMessageSaver, IMessageManagerMessageProvider
    {
        private List<IMessage> messages = new List<IMessage>();

        public void SendMessage(MessageIDList messageId, MessagePriority priority, object source, params string[] texts)
        {
            string text = messageId + ": " + string.Join(", ", texts);
            this.messages.Add(new Message(messageId, priority, source.GetType().Name, text));
        }

        public IList<IMessage> AllMessages
        {
            get { return this.messages; }
        }
    }

    public class Message : IMessage
    {
        private MessageIDList messageId;
        private MessagePriority priority;
        private string sourceModul;
        private string messageText;

        public Message(MessageIDList messageId, MessagePriority priority, string sourceModul, string messageText)
        {
            this.messageId = messageId;
            this.priority = priority;
            this.sourceModul = sourceModul;
            this.messageText = messageText;
        }

        public MessageIDList MessageID
        {
            get { return this.messageId; }
        }

        public MessagePriority Priority
        {
            get { return this.priority; }
        }

        public string PriorityText
        {
            get { return this.priority.ToString(); }
        }

        public string SourceModul
        {
            get { return this.sourceModul; }
        }

        public string MessageText
        {
            get { return this.messageText; }
        }
    }
}
