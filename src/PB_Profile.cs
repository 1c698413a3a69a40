/// <summary>
/// A player's profile as the server sends it: identity attributes, profile scores, wallet and the
/// sessions still open; -1 in the numbers and null in the references mark a value never sent.
/// </summary>
public class PB_Profile {
	public string userId;
	public string mode;
	public string first_name;
	public string last_name;
	public string deviceId;
	public string fbId;
	public string icon_url;
	public string district;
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

	// ------------------------------------------------------------------

	/// <summary>
	/// Same identity choice as for a round score: the logged-in id first, then the social id, then
	/// the device id.
	/// </summary>
	public void setMode() {
		if(this.deviceId != null && PlayblazerManager.USER_LOGIN_ID == this.deviceId && 
			PlayblazerManager.USER_LOGIN_MODE == "guest")/* guest user - draw data */ {
			this.userId = this.deviceId;
			this.mode = "guest";
		} else if(this.fbId != null && PlayblazerManager.USER_LOGIN_ID == this.fbId && 
			PlayblazerManager.USER_LOGIN_MODE == "fb")/* fb user - draw data */ {
			this.userId = this.fbId;
			this.mode = "fb";
		} else/* no user specified - draw data */ {
			if(this.fbId != null) {
				this.userId = this.fbId;
				this.mode = "fb";
			} else if(this.deviceId != null) {
				this.userId = this.deviceId;
				this.mode = "guest";
			}
		}
	}
}
