/// <summary>
/// Who a profile, leaderboard row, session user or session score belongs to, as the server sends
/// it: the ids, the name and the district. setMode picks the id the player is shown under.
/// </summary>
public class PB_Identity {
	public string userId;
	public string mode;
	public string first_name;
	public string last_name;
	public string deviceId;
	public string fbId;
	public string district;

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
