/// <summary>
/// The answer to a challenge, which closes the round: both scores, the result and the bet
/// figures; -1 and null mark a value never sent.
/// </summary>
public class PB_ChallengeReply {
	public string sessId;
	public string yourState;
	public string oppnState;
	public int yourSessScore = -1;
	public int oppnSessScore = -1;
	public float yourScore = -1;
	public float oppnScore = -1;
	public string result;
	public string timeStr;
	public long timeStamp = -1;
	public int bet_amount = -1;
	public int total_bet_amount = -1;
	public float earnings = -1;
	public float currency = -1;
	public PB_User from = null;
	public PB_ProfileScore your_profile_scores = null;
	public System.Collections.Hashtable custom = null;
}
