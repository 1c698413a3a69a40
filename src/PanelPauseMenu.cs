/*
 * Fills in and runs the in-run pause screen. Intro shows the active score-bonus icons and a
 * floating ad, pauses the music, and reads the distance from player physics. It takes the score,
 * district name and icon from the HUD panel, which it finds by object name. Resume asks
 * LevelManager to go back to GAME, and only if that is accepted does it return to the HUD,
 * continue the run and let the HUD tally from the paused score. Quit resets the time scale and the
 * pause flag, then goes to the main menu. It is hidden when there is an opponent or the tutorial
 * is running.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Welderix.Util;

public class PanelPauseMenu : RGUIPanel
{
	/* Public Vars */
	public const string	AREA_ICON_PREFIX	= "icon_S_";
	public const string ICON_PREFIX_MONO	= "icon_S_mono_";

	public const float ANIM_DELAY			= 0.25f;
	public const float SCORE_UPDATE_DELAY	= 1.0f;
	public const float SCORE_TALLY_PCT		= 0.08f;
	public const float EVENT_FEED_DELAY		= 2.5f;

	public HUDVersusInfo VersusInfo;

	public RGUIButton PausedPane;

	public RGUIButton	ResumeButton;
	public RGUIButton	QuitButton;
	public UISprite[]	BonusIcons;
	
	public RGUIButton	AreaInfo;
	public UILabel DistanceLabel;
	public RGUIButton	SparkCount;
	public UITexture DistrictLogo;
	
	private PanelHUD panelHUD;
	
	/* Local Vars */
	private const string	ICON_PREFIX = "icon_S_";
	private const string	LOGO_PATH = "Prefabs/UI/Textures/";

	private const float		PADDING_X = 96.0f;

	/// <summary>
	/// OnStart creates an empty list, and Intro replaces it with the list ScoreManager.ActiveBonus
	/// returns.
	/// </summary>
	List<ScoreBonus>	_activeBonus	= null;
	
	private int _distance;
	
	/** 0 - inf  digits as commas */
	private int _displayScore;
	
	/* Functions */
	public override void Localize()
	{
		PausedPane.text = UILoc.Localize("GamePaused");
		ResumeButton.text = UILoc.Localize("Resume");
		QuitButton.text = UILoc.Localize("MainMenu");
	}
	
	/// <summary>
	/// Requires an active GameObject named "PanelHUD" with a PanelHUD component. GameObject.Find
	/// returns null otherwise, and the GetComponent call then throws.
	/// </summary>
	public override void Intro(bool instant)
	{
		showActiveBonus();
		AdManager.ShowFloatAd("float-1621");

		AudioManager.Instance.PauseMusicAudio(true);
		
		setDistance(PlayerController.Instance.playerPhysics.UnitDistance);
		
		panelHUD = (GameObject.Find("PanelHUD")).GetComponent<PanelHUD>();
		setScoreTotal(panelHUD.SendScoreTotal());
		AreaInfo.text = panelHUD.SendDistrictName();
		AreaInfo.iconName = panelHUD.SendDistrictIcon();
		VersusInfo.IntroPause();
		
		base.Intro(instant);
	}
	
	/// <summary>
	/// Returns the districtxx lower case given the district number code.
	/// or "archery" if the code returns zero.
	/// </summary>
	public static string GetDistrictName(int code)
	{
		string result;
		
		if(code > 0)
			result = "district" + code.ToString("d2");
		else
			result = "archery";
		
		return result;
	}
	
	protected override void OnStart()
	{
		base.OnStart();
		
		_activeBonus = new List<ScoreBonus>();		
		
		UIEventListener.Get(ResumeButton.gameObject).onClick = OnClickResume;

		// The Quit click handler is bound only in the branch that shows the button.
		if(PersistentData.Opponent != null || GameManager.SaveData.TutorialRunning)
		{
			QuitButton.Hide();
		}
		else
		{
			QuitButton.Show();
			UIEventListener.Get(QuitButton.gameObject).onClick = OnClickQuit;
		}

		Localize();
		FitToScreen();
	}
	
	/// <summary>
	/// Only the pane and the Resume button are resized. Each one is the relative screen width minus
	/// 96.
	/// </summary>
	protected override void FitToScreen()
	{
		float width = UIManager.RelativeSize.x - PADDING_X;
		
		PausedPane.width = width;
		ResumeButton.width = width;
	}
	
	/// <summary>
	/// Icons map to bonuses by index. With three bonuses and five icons, the first three get
	/// "icon_S_" plus the lowercased bonus type and full alpha, and the last two are hidden.
	/// Bonuses beyond the number of icons are not shown.
	/// </summary>
	private void showActiveBonus()
	{
		_activeBonus = ScoreManager.ActiveBonus;
		
		for (int i = 0, z = BonusIcons.Length; i < z; i++)
		{
			if(i < _activeBonus.Count)
			{
				string name = _activeBonus[i].Type.ToString();
				
				BonusIcons[i].spriteName = ICON_PREFIX + name.ToLower();
				BonusIcons[i].alpha = 1.0f;
			}
			else
			{
				BonusIcons[i].alpha = 0.0f;
			}
		}
	}
	
	/* Delegate Functions */
	private void OnClickResume(GameObject go = null)
	{	
		// The ad removal and music unpause happen even when LevelManager is missing or refuses the
		// state change.
		AdManager.RemoveFloatAd();
		AudioManager.Instance.PauseMusicAudio(false);
		if(LevelManager.Instance != null)
		{
			if(LevelManager.Instance.AttemptStateChange(LevelManager.LevelState.GAME))
			{
				MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.HUD_DEFAULT));
				PlayerController.Instance.playerPhysics.ContinueRunFromPause();
				UIManager.PlayAudio(UIManager.Audio.MENU);

				panelHUD = (GameObject.Find("PanelHUD")).GetComponent<PanelHUD>();
				// The HUD is first set to the score captured at pause and then told to tally up to
				// ScoreManager.Score.
				panelHUD.setScoreTotal(_displayScore);
				panelHUD.tallyScoreTotal(ScoreManager.Score);
				
				if(PersistentData.Opponent == null)
				{
					MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Free_Run_Pause", "Resume", string.Empty, string.Empty, string.Empty)));
				}
				else
				{
					MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("MP_Pause", "Resume", string.Empty, string.Empty, string.Empty)));
				}
			}
		}
		
		
	}
	/// <summary>
	/// Restores a time scale of 1 and clears isGamePaused before leaving, so the main menu does not
	/// start out paused. Quit is only offered with no opponent, so the event logged is always the
	/// free-run one.
	/// </summary>
	private void OnClickQuit(GameObject go = null)
	{
		AdManager.RemoveFloatAd();
		AudioManager.Instance.StopAudio(AudioManager.SourceType.PLAYER_STATE);
		Time.timeScale = 1.0f;
		LevelManager.Instance.isGamePaused = false;

		UIManager.PlayAudio(UIManager.Audio.CONFIRM);
		MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.MAIN_MENU));

		MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Free_Run_Pause", "Quit", string.Empty, string.Empty, string.Empty)));
	}
	
	private void setDistance(int distance)
	{
		_distance = distance;
		// "n0" adds group separators with no decimals in the current culture, so 12345 shows as
		// "12,345" under en-US.
		DistanceLabel.text = string.Format("{0:n0}", _distance);
	}
	
	private void setScoreTotal(int score)
	{
		//ONLY called once on setup this is the score from the last marker
		_displayScore = score;
		SparkCount.text = string.Format("{0:n0}", _displayScore);
		SparkCount.right = -20f;
		SparkCount.top = -20f; 
	}
	/// <summary>
	/// The Android back button acts as Resume.
	/// </summary>
	public void triggerAndroidBackButton()
    {
        OnClickResume();
    }
}
