/// <summary>
/// Holds one player's result for a round: identity, email and district, the numbers score, xp and
/// hp, a start time, a bet amount and two free-form key/value tables. copy merges another result
/// into this one, and setMode picks userId and mode from deviceId, fbId and the login state in
/// PlayblazerManager. The finalizer clears the fields through release, and console logs them.
/// Numeric fields start at -1, and strings and tables start at null.
/// </summary>
public class PB_RoundScore {
	public string userId;
	public string first_name;
	public string last_name;
	public string deviceId;
	public string fbId;
	public string mode;
	public string email;
	public string district;
	/// <summary>
	/// -1 is the starting value for score, xp, hp and bet_amount, but copy does not treat it as
	/// unset.
	/// </summary>
	public float score = -1;
	public float xp = -1;
	public float hp = -1;
	public string start_time;
	public int bet_amount = -1;
	public System.Collections.Hashtable extras = null;
	public System.Collections.Hashtable custom = null;
	public PB_RoundScore() {
		userId			= null;
		first_name		= null;
		last_name		= null;
		deviceId		= null;
		fbId			= null;
		mode			= null;
		email			= null;
		district		= null;
		score			= -1;
		xp				= -1;
		hp				= -1;
		start_time		= null;
		bet_amount		= -1;
		extras			= null;
		custom			= null;
	}

	// ------------------------------------------------------------------

	public void copy(PB_RoundScore roundScore) {
		// A null argument does nothing; for a non-null one, a null string field keeps this
		// object's value.
		if(roundScore != null) {
			if(roundScore.userId != null) {
				this.userId = string.Empty + roundScore.userId;
			}
			if(roundScore.first_name != null) {
				this.first_name = string.Empty + roundScore.first_name;
			}
			if(roundScore.last_name != null) {
				this.last_name = string.Empty + roundScore.last_name;
			}
			if(roundScore.deviceId != null) {
				this.deviceId = string.Empty + roundScore.deviceId;
			}
			if(roundScore.fbId != null) {
				this.fbId = string.Empty + roundScore.fbId;
			}
			if(roundScore.mode != null) {
				this.mode = string.Empty + roundScore.mode;
			}
			if(roundScore.email != null) {
				this.email = string.Empty + roundScore.email;
			}
			if(roundScore.district != null) {
				this.district = string.Empty + roundScore.district;
			}
				// Unlike the strings, score, xp and hp are copied unconditionally, so a source
				// still holding -1 overwrites a value already set here; bet_amount below behaves
				// the same way.
				this.score = roundScore.score;
				this.xp = roundScore.xp;
				this.hp = roundScore.hp;
			if(roundScore.start_time != null) {
				this.start_time = string.Empty + roundScore.start_time;
			} 
				this.bet_amount = roundScore.bet_amount;

			if(roundScore.extras != null) {
				if(this.extras == null) {
					this.extras = new System.Collections.Hashtable();
				}
				// Keys are cast to string and values stored as ToString() text. An existing key is
				// removed first because Hashtable.Add rejects duplicates, so the source value wins
				// and keys absent from the source survive.
				foreach (string i in roundScore.extras.Keys) {
					if(this.extras.ContainsKey(i)) {
						this.extras.Remove(i);
					}
					this.extras.Add(i, roundScore.extras[i].ToString());
				}
			}
			if(roundScore.custom != null) {
				if(this.custom == null) {
					this.custom = new System.Collections.Hashtable();
				}
				// custom is merged the same way, with the same need for string keys and non-null
				// values.
				foreach (string i in roundScore.custom.Keys) {
					if(this.custom.ContainsKey(i)) {
						this.custom.Remove(i);
					}
					this.custom.Add(i, roundScore.custom[i].ToString());
				}
			}
		}
	}

	// ------------------------------------------------------------------

	public void setMode() {
		// Example: with deviceId D, fbId F and login id F in fb mode, the first test fails and the
		// second sets userId F and mode fb. With login id D in fb mode, neither test matches and
		// the fallback still picks F because fbId is tried first.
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

	// ------------------------------------------------------------------

	private void release() {
		userId			= null;
		first_name		= null;
		last_name		= null;
		deviceId		= null;
		fbId			= null;
		mode			= null;
		email			= null;
		district		= null;
		score			= -1;
		xp				= -1;
		hp				= -1;
		start_time		= null;
		bet_amount		= -1;
		extras			= null;
		custom			= null;
	}

	// ------------------------------------------------------------------

	~PB_RoundScore() {
		release();
	}

	public void console() {
		PlayblazerManager.PB_DebugLog("class        := " + this.GetType().ToString());
		PlayblazerManager.PB_DebugLog("userId       := " + this.userId);
		PlayblazerManager.PB_DebugLog("first_name   := " + this.first_name);
		PlayblazerManager.PB_DebugLog("last_name    := " + this.last_name);
		PlayblazerManager.PB_DebugLog("deviceId     := " + this.deviceId);
		PlayblazerManager.PB_DebugLog("fbId         := " + this.fbId);
		PlayblazerManager.PB_DebugLog("mode         := " + this.mode);
		PlayblazerManager.PB_DebugLog("email        := " + this.email);
		PlayblazerManager.PB_DebugLog("district     := " + this.district);
		PlayblazerManager.PB_DebugLog("score        := " + this.score);
		PlayblazerManager.PB_DebugLog("xp           := " + this.xp);
		PlayblazerManager.PB_DebugLog("hp           := " + this.hp);
		PlayblazerManager.PB_DebugLog("start_time   := " + this.start_time);
		PlayblazerManager.PB_DebugLog("bet_amount   := " + this.bet_amount);
		// Each table is logged only when it exists.
		if(this.extras != null) {
			PlayblazerManager.PB_DebugLog("---------- extras ----------");
			PlayblazerManager.PB_DebugLog(this.extras);
			PlayblazerManager.PB_DebugLog("----------------------------");
		}
		if(this.custom != null) {
			PlayblazerManager.PB_DebugLog("---------- custom ----------");
			PlayblazerManager.PB_DebugLog(this.custom);
			PlayblazerManager.PB_DebugLog("----------------------------");
		}
	}
}
