/*
 * Keeps a top navigation bar in step with the player's save data and the current UI layout.
 * OnAwake subscribes to the coin and arrow change events and to the sign-in events, and OnDestroy
 * removes the same handlers. Intro caches the UI state, the panel state and the layout, and the
 * menu and back-button methods read those cached fields, so Intro must run before them. The coin
 * counter and each of the three arrow counters keep a displayed value and a real value. An
 * event-driven update starts a per-frame coroutine that walks the displayed value toward the real
 * one, while an instant update jumps straight to it.
 */
using UnityEngine;
using System;
using System.Collections;
using Welderix.Util;

/* Naming Conventions:
 * Camel Cases for variables
 * Capital for functions and methods
 * Sub functions and methods with OnEventName
 * Delegate methods with On_ObjectName_EventName
 */

public class PanelNavbar : RGUIPanel
{
	/* Constants */
	private const float COIN_OFFSET_X = 72.0f;
	private const float RUE_OFFSET_X = 0.0f;
	private const float PRIMROSE_OFFSET_X = 206.0f;
	private const float KATNISS_OFFSET_X = 412.0f;

	/* Public Vars */
	/// <summary>
	/// Shown only on the front end and only when the current layout has the Navbar template; hidden
	/// in every other UI state.
	/// </summary>
	public PopupList NavMenu;
	public InboxList InboxMenu;
	/// <summary>
	/// The click handler is bound in OnStart; the button is shown only when the layout has the
	/// BackButton template.
	/// </summary>
	public RGUIButton BackButton;

	public RGUIButton CoinDisplay;
	public UISprite Nameplate;
	public UISprite Backboard;
	public UISprite Baseboard;
	public UISprite Pinstripe;
    /// <summary>
    /// Its icon and text follow AchievementManager.IsUserAuthenticated. They are set in OnStart and
    /// UpdateMenuOptions, and again whenever a sign-in event fires.
    /// </summary>
    public RGUIButton ViewAchievements;
    /// <summary>
    /// Every entry is deactivated once in OnStart; a null or empty array is skipped.
    /// </summary>
    public GameObject[] HideInFreeMode;
	
	/* Local Vars */
	private UIManager.UIState _uistate;
	/// <summary>
	/// Used as the key into UILayout.Lookup. It is also compared against each menu option's State
	/// and against ARROW_CRAFT in the click handlers.
	/// </summary>
	private UIManager.PanelState _state;
	private UILayout _layout;
	private Vector2 _screen;

	/// <summary>
	/// The displayed count, the save-data count and the per-frame step form one triple; the same
	/// pattern repeats below for each arrow type.
	/// </summary>
	private int _dispCoins;
	private int _realCoins;
	private int _coinStep = 1;

	private int _dispRue;
	private int _realRue;
	private int _rueStep = 1;

	private int _dispPrimrose;
	private int _realPrimrose;
	private int _primroseStep = 1;

	private int _dispKatniss;
	private int _realKatniss;
	private int _katnissStep = 1;


	/* Functions */
	protected override void OnAwake()
	{
		base.OnAwake();

		// These are subscribed through the type, so the handlers stay registered after this object
		// is gone unless OnDestroy removes them. The parameterless overloads run, so event-driven
		// changes animate rather than jump.
		PlayerSaveData.CoinsUpdatedEvent += UpdateCoinDisplay;
		PlayerSaveData.RueArrowsUpdatedEvent += UpdateRueArrowDisplay;
		PlayerSaveData.PrimroseArrowsUpdatedEvent += UpdatePrimroseArrowDisplay;
		PlayerSaveData.KatnissArrowsUpdatedEvent += UpdateKatnissArrowDisplay;
        #region Platforms
        GPGManager.authenticationSucceededEvent += OnAchievementLoginSuccess;
        GPGManager.authenticationFailedEvent += OnAchievementLoginFailure;
		GPGManager.userSignedOutEvent += OnAchievementLogout;
        #endregion
	}

