namespace Welderix.Util
{
    /// <summary>
    /// Base of every message sent through the MessageRouter. Handlers are picked by the message's
    /// own type, so each kind of message is a class of its own.
    /// </summary>
    public abstract class Message
    {
        /// <summary>
        /// Who sent the message; null when the sender did not say.
        /// </summary>
        public class Header
        {
            public readonly object Sender;

            public Header() { }

            public Header(object sender)
            {
                Sender = sender;
            }
        }

        public readonly Header header;

        protected Message() : this(new Header()) { }

        protected Message(Header h)
        {
            header = h;
        }
    }
}
