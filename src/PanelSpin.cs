/*
 * Runs a bonus spin screen in which each spin gets new bonuses from ScoreManager, shows the first
 * three on reel items with timed sounds, and then offers a paid respin, a free ad or Play. The
 * first spin costs nothing and starts when loading ends, as long as the spin tutorial flag is
 * clear. Later spins spend coins, at one price when no opponent is set and another when one is.
 * The coin label steps toward the saved balance once per frame. A coin marker, taken at intro and
 * after each respin, decides whether Play saves, and _spinning blocks the coin store while the
 * reels run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Robomodo.Util;

public class PanelSpin : RGUIPanel 
{
	/// <summary>
	/// Subtracted from the relative screen width to get _width. For example, a width of 720 gives
	/// 672.
	/// </summary>
	private const float PADDING_X = 48;
	
	public RGUIButton SpinHead;
	public RGUIButton SpinButton;
	public RGUIButton ADButton;
	public RGUIButton PlayButton;
	public RGUIButton CoinDisplay;
	public RGUIButton CoinAddLink;
	
	public SpinBonusItem Bonus1;
	public SpinBonusItem Bonus2;
	public SpinBonusItem Bonus3;
	
	/// <summary>
	/// Both are filled by FitToScreen, and setBonusFields reads _width.
	/// </summary>
	private Vector2 _screen;
	private float _width;
	
	/// <summary>
	/// Filled from ScoreManager.ActiveBonus on each spin. Only indexes 0 to 2 are shown.
	/// </summary>
	private List<ScoreBonus> _activeBonus = new List<ScoreBonus>();
	/// <summary>
	/// The shown count and the target count. incrCoins moves _dispCoins toward _realCoins.
	/// </summary>
	private int _dispCoins;
	private int _realCoins;
	/// <summary>
	/// The amount incrCoins moves per frame. It is set to 30% of the gap and is never less than 1.
	/// </summary>
	private int _coinStep = 1;
	/// <summary>
	/// True only until the first spin() call. Intro uses it to choose between hiding and showing
	/// the buttons.
	/// </summary>
	private bool _firstSpin = true;
	private bool _spinning;
	
	//for analytics
	private int _coinMarker;
	
	#region Robomodo Kit Interface
	protected override void OnAwake ()
	{
		// The handlers added below are removed in OnDestroy, so a destroyed panel stays off both
		// events.
		base.OnAwake ();
		
		UIManager.OnLoading += OnLoading;
		// Uses the parameterless overload, so balance changes made elsewhere animate instead of
		// jumping.
		PlayerSaveData.CoinsUpdatedEvent += UpdateCoinDisplay;
	}
	
	protected override void OnStart ()
	{
		base.OnStart ();

		// The coin label and the add-coins link share one handler, so both are blocked while a
		// spin runs.
		UIEventListener.Get(PlayButton.gameObject).onClick = OnClickPlay;
		UIEventListener.Get(SpinButton.gameObject).onClick = OnClickSpin;
		UIEventListener.Get(CoinDisplay.gameObject).onClick = OnClickCoins;
		UIEventListener.Get(CoinAddLink.gameObject).onClick = OnClickCoins;
		UIEventListener.Get(ADButton.gameObject).onClick = OnClickAD;

		
		// Localize runs before FitToScreen, so its setBonusFields call sees _width still at 0.
		Localize();
		
		FitToScreen();
	}

	void Update() {

		if( OnScreen )
		{
			// Runs every frame so that upgraded bonuses keep the respin controls hidden.
			// showBonusFields likewise shows them only when no bonus is upgraded.
			if(Bonus1.Upgraded || Bonus2.Upgraded || Bonus3.Upgraded)
			{
				SpinHead.Hide();
				SpinButton.Hide();
			}
		}
	}
	
	private void OnDestroy()
	{
		UIManager.OnLoading -= OnLoading;
		PlayerSaveData.CoinsUpdatedEvent -= UpdateCoinDisplay;
	}


	
	public override void Intro( bool instant )
	{	

		// A null opponent picks the single-player respin price. OnClickSpin charges by the same
		// test.
		if(PersistentData.Opponent == null)
		{
			SpinButton.text = string.Format( "{0:n0}", LiveTuning.LT_COST_SPIN_RESPIN );
		}
		else
		{
			SpinButton.text = string.Format( "{0:n0}", LiveTuning.LT_COST_SPIN_RESPIN_MP );
		}
		ADButton.text = "FREE";
		SpinButton.Icon.alpha = 1;
		SpinButton.textPadding = new Vector4(140,20,64,20);
		
		SpinHead.text = UILoc.Localize( "SpinAgain" );
		SpinHead.BaseSprite.color = Palette.RG2;
		SpinHead.Label.color = Palette.BLACK;
		
		

		// Before any spin, the reels are cleared and every button is hidden. The free spin from
		// OnLoading or a tutorial dismissal fills them later.
		if(_firstSpin)
		{
			resetBonusFields();
			SpinButton.Hide();
			ADButton.Hide();
			SpinHead.Hide();
			PlayButton.Hide();
		}
		else
		{
			SpinButton.Pulse( 1f, 0f );
			SpinButton.Pulse( 1.075f, 0.2f );
			SpinButton.Show();
			ADButton.Show();
			SpinHead.Show();
			PlayButton.Show();
		}

		
		// Jumps the label straight to the saved balance rather than animating it.
		UpdateCoinDisplay( true );
		
		base.Intro( false );
		
		// The baseline for OnClickPlay, which saves only if the balance has since dropped below
		// it.
		_coinMarker = GameManager.SaveData.GetCoins();
	}
	
	private void OnLoading( bool loading )
	{
		if( !GameManager.SaveData.TutorialRunning &&  GameManager.SaveData.TutorialSpinMiniGame)
		{
		}
		
		// Starts the free spin once loading has finished, with a 1 s delay, unless the spin
		// tutorial flag is still set.
		if( !loading && !GameManager.SaveData.TutorialSpinMiniGame)
		{
			spin( true );
		}	
	}
	
	private void dismissFirstSpinTutorial()
	{
		spin( true );
		
		// tutorial back analytics		
		AnalyticEventMessage msg = new AnalyticEventMessage(new Robomodo.Util.Message.Header(),
					new AnalyticEvent("FTUE_Spin_Popup", "Ok", "", "", ""));
		Robomodo.Util.MessageRouter.Instance.SendMessage(msg);
	}
	
	public override void Localize ()
	{	
		if(PersistentData.Opponent == null)
		{
			SpinButton.text = string.Format( "{0:n0}", LiveTuning.LT_COST_SPIN_RESPIN );
		}
		else
		{
			SpinButton.text = string.Format( "{0:n0}", LiveTuning.LT_COST_SPIN_RESPIN_MP );
		}
		
		SpinHead.text = UILoc.Localize( "SpinAgain" );
		
		PlayButton.text = UILoc.Localize("Play");
		// Keeps the bonus rows in step with _activeBonus, which takes no action if fewer than
		// three are held.
		setBonusFields();
	}
	
	public void UpdateCoinDisplay() { UpdateCoinDisplay( false ); }
	public void UpdateCoinDisplay( bool instant )
	{
		// Stops any label animation still running, so only one incrCoins updates the label at a
		// time.
		StopCoroutine( "incrCoins" );
		
		_realCoins = GameManager.SaveData.GetCoins();
		
		if( instant )
		{
			_dispCoins = _realCoins;
			
			CoinDisplay.text = string.Format( "{0:n0}", _dispCoins );
			CoinAddLink.x = CoinDisplay.right - 42;
		}
		else
		{
			// Example: shown 100 and real 200 give a gap of 100 and a step of 30, so the label
			// reads 130, 160, 190 and then 200.
			float gap = Mathf.Abs( _realCoins - _dispCoins );
			_coinStep = Mathf.Max( 1, (int)( gap * 0.3f ) );
			
			StartCoroutine( "incrCoins" );
		}
	}
	
	protected override void FitToScreen()
	{	
		_screen = UIManager.RelativeSize;
		_width = _screen.x - PADDING_X;
		
		SpinHead.width = _width;
		
		ADButton.x = -180;
		SpinButton.x = 190;
	}
	#endregion
	
	#region private methods	
	/// <summary>
	/// Moves by _coinStep in either direction and clamps at the target, so it never overshoots. It
	/// yields for one frame per step and ends when the two counts match.
	/// </summary>
	private IEnumerator incrCoins()
	{
		while( _dispCoins != _realCoins )
		{
			_dispCoins = (_realCoins > _dispCoins ) ? Mathf.Min( _dispCoins + _coinStep, _realCoins) : Mathf.Max( _dispCoins - _coinStep, _realCoins);
			CoinDisplay.text = string.Format( "{0:n0}", _dispCoins );
			CoinAddLink.x = CoinDisplay.right - 36;
			
			yield return 0;
		}
	}
	
	private void setBonusFields()
	{
		// Set the score multiplier bonus
		if( _activeBonus.Count < 3 ) { return; }
		
		Bonus1.width = _width;
		Bonus2.width = _width;
		Bonus3.width = _width;
		
		Bonus1.bonus = _activeBonus[ 0 ];
		Bonus2.bonus = _activeBonus[ 1 ];
		Bonus3.bonus = _activeBonus[ 2 ];
	}
	
	
	private IEnumerator showBonusFields( bool delayedStart )
	{
		// A delayed start waits 1 s first, which is used for the free spin after loading.
		if( delayedStart ) { yield return new WaitForSeconds( 1.0f ); }
		AudioManager.Instance.PlayAudio( AudioManager.SourceType.USERINTERFACEINGAME, "reeldisplay", false, 1.0f );

		SpinButton.Pulse( 1f, 0f );
		SpinButton.Pulse( 1.075f, 0.2f );
		// Staggered values give the three reels different timings. The stop sound plays 2.1 s
		// after the spin starts.
		Bonus1.Spin( 0.5f );
		Bonus2.Spin( 1.0f );
		Bonus3.Spin( 1.5f );

		yield return new WaitForSeconds( 2.1f );
		AudioManager.Instance.PlayAudio( AudioManager.SourceType.USERINTERFACEINGAME, "reelstop", false, 1.0f );

		yield return new WaitForSeconds( 0.2f );
		
		// While the tutorial flag is set, a popup is raised whose OK button clears the flag
		// through dismissPostSpinTutorial.
		if( GameManager.SaveData.TutorialSpinMiniGame )
		{
			UIManager.Instance.RequestPopup( new PopupData( "FTUE_SpinMiniGame2",
					"FTUE_SpinMiniGameDesc2", true, "", new PopupData.Button[]{ 
				new PopupData.Button( "OK", true, null, null, dismissPostSpinTutorial ) },
				PopupData.Priority.UI, false, false ) ); 
		}
		
		if(!Bonus1.Upgraded && !Bonus2.Upgraded && !Bonus3.Upgraded)
		{
			SpinHead.Show();
			ADButton.Show();
			SpinButton.Show();
		}
		// Play appears after every spin, even when upgrades keep the respin controls hidden.
		PlayButton.Show();
		

		// Clearing this flag lets OnClickCoins open the store again.
		_spinning = false;
	}
	
	private void resetBonusFields()
	{
		Bonus1.Reset();
		Bonus2.Reset();
		Bonus3.Reset();
	}
	
	private void spin() { spin( false); }
	
	private void spin( bool delayedStart )
	{
		// Stops a reel sequence already in progress, so a new spin restarts the timing rather than
		// running two at once.
		StopCoroutine( "showBonusFields" );
		
		// Fresh bonuses are created first and then read, so _activeBonus always holds the new set
		// before the rows are filled.
		ScoreManager.InitializeBonus();		
		_activeBonus = ScoreManager.ActiveBonus;
		
		_firstSpin = false;
		_spinning = true;
		
		setBonusFields();
		StartCoroutine( "showBonusFields", delayedStart );

	}
	
	private void dismissPostSpinTutorial()
	{
		// Clearing this flag lets later loads start the free spin and lets OnClickPlay go on to
		// the HUD.
		GameManager.SaveData.TutorialSpinMiniGame = false;
		// tutorial back analytics		
		AnalyticEventMessage msg = new AnalyticEventMessage(new Robomodo.Util.Message.Header(),
					new AnalyticEvent("FTUE_SpinComplete_Popup", "Ok", "", "", ""));
		Robomodo.Util.MessageRouter.Instance.SendMessage(msg);
	}
	
	#endregion
	
	#region UI Callbacks
	
	void OnClickAD(GameObject g)
	{
		FreeRewardVideoAdHandler.showVideoRewardAd();
	}
	
	private void OnClickSpin(GameObject g)
	{	
		bool success;
		
		// The price follows the same opponent test as the button text, so the charge matches the
		// price shown.
		if(PersistentData.Opponent == null)
		{
			success = GameManager.SaveData.SpendCoins( LiveTuning.LT_COST_SPIN_RESPIN );
		}
		else
		{
			success = GameManager.SaveData.SpendCoins( LiveTuning.LT_COST_SPIN_RESPIN_MP );
		}
		
		// SpendCoins returning false leads to the insufficient-coins popup, whose callback opens
		// the coin store.
		if( success )
		{
			// spin again analytics
			if(PersistentData.Opponent == null)
			{
				int currSoftCurrency = GameManager.SaveData.GetCoins();
				AnalyticEventMessage msg = new AnalyticEventMessage(new Robomodo.Util.Message.Header(),
							new AnalyticEvent("Free_Run", "SpinAgain", (1).ToString(), LiveTuning.LT_COST_SPIN_RESPIN.ToString(), currSoftCurrency.ToString()));
				Robomodo.Util.MessageRouter.Instance.SendMessage(msg);
			}
			else
			{
				
				// analytics
	            string loginID = PlayblazerManager.USER_LOGIN_ID;//reference the login id here
	            string idPlayingWith = null;
	            // Prefers the opponent's fbId and falls back to userId. The parameter is
	            // "SpinAgain;login;opponent", joined with semicolons.
	            if(PersistentData.Opponent.fbId != null)
	            {
	                idPlayingWith = PersistentData.Opponent.fbId;
	            }
	            else
	            {
	                idPlayingWith = PersistentData.Opponent.userId;
	            }
	
	            string stringParam = "SpinAgain" + ";" + loginID + ";" + idPlayingWith;
	            int currSoftCurrency = GameManager.SaveData.GetCoins();
	            AnalyticEventMessage msg = new AnalyticEventMessage(new Robomodo.Util.Message.Header(),
				            new AnalyticEvent("MP_MatchStart", stringParam, (1).ToString(), LiveTuning.LT_COST_SPIN_RESPIN_MP.ToString(), currSoftCurrency.ToString()));
            	Robomodo.Util.MessageRouter.Instance.SendMessage(msg);
			}	
			
			UIManager.PlayAudio( UIManager.Audio.CRAFT );

			spin();
			
			SpinHead.Hide();
			SpinButton.Hide();
			PlayButton.Hide();
			ADButton.Hide();
			
			// The balance was just saved, so the marker moves to it and Play won't save again
			// unless more is spent.
			_coinMarker = GameManager.SaveData.GetCoins();
			
			GameManager.SaveData.Save( true );
		}
		else
		{
			UIManager.Instance.RequestPopup( PopupData.INSUFFICIENT_COINS, openCoinStore, null, null );		
		}
	}
	
	private void OnClickPlay( GameObject g = null )
	{
		// Nothing happens unless LevelManager exists and accepts the move to GAME. While the spin
		// tutorial flag is set, the state change is still tried but no save, analytics or
		// navigation follows.
		if( LevelManager.Instance != null && LevelManager.Instance.AttemptStateChange( LevelManager.LevelState.GAME ) )
		{
			if( !GameManager.SaveData.TutorialSpinMiniGame )
			{				
				//if player spent any coins here...save.
				if(_coinMarker > GameManager.SaveData.GetCoins())
				{
					GameManager.SaveData.Save( true );
				}
				
				if(PersistentData.Opponent == null)
				{
					AnalyticEventMessage msg = new AnalyticEventMessage(new Robomodo.Util.Message.Header(),
						new AnalyticEvent("Free_Run", "Play", "", "", ""));
					Robomodo.Util.MessageRouter.Instance.SendMessage(msg);
				}
				else
				{
					AnalyticEventMessage msg = new AnalyticEventMessage(new Robomodo.Util.Message.Header(),
						new AnalyticEvent("MP_MatchStart", "Play", "", "", ""));
					Robomodo.Util.MessageRouter.Instance.SendMessage(msg);
				}
				
				AudioManager.Instance.PlayAudio( AudioManager.SourceType.USERINTERFACEINGAME, "actionBonus", false, 1f );
				Robomodo.Util.MessageRouter.Instance.SendMessage( new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.HUD_DEFAULT ) );
			}
		}
	}
	
	private void OnClickCoins(GameObject g)
	{
		// Ignored while the reels run, until showBonusFields clears _spinning.
		if( _spinning ) { return; }
		UIManager.PlayAudio( UIManager.Audio.MENU );
		openCoinStore();
	}
	
	private void openCoinStore()
	{
		UIManager.PlayAudio( UIManager.Audio.CRAFT );
		
		// Records the visit as "Not_Enough_Coins" whether it came from a failed spin or a direct
		// tap, then navigates to the coin store.
		AnalyticEventMessage msg = new AnalyticEventMessage(new Robomodo.Util.Message.Header(),
			new AnalyticEvent("Not_Enough_Coins", "Add_Coins", "", "", ""));
		Robomodo.Util.MessageRouter.Instance.SendMessage(msg);
		
		Robomodo.Util.MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.COIN_STORE));
	}
	
	public void triggerAndroidBackButton()
	{
		// The Android back button acts as Play, with the same state-change check.
		OnClickPlay();
	}
	
	public bool isSpinning()
	{
		return _spinning;
	}
	#endregion	
}
