/// <summary>
/// Ordered: every status from READY on means matchmaking is available.
/// </summary>
public enum MatchmakingStatus
{
    OFFLINE,
    READY,
    SEARCHING_FOR_OPPONENT,
    CHECKING_CAN_PLAY,
    WAITING_FOR_SEND_FIRST_MOVE,
    WAITING_FOR_SEND_REPLY
}
