namespace Robomodo.Util
{
    /// <summary>
    /// The same message type under the library's other namespace: a Robomodo.Util message is a
    /// Welderix.Util message, so both kinds travel through the one router.
    /// </summary>
    public abstract class Message : Welderix.Util.Message
    {
        protected Message() { }

        protected Message(Header h) : base(h) { }
    }
}
