/// <summary>
/// A player's leaderboard: their own row, the global rows and their friends' rows.
/// </summary>
public class PB_UserLeaderboard {
	public PB_Score you = null;
	public System.Collections.Generic.List<PB_Score> global = null;
	public System.Collections.Generic.List<PB_Score> friends = null;
}