	protected override void OnStart()
	{
		base.OnStart();
		
		FitToScreen();

		// Assigning with = replaces any click delegate already on the button instead of adding to
		// it.
		UIEventListener.Get(BackButton.gameObject).onClick = OnClickBack;
        HideAsyncControls();

		// Pushes the arrow display fields to the view before the first Intro has synced them with
		// save data.
		setRue();
		setPrimrose();
		setKatniss();
		
		UIEventListener.Get(ViewAchievements.gameObject).onClick = OnViewAchievements;
		if(!AchievementManager.IsUserAuthenticated())
        {
            ViewAchievements.iconName = "icon_GooglePlusIcon";
        }
        else
        {
            ViewAchievements.iconName = "icon_M_playgames";
        }
	}

	void Update()
	{

	}

	/// <summary>
	/// Removes, one for one, each handler added in OnAwake.
	/// </summary>
	void OnDestroy()
	{
		PlayerSaveData.CoinsUpdatedEvent -= UpdateCoinDisplay;
		PlayerSaveData.RueArrowsUpdatedEvent -= UpdateRueArrowDisplay;
		PlayerSaveData.PrimroseArrowsUpdatedEvent -= UpdatePrimroseArrowDisplay;
		PlayerSaveData.KatnissArrowsUpdatedEvent -= UpdateKatnissArrowDisplay;
        #region Platforms
        GPGManager.authenticationSucceededEvent -= OnAchievementLoginSuccess;
        GPGManager.authenticationFailedEvent -= OnAchievementLoginFailure;
		GPGManager.userSignedOutEvent -= OnAchievementLogout;
        #endregion
	}

	/// <summary>
	/// The state fields must be cached first, because UpdateMenuOptions and UpdateBackButton read
	/// them. The counters update with instant set to true, so opening the panel shows exact values
	/// with no count-up.
	/// </summary>
	public override void Intro(bool instant)
	{
		// get state
		_uistate = UIManager.State;
		_state = UIManager.CurrentPanelState;
		_layout = UILayout.Lookup[_state];
		
		UpdateMenuOptions();
		UpdateBackButton();
		
		UpdateCoinDisplay(true);
		UpdateRueArrowDisplay(true);
		UpdatePrimroseArrowDisplay(true);
		UpdateKatnissArrowDisplay(true);

		drawFreeCoins();
		
		base.Intro(instant);
	}
	
	public override void Localize()
	{
		drawFreeCoins();
	}
	
	/// <summary>
	/// Outside the front end, both menus are hidden. On the front end with the Navbar template,
	/// both are hidden, then NavMenu is shown and rebuilt. On the front end without that template,
	/// the menus are left as they were. The achievements label is refreshed in every case.
	/// </summary>
	public void UpdateMenuOptions()
	{
		// hide all menus
		if(_uistate != UIManager.UIState.FRONTEND)
		{
			InboxMenu.Hide();
			NavMenu.Hide();
		}
		// populate nav menu
		else if(_layout.HasAttribute(UILayout.Template.Navbar))
		{	
			InboxMenu.Hide();
			NavMenu.Hide();
			NavMenu.Show();
			
			updateNavMenu();
		}
		if(!AchievementManager.IsUserAuthenticated())
        {
            ViewAchievements.text = UILoc.Localize("ViewAchievementsOff_Android");
        }
        else
        {
            ViewAchievements.text = UILoc.Localize("ViewAchievementsOn");
        }
	}
	
	/// <summary>
	/// Builds the option bit mask passed to NavMenu.Populate. For example, if the current panel is
	/// SETTINGS' own State, that bit is cleared and only REDEEM_CODE is listed.
	/// </summary>
	private void updateNavMenu()
	{
		/*
		 * Defaults
		 */
		int optionMask = 0;
		// Starts with SETTINGS and REDEEM_CODE listed; the loop below clears the bit of any
		// option tied to the current panel.
		optionMask = PopupList.Option.SETTINGS|PopupList.Option.REDEEM_CODE;
		
		// find current state option and set bit mask
		foreach(PopupList.Option option in PopupList.Option.Index)
		{
			if(_state == option.State)
			{
				// Clears bits only; an option that matches the current state is taken out of the
				// list if it was in it.
				optionMask &= ~option;	
			}
		}
		
		/*
		 * Privledged uses
		 */
		if(_state == UIManager.PanelState.MAIN_MENU)
		{
			optionMask &= ~PopupList.Option.CREATE_MATCH;
			optionMask &= ~PopupList.Option.FREE_RUN;
			
		}
		
		// populate list
		NavMenu.Populate(optionMask);
	}
	
