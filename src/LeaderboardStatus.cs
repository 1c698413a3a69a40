/// <summary>
/// Three leaderboard states: ready, or still waiting for a score or a distance.
/// </summary>
public enum LeaderboardStatus
{
    READY,
    SCORE_PENDING,
    DISTANCE_PENDING
}
