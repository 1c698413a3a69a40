/*
 * Shows the end-of-run summary. Intro places the content one screen below, fills in scores, coins
 * and material counts, then a coroutine slides the content and buttons in. When an opponent is
 * set, the main button sends the move through GameManager, and its OnSendMove event answers with a
 * popup offering the next round or the main menu; in free runs the buttons retry or quit.
 * quitToMenu resets the match fields in PersistentData and the matchmaking status before
 * navigating, and each navigation stops running coroutines first.
 */
using UnityEngine;
using System.Collections;
// asynch
using Async;
using Welderix.Util;

public class PanelMatchSummary : RGUIPanel
{
	
	/// <summary>
	/// Wait after the content slide starts before the buttons slide in.
	/// </summary>
	private const float LONG_DELAY = 1.0f;
	private const float SHORT_DELAY =  0.5f;
	private const float PADDING = 24.0f;
	
	public GameObject MainContent;
	
	public MatchSummaryItem MainScore;
	
	public MatchSummaryItem AltScore;
	
	/// <summary>
	/// Indexed by Craft.MaterialType enum position; populate writes one entry per enum value, so it
	/// needs at least that many entries.
	/// </summary>
	public RGUIButton[] MaterialCount;
	
	public RGUIButton ResultTrophy;
	
	public RGUIButton CoinTally;
	
	public RGUIButton MainButton;
	
	public RGUIButton QuitButton;

    public UITexture DistrictLogo;
	
	public UIGrid MaterialGrid;
	
	public UILabel MaterialLabel;
	
	public UILabel CoinLabel;
	
	public UISprite MaterialFill;
	
	private Vector4 _bounds;
	
	private Vector2 _screen;
																	

	protected override void OnAwake()
	{
		base.OnAwake();
		// Subscribed in OnAwake and removed in OnDestroy, so move results from GameManager reach
		// this panel for its whole lifetime.
		GameManager.OnSendMove += OnSendMove;
	}
	
	protected override void OnStart()
	{
		base.OnStart();
		UIEventListener.Get(MainButton.gameObject).onClick = OnClickButton;
		UIEventListener.Get(QuitButton.gameObject).onClick = OnClickButton;
		
		
		Localize();
		FitToScreen();
	}
	
	private void OnDestroy()
	{
		GameManager.OnSendMove -= OnSendMove;
	}
	
	public override void Intro(bool instant)
	{
		// Stops any earlier intro animation before repositioning, so a re-entered panel does not
		// run two at once.
		StopAllCoroutines();
		MainButton.top = -24.0f;
		QuitButton.bottom = PADDING;
		// Starts the content one screen height below; the tween in animatedIntro brings it to
		// zero.
		MainContent.transform.localPosition = new Vector3(0.0f, -_screen.y, 0.0f);
		// populate runs before base.Intro; the instant argument is not used and the animated intro
		// always plays.
		populate();
		base.Intro(false);
		StartCoroutine("animatedIntro");
	}
	
	/// <summary>
	/// Slides the content in over half a second, waits LONG_DELAY, then shows and slides the main
	/// button. The quit button appears only with no opponent and TutorialSpinMiniGame false.
	/// </summary>
	private IEnumerator animatedIntro()
	{
		TweenPosition twnScores = TweenPosition.Begin(MainContent, 0.5f, Vector3.zero);
		twnScores.method = UITweener.Method.EaseOut;
		yield return new WaitForSeconds(LONG_DELAY);
		MainButton.Show();
		TweenPosition twnMain = TweenPosition.Begin(MainButton.gameObject, 0.5f, new Vector3(0.0f, 76.0f, 0.0f));
		twnMain.method = UITweener.Method.EaseOut;
		if(PersistentData.Opponent == null && GameManager.SaveData.TutorialSpinMiniGame == false)
		{
			QuitButton.Show();
			TweenPosition twnQuit = TweenPosition.Begin(QuitButton.gameObject, 0.5f, new Vector3(0.0f, -56.0f, 0.0f));
			twnQuit.method = UITweener.Method.EaseOut;
		}
	}
	
	public override void Localize()
	{
		// Labels depend on whether an opponent is set when Localize runs from OnStart.
		if(PersistentData.Opponent != null)
		{
			MainScore.label = "MyScore";
			AltScore.label = "TheirScore";
			MainButton.text = UILoc.Localize("Continue");
		}
		else
		{
			MainScore.label = "Score";
			AltScore.label = "BestScore";
			MainButton.text = UILoc.Localize("MainMenu");
		}
		
		CoinLabel.text = UILoc.Localize("CoinsCollected");
		MaterialLabel.text = UILoc.Localize("MaterialsCollected");
		QuitButton.text = UILoc.Localize("MainMenu");
	}
	