	/// <summary>
	/// With the BackButton template, the back button appears, the nameplate goes fully transparent
	/// and the nav menu's button is hidden. Without it, the back button is hidden and the nameplate
	/// is made opaque.
	/// </summary>
	public void UpdateBackButton()
	{
		if(_layout.HasAttribute(UILayout.Template.BackButton))
		{
			BackButton.Show();
			Nameplate.alpha = 0.0f;
			NavMenu.Button.Hide();
		}
		else
		{
			BackButton.Hide();
			Nameplate.alpha = 1.0f;
		}
	}
	
	/// <summary>
	/// The parameterless form matches the save-data event signature and always animates.
	/// </summary>
	public void UpdateCoinDisplay()
	{
		UpdateCoinDisplay(false);
	}

	/// <summary>
	/// The string forms of StopCoroutine and StartCoroutine are paired on purpose, because a
	/// coroutine started by name can only be stopped by name. Stopping first means a new change
	/// restarts the count from the current displayed value. The step is 5% of the gap, with a
	/// minimum of 1. Traced through: shown 100 and real 300 give a delta of 200 and a step of 10,
	/// which arrives in 20 frames. A gap under 40 moves by 1 per frame.
	/// </summary>
	public void UpdateCoinDisplay(bool instant)
	{
		// step
		StopCoroutine("incrCoins");
		_realCoins = GameManager.SaveData.GetCoins();

		if(instant)
		{
			_dispCoins = _realCoins;
			setCoins();
		}
		else
		{		
			// The gap is taken as an absolute value because the count can go down as well as up.
			float delta = Mathf.Abs((_realCoins - _dispCoins));
			_coinStep = Mathf.Max(1, (int)(delta * 0.05f));

			StartCoroutine("incrCoins");
		}
	}

	public void UpdateRueArrowDisplay()
	{
		UpdateRueArrowDisplay(false);
	}

	/// <summary>
	/// Uses the same display scheme as the coins, reading the Rue arrow count.
	/// </summary>
	public void UpdateRueArrowDisplay(bool instant)
	{
		// step
		StopCoroutine("incrRue");
		_realRue = GameManager.SaveData.GetArrowCount(TargetManager.ArrowType.Rue);

		if(instant)
		{
			_dispRue = _realRue;
			setRue();
		}
		else
		{		
			float delta = Mathf.Abs((_realRue - _dispRue));
			_rueStep = Mathf.Max(1, (int)(delta * 0.05f));

			StartCoroutine("incrRue");
		}
	}

	public void UpdatePrimroseArrowDisplay()
	{
		UpdatePrimroseArrowDisplay(false);
	}
	
	/// <summary>
	/// Uses the same display scheme as the coins, reading the Primrose arrow count.
	/// </summary>
	public void UpdatePrimroseArrowDisplay(bool instant)
	{
		// step
		StopCoroutine("incrPrimrose");
		_realPrimrose = GameManager.SaveData.GetArrowCount(TargetManager.ArrowType.Primrose);

		if(instant)
		{
			_dispPrimrose = _realPrimrose;
			setPrimrose();
		}
		else
		{		
			float delta = Mathf.Abs((_realPrimrose - _dispPrimrose));
			_primroseStep = Mathf.Max(1, (int)(delta * 0.05f));

			StartCoroutine("incrPrimrose");
		}
	}

	public void UpdateKatnissArrowDisplay()
	{
		UpdateKatnissArrowDisplay(false);
	}
	
	/// <summary>
	/// Uses the same display scheme as the coins, reading the Katniss arrow count.
	/// </summary>
	public void UpdateKatnissArrowDisplay(bool instant)
	{
		// step
		StopCoroutine("incrKatniss");
		_realKatniss = GameManager.SaveData.GetArrowCount(TargetManager.ArrowType.Katniss);

		if(instant)
		{
			_dispKatniss = _realKatniss;
			setKatniss();
		}
		else
		{		
			float delta = Mathf.Abs((_realKatniss - _dispKatniss));
			_katnissStep = Mathf.Max(1, (int)(delta * 0.05f));

			StartCoroutine("incrKatniss");
		}
	}

