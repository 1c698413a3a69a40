/*
 * Drives the in-run HUD by turning messages from the message router into on-screen changes.
 * OnStart sets a default display, then registers one handler per message type. Those handlers
 * update the area label, branch icons, distance, arrow display and the timed event feed. Score
 * gains show first as a "+N" popup that grows while updates keep coming, then count up frame by
 * frame into the running total. The pause button and a first-run tutorial overlay are gated so
 * that pausing is ignored while the tutorial flag is set.
 */
using UnityEngine;
using System.Collections;

using Robomodo.Util;

/**
 * HUD
 */
public class PanelHUD : RGUIPanel
{
	// prefixing constants
	public const string AREA_ICON_PREFIX = "icon_S_";
	public const string ICON_PREFIX_MONO = "icon_S_mono_";
	
	// constants
	public const float ANIM_DELAY		= 0.25f;
	public const float SCORE_UPDATE_DELAY = 1f;
	public const float SCORE_TALLY_PCT	= 0.08f;
	public const float EVENT_FEED_DELAY	= 2.5f;
	
	// editor vars
	public UISprite TopFill;
	public HUDVersusInfo		VersusInfo;
	public HUDEventFeed EventFeed;
	public DistanceHUDItem DistanceItem;
	public RGUIButton			AreaInfo;
	public UILabel DistanceLabel;
	public RGUIButton			BranchInfoL;
	public RGUIButton			BranchInfoR;
	public RGUIButton           SparkCount;
	public RGUIButton			ScoreInfo;
	public RGUIButton			PauseButton;
	public QuiverDisplayItem	ArcheryInfo;
	public ParticleSystem UIExplosion;

	/// <summary>
	/// Start positions at y = 512 for the two branch buttons, restored in OnStart; showBranches and
	/// hideBranches then change only their x.
	/// </summary>
	public readonly Vector3	BRANCH_L_INIT_POS = new Vector3(-128f, 512f, 0f);
	public readonly Vector3	BRANCH_R_INIT_POS = new Vector3(128f, 512f, 0f);

	// instance vars
    private PanelFTUERun _ftueRun;
	private MessageRouter.Handler _messageHandler;
	
	private string		_area;
	private int			_areaCode;
	private int			_distance;
	/// <summary>
	/// Number currently printed in the total counter; during a tally it trails _actualScore.
	/// </summary>
	private int			_displayScore;
	/// <summary>
	/// Total the tally is heading toward, set by tallyScoreTotal.
	/// </summary>
	private int			_actualScore;
	/// <summary>
	/// Sum of score deltas received since the popup last cleared, shown as the "+N" text.
	/// </summary>
	private int			_cachedDelta = 0;
	/// <summary>
	/// Amount the displayed total moves per frame during a tally, always at least 1.
	/// </summary>
	private int			_tallyStep;
	
	// -------------------------
	// PROTECTED / PRIVATE
	// -------------------------
	private void OnDestroy()
	{
		// The handler is only created in OnStart, so it is still null if the object is destroyed
		// before then.
		if (_messageHandler != null)
		{
			_messageHandler.RemoveAll();
		}
	}
	
	/// <summary>
	/// Positive codes become "district" plus a two-digit number, so 7 gives "district07" and 12
	/// gives "district12"; zero or any negative code gives "archery".
	/// </summary>
	public static string GetDistrictName(int code)
	{
		return code > 0 ? "district"+code.ToString("d2") : "archery";
	}

	public string SendDistrictName()
	{
		return AreaInfo.text;
	}

	public string SendDistrictIcon()
	{
		return AreaInfo.iconName;
	}
	
	/// <summary>
	/// Sets the default display before any handler is registered, so no message can be applied to
	/// the panel before it is set up.
	/// </summary>
	protected override void OnStart()
	{
		base.OnStart();
		FitToScreen();
		
		// default display
		setScoreTotal(0);
		setAreaInfo("panem", AREA_ICON_PREFIX + "capital");
		BranchInfoL.transform.localPosition = BRANCH_L_INIT_POS;
		BranchInfoR.transform.localPosition = BRANCH_R_INIT_POS;
		ArcheryInfo.Hide();
		hideScoreUpdate();
		
		// message handling
		_messageHandler = new MessageRouter.Handler();
		_messageHandler.AddHandler<ShootingUpdate>(OnShootingExit);
		_messageHandler.AddHandler<BranchUpdate>(OnBranchUpdate);
		_messageHandler.AddHandler<AreaUpdate>(OnAreaUpdate);
		_messageHandler.AddHandler<ScoreUpdate>(OnScoreUpdate);
		_messageHandler.AddHandler<DistanceUpdate>(OnDistanceUpdate);
		_messageHandler.AddHandler<PlayerPhysics.BonusItemMessage>(OnCollectPowerup);
		_messageHandler.AddHandler<PlayerPhysics.CollectSparkMessage>(OnCollectSpark);
		_messageHandler.AddHandler<PlayerPhysics.CollectMaterialMessage>(OnCollectMaterial);
		_messageHandler.AddHandler<PlayerPhysics.UpdateArrowMessage>(OnArrowUpdate);
		_messageHandler.AddHandler<PlayerPhysics.UpdateFriendDistanceMessage>(OnDistanceMarker);
		
		// button handling
		UIEventListener listener = UIEventListener.Get(PauseButton.gameObject);
		listener.onClick = OnClickPause;
	}
	
