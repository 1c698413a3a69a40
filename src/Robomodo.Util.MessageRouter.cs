namespace Robomodo.Util
{
    /// <summary>
    /// The Welderix.Util router under this namespace's name: Instance and Handler are the same
    /// router and handler, so messages cross between files that import either namespace.
    /// </summary>
    public abstract class MessageRouter : Welderix.Util.MessageRouter
    {
    }
}
