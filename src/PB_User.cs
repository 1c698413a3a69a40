/// <summary>
/// One player of a session or of a weekly result list; -1 in the numbers and null in the
/// references mark a value never sent.
/// </summary>
public class PB_User : PB_Identity {
	public string email;
	public string icon_url;
	public string state;
	public int level = -1;
	public int played = -1;
	public int wins = -1;
	public int losses = -1;
	public float xp = -1;
	public float hp = -1;
	public float rp = -1;
	public int session_score = -1;
	public int yourSessScore = -1;
	public System.Collections.Hashtable extras = null;

	// ------------------------------------------------------------------

	/// <summary>
	/// Takes the session score of this user; names and ids are merged, a null source keeping this
	/// user's value.
	/// </summary>
	public void copyUser(PB_SessionScore sessScore) {
		if(sessScore == null) {
			return;
		}
		copyIdentity(sessScore.userId, sessScore.mode, sessScore.first_name, sessScore.last_name,
			sessScore.deviceId, sessScore.fbId, sessScore.email, sessScore.district);
		this.session_score = (int)sessScore.score;
	}

	/// <summary>
	/// Takes the names and ids of this user's round, merged as for a session score.
	/// </summary>
	public void copyUser(PB_RoundScore round) {
		if(round == null) {
			return;
		}
		copyIdentity(round.userId, round.mode, round.first_name, round.last_name,
			round.deviceId, round.fbId, round.email, round.district);
	}

	private void copyIdentity(string userId, string mode, string first_name, string last_name,
		string deviceId, string fbId, string email, string district) {
		if(userId != null) {
			this.userId = string.Empty + userId;
		}
		if(mode != null) {
			this.mode = string.Empty + mode;
		}
		if(first_name != null) {
			this.first_name = string.Empty + first_name;
		}
		if(last_name != null) {
			this.last_name = string.Empty + last_name;
		}
		if(deviceId != null) {
			this.deviceId = string.Empty + deviceId;
		}
		if(fbId != null) {
			this.fbId = string.Empty + fbId;
		}
		if(email != null) {
			this.email = string.Empty + email;
		}
		if(district != null) {
			this.district = string.Empty + district;
		}
	}
}
