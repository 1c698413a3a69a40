namespace Async
{
    /// <summary>
    /// One open match against another player. NewMatch means the first move is still to be sent;
    /// Active means it is this player's turn.
    /// </summary>
    public class MatchData
    {
        public string SessionID;
        public bool NewMatch;
        public bool Active;
        public PB_Profile profile;
        public float OpDistance;
    }
}
