/// <summary>
/// One leaderboard row: a player (or a district) with its ranks and figures; -1 marks a value
/// never sent.
/// </summary>
public class PB_Score : PB_Identity {
	public string icon_url;
	public int rank = -1;
	public int rank_friends = -1;
	public int rank_global = -1;
	public int level = -1;
	public int wins = -1;
	public int played = -1;
	public float rp = -1;
	public float ratio = -1;
	public float best = -1;
	public float distance = -1;

	// ------------------------------------------------------------------

	public void console() {
		// Dumps the row through PB_DebugLog, one name := value line per field, so nothing appears
		// while the manager's logging is off.
		PlayblazerManager.PB_DebugLog("class        := " + this.GetType().ToString());
		// userId and mode are the inherited identity fields. They hold the server's values or what
		// setMode chose, and stay null if neither set them.
		PlayblazerManager.PB_DebugLog("userId       := " + this.userId);
		PlayblazerManager.PB_DebugLog("mode         := " + this.mode);
		PlayblazerManager.PB_DebugLog("first_name   := " + this.first_name);
		PlayblazerManager.PB_DebugLog("last_name    := " + this.last_name);
		PlayblazerManager.PB_DebugLog("icon_url     := " + this.icon_url);
		PlayblazerManager.PB_DebugLog("district     := " + this.district);
		// All three ranks print even when the server sent only some; any that were never sent read
		// -1.
		PlayblazerManager.PB_DebugLog("rank         := " + this.rank);
		PlayblazerManager.PB_DebugLog("rank_friends := " + this.rank_friends);
		PlayblazerManager.PB_DebugLog("rank_global  := " + this.rank_global);
		PlayblazerManager.PB_DebugLog("level        := " + this.level);
		PlayblazerManager.PB_DebugLog("wins         := " + this.wins);
		PlayblazerManager.PB_DebugLog("played       := " + this.played);
		PlayblazerManager.PB_DebugLog("rp           := " + this.rp);
		PlayblazerManager.PB_DebugLog("ratio        := " + this.ratio);
		PlayblazerManager.PB_DebugLog("best         := " + this.best);
		PlayblazerManager.PB_DebugLog("distance     := " + this.distance);
	}
}
