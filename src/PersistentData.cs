using System.Collections.Generic;

/// <summary>
/// Match state kept across scene loads: the opponent and session of the match being played, the
/// move waiting to be sent (-1 when none) and the player's open matches.
/// </summary>
public static class PersistentData
{
    public static PB_Profile Opponent;
    public static string SessionID = string.Empty;
    public static float OpponentDistance;

    public static int MatchScore = -1;
    public static int MatchSparksCollected = -1;
    public static int MatchDistance = -1;
    public static List<ScoreBonus> MatchScoreBonus = new List<ScoreBonus>();

    public static List<Async.MatchData> ActiveSessions = new List<Async.MatchData>();
}
