/// <summary>
/// Holds one friend's profile for display, merges updates into an existing record and picks which
/// identifier stands for the friend. copyFriend overlays only the fields the source actually has.
/// setPicture keeps or rejects a texture by its size. setMode derives userId and mode from
/// deviceId, fbId and the login state held in PlayblazerManager. Strings start null and level_count
/// starts at -1, which the copy step treats as unset; the finalizer clears the fields through
/// release, and console prints them through PB_DebugLog.
/// </summary>
public class PB_Friend {
	public string status;
	public string userId;
	public string mode;
	public string first_name;
	public string last_name;
	public string deviceId;
	public string fbId;
	public string icon_url;
	public string district;
	public UnityEngine.Texture2D picture;

	/// <summary>
	/// -1 marks an unknown count; copyFriend copies only values of 0 or more, so a source still at
	/// -1 leaves this object's count in place.
	/// </summary>
	public int level_count = -1;
	public bool is_silhouette = false;

	// ------------------------------------------------------------------

	public PB_Friend() {
		status		= null;
		userId		= null;
		mode		= null;
		first_name	= null;
		last_name	= null;
		deviceId	= null;
		fbId		= null;
		icon_url	= null;
		picture 	= null;
		district	= null;
		level_count	= -1;
		is_silhouette = false;
	}

	// ------------------------------------------------------------------

	public void copyFriend(PB_Friend obj) {
		// Merges rather than replaces: a null source field keeps this object's value, the texture
		// reference is shared, and is_silhouette is the one field taken unconditionally.
		if(obj == null) {
			return;
		}
		if(obj.status != null) {
			this.status = string.Empty + obj.status;
		}
		if(obj.userId != null) {
			this.userId = string.Empty + obj.userId;
		}
		if(obj.mode != null) {
			this.mode = string.Empty + obj.mode;
		}
		if(obj.first_name != null) {
			this.first_name = string.Empty + obj.first_name;
		}
		if(obj.last_name != null) {
			this.last_name = string.Empty + obj.last_name;
		}
		if(obj.deviceId != null) {
			this.deviceId = string.Empty + obj.deviceId;
		}
		if(obj.fbId != null) {
			this.fbId = string.Empty + obj.fbId;
		}
		if(obj.icon_url != null) {
			this.icon_url = string.Empty + obj.icon_url;
		}
		if(obj.district != null) {
			this.district = string.Empty + obj.district;
		}
		if(obj.picture != null) {
			this.picture = obj.picture;
		}
		if(obj.level_count >= 0) {
			this.level_count = obj.level_count;
		}
		this.is_silhouette = obj.is_silhouette;
	}

	// ------------------------------------------------------------------
	
	public void setPicture(UnityEngine.Texture2D picTex) {
		if(picTex == null) {
			return;
		}

		// The old picture is cleared first, so a too-small texture still removes an earlier one.
		// For example, a 25x100 image leaves picture null and is_silhouette true, while a later
		// 64x64 image sets picture but leaves the flag as it was.
		this.picture = null;
		if(picTex.width < 30 ||
			picTex.height < 30) {
			this.is_silhouette = true;
		} else {
			this.picture = picTex;
		}
	}

	/// <summary>
	/// A match with the current login wins first: a login id equal to deviceId in guest mode
	/// selects the guest id, and one equal to fbId in fb mode selects the fb id. Otherwise fbId is
	/// preferred, so fbId F and deviceId D with another user logged in gives userId F and mode fb.
	/// With both ids null, userId and mode stay unchanged.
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

	// ------------------------------------------------------------------

	private void release() {
		this.status			= null;
		this.userId			= null;
		this.mode			= null;
		this.first_name		= null;
		this.last_name		= null;
		this.deviceId		= null;
		this.fbId			= null;
		this.icon_url		= null;
		this.picture 		= null;
		this.district		= null;
		this.level_count	= -1;
		this.is_silhouette	= false;
	}

	/// <summary>
	/// The finalizer resets every field through release when the object is collected.
	/// </summary>
	~PB_Friend() {
		release();
	}

	// ------------------------------------------------------------------

	public void console() {
		PlayblazerManager.PB_DebugLog("class type\t\t:= " + this.GetType());
		PlayblazerManager.PB_DebugLog("userId \t\t\t:= " + this.userId);
		PlayblazerManager.PB_DebugLog("mode \t\t\t:= " + this.mode);
		PlayblazerManager.PB_DebugLog("first_name\t\t:= " + this.first_name);
		PlayblazerManager.PB_DebugLog("last_name\t\t:= " + this.last_name);
		PlayblazerManager.PB_DebugLog("deviceId\t\t    := " + this.deviceId);
		PlayblazerManager.PB_DebugLog("fbId\t\t        := " + this.fbId);
		PlayblazerManager.PB_DebugLog("icon_url \t\t:= " + this.icon_url);
		PlayblazerManager.PB_DebugLog("district\t\t\t:= " + this.district);
		PlayblazerManager.PB_DebugLog("status \t\t\t:= " + this.status);
		PlayblazerManager.PB_DebugLog("picture \t\t\t:= " + this.picture);
		PlayblazerManager.PB_DebugLog("level_count \t\t:= " + this.level_count);
		PlayblazerManager.PB_DebugLog("is_silhouette \t:= " + this.is_silhouette);
	}
}
