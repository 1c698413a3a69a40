/*
 * Runs as one persistent object, made on first use of Instance or Init after the settings are
 * read. Every API method builds its data with UserData and passes it to Send. Send numbers the
 * request, drops it if PB_Request marks it invalid, and otherwise starts one RunRequest coroutine
 * per call, so several requests can be in flight and finish in any order. RunRequest hands the
 * downloaded text to the PB_Request parser, and OnResponse decides success or failure from the
 * result and raises the event for that request type. A profile creation that succeeds, or finds
 * the profile already there, also saves the login that USER_LOGIN_ID and USER_LOGIN_MODE read
 * back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Client of the Playblazer game server. Each call builds its request data, lets a PB_Request
/// turn it into a URL and form, sends it with WWW from a coroutine, parses the reply and raises
/// the matching static success or failure event. Server address, app id and key come from
/// Resources/Settings/Playblazer (KEY=VALUE lines); the logged-in id and mode are kept in
/// PlayerPrefs "PB_userId" and "PB_mode".
/// </summary>
public class PlayblazerManager : MonoBehaviour {
	/// ===============================
	/// Settings
	///
	private const string SETTINGS_PATH		= "Settings/Playblazer";
	/// <summary>
	/// Failure code a create-profile reply carries when the profile already exists; OnResponse
	/// still saves the login in that case.
	/// </summary>
	private const int ERROR_PROFILE_EXISTS	= -10004;

	/// <summary>
	/// Filled by LoadSettings and left null when the file or a key is missing. Init reads the file
	/// again for as long as BASE_URL stays null.
	/// </summary>
	public static string BASE_URL		= null;
	public static string APP_ID			= null;
	public static string SECRET_KEY		= null;

	/// <summary>
	/// Empty string until a profile creation saves one. PB_Identity.setMode compares ids against
	/// it, so before any login no non-empty id matches.
	/// </summary>
	public static string USER_LOGIN_ID {
		get { return PlayerPrefs.GetString("PB_userId", string.Empty); }
	}

	/// <summary>
	/// Empty until saved; setMode expects "guest" or "fb" here.
	/// </summary>
	public static string USER_LOGIN_MODE {
		get { return PlayerPrefs.GetString("PB_mode", string.Empty); }
	}

	/// ===============================
	/// Events
	///
	public static event Action						OnCreateProfileSuccess;
	/// <summary>
	/// Each failure event gets a table holding status, type, request, an int code and extraInfo
	/// when set. Server errors also add the error object's other fields as strings.
	/// </summary>
	public static event Action<Hashtable>			OnCreateProfileFailure;
	/// <summary>
	/// Success events get the object the parser built for that request type, cast in OnResponse;
	/// with no subscriber the reply is dropped.
	/// </summary>
	public static event Action<PB_Profile>			OnGetProfileSuccess;
	public static event Action<Hashtable>			OnGetProfileFailure;
	public static event Action<PB_Profile>			OnUpdateProfileSuccess;
	public static event Action<Hashtable>			OnUpdateProfileFailure;
	public static event Action						OnMigrateProfileSuccess;
	public static event Action<Hashtable>			OnMigrateProfileFailure;
	public static event Action<PB_Notifications>	OnNotificationUpdate;
	public static event Action<Hashtable>			OnNotificationFailure;
	public static event Action<List<PB_Profile>>	OnRandomProfilesSuccess;
	public static event Action<Hashtable>			OnRandomProfilesFailure;
	public static event Action<PB_ChallengePossiblity>	OnChallengePossiblitySuccess;
	public static event Action<Hashtable>			OnChallengePossiblityFailure;
	public static event Action<PB_NewChallenge>		OnNewChallengeSuccess;
	public static event Action<Hashtable>			OnNewChallengeFailure;
	public static event Action<PB_ChallengeReply>	OnChallengeReplySuccess;
	public static event Action<Hashtable>			OnChallengeReplyFailure;
	/// <summary>
	/// Gets whatever the reply table holds under extraInfo, as a string or null.
	/// </summary>
	public static event Action<string>				OnDeleteSessionSuccess;
	public static event Action<Hashtable>			OnDeleteSessionFailure;
	/// <summary>
	/// Gets the server's "timestamp" as a long and its "time_str" text.
	/// </summary>
	public static event Action<long, string>		OnCurrentTimeSuccess;
	public static event Action<Hashtable>			OnCurrentTimeFailure;
	public static event Action						OnTokenSuccess;
	public static event Action<Hashtable>			OnTokenFailure;
	public static event Action<List<PB_Friend>>		OnFriendListUpdate;
	public static event Action<Hashtable>			OnFriendListFailure;
	public static event Action<PB_GlobalLeaderboard>	OnGetGlobalLeaderboardSuccess;
	public static event Action<Hashtable>			OnGetGlobalLeaderboardFailure;
	public static event Action<PB_UserLeaderboard>	OnGetUserLeaderboardSuccess;
	public static event Action<Hashtable>			OnGetUserLeaderboardFailure;
	public static event Action<string>				OnSendGiftRequestSuccess;
	public static event Action<Hashtable>			OnSendGiftRequestFailure;
	public static event Action<List<PB_GiftRequest>>	OnGetGiftRequestsSuccess;
	public static event Action<Hashtable>			OnGetGiftRequestsFailure;
	public static event Action						OnReplyGiftRequestSuccess;
	public static event Action<Hashtable>			OnReplyGiftRequestFailure;
	public static event Action						OnRegisterTokenSuccess;
	public static event Action<Hashtable>			OnRegisterTokenFailure;

	/// ===============================
	/// Private Vars
	///
	private static PlayblazerManager _instance = null;
	/// <summary>
	/// Gates both PB_DebugLog overloads; it starts false, so debug output stays silent until it is
	/// set.
	/// </summary>
	private static bool _bShowLogs = false;
	/// <summary>
	/// Counts the requests sent by this instance; pre-increment in Send gives the first request
	/// index 1.
	/// </summary>
	private int _requestIndex = 0;

	/// <summary>
	/// Creates the manager on first read, so API calls work without an explicit Init.
	/// </summary>
	public static PlayblazerManager Instance {
		get {
			if(_instance == null) {
				Init();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Reads the server settings (once; a value set before stays) and makes the persistent object
	/// that runs the requests.
	/// </summary>
	public static void Init() {
		// A settings file that fails to load or lacks BASE_URL leaves BASE_URL null, so the next
		// Init tries to read it again.
		if(BASE_URL == null) {
			LoadSettings();
		}
		if(_instance == null) {
			GameObject go = new GameObject("PlayblazerManager");
			// Keeps the manager, and with it any request coroutines still running, alive across
			// scene loads.
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<PlayblazerManager>();
		}
	}

	private static void LoadSettings() {
		// Loaded as a text asset from any Resources folder; a missing asset only logs an error and
		// leaves the settings null.
		TextAsset settings = Resources.Load(SETTINGS_PATH, typeof(TextAsset)) as TextAsset;
		if(settings == null) {
			Debug.LogError("Playblazer settings not found: Resources/" + SETTINGS_PATH);
			return;
		}
		// Splitting on '\n' leaves a '\r' at the end of Windows line endings, which the Trim calls
		// below remove.
		foreach(string line in settings.text.Split('\n')) {
			int split = line.IndexOf('=');
			// Skips lines with no '=' (IndexOf gives -1) and lines starting with one (0), where
			// the key would be empty.
			if(split <= 0) {
				continue;
			}
			// Splits at the first '=' only, so a value may contain '=': "APP_ID=a=b" gives key
			// APP_ID and value "a=b".
			string key = line.Substring(0, split).Trim();
			string value = line.Substring(split + 1).Trim();
			// Unknown keys are ignored, and a key repeated in the file keeps its last value.
			switch(key) {
				case "BASE_URL":	BASE_URL = value;	break;
				case "APP_ID":		APP_ID = value;		break;
				case "SECRET_KEY":	SECRET_KEY = value;	break;
			}
		}
	}

	/// <summary>
	/// Save writes to disk at once, so the login is kept even if the app stops before Unity saves
	/// preferences itself.
	/// </summary>
	private static void SetLogin(string userId, string mode) {
		PlayerPrefs.SetString("PB_userId", userId);
		PlayerPrefs.SetString("PB_mode", mode);
		PlayerPrefs.Save();
	}

	#region Helpers

	/// <summary>
	/// Objects become Hashtables and arrays ArrayLists; scalars keep their JSON type.
	/// </summary>
	public static Hashtable JsonToHashTable(string json) {
		// Returns null when the root is an array or a scalar, because only an object converts to a
		// Hashtable; malformed text makes JsonMapper throw.
		return ToPlain(JsonMapper.ToObject(json)) as Hashtable;
	}

	/// <summary>
	/// Walks the tree depth-first, converting an object's values and an array's items recursively.
	/// </summary>
	private static object ToPlain(JsonData data) {
		if(data == null) {
			return null;
		}
		if(data.IsObject) {
			Hashtable table = new Hashtable();
			foreach(string key in data.Keys) {
				table[key] = ToPlain(data[key]);
			}
			return table;
		}
		if(data.IsArray) {
			ArrayList list = new ArrayList();
			for(int i = 0; i < data.Count; i++) {
				list.Add(ToPlain(data[i]));
			}
			return list;
		}
		if(data.IsString)	return (string)data;
		// IsInt is tested before IsLong, so a number LitJson read as an int comes back boxed as
		// int; callers must unbox with that exact type or go through Convert.
		if(data.IsInt)		return (int)data;
		if(data.IsLong)		return (long)data;
		if(data.IsDouble)	return (double)data;
		if(data.IsBoolean)	return (bool)data;
		// A JSON null, or any other kind of value, becomes null.
		return null;
	}

	/// <summary>
	/// Cheap check first: after trimming, the text must be wrapped in {} or [] before a full parse
	/// is tried.
	/// </summary>
	public static bool IsJson(string text) {
		if(string.IsNullOrEmpty(text)) {
			return false;
		}
		string trimmed = text.Trim();
		// " ok" fails here without any parse, while "{x}" passes this check and then fails the
		// parse below.
		if(!(trimmed.StartsWith("{") && trimmed.EndsWith("}")) && !(trimmed.StartsWith("[") && trimmed.EndsWith("]"))) {
			return false;
		}
		// Any exception from the parse means the text is not JSON; the parsed result itself is
		// thrown away.
		try {
			JsonMapper.ToObject(trimmed);
			return true;
		} catch(Exception) {
			return false;
		}
	}

	/// <summary>
	/// Prefixes each message with [PB] so these lines can be picked out in the Unity console.
	/// </summary>
	public static void PB_DebugLog(string message) {
		if(_bShowLogs) {
			Debug.Log("[PB] " + message);
		}
	}

	/// <summary>
	/// Gives each entry its own key := value line, in Hashtable order, which is not fixed.
	/// </summary>
	public static void PB_DebugLog(Hashtable table) {
		if(_bShowLogs && table != null) {
			foreach(DictionaryEntry entry in table) {
				Debug.Log("[PB] " + entry.Key + " := " + entry.Value);
			}
		}
	}

	#endregion

	#region API Methods

	/// <summary>
	/// attribs is sent as one JSON string, not as separate fields.
	/// </summary>
	public void CreateProfile(string userId, string mode, Hashtable attribs) {
		Hashtable reqData = UserData(userId, mode);
		if(attribs != null) {
			reqData.Add("attribs", JsonMapper.ToJson(attribs));
		}
		Send(PlayblazerRequest.PB_CREATE_PROFILE, reqData, null);
	}

	public void GetProfile(string userId, string mode) {
		Send(PlayblazerRequest.PB_GET_PROFILE, UserData(userId, mode), null);
	}

	public void UpdateProfile(string userId, string mode, Hashtable attribs) {
		Hashtable reqData = UserData(userId, mode);
		if(attribs != null) {
			reqData.Add("attribs", JsonMapper.ToJson(attribs));
		}
		Send(PlayblazerRequest.PB_UPDATE_PROFILE, reqData, null);
	}

	/// <summary>
	/// Sends the current identity plus the identity to move the profile to, as to_userId and
	/// to_mode.
	/// </summary>
	public void MigrateProfile(string userId, string mode, string toUserId, string toMode) {
		Hashtable reqData = UserData(userId, mode);
		reqData.Add("to_userId", toUserId);
		reqData.Add("to_mode", toMode);
		Send(PlayblazerRequest.PB_MIGRATE_PROFILE, reqData, null);
	}

	/// <summary>
	/// deviceDetails holds the user agent values: platform, plat_ver, app_ver, screen_resolution,
	/// device_id, oem_str.
	/// </summary>
	public void SetProfileLogin(string userId, string mode, Hashtable deviceDetails) {
		Hashtable reqData = UserData(userId, mode);
		if(deviceDetails != null) {
			// Copied with the indexer rather than Add, so a key already present, such as userId or
			// mode, is replaced instead of throwing.
			foreach(DictionaryEntry entry in deviceDetails) {
				reqData[entry.Key] = entry.Value;
			}
		}
		Send(PlayblazerRequest.PB_SET_USER_LOGIN, reqData, null);
	}

	public void GetNotifications(string userId, string mode, int limit) {
		Hashtable reqData = UserData(userId, mode);
		reqData.Add("limit", limit);
		Send(PlayblazerRequest.PB_GET_NOTIFICATIONS, reqData, null);
	}

	public void GetRandomUsers(string userId, string mode, int limit, string compare, int delta, int epsilon, bool excludeFriends) {
		Hashtable reqData = UserData(userId, mode);
		reqData.Add("limit", limit);
		reqData.Add("compare", compare);
		reqData.Add("delta", delta);
		reqData.Add("epsilon", epsilon);
		// The bool is sent as 1 or 0.
		reqData.Add("exclude_friends", excludeFriends ? 1 : 0);
		Send(PlayblazerRequest.PB_GET_RANDOM_PROFILES, reqData, null);
	}

	public void CheckChallengePossiblity(string userId, string mode, string oppnUserId, string oppnMode) {
		Hashtable reqData = UserData(userId, mode);
		reqData.Add("oppn_userId", oppnUserId);
		reqData.Add("oppn_mode", oppnMode);
		Send(PlayblazerRequest.PB_CHECK_CHALLENGE_POSSIBLITY, reqData, null);
	}

	/// <summary>
	/// score is passed on as the given string, unparsed.
	/// </summary>
	public void SendNewChallenge(string userId, string mode, string oppnUserId, string oppnMode, string score, Hashtable custom, bool sendNotification) {
		Hashtable reqData = UserData(userId, mode);
		reqData.Add("oppn_userId", oppnUserId);
		reqData.Add("oppn_mode", oppnMode);
		reqData.Add("score", score);
		if(custom != null) {
			// custom travels as a single JSON string.
			reqData.Add("custom", JsonMapper.ToJson(custom));
		}
		// send_notification is left out entirely when false, not sent as 0.
		if(sendNotification) {
			reqData.Add("send_notification", 1);
		}
		Send(PlayblazerRequest.PB_SEND_NEW_CHALLENGE, reqData, null);
	}

	/// <summary>
	/// Names the open session by sessId instead of naming the opponent.
	/// </summary>
	public void SendChallengeReply(string userId, string mode, string sessId, string score, Hashtable custom, bool sendNotification) {
		Hashtable reqData = UserData(userId, mode);
		reqData.Add("sessId", sessId);
		reqData.Add("score", score);
		if(custom != null) {
			reqData.Add("custom", JsonMapper.ToJson(custom));
		}
		if(sendNotification) {
			reqData.Add("send_notification", 1);
		}
		Send(PlayblazerRequest.PB_SEND_CHALLENGE_REPLY, reqData, null);
	}

	public void DeleteSession(string userId, string mode, string sessId) {
		Hashtable reqData = UserData(userId, mode);
		reqData.Add("sessId", sessId);
		Send(PlayblazerRequest.PB_DELETE_SESSION, reqData, null);
	}

	public void BulkDeleteSessions(string userId, string mode, List<string> sessions) {
		Hashtable reqData = UserData(userId, mode);
		// The session ids go as one JSON array string.
		reqData.Add("sessions", JsonMapper.ToJson(sessions));
		Send(PlayblazerRequest.PB_BULK_DELETE_SESSIONS, reqData, null);
	}

	public void GetCurrentTime(string userId, string mode) {
		Send(PlayblazerRequest.PB_GET_CURRENT_TIME, UserData(userId, mode), null);
	}

	public void SetFacebookToken(string userId, string mode, string token, int expires) {
		Hashtable reqData = UserData(userId, mode);
		reqData.Add("token", token);
		reqData.Add("expires", expires);
		Send(PlayblazerRequest.PB_SET_FB_TOKEN, reqData, null);
	}

	public void GetFriendList(string userId, string mode, int start, int limit, string show) {
		Hashtable reqData = UserData(userId, mode);
		reqData.Add("start", start);
		reqData.Add("limit", limit);
		reqData.Add("show", show);
		Send(PlayblazerRequest.PB_GET_FRIEND_LIST, reqData, null);
	}

	/// <summary>
	/// Needs no player, so no userId or mode is sent.
	/// </summary>
	public void GetGlobalLeaderboard(string type, int limit) {
		Hashtable reqData = new Hashtable();
		reqData.Add("type", type);
		reqData.Add("limit", limit);
		Send(PlayblazerRequest.PB_GET_GLOBAL_LEADERBOARD, reqData, null);
	}

	public void GetUserLeaderboard(string userId, string mode, string type, int limit) {
		Hashtable reqData = UserData(userId, mode);
		reqData.Add("type", type);
		reqData.Add("limit", limit);
		Send(PlayblazerRequest.PB_GET_USER_LEADERBOARD, reqData, null);
	}

	/// <summary>
	/// Asks the player's friends for a gift; expiry is in seconds. The success event gets the gift
	/// asked for.
	/// </summary>
	public void SendGiftRequest(string userId, string mode, string gift, int expiry) {
		Hashtable reqData = UserData(userId, mode);
		reqData.Add("gift", gift);
		reqData.Add("expiry", expiry);
		// The gift name is passed as extraInfo, which the reply table carries back to
		// OnSendGiftRequestSuccess.
		Send(PlayblazerRequest.PB_SEND_GIFT_REQUEST, reqData, gift);
	}

	public void GetGiftRequests(string userId, string mode, int start, int limit, string sort) {
		Hashtable reqData = UserData(userId, mode);
		reqData.Add("start", start);
		reqData.Add("limit", limit);
		reqData.Add("sort", sort);
		Send(PlayblazerRequest.PB_GET_GIFT_REQUEST_LIST, reqData, null);
	}

	/// <summary>
	/// response is "accept" or "deny"; a null gift sends none.
	/// </summary>
	public void ReplyGiftRequest(string userId, string mode, string requestId, string gift, string response) {
		Hashtable reqData = UserData(userId, mode);
		reqData.Add("request_id", requestId);
		reqData.Add("resp", response);
		if(gift != null) {
			reqData.Add("gift", gift);
		}
		Send(PlayblazerRequest.PB_REPLY_GIFT_REQUEST, reqData, null);
	}

	public void RegisterDeviceToken(string userId, string mode, string deviceToken) {
		Hashtable reqData = UserData(userId, mode);
		// The push token is sent under the key device_id.
		reqData.Add("device_id", deviceToken);
		Send(PlayblazerRequest.PB_REGISTER_DEVICE_TOKEN, reqData, null);
	}

	#endregion

	#region Requests

	/// <summary>
	/// Every player-specific request starts from these two keys; callers then Add their own, and
	/// Add throws if a key repeats.
	/// </summary>
	private static Hashtable UserData(string userId, string mode) {
		Hashtable reqData = new Hashtable();
		reqData.Add("userId", userId);
		reqData.Add("mode", mode);
		return reqData;
	}

	private void Send(PlayblazerRequest request, Hashtable reqData, string extraInfo) {
		PB_Request req = new PB_Request();
		req.request = request;
		req.PrepareRequest(reqData);
		// PrepareRequest resets the index, so it is numbered afterwards.
		req.index = ++_requestIndex;
		// extraInfo is set after PrepareRequest as well, so every table this request builds later
		// can carry it.
		if(extraInfo != null) {
			req.extraInfo = extraInfo;
		}
		// An invalid request is dropped with only a log line: no coroutine runs and neither a
		// success nor a failure event is raised.
		if(!req.bIsValid) {
			PB_DebugLog("Invalid request " + request);
			return;
		}
		// Each request runs in its own coroutine, so replies can arrive in any order.
		StartCoroutine(RunRequest(req, reqData));
	}

	private IEnumerator RunRequest(PB_Request req, Hashtable reqData) {
		PB_DebugLog(req.request + " -> " + req.url);
		req.status = PB_requestState.SENT;
		// A null form makes a GET; with a form, WWW sends a POST.
		WWW www = (req.form == null) ? new WWW(req.url) : new WWW(req.url, req.form);
		// Suspends the coroutine until the download finishes or fails.
		yield return www;

		string reply = null;
		// A network error leaves reply null, and any body that did arrive is not read.
		if(string.IsNullOrEmpty(www.error)) {
			reply = www.text;
		} else {
			PB_DebugLog(req.request + " failed: " + www.error);
		}
		// The parse result, whatever it is, goes to OnResponse, which turns a null into a no-data
		// failure.
		object data = req.ParseRequestResponse(reply);
		OnResponse(req, reqData, data);
	}

	/// <summary>
	/// A table without "type" counts as a failure. The unbox needs the value stored as a
	/// PlayblazerRequestError, which is how PB_Request's tables store it.
	/// </summary>
	private static bool IsOk(Hashtable table) {
		return table.ContainsKey("type") && (PlayblazerRequestError)table["type"] == PlayblazerRequestError.PB_NO_ERROR;
	}

	/// <summary>
	/// A failure table, or nothing parsed, raises the failure event; anything else the success
	/// event with the parsed object.
	/// </summary>
	private void OnResponse(PB_Request req, Hashtable reqData, object data) {
		// Typed replies are not Hashtables, so table stays null and bFailed stays false; the
		// success event then gets data cast to its type.
		Hashtable table = data as Hashtable;
		if(data == null) {
			// When nothing was parsed, a PB_NO_DATA_ERROR table stands in, so the call takes the
			// failure path.
			table = req.getNoDataErrorResponse(req.request);
		}
		// A PB_Profile leaves table null, which means success. An ok table from
		// getRequestResponseOk also means success. A table with type PB_SERVER_ERROR means
		// failure.
		bool bFailed = (table != null && !IsOk(table));
		if(bFailed) {
			// Only failures are logged here.
			PB_DebugLog(table);
		}

		switch(req.request) {
			// On success table may be null. The || stops before table is read, so a table is only
			// checked for the profile-exists code when the call failed.
			case PlayblazerRequest.PB_CREATE_PROFILE:
				// An existing profile is as good as a new one for logging in.
				if(!bFailed || (table.ContainsKey("code") && (int)table["code"] == ERROR_PROFILE_EXISTS)) {
					// The ids saved are the ones sent, taken from reqData, since the reply need
					// not carry them.
					SetLogin(reqData["userId"].ToString(), reqData["mode"].ToString());
				}
				// The login is saved before the event fires, so handlers already see the new
				// USER_LOGIN_ID, even on a profile-exists failure.
				if(bFailed) Fail(OnCreateProfileFailure, table);
				else if(OnCreateProfileSuccess != null) OnCreateProfileSuccess();
				break;
			// Each success cast below assumes the parser built the type matching req.request.
			case PlayblazerRequest.PB_GET_PROFILE:
				if(bFailed) Fail(OnGetProfileFailure, table);
				else if(OnGetProfileSuccess != null) OnGetProfileSuccess((PB_Profile)data);
				break;
			case PlayblazerRequest.PB_UPDATE_PROFILE:
				if(bFailed) Fail(OnUpdateProfileFailure, table);
				else if(OnUpdateProfileSuccess != null) OnUpdateProfileSuccess((PB_Profile)data);
				break;
			case PlayblazerRequest.PB_MIGRATE_PROFILE:
				if(bFailed) Fail(OnMigrateProfileFailure, table);
				else if(OnMigrateProfileSuccess != null) OnMigrateProfileSuccess();
				break;
			case PlayblazerRequest.PB_GET_NOTIFICATIONS:
				if(bFailed) Fail(OnNotificationFailure, table);
				else if(OnNotificationUpdate != null) OnNotificationUpdate((PB_Notifications)data);
				break;
			case PlayblazerRequest.PB_GET_RANDOM_PROFILES:
				if(bFailed) Fail(OnRandomProfilesFailure, table);
				else if(OnRandomProfilesSuccess != null) OnRandomProfilesSuccess((List<PB_Profile>)data);
				break;
			case PlayblazerRequest.PB_CHECK_CHALLENGE_POSSIBLITY:
				if(bFailed) Fail(OnChallengePossiblityFailure, table);
				else if(OnChallengePossiblitySuccess != null) OnChallengePossiblitySuccess((PB_ChallengePossiblity)data);
				break;
			case PlayblazerRequest.PB_SEND_NEW_CHALLENGE:
				if(bFailed) Fail(OnNewChallengeFailure, table);
				else if(OnNewChallengeSuccess != null) OnNewChallengeSuccess((PB_NewChallenge)data);
				break;
			case PlayblazerRequest.PB_SEND_CHALLENGE_REPLY:
				if(bFailed) Fail(OnChallengeReplyFailure, table);
				else if(OnChallengeReplySuccess != null) OnChallengeReplySuccess((PB_ChallengeReply)data);
				break;
			case PlayblazerRequest.PB_DELETE_SESSION:
				if(bFailed) Fail(OnDeleteSessionFailure, table);
				else if(OnDeleteSessionSuccess != null) OnDeleteSessionSuccess(table["extraInfo"] as string);
				break;
			// The timestamp may be boxed as an int or a long; Convert.ToInt64 accepts both, where
			// a direct cast would accept only one.
			case PlayblazerRequest.PB_GET_CURRENT_TIME:
				if(bFailed) Fail(OnCurrentTimeFailure, table);
				else if(OnCurrentTimeSuccess != null) OnCurrentTimeSuccess(Convert.ToInt64(table["timestamp"]), table["time_str"] as string);
				break;
			case PlayblazerRequest.PB_SET_FB_TOKEN:
				if(bFailed) Fail(OnTokenFailure, table);
				else if(OnTokenSuccess != null) OnTokenSuccess();
				break;
			case PlayblazerRequest.PB_GET_FRIEND_LIST:
				if(bFailed) Fail(OnFriendListFailure, table);
				else if(OnFriendListUpdate != null) OnFriendListUpdate((List<PB_Friend>)data);
				break;
			case PlayblazerRequest.PB_GET_GLOBAL_LEADERBOARD:
				if(bFailed) Fail(OnGetGlobalLeaderboardFailure, table);
				else if(OnGetGlobalLeaderboardSuccess != null) OnGetGlobalLeaderboardSuccess((PB_GlobalLeaderboard)data);
				break;
			case PlayblazerRequest.PB_GET_USER_LEADERBOARD:
				if(bFailed) Fail(OnGetUserLeaderboardFailure, table);
				else if(OnGetUserLeaderboardSuccess != null) OnGetUserLeaderboardSuccess((PB_UserLeaderboard)data);
				break;
			// Reads back the gift name that SendGiftRequest stored as extraInfo.
			case PlayblazerRequest.PB_SEND_GIFT_REQUEST:
				if(bFailed) Fail(OnSendGiftRequestFailure, table);
				else if(OnSendGiftRequestSuccess != null) OnSendGiftRequestSuccess(table["extraInfo"] as string);
				break;
			case PlayblazerRequest.PB_GET_GIFT_REQUEST_LIST:
				if(bFailed) Fail(OnGetGiftRequestsFailure, table);
				else if(OnGetGiftRequestsSuccess != null) OnGetGiftRequestsSuccess((List<PB_GiftRequest>)data);
				break;
			case PlayblazerRequest.PB_REPLY_GIFT_REQUEST:
				if(bFailed) Fail(OnReplyGiftRequestFailure, table);
				else if(OnReplyGiftRequestSuccess != null) OnReplyGiftRequestSuccess();
				break;
			case PlayblazerRequest.PB_REGISTER_DEVICE_TOKEN:
				if(bFailed) Fail(OnRegisterTokenFailure, table);
				else if(OnRegisterTokenSuccess != null) OnRegisterTokenSuccess();
				break;
			default:
				// Calls nobody listens to (login, bulk delete) only log a failure.
				break;
		}
	}

	/// <summary>
	/// Raises the failure event only when something has subscribed; with no listener the table is
	/// dropped.
	/// </summary>
	private static void Fail(Action<Hashtable> failure, Hashtable table) {
		if(failure != null) {
			failure(table);
		}
	}

	#endregion
}
