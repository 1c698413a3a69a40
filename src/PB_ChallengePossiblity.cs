/// <summary>
/// Whether a challenge may be sent to a player; sessId names the session already open with them,
/// whose rounds come in roundScore_1 and roundScore_2.
/// </summary>
public class PB_ChallengePossiblity {
	public bool bCanChallenge = false;
	public string sessId;
	public PB_RoundScore roundScore_1 = null;
	public PB_RoundScore roundScore_2 = null;
}
