/// <summary>
/// A player's profile as the server sends it: identity attributes, profile scores, wallet and the
/// sessions still open; -1 in the numbers and null in the references mark a value never sent.
/// </summary>
public class PB_Profile : PB_Identity {
	public string icon_url;
	public string login_status;
	public string timer_id;
	public int level = -1;
	public int played = -1;
	public int wins = -1;
	public int losses = -1;
	public float xp = -1;
	public float hp = -1;
	public float rp = -1;
	public float level_completion = -1;
	public float currency = -1;
	public System.Collections.Hashtable extras = null;
	public System.Collections.Generic.List<PB_Session> active_sessions = null;
}
