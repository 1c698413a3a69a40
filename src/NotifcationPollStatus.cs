/// <summary>
/// Four states for notification polling: offline, ready, pending, block.
/// </summary>
public enum NotifcationPollStatus
{
    OFFLINE,
    READY,
    PENDING,
    BLOCK
}
