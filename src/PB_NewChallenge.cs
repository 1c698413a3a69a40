/// <summary>
/// A challenge that opens a session: the sender's reply (to, your_profile_score, wallet) or the
/// notification the opponent gets (from, score); -1 and null mark a value never sent.
/// </summary>
public class PB_NewChallenge {
	public string sessId;
	public string yourState;
	public string oppnState;
	/// <summary>
	/// Session scores are ints here while oppnScore is a float, the same types PB_ChallengeReply
	/// uses.
	/// </summary>
	public int yourSessScore = -1;
	public int oppnSessScore = -1;
	public float oppnScore = -1;
	public string timeStr;
	public long timeStamp = -1;
	public int bet_amount = -1;
	public float currency = -1;
	public PB_User from = null;
	public PB_User to = null;
	public PB_ProfileScore your_profile_score = null;
	public System.Collections.Hashtable custom = null;

	// ------------------------------------------------------------------

	public void console() {
		// Writes the challenge through PB_DebugLog, one name := value line per field, so nothing
		// appears while the manager's logging is off.
		PlayblazerManager.PB_DebugLog("class        := " + this.GetType().ToString());
		PlayblazerManager.PB_DebugLog("sessId       := " + this.sessId);
		PlayblazerManager.PB_DebugLog("yourState    := " + this.yourState);
		PlayblazerManager.PB_DebugLog("oppnState    := " + this.oppnState);
		PlayblazerManager.PB_DebugLog("yourSessScore := " + this.yourSessScore);
		PlayblazerManager.PB_DebugLog("oppnSessScore := " + this.oppnSessScore);
		PlayblazerManager.PB_DebugLog("oppnScore    := " + this.oppnScore);
		PlayblazerManager.PB_DebugLog("timeStr      := " + this.timeStr);
		PlayblazerManager.PB_DebugLog("timeStamp    := " + this.timeStamp);
		PlayblazerManager.PB_DebugLog("bet_amount   := " + this.bet_amount);
		PlayblazerManager.PB_DebugLog("currency     := " + this.currency);
		// Each user prints only its mode and userId, and only when that user is present.
		if(this.from != null) {
			PlayblazerManager.PB_DebugLog("from         := " + this.from.mode + " " + this.from.userId);
		}
		if(this.to != null) {
			PlayblazerManager.PB_DebugLog("to           := " + this.to.mode + " " + this.to.userId);
		}
		// The profile score prints its own block of lines through PB_ProfileScore.console.
		if(this.your_profile_score != null) {
			this.your_profile_score.console();
		}
		// Custom entries print one per line between the two rulers, in Hashtable order, which is
		// not fixed.
		if(this.custom != null) {
			PlayblazerManager.PB_DebugLog("---------- custom ----------");
			PlayblazerManager.PB_DebugLog(this.custom);
			PlayblazerManager.PB_DebugLog("----------------------------");
		}
	}
}