	/// <summary>
	/// While the welcome-tutorial flag is saved as set, the tutorial overlay is shown on top of the
	/// HUD every time the panel enters.
	/// </summary>
	public override void Intro(bool instant)
	{
		if (GameManager.SaveData.TutorialWelcome)
		{
			ftueIntro();
		}
		
		base.Intro(false);
		VersusInfo.Intro();
	}

	protected override void FitToScreen()
	{
		// Stretches the top bar 4 units wider than the screen's relative width, so it covers the
		// full width at any aspect ratio.
		Vector3 scale = TopFill.transform.localScale;
		scale.x = UIManager.RelativeSize.x + 4f;
		TopFill.transform.localScale = scale;

		ScoreInfo.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
	}
	
	/// <summary>
	/// Loads the tutorial panel once and reuses it on later intros; its button is rewired each time
	/// to close it.
	/// </summary>
	private void ftueIntro()
	{
        if (_ftueRun == null)
        {
            _ftueRun = RGUIPanel.Load<PanelFTUERun>(gameObject, "Prefabs/UI/Panels/Panel_FTUERun");
        }
        
        _ftueRun.Intro(false);
		UIEventListener.Get(_ftueRun.Button.gameObject).onClick = ftueOutro;
	}
	
	/// <summary>
	/// Clearing the saved flag stops the tutorial from showing on the next Intro and lets the pause
	/// button work again. The parameter is optional so the back-button path can call it with no
	/// object.
	/// </summary>
	private void ftueOutro(GameObject g = null)
	{
		// finish the ftue
		GameManager.SaveData.TutorialWelcome = false;

		// feedback
		UIManager.PlayAudio(UIManager.Audio.MENU);
		Message	message = new AnalyticEventMessage(new Message.Header(),  new AnalyticEvent("FTUE_Quest_Popup", "Ok", "", "", ""));
		MessageRouter.Instance.SendMessage(message);
		
		_ftueRun.Outro(false);
		PlayerController.Instance.playerPhysics.ResumeFromWelcomeFTUE();
	}
	
	// -------------------------
	// MESSAGE CALLBACKS
	// -------------------------
	public void OnShootingExit(ShootingUpdate msg)
	{
		VersusInfo.IntroShooting(msg.ShootingResult);
	}
	
	private void OnBranchUpdate(BranchUpdate msg)
	{
		// A pair of zero codes means there is no fork ahead, so both icons slide away; otherwise
		// both are shown, even if only one code is nonzero.
		if (msg.CodeLeft == 0 && msg.CodeRight == 0)
		{
			hideBranches();
		}
		else
		{
			showBranches(msg.CodeLeft, msg.CodeRight);
		}
	}
	
	private void OnAreaUpdate(AreaUpdate msg)
	{
		// fetch new area data
		_areaCode = msg.Code;
		string area			= GetDistrictName(_areaCode);
		string areaIcon	= AREA_ICON_PREFIX+area;
		
		// Area code zero or below is the archery area, the only case in which the quiver display
		// is shown.
		if (_areaCode > 0)
			ArcheryInfo.Hide();
		else
			ArcheryInfo.Show();
		
		// apply new area data
		setAreaInfo(area, areaIcon);
		// Entering a new area also retracts any branch icons left from the previous fork.
		hideBranches();
	}
	
	private void OnScoreUpdate(ScoreUpdate msg)
	{
		// Restarting the coroutine by name cancels a pending wait without touching _cachedDelta.
		// Updates of +50 and then +30 arriving within one second therefore show "+50", then "+80",
		// and 80 is tallied one second after the last update.
		StopCoroutine("showScoreDelta");
		StartCoroutine("showScoreDelta", msg);
	}

	public int getDisplayScore() {
		return _displayScore;
	}
	
