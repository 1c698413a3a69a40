/// <summary>
/// A global leaderboard: player rows or district rows, in rank order.
/// </summary>
public class PB_GlobalLeaderboard {
	public System.Collections.Generic.List<PB_Score> all = null;
}
