/// <summary>
/// Collects the updates of one notification batch into typed lists and keeps a bit mask of which
/// kinds were received. Each add method ignores null, sets its kind's bit on notificationType,
/// creates its list on first use and appends. Callers then query the mask with isRequestPresent or
/// isDataPresent, read the lists through the get methods and can total them with getCount. The
/// lists are handed out directly, so a caller's changes are visible here too; the finalizer drops
/// them via release, and console prints each entry.
/// </summary>
public class PB_Notifications {
	/// <summary>
	/// Each value is a distinct power of two, so kinds combine with |. NONE is itself bit 2 and
	/// stays set after others are added; for example, NONE plus GIFT plus FRIEND gives 2|64|16 =
	/// 82.
	/// </summary>
	public enum PB_NotificationsType {
		NONE					= 2,
		NEW_CHALLENGE			= 4,
		CHALLENGE_REPLY			= 8,
		FRIEND					= 16,
		WEEKLY_RESULTS			= 32,
		GIFT					= 64,
		LEVEL_CHANGED			= 128,
		SESSIONS_DELETED		= 256,
		GIFT_REQUEST			= 512,
	}

	public PB_NotificationsType notificationType = PB_NotificationsType.NONE;
	public System.Collections.Generic.List<PB_NewChallenge> new_challenge_updates = null;
	public System.Collections.Generic.List<PB_ChallengeReply> challenge_reply_updates = null;
	public System.Collections.Generic.List<PB_Friend> friend_updates = null;
	public System.Collections.Generic.List<PB_Gift> gift_updates = null;
	public System.Collections.Generic.List<PB_GiftRequest> gift_request_updates = null;
	public System.Collections.Generic.List<int> weekly_results_updates = null;
	public System.Collections.Generic.List<string> session_deleted_updates = null;
	public System.Collections.Generic.List<PB_LevelChanged> level_changed_updates = null;

	// ------------------------------------------------------------------

	public PB_Notifications() {
		this.notificationType = PB_NotificationsType.NONE;
		this.new_challenge_updates = null;
		this.friend_updates = null;
		this.gift_updates = null;
		this.gift_request_updates = null;
		this.weekly_results_updates = null;
		this.session_deleted_updates = null;
		this.level_changed_updates = null;
	}

	/// <summary>
	/// Returns 0 only while the mask is exactly NONE; otherwise it sums the sizes of the lists that
	/// exist, so one gift and two friends give 3. Challenge replies are not part of the sum.
	/// </summary>
	public int getCount() {
		int count = 0;
		if(this.notificationType == PB_NotificationsType.NONE) {
			return 0;
		}
		if(this.new_challenge_updates != null) {
			count += new_challenge_updates.Count;
		}
		if(this.friend_updates != null) {
			count += friend_updates.Count;
		}
		if(this.gift_updates != null) {
			count += gift_updates.Count;
		}
		if(this.gift_request_updates != null) {
			count += gift_request_updates.Count;
		}
		if(this.weekly_results_updates != null) {
			count += weekly_results_updates.Count;
		}
		if(this.session_deleted_updates != null) {
			count += session_deleted_updates.Count;
		}
		if(this.level_changed_updates != null) {
			count += level_changed_updates.Count;
		}
		return count;
	}

	/// <summary>
	/// Sets a bit without adding data, so isRequestPresent can report a kind for which
	/// isDataPresent still returns false; bits accumulate with each call.
	/// </summary>
	public void setType(PB_NotificationsType notifyType) {
		this.notificationType |= notifyType;
	}

	public void addNewChallenge(PB_NewChallenge new_challenge) {
		if(new_challenge != null) {
			PlayblazerManager.PB_DebugLog("addChallenge");
			this.notificationType |= PB_NotificationsType.NEW_CHALLENGE;
			if(this.new_challenge_updates == null) {
				this.new_challenge_updates = new System.Collections.Generic.List<PB_NewChallenge>();
			}
			this.new_challenge_updates.Add(new_challenge);
		}
	}