	private void drawFreeCoins()
	{
	}
	
	/// <summary>
	/// Sets only the x scale of the three bar sprites to the relative screen width and keeps their
	/// y and z scale.
	/// </summary>
	protected override void FitToScreen()
	{
		_screen = UIManager.RelativeSize;

		Vector2 scale;

		// scale backboard
		scale = Backboard.transform.localScale;
		scale.x = _screen.x;
		Backboard.transform.localScale = scale;
		
		// scale baseboard
		scale = Baseboard.transform.localScale;
		scale.x = _screen.x;
		Baseboard.transform.localScale = scale;
		
		// scale pinstripe
		scale = Pinstripe.transform.localScale;
		scale.x = _screen.x;
		Pinstripe.transform.localScale = scale;
	}
	
	/// <summary>
	/// Each frame moves the displayed value by one step, clamped with Min when rising or Max when
	/// falling, so it lands exactly on the real value and the loop ends. A new real value arrives
	/// only through UpdateCoinDisplay, which stops this coroutine and restarts it.
	/// </summary>
	private IEnumerator incrCoins()
	{
		while(_dispCoins != _realCoins)
		{
			if(_realCoins > _dispCoins)
			{
				_dispCoins = Mathf.Min(_dispCoins + _coinStep, _realCoins);
			}
			else
			{
				_dispCoins = Mathf.Max(_dispCoins - _coinStep, _realCoins);
			}

			setCoins();
			// Yielding 0 waits one frame between steps.
			yield return 0;
		}
	} 

	/// <summary>
	/// Same clamped per-frame walk as incrCoins, for the Rue count.
	/// </summary>
	private IEnumerator incrRue()
	{
		while(_dispRue != _realRue)
		{
			if(_realRue > _dispRue)
			{
				_dispRue = Mathf.Min(_dispRue + _rueStep, _realRue);
			}
			else
			{
				_dispRue = Mathf.Max(_dispRue - _rueStep, _realRue);
			}

			setRue();
			yield return 0;
		}
	}
	
	/// <summary>
	/// Same clamped per-frame walk as incrCoins, for the Primrose count.
	/// </summary>
	private IEnumerator incrPrimrose()
	{
		while(_dispPrimrose != _realPrimrose)
		{
			if(_realPrimrose > _dispPrimrose)
			{
				_dispPrimrose = Mathf.Min(_dispPrimrose + _primroseStep, _realPrimrose);
			}
			else
			{
				_dispPrimrose = Mathf.Max(_dispPrimrose - _primroseStep, _realPrimrose);
			}

			setPrimrose();
			yield return 0;
		}
	}
	
	/// <summary>
	/// Same clamped per-frame walk as incrCoins, for the Katniss count.
	/// </summary>
	private IEnumerator incrKatniss()
	{
		while(_dispKatniss != _realKatniss)
		{
			if(_realKatniss > _dispKatniss)
			{
				_dispKatniss = Mathf.Min(_dispKatniss + _katnissStep, _realKatniss);
			}
			else
			{
				_dispKatniss = Mathf.Max(_dispKatniss - _katnissStep, _realKatniss);
			}

			setKatniss();
			yield return 0;
		}
	}
	
	private void setCoins()
	{
	}
	
	private void setRue()
	{
	}
	
	private void setPrimrose()
	{
	}
	
	private void setKatniss()
	{
	}