	private void OnDistanceUpdate(DistanceUpdate msg)
	{
		setDistance(msg.Distance);
	}
	
	private void OnCollectPowerup(PlayerPhysics.BonusItemMessage msg)
	{
		HUDEvent.Type type;
		
		switch (msg.bonusItem)
		{
		case PlayerPhysics.BonusFlags.Magnet:
			type = HUDEvent.Type.COLLECT_POW_MAGNET;
			break;
		case PlayerPhysics.BonusFlags.Multiplier:
			type = HUDEvent.Type.COLLECT_POW_MULTIPLIER;
			break;
		case PlayerPhysics.BonusFlags.Shield:
			type = HUDEvent.Type.COLLECT_POW_SHIELD;
			break;
		case PlayerPhysics.BonusFlags.SpeedBurst:
			type = HUDEvent.Type.COLLECT_POW_SPEED;
			break;
		default:
			return;
		}
		
		HUDEvent evt = new HUDEvent(type, msg.timeAmount, 0);
		// A negative time marks the end of a power-up, so the matching feed entry is removed
		// rather than added.
		if (msg.timeAmount < 0f)
		{
			EventFeed.Remove(evt, false);
		}
		else
		{
			EventFeed.Add(evt, false);
		}
	}
	
	private void OnCollectSpark(PlayerPhysics.CollectSparkMessage msg)
	{
		HUDEvent.Type type;
		switch (msg.sparkType)
		{
		case Collectible.CollectibleType.SPARK_BRONZE:
			type = HUDEvent.Type.COLLECT_SPARK_BRONZE;
			break;
		case Collectible.CollectibleType.SPARK_SILVER:
			type = HUDEvent.Type.COLLECT_SPARK_SILVER;
			break;
		case Collectible.CollectibleType.SPARK_GOLD:
			type = HUDEvent.Type.COLLECT_SPARK_GOLD;
			break;
		default:
			return;
		}
		
		// Spark entries stay in the feed for EVENT_FEED_DELAY seconds and carry the amount
		// collected.
		EventFeed.Add(new HUDEvent(type, EVENT_FEED_DELAY, msg.Amount), false);
	}
	
	private void OnCollectMaterial(PlayerPhysics.CollectMaterialMessage msg)
	{
		HUDEvent.Type type;
		switch (msg.materialType)
		{
		case Craft.MaterialType.Bread:
			type = HUDEvent.Type.COLLECT_MAT_BREAD;
			break;
		case Craft.MaterialType.Coal:
			type = HUDEvent.Type.COLLECT_MAT_COAL;
			break;
		case Craft.MaterialType.Katniss:
			type = HUDEvent.Type.COLLECT_MAT_KATNISS;
			break;
		case Craft.MaterialType.Metal:
			type = HUDEvent.Type.COLLECT_MAT_METAL;
			break;
		case Craft.MaterialType.Net:
			type = HUDEvent.Type.COLLECT_MAT_NET;
			break;
		case Craft.MaterialType.Primrose:
			type = HUDEvent.Type.COLLECT_MAT_PRIMROSE;
			break;
		case Craft.MaterialType.Rue:
			type = HUDEvent.Type.COLLECT_MAT_RUE;
			break;
		case Craft.MaterialType.Solenoid:
			type = HUDEvent.Type.COLLECT_MAT_SOLENOID;
			break;
		case Craft.MaterialType.Wood:
			type = HUDEvent.Type.COLLECT_MAT_WOOD;
			break;
		default:
			return;
		}
		
		// Material entries use a fixed 1-second duration, shorter than the one used for sparks.
		EventFeed.Add(new HUDEvent(type,  1f, msg.Amount), false);
	}
	
	private void OnArrowUpdate(PlayerPhysics.UpdateArrowMessage msg)
	{
		ArcheryInfo.ArrowCount = msg.Amount;
		ArcheryInfo.ArrowType = msg.arrowType;
	}
	
	private void OnDistanceMarker(PlayerPhysics.UpdateFriendDistanceMessage msg)
	{
		// Each new marker restarts the 3-second timeout. The item is hidden at once, redrawn for
		// the new friend and shown again, so a marker that keeps updating never times out.
		StopCoroutine("distanceMarkerTimeout");
		DistanceItem.Hide(true);
		DistanceItem.Redraw(msg.friend);
		DistanceItem.Show(false);
		StartCoroutine("distanceMarkerTimeout");
	}
	
	private IEnumerator distanceMarkerTimeout()
	{
		yield return new WaitForSeconds(3f);
		DistanceItem.Hide(false);
	}