	public void addChallengeReply(PB_ChallengeReply challenge_reply) {
		if(challenge_reply != null) {
			PlayblazerManager.PB_DebugLog("addChallengeResult");
			this.notificationType |= PB_NotificationsType.CHALLENGE_REPLY;
			if(this.challenge_reply_updates == null) {
				this.challenge_reply_updates = new System.Collections.Generic.List<PB_ChallengeReply>();
			}
			this.challenge_reply_updates.Add(challenge_reply);
		}
	}

	public void addGift(PB_Gift gift) {
		if(gift != null) {
			PlayblazerManager.PB_DebugLog("addGift");
			this.notificationType |= PB_NotificationsType.GIFT;
			if(this.gift_updates == null) {
				this.gift_updates = new System.Collections.Generic.List<PB_Gift>();
			}
			this.gift_updates.Add(gift);
		}
	}

	public void addGiftRequest(PB_GiftRequest giftRequest) {
		if(giftRequest != null) {
			PlayblazerManager.PB_DebugLog("addGiftRequest");
			this.notificationType |= PB_NotificationsType.GIFT_REQUEST;
			if(this.gift_request_updates == null) {
				this.gift_request_updates = new System.Collections.Generic.List<PB_GiftRequest>();
			}
			this.gift_request_updates.Add(giftRequest);
		}
	}

	public void addFriend(PB_Friend friend) {
		if(friend != null) {
			PlayblazerManager.PB_DebugLog("addFriend");
			this.notificationType |= PB_NotificationsType.FRIEND;
			if(this.friend_updates == null) {
				this.friend_updates = new System.Collections.Generic.List<PB_Friend>();
			}
			this.friend_updates.Add(friend);
		}
	}

	public void addSessionsDeleted(string sessId) {
		if(sessId != null) {
			PlayblazerManager.PB_DebugLog("addSessionsDeleted");
			this.notificationType |= PB_NotificationsType.SESSIONS_DELETED;
			if(this.session_deleted_updates == null) {
				this.session_deleted_updates = new System.Collections.Generic.List<string>();
			}
			this.session_deleted_updates.Add(sessId);
		}
	}

	/// <summary>
	/// An int cannot be null, so every call records an entry, duplicates included.
	/// </summary>
	public void addWeeklyLeague(int leagueId) {
		PlayblazerManager.PB_DebugLog("addWeeklyLeague");
		this.notificationType |= PB_NotificationsType.WEEKLY_RESULTS;
		if(this.weekly_results_updates == null) {
			this.weekly_results_updates = new System.Collections.Generic.List<int>();
		}
		this.weekly_results_updates.Add(leagueId);

	}

	public void addLevelChanged(PB_LevelChanged levelChanged) {
		if(levelChanged != null) {
			PlayblazerManager.PB_DebugLog("addLevelChanged");
			this.notificationType |= PB_NotificationsType.LEVEL_CHANGED;
			if(this.level_changed_updates == null) {
				this.level_changed_updates = new System.Collections.Generic.List<PB_LevelChanged>();
			}
			this.level_changed_updates.Add(levelChanged);
		}
	}

	// ------------------------------------------------------------------

	public bool isRequestPresent(PB_NotificationsType notifyType) {
		// NONE is tested for equality because its bit stays set once other kinds arrive, so a mask
		// of 66 (NONE|GIFT) is not NONE. Any other argument, combinations included, returns true
		// when it shares at least one bit; for example, GIFT|FRIEND against 66 is true.
		if(notifyType == PB_NotificationsType.NONE) {
			return (this.notificationType == notifyType);
		} else {
			PB_NotificationsType sharedFlags = notifyType & this.notificationType;
			if(sharedFlags == 0) {
				return false;
			} else {
				return true;
			}
		}
	}

