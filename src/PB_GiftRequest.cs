/// <summary>
/// Holds one pending gift request with the requester's profile; it matches PB_Gift field for field
/// and adds an expiry in both numeric and text form. copyGift merges another request into this one,
/// setIndex stores the caller's list position, setPicture filters textures by size, and setMode
/// derives userId and mode from the login state in PlayblazerManager. Numeric fields use -1 for
/// unset; the finalizer calls release to reset the fields, and console prints them, expiry
/// included, through PB_DebugLog.
/// </summary>
public class PB_GiftRequest {
	public int index = -1;
	public string giftId;
	public string userId;
	public string mode;
	public string first_name;
	public string last_name;
	public string deviceId;
	public string fbId;
	public string icon_url;
	public string district;
	public UnityEngine.Texture2D picture;
	public string gift;
	public System.Collections.Hashtable custom = null;
	public System.Collections.Hashtable extra = null;
	/// <summary>
	/// -1 means no expiry value; copyGift copies any other value, other negatives included, and
	/// console prints it as it is.
	/// </summary>
	public long expiry_timestamp = -1;
	public string expiry_time_str;

	// ------------------------------------------------------------------

	public PB_GiftRequest() {
		index				= -1;
		giftId				= null;
		userId				= null;
		mode				= null;
		first_name			= null;
		last_name			= null;
		deviceId			= null;
		fbId				= null;
		icon_url			= null;
		picture 			= null;
		district			= null;
		gift				= null;
		custom				= null;
		extra				= null;
		expiry_timestamp	= -1;
		expiry_time_str		= null;
	}

	// ------------------------------------------------------------------

	public void copyGift(PB_GiftRequest obj) {
		// A null source field keeps this object's value. index is not copied, so the target keeps
		// its list position.
		if(obj == null) {
			return;
		}
		if(obj.giftId != null) {
			this.giftId = string.Empty + obj.giftId;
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
		if(obj.gift != null) {
			this.gift = string.Empty + obj.gift;
		}
		// Only exactly -1 counts as unset here, so a source value of -5 would overwrite, whereas
		// PB_Friend tests its counter with >= 0.
		if(obj.expiry_timestamp != -1) {
			this.expiry_timestamp = obj.expiry_timestamp;
		}
		if(obj.expiry_time_str != null) {
			this.expiry_time_str = string.Empty + obj.expiry_time_str;
		}
		if(obj.custom != null) {
			if(this.custom == null) {
				this.custom = new System.Collections.Hashtable();
			}
			// Keys must be strings and values non-null, since each key is cast to string and each
			// value converted with ToString(). Matching keys are removed before Add so the source
			// value replaces the old one; for example, target {a:1} merged with {a:2, b:3} gives
			// {a:"2", b:"3"}.
			foreach (string i in obj.custom.Keys) {
				if(this.custom.ContainsKey(i)) {
					this.custom.Remove(i);
				}
				this.custom.Add(i, obj.custom[i].ToString());
			}
		}
		if(obj.extra != null) {
			if(this.extra == null) {
				this.extra = new System.Collections.Hashtable();
			}
			// Merged the same way as custom, with every value converted to text.
			foreach (string i in obj.extra.Keys) {
				if(this.extra.ContainsKey(i)) {
					this.extra.Remove(i);
				}
				this.extra.Add(i, obj.extra[i].ToString());
			}
		}
	}

	// ------------------------------------------------------------------

	public void setIndex(int listIndex) {
		this.index = listIndex;
	}

	public void setPicture(UnityEngine.Texture2D picTex) {
		if(picTex == null) {
			return;
		}

		// A texture smaller than 30 pixels on either side clears the existing picture instead of
		// being kept; for example, 30x29 leaves picture null while 30x30 is stored.
		this.picture = null;
		if(picTex.width >= 30 && picTex.height >= 30) {
			this.picture = picTex;
		}
	}

	/// <summary>
	/// Same selection as in PB_Gift: a match with the current guest or fb login decides first, then
	/// fbId is preferred over deviceId, and nothing changes if both are null.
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
		this.index			= -1;
		this.giftId			= null;
		this.userId			= null;
		this.mode			= null;
		this.first_name		= null;
		this.last_name		= null;
		this.deviceId		= null;
		this.fbId			= null;
		this.icon_url		= null;
		this.picture 		= null;
		this.district		= null;
		this.gift			= null;
		this.expiry_timestamp = -1;
		this.expiry_time_str = null;
		this.custom			= null;
		this.extra			= null;
	}

	~PB_GiftRequest() {
		release();
	}

	public void console() {
		PlayblazerManager.PB_DebugLog("class type\t\t:= " + this.GetType());
		PlayblazerManager.PB_DebugLog("index \t\t\t:= " + this.index);
		PlayblazerManager.PB_DebugLog("userId \t\t\t:= " + this.userId);
		PlayblazerManager.PB_DebugLog("mode \t\t\t:= " + this.mode);
		PlayblazerManager.PB_DebugLog("first_name \t    := " + this.first_name);
		PlayblazerManager.PB_DebugLog("last_name \t\t:= " + this.last_name);
		PlayblazerManager.PB_DebugLog("deviceId \t\t:= " + this.deviceId);
		PlayblazerManager.PB_DebugLog("fbId      \t\t:= " + this.fbId);
		PlayblazerManager.PB_DebugLog("icon_url \t\t:= " + this.icon_url);
		PlayblazerManager.PB_DebugLog("distric  \t\t:= " + this.district);
		PlayblazerManager.PB_DebugLog("giftId \t\t\t:= " + this.giftId);
		PlayblazerManager.PB_DebugLog("gift \t        := " + this.gift);
		PlayblazerManager.PB_DebugLog("picture \t\t\t:= " + this.picture);
		PlayblazerManager.PB_DebugLog("expiry_timestamp := " + this.expiry_timestamp);
		PlayblazerManager.PB_DebugLog("expiry_time_str\t:= " + this.expiry_time_str);
		if(this.custom != null) {
			PlayblazerManager.PB_DebugLog("---------- custom ----------");
			PlayblazerManager.PB_DebugLog(this.custom);
			PlayblazerManager.PB_DebugLog("----------------------------");
		}
		if(this.extra != null) {
			PlayblazerManager.PB_DebugLog("---------- extra ----------");
			PlayblazerManager.PB_DebugLog(this.extra);
			PlayblazerManager.PB_DebugLog("----------------------------");
		}
	}
}