    private void OnClickPause(GameObject go)
    {
        // Pausing is ignored while the player is bailing or the welcome tutorial is still
        // unfinished.
        if (PlayerController.Instance.playerPhysics.isInBail || GameManager.SaveData.TutorialWelcome)
        {
            return;
        }

        UIManager.PlayAudio(UIManager.Audio.SPIN);
        // Stops every coroutine on this panel: the score popup wait, the tally and the marker
        // timeout. A cached delta that was not yet tallied stays in _cachedDelta and is added to
        // by the next score update.
        StopAllCoroutines();
        DistanceItem.Hide(true);

        UIManager.NavRequest navMessage = new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.PAUSE_MENU);
        MessageRouter.Instance.SendMessage(navMessage);

        if (LevelManager.Instance != null)
        {
            LevelManager.Instance.AttemptStateChange(LevelManager.LevelState.PAUSED);
        }
    }
	
	// -------------------------
	// LOCAL
	// -------------------------
	private void setAreaInfo(string strName, string strIcon)
	{
		_area = strName;
		AreaInfo.text = UILoc.Localize(_area);
		AreaInfo.iconName = strIcon;
	}
	
	private void setDistance(int distance)
	{
		_distance = distance;
		// The "n0" format adds group separators and no decimals, so 12345 prints as "12,345" in
		// cultures that use a comma.
		DistanceLabel.text = string.Format("{0:n0}", _distance);
	}
	
	private IEnumerator showScoreDelta(ScoreUpdate msg)
	{
		// update display
		_cachedDelta += msg.ScoreDelta;
		// The popup shows the running sum, not just the latest delta.
		showScoreUpdate("+"+ string.Format("{0:n0}", _cachedDelta), msg.BonusIcon);
		
		// delay
		yield return new WaitForSeconds(SCORE_UPDATE_DELAY);
		
		// restore
		tallyScoreTotal(_actualScore + _cachedDelta);
		_cachedDelta = 0;
		hideScoreUpdate();
	}
	
	private void showScoreUpdate(string info, string icon = null)
	{
		ScoreInfo.text = info;
		ScoreInfo.bottom = 24f;
		
		// handle icon swap
		if (!string.IsNullOrEmpty(icon))
		{
			// The bonus icon name gets the same prefix as the area icons. The particle burst is
			// placed just right of the icon and plays only when an icon is shown.
			ScoreInfo.iconName = AREA_ICON_PREFIX+icon;
			ScoreInfo.Icon.alpha = 1f;
			ScoreInfo.textPadding = new Vector4(108f, 24f, 24f, 24f);
			ScoreInfo.Label.color = Palette.WHITE;
			
			UIExplosion.transform.position = ScoreInfo.Icon.transform.position + new Vector3(0.0625f, 0f, 0f);
			UIExplosion.Play();
		}
		else
		{
			// restore
			ScoreInfo.Icon.alpha = 0f;
			// With no icon, the icon is hidden and the padding becomes symmetric so the text sits
			// centered.
			ScoreInfo.textPadding = new Vector4(40f, 24f, 40f, 24f);
			ScoreInfo.Label.color = Palette.RG1;
		}
	}
	
	private void hideScoreUpdate()
	{
		ScoreInfo.top = 0f;
	}
	
	public void tallyScoreTotal(int score)
	{
		StopCoroutine("scoreTally");
		
		_actualScore = score;
		// Each frame moves the total by 8% of the gap that existed at the start, at least 1. Going
		// from 100 to 600 gives a step of 40, reaching 580 after 12 frames, with the 13th frame
		// clamped to 600.
		_tallyStep = Mathf.Max(1, (int)(Mathf.Abs(_displayScore - score) * SCORE_TALLY_PCT));
		
		StartCoroutine("scoreTally");
	}

	/// <summary>
	/// Sets the counter at once with no animation; scoreTally calls it for each frame's step.
	/// </summary>
	public void setScoreTotal(int score)
	{
		_displayScore = score;
		SparkCount.text = string.Format("{0:n0}", _displayScore);
        SparkCount.right = -20;
        SparkCount.top = -20;
	}

	public int SendScoreTotal()
	{
		return _displayScore;
	}
	
	private IEnumerator scoreTally()
	{
		// The Min and Max clamps stop each loop exactly on _actualScore, so neither loop can
		// overshoot and run forever. When the two totals are equal, the subtract branch runs no
		// steps and only stops the audio. The tick sound is replayed every frame and stopped once
		// the count lands.
		if (_actualScore > _displayScore)
		{
			while (_actualScore != _displayScore)
			{
				setScoreTotal(Mathf.Min(_displayScore + _tallyStep, _actualScore));
				AudioManager.Instance.PlayAudio(
					AudioManager.SourceType.USERINTERFACE, "scoretallysoft", true, 1.0f);
				yield return 0;
			}
				AudioManager.Instance.StopAudio(AudioManager.SourceType.USERINTERFACE);
		}
		else // subtract
		{
			while (_actualScore != _displayScore)
			{
				setScoreTotal(Mathf.Max(_displayScore - _tallyStep, _actualScore));
				AudioManager.Instance.PlayAudio(
					AudioManager.SourceType.USERINTERFACE, "scoretallysoft", true, 1.0f);
				yield return 0;
			}
				AudioManager.Instance.StopAudio(AudioManager.SourceType.USERINTERFACE);
		}
	}
	
	private void showBranches(int left, int right)
	{
		string iconl = ICON_PREFIX_MONO+GetDistrictName(left);
		BranchInfoL.iconName = iconl;
		Vector3 posl = new Vector3(BranchInfoL.x, BranchInfoL.y, 0f);
		// Shown icons slide half their width to the right, and the right icon half its width to
		// the left; hideBranches uses the opposite signs to slide them back out.
		posl.x = BranchInfoL.width*0.5f;
		TweenPosition tweenl = TweenPosition.Begin(BranchInfoL.gameObject, ANIM_DELAY, posl);
		tweenl.method = UITweener.Method.EaseOut;
		
		string iconr = ICON_PREFIX_MONO+GetDistrictName(right);
		BranchInfoR.iconName = iconr;
		Vector3 posr = new Vector3(BranchInfoR.x, BranchInfoR.y, 0f);
		posr.x = BranchInfoR.width*-0.5f;
		TweenPosition tweenr = TweenPosition.Begin(BranchInfoR.gameObject, ANIM_DELAY, posr);
		tweenr.method = UITweener.Method.EaseOut;
	}
	
	private void hideBranches()
	{
		Vector3 posl = new Vector3(BranchInfoL.x, BranchInfoL.y, 0f);
		posl.x = BranchInfoL.width*-0.5f;
		TweenPosition tweenl = TweenPosition.Begin(BranchInfoL.gameObject, ANIM_DELAY, posl);
		tweenl.method = UITweener.Method.EaseOut;
		
		Vector3 posr = new Vector3(BranchInfoR.x, BranchInfoR.y, 0f);
		posr.x = BranchInfoR.width*0.5f;
		TweenPosition tweenr = TweenPosition.Begin(BranchInfoR.gameObject, ANIM_DELAY, posr);
		tweenr.method = UITweener.Method.EaseOut;
	}

    /// <summary>
    /// Closes the tutorial overlay in the same way its on-screen button does.
    /// </summary>
    public void triggerAndroidBackButton(){
        ftueOutro();
	}
	
	// --------------------------------
	// EXTERNAL MESSAGE
	// --------------------------------
	public class AreaUpdate : Message
	{
		/// <summary>
		/// Area code passed to GetDistrictName, where zero or below means the archery area.
		/// </summary>
		public int Code;
		
		public AreaUpdate(Header h, int code) : base(h)
		{
			Code = code;
		}
	}
	
	public class ShootingUpdate : Message
	{
		public float ShootingResult;
		
		public ShootingUpdate(Header h, PlayerPhysics.ShootPercentMessage msg) : base(h)
		{
			// Only the percentage is copied out of the physics message.
			ShootingResult = msg.Percent;
		}
	}
	
	public class BranchUpdate : Message
	{
		/// <summary>
		/// A pair of zero codes hides both branch icons.
		/// </summary>
		public int CodeLeft;
		public int CodeRight;
		
		public BranchUpdate(Header h, int codeLeft, int codeRight) : base(h)
		{
			CodeLeft = codeLeft;
			CodeRight = codeRight;
		}
	}
	public class ScoreUpdate : Message
	{
		public int ScoreTotal;	// score 
		public int ScoreDelta;
		/// <summary>
		/// Name suffix added after AREA_ICON_PREFIX for the popup icon; null or empty shows the
		/// plain popup.
		/// </summary>
		public string BonusIcon;	// icon -- null for normal situation
		
		public ScoreUpdate(Header h, int total, int delta, string bonusIcon = null) : base(h)
		{
			ScoreTotal = total;
			ScoreDelta = delta;
			BonusIcon = bonusIcon;
		}
	}
	
	public class DistanceUpdate : Message
	{
		/// <summary>
		/// Shown with group separators by setDistance.
		/// </summary>
		public int Distance;
		
		public DistanceUpdate(Header h, int distance) : base(h)
		{
			Distance = distance;
		}
	}
}
