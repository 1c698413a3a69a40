/// <summary>
/// A player's results in the last weekly league. In win_list and loss_list each opponent's
/// yourSessScore holds the wins and session_score the losses against them.
/// </summary>
public class PB_WeeklyResults {
	public int league_id = -1;
	public int total_played = -1;
	public int total_wins = -1;
	public int total_losses = -1;
	public int total_oppn = -1;
	public float win_percentage = -1;
	public int bets_played = -1;
	public int bets_wins = -1;
	public int bets_losses = -1;
	public float bets_earnings = -1;
	public System.Collections.Generic.List<PB_User> win_list = null;
	public System.Collections.Generic.List<PB_User> loss_list = null;
}
