/*
 * Builds the HTTP call for one Playblazer backend request. PrepareRequest reads the request kind
 * already stored in the request field, pulls named values out of the caller's Hashtable, and fills
 * this object's url and form fields, plus extraInfo in some cases. Every URL is BASE_URL, then
 * APP_ID, then a slash and a resource path in which only the user id is URL-escaped. Cases that
 * leave form null put secret_key in the query string and are meant as GET calls; the others carry
 * secret_key and their parameters in a Unity WWWForm. bIsValid is cleared first and set true only
 * at the end of a case, so callers must check it before sending.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using LitJson;

public partial class PB_Request 
{
	/// <summary>
	/// The request field must be set before this call, because the switch reads it. Required keys
	/// are read with the Hashtable indexer, which returns null for a missing key, so a missing
	/// mode, userId or other required value ends in a NullReferenceException from ToString;
	/// bIsValid does not simply stay false. A request value with no matching case falls through the
	/// switch, which has no default: bIsValid stays false and url, form and extraInfo keep whatever
	/// they held before the call.
	/// </summary>
	public void PrepareRequest(Hashtable reqData)
	{
		// Cleared before the switch so that an unhandled request kind, or an exception thrown part
		// way through a case, never leaves a valid flag from an earlier preparation of this
		// object.
		bIsValid = false;
		index = -1;

		// index and status are reset as well, so a reused request object starts each preparation
		// in its initial state.
		status = PB_requestState.NONE;

		switch(request)
		{
			// POST to profile/{mode}/{userId}/new. The optional attribs value is a JSON string
			// whose entries each become a form field prefixed with attrib:. For example,
			// {"team":"red"} adds the field attrib:team holding the value's ToString text.
			case PlayblazerRequest.PB_CREATE_PROFILE:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				
				string res = string.Format("profile/{0}/{1}/new", mode, WWW.EscapeURL(userId));
				// BASE_URL is joined to APP_ID with no separator, so any slash between them must
				// already be at the end of BASE_URL. Every case in this switch uses this same
				// layout.
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				if(reqData.ContainsKey("attribs"))
				{
					Hashtable attribs = PlayblazerManager.JsonToHashTable(reqData["attribs"].ToString());
					// The foreach casts each key to string, so a key of any other type would throw
					// InvalidCastException.
					foreach(string key in attribs.Keys)
					{
						this.form.AddField("attrib:" + key, attribs[key].ToString());
					}
				}

				bIsValid = true;
			}
			break;
			// Needs only mode and userId. The request has no body; every parameter travels in the
			// URL.
			case PlayblazerRequest.PB_GET_PROFILE:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				
				// WWW Get request. So not filling form.
				string res = string.Format("profile/{0}/{1}", mode, WWW.EscapeURL(userId));
				// The secret key is added as a query parameter, giving a URL of the form BASE_URL
				// + APP_ID + /profile/fb/u42?secret_key=...; the key is inserted as-is and is not
				// escaped.
				this.url = string.Format("{0}{1}/{2}?{3}={4}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res, 
					"secret_key", PlayblazerManager.SECRET_KEY);

				// A null form marks this case as a bodyless GET and drops any form left over from
				// an earlier preparation of this object.
				this.form = null;

				bIsValid = true;
			}
			break;
			// This case, unlike the others, reads no mode or userId. The optional users value is a
			// JSON object that maps each user id to its mode, and it is rewritten as a JSON array
			// of {mode, id} objects. Without users the array is empty and the body carries [].
			case PlayblazerRequest.PB_LIST_PROFILES:
			{
				List<Hashtable> lstUsers = new List<Hashtable>();
				if(reqData.ContainsKey("users"))
				{
					string users = reqData["users"].ToString();
					Hashtable usersHashTable = PlayblazerManager.JsonToHashTable(users);

					// Example: users {"u1":"fb ","u2":"gc"} gives two entries, mode fb with id u1
					// and mode gc with id u2. Trim strips surrounding whitespace from both values.
					// The order of the array follows the Hashtable's enumeration, not the order in
					// the JSON text.
					foreach(string userId in usersHashTable.Keys)
					{
						Hashtable user = new Hashtable();
						user.Add("mode", usersHashTable[userId].ToString().Trim());
						user.Add("id", userId.Trim());

						lstUsers.Add(user);
					}
				}

				// LitJson writes each Hashtable as a JSON object, so the result looks like
				// [{"mode":"fb","id":"u1"}], with key order following the Hashtable; an empty list
				// gives [].
				string usersJsonString = JsonMapper.ToJson(lstUsers);
				PlayblazerManager.PB_DebugLog("users := " + usersJsonString);
				
				if(usersJsonString != null)
				{
					string result = string.Format("profile/details");
					this.url = string.Format("{0}{1}/{2}", PlayblazerManager.BASE_URL, 
						PlayblazerManager.APP_ID, result);
					
					this.form = null;
					this.form = new WWWForm();
					
					this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
					// input_fmt json is sent next to users, whose value is the JSON array text
					// built above rather than separate form fields.
					this.form.AddField("input_fmt", "json");
					this.form.AddField("users", usersJsonString);

					bIsValid = true;
				}
				else
				{
					bIsValid = false;
				}
			}
			break;
			
			// POST to social/graph/{mode}/{userId}/token. token is required. expires and delayed
			// are optional and parsed with Convert.ToInt32, so a non-numeric value throws
			// FormatException and one outside Int32 range throws OverflowException, both before
			// bIsValid is set.
			case PlayblazerRequest.PB_SET_FB_TOKEN:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				
				string res = string.Format("social/graph/{0}/{1}", mode, WWW.EscapeURL(userId));
				// The /token suffix comes from this outer format rather than from res, giving for
				// example social/graph/fb/u42/token.
				this.url = string.Format("{0}{1}/{2}/token", PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);

				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				this.form.AddField("token", reqData["token"].ToString());

				// Contains on a Hashtable tests keys, the same as the ContainsKey check below.
				if(reqData.Contains("expires"))
				{
					this.form.AddField("expires", System.Convert.ToInt32(reqData["expires"].ToString()));
				}

				if(reqData.ContainsKey("delayed"))
				{
					this.form.AddField("delayed", System.Convert.ToInt32(reqData["delayed"].ToString()));
				}

				bIsValid = true;
			}
			break;

			// Builds the same form as PB_CREATE_PROFILE, with attrib:-prefixed entries from the
			// optional attribs JSON. Only the path differs: profile/{mode}/{userId} with no /new
			// suffix.
			case PlayblazerRequest.PB_UPDATE_PROFILE:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				
				string res = string.Format("profile/{0}/{1}", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				if(reqData.ContainsKey("attribs"))
				{
					Hashtable attribs = PlayblazerManager.JsonToHashTable(reqData["attribs"].ToString());
					foreach(string key in attribs.Keys)
					{
						this.form.AddField("attrib:" + key, attribs[key].ToString());
					}
				}

				bIsValid = true;
			}
			break;

			// POST to profile/{mode}/{userId}/login. Each of the six user-agent values is optional
			// and is sent under a ua: prefix; for example, platform becomes ua:platform. Keys
			// absent from reqData are left out of the form.
			case PlayblazerRequest.PB_SET_USER_LOGIN:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				
				string res = string.Format("profile/{0}/{1}/login", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				
				if(reqData.ContainsKey("platform"))
				{
					this.form.AddField("ua:platform", reqData["platform"].ToString());
				}

				if(reqData.ContainsKey("plat_ver"))
				{
					this.form.AddField("ua:plat_ver", reqData["plat_ver"].ToString());
				}

				if(reqData.ContainsKey("app_ver"))
				{
					this.form.AddField("ua:app_ver", reqData["app_ver"].ToString());
				}

				if(reqData.ContainsKey("screen_resolution"))
				{
					this.form.AddField("ua:screen_resolution", reqData["screen_resolution"].ToString());
				}

				if(reqData.ContainsKey("device_id"))
				{
					this.form.AddField("ua:device_id", reqData["device_id"].ToString());
				}

				if(reqData.ContainsKey("oem_str"))
				{
					this.form.AddField("ua:oem_str", reqData["oem_str"].ToString());
				}

				bIsValid = true;
			}
			break;

			// Sends only the secret key. The action is carried entirely by the /logout path.
			case PlayblazerRequest.PB_SET_USER_LOGOUT:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				
				string res = string.Format("profile/{0}/{1}/logout", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				
				bIsValid = true;
			}
			break;

			// limit is optional and must be an integer string. Convert.ToInt32 rejects text such
			// as 10.5 with a FormatException.
			case PlayblazerRequest.PB_GET_NOTIFICATIONS:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				
				string res = string.Format("notifications/{0}/{1}", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				if(reqData.ContainsKey("limit"))
				{
					int limit = System.Convert.ToInt32(reqData["limit"].ToString());
					this.form.AddField("limit", limit);
				}

				bIsValid = true;
			}
			break;

			// Uses the same social/graph/{mode}/{userId} base as PB_SET_FB_TOKEN but without the
			// /token suffix. start and limit are parsed as integers, and show is passed through as
			// text unchanged.
			case PlayblazerRequest.PB_GET_FRIEND_LIST:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				
				string res = string.Format("social/graph/{0}/{1}", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				if(reqData.ContainsKey("limit"))
				{
					int limit = System.Convert.ToInt32(reqData["limit"].ToString());
					this.form.AddField("limit", limit);
				}

				if(reqData.ContainsKey("start"))
				{
					int start = System.Convert.ToInt32(reqData["start"].ToString());
					this.form.AddField("start", start);
				}

				if(reqData.ContainsKey("show"))
				{
					this.form.AddField("show", reqData["show"].ToString());
				}

				bIsValid = true;
			}
			break;

			// exclude_friends, limit, delta and epsilon all go through Convert.ToInt32, so an
			// epsilon of "0.5" throws FormatException. compare is the only one of these optional
			// values sent as plain text.
			case PlayblazerRequest.PB_GET_RANDOM_PROFILES:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				
				string res = string.Format("lobby/{0}/{1}/random", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				if(reqData.ContainsKey("exclude_friends"))
				{
					int exclude_friends = System.Convert.ToInt32(reqData["exclude_friends"].ToString());
					this.form.AddField("exclude_friends", exclude_friends);
				}

				if(reqData.ContainsKey("limit"))
				{
					int limit = System.Convert.ToInt32(reqData["limit"].ToString());
					this.form.AddField("limit", limit);
				}

				if(reqData.ContainsKey("compare"))
				{
					string compare = reqData["compare"].ToString();
					this.form.AddField("compare", compare);
				}
				
				if(reqData.ContainsKey("delta"))
				{
					int delta = System.Convert.ToInt32(reqData["delta"].ToString());
					this.form.AddField("delta", delta);
				}

				if(reqData.ContainsKey("epsilon"))
				{
					int epsilon = System.Convert.ToInt32(reqData["epsilon"].ToString());
					this.form.AddField("epsilon", epsilon);
				}

				bIsValid = true;
			}
			break;

			// Requires mode, userId, oppn_mode, oppn_userId and score. The opponent is sent as
			// oppn:id and oppn:mode, and score is sent as text without any numeric parsing.
			case PlayblazerRequest.PB_SEND_NEW_CHALLENGE:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				string oppn_mode = reqData["oppn_mode"].ToString();
				string oppn_userId = reqData["oppn_userId"].ToString();
				string score = reqData["score"].ToString();

				PlayblazerManager.PB_DebugLog("**************** PB_SEND_NEW_CHALLENGE ****************");
				PlayblazerManager.PB_DebugLog(reqData);
				PlayblazerManager.PB_DebugLog("*******************************************************");

				string res = string.Format("session/challenge/{0}/{1}/new", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				this.form.AddField("oppn:id", oppn_userId);
				this.form.AddField("oppn:mode", oppn_mode);
				this.form.AddField("score", score);

				// custom follows the attribs pattern, with keys from the JSON object sent under a
				// custom: prefix.
				if(reqData.ContainsKey("custom"))
				{
					Hashtable customs = PlayblazerManager.JsonToHashTable(reqData["custom"].ToString());
					foreach(string key in customs.Keys)
					{
						this.form.AddField("custom:" + key, customs[key].ToString());
					}
				}

				// Only the presence of the key matters: any value, even false or 0, sends
				// send_notification=1.
				if(reqData.ContainsKey("send_notification"))
				{
					this.form.AddField("send_notification", 1);
				}

				// A bet_amount key also adds bet=1, so the two fields are always sent together or
				// not at all.
				if(reqData.ContainsKey("bet_amount"))
				{
					this.form.AddField("bet", 1);
					this.form.AddField("bet_amount", reqData["bet_amount"].ToString());
				}

				bIsValid = true;
			}
			break;

			// Requires sessId and score. The path puts sessId ahead of mode and user id, as in
			// session/challenge/s9/fb/u42/reply, and sessId is inserted without escaping.
			case PlayblazerRequest.PB_SEND_CHALLENGE_REPLY:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				string sessId = reqData["sessId"].ToString();
				string score = reqData["score"].ToString();

				PlayblazerManager.PB_DebugLog("**************** PB_SEND_CHALLENGE_REPLY ****************");
				PlayblazerManager.PB_DebugLog(reqData);
				PlayblazerManager.PB_DebugLog("*******************************************************");

				string res = string.Format("session/challenge/{0}/{1}/{2}/reply", sessId, mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				this.form.AddField("score", score);

				if(reqData.ContainsKey("custom"))
				{
					Hashtable customs = PlayblazerManager.JsonToHashTable(reqData["custom"].ToString());
					foreach(string key in customs.Keys)
					{
						this.form.AddField("custom:" + key, customs[key].ToString());
					}
				}

				// Uses the same presence-only rule as the new challenge: any value for
				// send_notification sends 1, and bet_amount brings bet=1 with it.
				if(reqData.ContainsKey("send_notification"))
				{
					this.form.AddField("send_notification", 1);
				}

				if(reqData.ContainsKey("bet_amount"))
				{
					this.form.AddField("bet", 1);
					this.form.AddField("bet_amount", reqData["bet_amount"].ToString());
				}
				
				bIsValid = true;
			}
			break;

			// Sends the same opponent fields as PB_SEND_NEW_CHALLENGE, to a /check path, but with
			// no score, custom or bet fields.
			case PlayblazerRequest.PB_CHECK_CHALLENGE_POSSIBLITY:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				string oppn_mode = reqData["oppn_mode"].ToString();
				string oppn_userId = reqData["oppn_userId"].ToString();
				
				string res = string.Format("session/challenge/{0}/{1}/check", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				this.form.AddField("oppn:id", oppn_userId);
				this.form.AddField("oppn:mode", oppn_mode);

				bIsValid = true;
			}
			break;

			// type is required and sent as text. start and limit are optional integer strings.
			case PlayblazerRequest.PB_GET_USER_LEADERBOARD:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				string type = reqData["type"].ToString();
				
				string res = string.Format("leaderboards/user/{0}/{1}", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				this.form.AddField("type", type);
				if(reqData.ContainsKey("start"))
				{
					int start = System.Convert.ToInt32(reqData["start"].ToString());
					this.form.AddField("start", start);
				}
				
				if(reqData.ContainsKey("limit"))
				{
					int limit = System.Convert.ToInt32(reqData["limit"].ToString());
					this.form.AddField("limit", limit);
				}

				bIsValid = true;
			}
			break;

			// Reads no mode or userId. Only type is required, and the path is always
			// {APP_ID}/leaderboards.
			case PlayblazerRequest.PB_GET_GLOBAL_LEADERBOARD:
			{
				string type = reqData["type"].ToString();

				this.url = string.Format("{0}{1}/leaderboards", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				this.form.AddField("type", type);

				if(reqData.ContainsKey("start"))
				{
					int start = System.Convert.ToInt32(reqData["start"].ToString());
					this.form.AddField("start", start);
				}
				
				if(reqData.ContainsKey("limit"))
				{
					int limit = System.Convert.ToInt32(reqData["limit"].ToString());
					this.form.AddField("limit", limit);
				}

				bIsValid = true;
			}
			break;
			
			// The to:id and to:mode fields are filled from the same mode and userId that name the
			// sender in the path, so the post is addressed to that same profile.
			case PlayblazerRequest.PB_PUBLISH_MESSAGE:
			{
				string from_mode = reqData["mode"].ToString();
				string from_userId = reqData["userId"].ToString();

				
				string res = string.Format("social/publish/{0}/{1}/post", from_mode, WWW.EscapeURL(from_userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				this.form.AddField("to:id", from_userId);
				this.form.AddField("to:mode", from_mode);
				if(reqData.ContainsKey("message"))
				{
					this.form.AddField("message", reqData["message"].ToString());
				}

				if(reqData.ContainsKey("template"))
				{
					// Only the exact, case-sensitive string pic-description selects the rich
					// template and its five optional fields. Any other template value, or no
					// template at all, sends single-line and ignores picture, description, link,
					// name and caption even if they are present.
					if(reqData["template"].ToString() == "pic-description")
					{
						this.form.AddField("template", "pic-description");

						if(reqData.ContainsKey("picture"))
						{
							this.form.AddField("picture", reqData["picture"].ToString());
						}

						if(reqData.ContainsKey("description"))
						{
							this.form.AddField("description", reqData["description"].ToString());
						}

						if(reqData.ContainsKey("link"))
						{
							this.form.AddField("link", reqData["link"].ToString());
						}

						if(reqData.ContainsKey("name"))
						{
							this.form.AddField("name", reqData["name"].ToString());
						}

						if(reqData.ContainsKey("caption"))
						{
							this.form.AddField("caption", reqData["caption"].ToString());
						}
					}
					else
					{
						this.form.AddField("template", "single-line");
					}
				}
				else
				{
					this.form.AddField("template", "single-line");
				}
				
				bIsValid = true;
			}
			break;

			// Unlike the profile attribs cases, score entries are sent with no prefix. {"coins":5}
			// adds a form field named coins directly, with the value's ToString text.
			case PlayblazerRequest.PB_SET_PROFILE_SCORES:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();

				string res = string.Format("scores/profile/{0}/{1}/set", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				if(reqData.ContainsKey("attribs"))
				{
					Hashtable attribs = PlayblazerManager.JsonToHashTable(reqData["attribs"].ToString());
					foreach(string key in attribs.Keys)
					{
						this.form.AddField(key, attribs[key].ToString());
					}
				}
				
				bIsValid = true;
			}
			break;

			// device_id is required. The os field is always the fixed text android, whatever
			// platform the app runs on.
			case PlayblazerRequest.PB_REGISTER_DEVICE_TOKEN:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				string device_id = reqData["device_id"].ToString();
				
				string res = string.Format("notifications/push/{0}/{1}/register", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				this.form.AddField("os", "android");
				this.form.AddField("device_id", device_id);
				
				bIsValid = true;
			}
			break;

			// Unregistering sends no device_id, only the secret key and the fixed os value.
			case PlayblazerRequest.PB_UN_REGISTER_DEVICE_TOKEN:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				
				string res = string.Format("notifications/push/{0}/{1}/unregister", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				this.form.AddField("os", "android");

				bIsValid = true;
			}
			break;

			// Reads nothing from reqData, so this case works with an empty or even null Hashtable.
			// Like the other GET cases, it builds the URL with the secret key in the query string.
			case PlayblazerRequest.PB_GET_CURRENT_TIME:
			{
				string res = string.Format("timer/current_time");
				this.url = string.Format("{0}{1}/{2}?{3}={4}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res, 
					"secret_key", PlayblazerManager.SECRET_KEY);

				this.form = null;
				
				bIsValid = true;
			}
			break;

			// GET on scores/profile/{mode}/{userId}, the read counterpart of the POST built by
			// PB_SET_PROFILE_SCORES.
			case PlayblazerRequest.PB_GET_PROFILE_SCORES:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();

				// WWW Get request. So not filling form.
				string res = string.Format("scores/profile/{0}/{1}", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}?{3}={4}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res, 
					"secret_key", PlayblazerManager.SECRET_KEY);
				this.form = null;

				bIsValid = true;
			}
			break;

			// msg and push are both required. push must be an integer string, so a value such as
			// "true" throws FormatException.
			case PlayblazerRequest.PB_POST_NOTIFICATION:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();

				string res = string.Format("notifications/{0}/{1}/post", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				this.form.AddField("msg", reqData["msg"].ToString());
				int push = System.Convert.ToInt32(reqData["push"].ToString());
				this.form.AddField("push", push);
				
				bIsValid = true;
			}
			break;

			// Like PB_GET_CURRENT_TIME, this case reads nothing from reqData.
			case PlayblazerRequest.PB_GET_LEAGUE_TIME:
			{
				// WWW Get request. So not filling form.
				string res = string.Format("leagues/current/time_remaining");
				this.url = string.Format("{0}{1}/{2}?{3}={4}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res, 
					"secret_key", PlayblazerManager.SECRET_KEY);

				this.form = null;

				bIsValid = true;
			}
			break;

			// GET on wallet/{mode}/{userId}, with the secret key in the query string and no body.
			case PlayblazerRequest.PB_GET_WALLET_CURRENCY:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();

				// WWW Get request. So not filling form.
				string res = string.Format("wallet/{0}/{1}", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}?{3}={4}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res, 
					"secret_key", PlayblazerManager.SECRET_KEY);

					this.form = null;

					bIsValid = true;
				}
			break;

			// amount is optional for the form, but extraInfo falls back to amount's text when no
			// extraInfo is supplied. With amount "50" and no extraInfo, extraInfo becomes "50".
			// With neither key present, the indexer returns null and ToString throws, so in
			// practice one of the two keys is required.
			case PlayblazerRequest.PB_CREDIT_WALLET_CURRENCY:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();

				string res = string.Format("wallet/{0}/{1}/credit", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				if(reqData.ContainsKey("amount"))
				{
					this.form.AddField("amount", reqData["amount"].ToString());
				}
				
				if(reqData.ContainsKey("extraInfo"))
				{
					this.extraInfo = reqData["extraInfo"].ToString();
				}
				else
				{
					this.extraInfo = reqData["amount"].ToString();
				}

				bIsValid = true;
			}
			break;

			// Builds the same form and extraInfo as the credit case, ending in /debit instead of
			// /credit.
			case PlayblazerRequest.PB_DEBIT_WALLET_CURRENCY:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();

				string res = string.Format("wallet/{0}/{1}/debit", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				if(reqData.ContainsKey("amount"))
				{
					this.form.AddField("amount", reqData["amount"].ToString());
				}
				
				if(reqData.ContainsKey("extraInfo"))
				{
					this.extraInfo = reqData["extraInfo"].ToString();
				}
				else
				{
					this.extraInfo = reqData["amount"].ToString();
				}

				bIsValid = true;
			}
			break;

			// GET on leagues/last/results/{mode}/{userId}, with the secret key in the query
			// string.
			case PlayblazerRequest.PB_GET_WEEKLY_RESULTS:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();

				// WWW Get request. So not filling form.
				string res = string.Format("leagues/last/results/{0}/{1}", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}?{3}={4}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res, 
					"secret_key", PlayblazerManager.SECRET_KEY);

				this.form = null;

				bIsValid = true;
			}
			break;

			// -- Session APIs -- //
			case PlayblazerRequest.PB_DELETE_SESSION:
			{
				// sessId is stored in extraInfo as well as placed in the path, as in
				// session/s9/fb/u42/delete, so the request object keeps the session id on hand
				// apart from the URL.
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				string sessId = reqData["sessId"].ToString();

				this.extraInfo = string.Empty + sessId;
				PlayblazerManager.PB_DebugLog("extraInfo := " + this.extraInfo);

				string res = string.Format("session/{0}/{1}/{2}/delete", sessId, mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);

				bIsValid = true;
			}
			break;

			// The sessions text is passed through unchanged into both the form and extraInfo; this
			// method does not parse or check its format.
			case PlayblazerRequest.PB_BULK_DELETE_SESSIONS:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				string sessions = reqData["sessions"].ToString();

				this.extraInfo = string.Empty + sessions;
				PlayblazerManager.PB_DebugLog("extraInfo := " + this.extraInfo);

				string res = string.Format("session/{0}/{1}/bulk_delete", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				this.form.AddField("sessions", sessions);

				bIsValid = true;
			}
			break;

			// -- GIFTS APIs -- //
			case PlayblazerRequest.PB_SEND_GIFT_REQUEST:
			{
				// gift is required and sent as custom:gift. expiry is optional and must be an
				// integer string.
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				string gift = reqData["gift"].ToString();

				string res = string.Format("gifts/{0}/{1}/request/new", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				this.form.AddField("custom:gift", gift);

				if(reqData.Contains("expiry"))
				{
					this.form.AddField("expiry", System.Convert.ToInt32(reqData["expiry"].ToString()));
				}

				bIsValid = true;
			}
			break;

			// limit and start are optional integers. sort is optional and passed through as text.
			case PlayblazerRequest.PB_GET_GIFT_REQUEST_LIST:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				
				string res = string.Format("gifts/{0}/{1}/list", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				
				if(reqData.ContainsKey("limit"))
				{
					int limit = System.Convert.ToInt32(reqData["limit"].ToString());
					this.form.AddField("limit", limit);
				}

				if(reqData.ContainsKey("start"))
				{
					int start = System.Convert.ToInt32(reqData["start"].ToString());
					this.form.AddField("start", start);
				}

				if(reqData.Contains("sort"))
				{
					this.form.AddField("sort", reqData["sort"].ToString());
				}

				bIsValid = true;
			}
			break;

			// request_id and resp are required. gift is optional and, when present, is sent as
			// custom:gift as in the send case.
			case PlayblazerRequest.PB_REPLY_GIFT_REQUEST:
			{
				string mode = reqData["mode"].ToString();
				string userId = reqData["userId"].ToString();
				string request_id = reqData["request_id"].ToString();
				string resp = reqData["resp"].ToString();
				
				string res = string.Format("gifts/{0}/{1}/request/reply", mode, WWW.EscapeURL(userId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				this.form.AddField("request_id", request_id);
				this.form.AddField("resp", resp);
				if(reqData.Contains("gift"))
				{
					this.form.AddField("custom:gift", reqData["gift"].ToString());
				}

				bIsValid = true;
			}
			break;

			// The source profile comes from mode and userId and goes into the path; the
			// destination comes from to_userId and to_mode and goes into the to:id and to:mode
			// form fields. Only the source user id goes through EscapeURL, since it is the only
			// one placed in the URL.
			case PlayblazerRequest.PB_MIGRATE_PROFILE:
			{
				string fromMode = reqData["mode"].ToString();
				string fromUserId = reqData["userId"].ToString();
				string toUserId = reqData["to_userId"].ToString();
				string toMode = reqData["to_mode"].ToString();

				string res = string.Format("profile/{0}/{1}/migrate", fromMode, WWW.EscapeURL(fromUserId));
				this.url = string.Format("{0}{1}/{2}", 
					PlayblazerManager.BASE_URL, PlayblazerManager.APP_ID, res);
		
				this.form = null;
				this.form = new WWWForm();
				
				this.form.AddField("secret_key", PlayblazerManager.SECRET_KEY);
				this.form.AddField("to:id", toUserId);
				this.form.AddField("to:mode", toMode);

				bIsValid = true;
			}
			break;
		}
	}
}
