/// <summary>
/// A player's profile scores; request_index tells which score request the reply answers.
/// </summary>
public class PB_ProfileScore {
	/// <summary>
	/// Stays -1 when the reply does not say which request it answers.
	/// </summary>
	public int request_index = -1;
	public int level = -1;
	public int played = -1;
	public int wins = -1;
	public int losses = -1;
	public float xp = -1;
	public float hp = -1;
	public float rp = -1;
	public float level_completion = -1;

	// ------------------------------------------------------------------

	public void console() {
		// Writes each score through PB_DebugLog as one name := value line, so nothing appears
		// while the manager's logging is off; fields the server never sent print as -1.
		PlayblazerManager.PB_DebugLog("class        := " + this.GetType().ToString());
		PlayblazerManager.PB_DebugLog("request_index := " + this.request_index);
		PlayblazerManager.PB_DebugLog("level        := " + this.level);
		PlayblazerManager.PB_DebugLog("played       := " + this.played);
		PlayblazerManager.PB_DebugLog("wins         := " + this.wins);
		PlayblazerManager.PB_DebugLog("losses       := " + this.losses);
		PlayblazerManager.PB_DebugLog("xp           := " + this.xp);
		PlayblazerManager.PB_DebugLog("hp           := " + this.hp);
		PlayblazerManager.PB_DebugLog("rp           := " + this.rp);
		PlayblazerManager.PB_DebugLog("level_completion := " + this.level_completion);
	}
}