	/* Delegate Functions */
	private void OnClickBack(GameObject g)
	{
		UIManager.PlayAudio(UIManager.Audio.ERROR);
		// The panel does not change screens itself; it posts a BACK navigation request through the
		// MessageRouter.
		MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.BACK));
	}
	
	/// <summary>
	/// Does nothing when UIManager has no arrow-craft panel. Otherwise it requests the coin store
	/// and logs a "Store" analytics event.
	/// </summary>
	private void OnClickCoins(GameObject g)
	{
		if(UIManager.Instance._pnlArrowCraft == null)
		{
			return;
		}

		UIManager.PlayAudio(UIManager.Audio.MENU);
		MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.COIN_STORE));
		MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Main_Menu", "Store", string.Empty, string.Empty, string.Empty)));

	}
	
	private void OnGetFreeCoins(GameObject g)
	{
		UIManager.PlayAudio(UIManager.Audio.MENU);
		// The analytics event is sent before the reachability check, so it is logged even when the
		// device is offline.
		MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Main_Menu", "FreeCoins", string.Empty, string.Empty, string.Empty)));
        // With no network, a popup is shown and the reward ad is never requested.
        if (Application.internetReachability==NetworkReachability.NotReachable)
        {
            UIManager.Instance.RequestPopup(PopupData.NO_INTERNET);
            return;
        }
        FreeRewardVideoAdHandler.showVideoRewardAd();
	}

	private void OnClickRueArrows(GameObject g)
	{
		if(UIManager.Instance._pnlArrowCraft == null)
		{
			return;
		}
		
		UIManager.PlayAudio(UIManager.Audio.MENU);
		
		// When the arrow-craft panel is already current, only the focus changes, so no new
		// navigation is pushed.
		if(_state != UIManager.PanelState.ARROW_CRAFT)
		{
			UIManager.Instance.navRequest(UIManager.PanelState.ARROW_CRAFT, TargetManager.ArrowType.Rue);
		}
		else
		{
			UIManager.Instance.changeArrowFocus(TargetManager.ArrowType.Rue);
		}
		
		MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Main_Menu", "Store", string.Empty, string.Empty, string.Empty)));
	}
	
	private void OnClickPrimroseArrows(GameObject g)
	{
		if(UIManager.Instance._pnlArrowCraft == null)
		{
			return;
		}
		
		UIManager.PlayAudio(UIManager.Audio.MENU);
		// Always issues a navigation request, even if arrow craft is already the current panel.
		UIManager.Instance.navRequest(UIManager.PanelState.ARROW_CRAFT, TargetManager.ArrowType.Primrose);

		MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Main_Menu", "Store", string.Empty, string.Empty, string.Empty)));
	}

	private void OnClickKatnissArrows(GameObject g)
	{
		if(UIManager.Instance._pnlArrowCraft == null)
		{
			return;
		}
		
		UIManager.PlayAudio(UIManager.Audio.MENU);
		// Posts the navigation message and then sets the Katniss focus directly, whatever the
		// current panel is.
		MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.ARROW_CRAFT));
		UIManager.Instance.changeArrowFocus(TargetManager.ArrowType.Katniss);		

		MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Main_Menu", "Store", string.Empty, string.Empty, string.Empty)));
	}

    private void HideAsyncControls()
    {
        if(HideInFreeMode != null && HideInFreeMode.Length > 0)
        {
            for(int i = 0; i < HideInFreeMode.Length; i++)
            {
                HideInFreeMode[i].gameObject.SetActive(false);
            }
        }
    }
    #region Platforms
    /// <summary>
    /// Success sets the signed-in icon, while failure and sign-out set the signed-out one, matching
    /// the choice made in OnStart.
    /// </summary>
    private void OnAchievementLoginSuccess(string str)
	{
        ViewAchievements.iconName = "icon_M_playgames";
        Localize();
	}
	
	private void OnGameCenterLogin(bool success)
	{
        ViewAchievements.iconName = "icon_M_playgames";
        Localize();
	}
	
	private void OnAchievementLoginFailure(string str)
	{
        ViewAchievements.iconName = "icon_GooglePlusIcon";
        Localize();
	}
	
	private void OnAchievementLogout()
	{
        ViewAchievements.iconName = "icon_GooglePlusIcon";
        Localize();
	}
    #endregion
    /// <summary>
    /// When ShowAchievementUI returns false, a user who is not signed in is sent to authentication.
    /// A signed-in user gets a server-error popup instead.
    /// </summary>
    private void OnViewAchievements(GameObject g)
	{
		UIManager.PlayAudio(UIManager.Audio.MENU);
		if (!AchievementManager.ShowAchievementUI())
		{
			if (!AchievementManager.IsUserAuthenticated())
			{
				AchievementManager.Instance.AuthenticateUser();
			}
			else
			{
				UIManager.Instance.RequestPopup(PopupData.SERVER_ERROR);
			}
		}
	}
}