	public bool isDataPresent(PB_NotificationsType notifyType) {
		// Only a single kind gets a positive answer: a combined argument such as GIFT|FRIEND
		// passes the bit test but matches no case. NONE and CHALLENGE_REPLY have no case either,
		// so all of these return false. For a single kind, the flag must be set and its list must
		// be non-empty.
		PB_NotificationsType sharedFlags = notifyType & this.notificationType;
		if(sharedFlags != 0) {
			switch(notifyType) {
				case PB_NotificationsType.NEW_CHALLENGE:
					return (this.new_challenge_updates != null && this.new_challenge_updates.Count > 0);
				case PB_NotificationsType.FRIEND:
					return (this.friend_updates != null && this.friend_updates.Count > 0);
				case PB_NotificationsType.WEEKLY_RESULTS:
					return (this.weekly_results_updates != null && this.weekly_results_updates.Count > 0);
				case PB_NotificationsType.GIFT:
					return (this.gift_updates != null && this.gift_updates.Count > 0);
				case PB_NotificationsType.GIFT_REQUEST:
					return (this.gift_request_updates != null && this.gift_request_updates.Count > 0);
				case PB_NotificationsType.SESSIONS_DELETED:
					return (this.session_deleted_updates != null && this.session_deleted_updates.Count > 0);
				case PB_NotificationsType.LEVEL_CHANGED:
					return (this.level_changed_updates != null && this.level_changed_updates.Count > 0);
				}
		}
		/* if not found above or requested type not found */
		return false;
	}

	/// <summary>
	/// Returns the live list, or null if no entry of that kind was added; the same holds for each
	/// getter below.
	/// </summary>
	public System.Collections.Generic.List<PB_NewChallenge> getNewChallengeData() {
		return this.new_challenge_updates;
	}

	public System.Collections.Generic.List<PB_ChallengeReply> getChallengeReplyData() {
		return this.challenge_reply_updates;
	}

	public System.Collections.Generic.List<PB_Friend> getFriendsData() {
		return this.friend_updates;
	}

	public System.Collections.Generic.List<PB_Gift> getGiftsData() {
		return this.gift_updates;
	}

	public System.Collections.Generic.List<PB_GiftRequest> getGiftRequestsData() {
		return this.gift_request_updates;
	}

	public System.Collections.Generic.List<string> getSessionsDeletedData() {
		return this.session_deleted_updates;
	}

	public System.Collections.Generic.List<int> getWeeklyResultData() {
		return this.weekly_results_updates;
	}

	public System.Collections.Generic.List<PB_LevelChanged> getLevelChangedData() {
		return this.level_changed_updates;
	}

	// ------------------------------------------------------------------

	private void release() {
		// Called from the finalizer; it drops the list references and leaves notificationType as
		// it is.
		this.new_challenge_updates = null;
		this.friend_updates = null;
		this.gift_updates = null;
		this.gift_request_updates = null;
		this.session_deleted_updates = null;
		this.weekly_results_updates = null;
		this.level_changed_updates = null;
	}

	// ------------------------------------------------------------------

	~PB_Notifications() {
		release();
	}

	public void console() {
		// Prints the kinds one after another; challenge replies are not printed here.
		if(this.new_challenge_updates != null) {
			foreach(PB_NewChallenge newChallenge in this.new_challenge_updates) {
				newChallenge.console();
			}
		}

		if(this.friend_updates != null) {
			foreach(PB_Friend friend in this.friend_updates) {
				friend.console();
			}
		}

		if(this.gift_updates != null) {
			foreach(PB_Gift gift in this.gift_updates) {
				gift.console();
			}
		}

		if(this.gift_request_updates != null) {
			foreach(PB_GiftRequest giftRequest in this.gift_request_updates) {
				giftRequest.console();
			}
		}

		if(this.session_deleted_updates != null) {
			foreach(string sessId in this.session_deleted_updates) {
				PlayblazerManager.PB_DebugLog("sessions deleted := " + sessId);
			}
		}

		if(this.weekly_results_updates != null) {
			foreach(int weeklyResult in this.weekly_results_updates) {
				PlayblazerManager.PB_DebugLog("weeklyResults_updates league_id := " + weeklyResult);
			}
		}
		if(this.level_changed_updates != null) {
			foreach(PB_LevelChanged levelChanged in this.level_changed_updates) {
				levelChanged.console();
			}
		}
	}
}
