/// <summary>
/// One player's total in a session, merged into the matching session user once read.
/// </summary>
public class PB_SessionScore {
	public string userId;
	public string mode;
	public string first_name;
	public string last_name;
	public string deviceId;
	public string fbId;
	public string email;
	public string district;
	public float score = -1;

	// ------------------------------------------------------------------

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