	protected override void FitToScreen()
	{
		_bounds = UIManager.RelativeBounds;
		_screen = UIManager.RelativeSize;
		
		// At a width of 640, outerSide is 592; the 568 left after one gap splits 60/40 into 340.8
		// and 227.2.
		float outerSide = _screen.x - (PADDING * 2.0f);
		float innerMain = (outerSide - PADDING) * 0.6f;
		float innerAlt = (outerSide - PADDING) * 0.4f;
		
		
		ResultTrophy.width = outerSide;
		
		MainScore.width = innerMain;
		MainScore.left = _bounds.x + PADDING;
		
		AltScore.width = innerAlt;
		AltScore.right = _bounds.z - PADDING;
		
		CoinTally.width = outerSide;
		
		// The fill sprite is stretched through its transform scale.
		Vector3 fillScale =  MaterialFill.transform.localScale;
		fillScale.x = outerSide;
		MaterialFill.transform.localScale = fillScale;
	}
	
	private void populate()
	{
		int coinTotal = ScoreManager.CoinsEarnedTotal;
		
		MainScore.score = ScoreManager.FinalScore;
		
		if(PersistentData.Opponent != null)
		{
			// The opponent's rp value serves as their score, cast to int.
			int opponentScore = (int)PersistentData.Opponent.rp;
			// Only when replying are the two scores compared, win or loss coins added and the
			// opponent's record updated; otherwise a neutral game-over is shown.
			if(GameManager.MatchmakingStatus == MatchmakingStatus.WAITING_FOR_SEND_REPLY)
			{
				AltScore.score = opponentScore;
				AltScore.Show();
				
				// Ties count as defeat because the test is strictly greater; the best-score check
				// below works the same way.
				if(MainScore.score > AltScore.score)
				{
					ResultTrophy.text = UILoc.Localize("Victory");
					coinTotal += LiveTuning.LT_COINS_EARNED_WIN;
					showVictory(true);
					PersistentData.Opponent.wins++;
					AdManager.AttemptShowAd("level_complete");
				}
				else
				{
					ResultTrophy.text = UILoc.Localize("Defeat");
					coinTotal += LiveTuning.LT_COINS_EARNED_LOSS;
					showVictory(false);
					PersistentData.Opponent.losses++;
					AdManager.AttemptShowAd("level_failed");
				}
				
			}
			else
			{
				ResultTrophy.text = UILoc.Localize("GameOverMP");
				AltScore.Hide();
				showVictory(false);
				AdManager.AttemptShowAd("level_complete");
			}
		}
		else
		{
			AltScore.score = GameManager.SaveData.BestScore;
			if(MainScore.score > AltScore.score)
			{
				ResultTrophy.text = UILoc.Localize("NewHighScore");
				showVictory(true);
			}
			else
			{
				ResultTrophy.text = UILoc.Localize("GameOver");
				showVictory(false);
			}
			AdManager.AttemptShowAd("level_complete");
		}
		
		// The n0 format adds group separators, so 12345 shows as "+ 12,345" under an English
		// culture.
		CoinTally.text = "+ " + string.Format("{0:n0}", coinTotal);
		
		Craft.MaterialType[] all = (Craft.MaterialType[])System.Enum.GetValues(typeof(Craft.MaterialType));
		for(int n = 0, total = all.Length; n < total; ++n)
		{
			int count = GameManager.SaveData.GetCollectedMaterialCount(all[n]);
			MaterialCount[n].text = "+" + string.Format("{0:n0}", count);
			// Icon names take the lower-case enum name.
			MaterialCount[n].iconName = "icon_XS_material_" + all[n].ToString().ToLower();
		}
		// Counts are cleared after display, so the next summary starts from zero.
		GameManager.SaveData.ResetCollectedMaterialCount();
	}
	
	private void OnClickButton(GameObject g)
	{
		// Both buttons hide on any tap to block repeat presses; connectionFailed shows them again.
		MainButton.Hide();
		QuitButton.Hide();
		if(g == MainButton.gameObject)
		{
			// After a match the button sends the move; OnSendMove then offers the next step.
			if(PersistentData.Opponent != null)
			{
				sendMove();
			}
			else if(GameManager.SaveData.TutorialSpinMiniGame)
			{
				MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Free_Run_GameOver", "Quit", 
               	string.Empty, string.Empty, string.Empty)));
				UIManager.PlayAudio(UIManager.Audio.MENU);
				quitToMenu();
			}
			else
			{
				MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Free_Run_GameOver", "New_Run", 
               	string.Empty, string.Empty, string.Empty)));
				UIManager.PlayAudio(UIManager.Audio.CONFIRM);
				retry();
			}
		}
		else
		{
			MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Free_Run_GameOver", "Quit", 
               	string.Empty, string.Empty, string.Empty)));
			UIManager.PlayAudio(UIManager.Audio.MENU);
			quitToMenu();
		}
	}
	
	private bool sendMove()
	{
		
		
		// Returns false without sending unless an opponent is set and the status is first move or
		// reply.
		if(PersistentData.Opponent == null)
			return false;
		
		if(GameManager.MatchmakingStatus != MatchmakingStatus.WAITING_FOR_SEND_FIRST_MOVE &&
			GameManager.MatchmakingStatus != MatchmakingStatus.WAITING_FOR_SEND_REPLY)
			return false;

		int dist= 0;

			dist = PlayerController.Instance.playerPhysics.UnitDistance;

		// Degraded mode or a failed SendMove call shows the connection error; a successful call is
		// answered later through OnSendMove.
		if(GameManager.LoginStatus == UserLoginStatus.NONE__DEGRADED_MODE ||
			!GameManager.Instance.SendMove(ScoreManager.FinalScore, ScoreManager.Score , dist,ScoreManager.ActiveBonus))
		{	
			connectionFailed();

			return false;
		}
		return true;
	}
	
	private void OnSendMove(bool success)
	{

		if(success)
		{
			PopupData popup = new PopupData();
			popup.localized = true;
			popup.priority = PopupData.Priority.UI;
			popup.title = "MoveSent";
			popup.body = "MoveSentDesc";
			
			PopupData.Button button = new PopupData.Button(null, true, null, null, null);
			// After a first move the popup offers the next round; after a reply it offers only the
			// main menu.
			if(GameManager.MatchmakingStatus == MatchmakingStatus.WAITING_FOR_SEND_FIRST_MOVE)
			{
				button.Text = "NextMatch";
				button.Action = startNextRound;
			}
			else
			{
				button.Text = "MainMenu";
				button.Action = quitToMenu;
			}
			popup.buttons = new PopupData.Button[] {button};

			
			UIManager.Instance.RequestPopup(popup);
		}
		else
		{

			// On failure, the error popup's action quits to the menu.
			UIManager.Instance.RequestPopup(PopupData.SERVER_ERROR, quitToMenu);
		}
		
	}
	
	private void showVictory(bool show)
	{
		if(show)
		{
			ResultTrophy.Icon.alpha = 1.0f;
			DistrictLogo.alpha = 0.0f;
			AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACETRANSITION, "mpwin", false, 1.0f);
		}
		else
		{
			int district = GameManager.SaveData.GetDistrict();
			// The d2 format pads the district to two digits, so district 3 loads district03_L.
			string districtTexturePath = "Prefabs/UI/Textures/district" + district.ToString("d2") + "_L";
			DistrictLogo.mainTexture = (Texture)Resources.Load(districtTexturePath, typeof(Texture));
			DistrictLogo.alpha = 1.0f;
			ResultTrophy.Icon.alpha = 0.0f;
			AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACETRANSITION, "mplose", false, 1.0f);
		}
			
	}
	
	private void quitToMenu()
	{
		MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("MP_MatchEnd", "Quit", 
               	string.Empty, string.Empty, string.Empty)));
		
		// Resets the shared match state: no opponent, an empty session ID, -1 for the match
		// values, a cleared and nulled bonus list and READY status.
		PersistentData.Opponent = null;
		PersistentData.SessionID = string.Empty;

		PersistentData.MatchScore = -1;
		PersistentData.MatchSparksCollected = -1;
		PersistentData.MatchDistance = -1;

		if(PersistentData.MatchScoreBonus != null)
		{
			PersistentData.MatchScoreBonus.Clear();
			PersistentData.MatchScoreBonus = null;
		}
		
		GameManager.MatchmakingStatus = MatchmakingStatus.READY;
		
		navRequest(UIManager.PanelState.MAIN_MENU);
	}
	
	private void retry()
	{
				
		navRequest(UIManager.PanelState.FREE_RUN);
	}
	
	private void startNextRound()
	{
		
		navRequest(UIManager.PanelState.ASYNC_RUN);
	}
	
	private void navRequest(UIManager.PanelState p)
	{
		// Stopping coroutines first keeps the intro from showing buttons after navigation has
		// started.
		StopAllCoroutines();
		MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), p));
	}
	
	private void connectionFailed()
	{
		MainButton.Show();
		QuitButton.Show();
		// quitToMenu goes in the same argument position as the cancel callback of the delete popup
		// in the main feed.
		UIManager.Instance.RequestPopup(PopupData.CONNECTION_ERROR, null, quitToMenu, null);
	}
	
	public bool _RunAgain;
	
	/// <summary>
	/// The Android back button quits straight to the menu, resetting match state without sending a
	/// move.
	/// </summary>
	public void triggerAndroidBackButton() {
		
		quitToMenu();
		
	}
}
