/*
 * Runs the login choice panel: log in with Facebook or continue as a guest. `_target` holds the
 * chosen path and blocks a second tap until `Intro` resets it to offline. After a Facebook login,
 * the profile result arrives through `OnGetProfileDetails`. That handler waits for the splash
 * screen to finish before it moves on, either to gender selection in the welcome tutorial or to
 * the main menu. `Localize` only caches the strings, and `redraw` writes them and sizes the frame
 * around the text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Robomodo.Util;
using Application = UnityEngine.Application;

public class PanelLogin : RGUIPanel
{
	#region Constants
	protected const float GAP = 12f;
	protected const float MARGIN = 24f;
	protected const float PADDING = 40f;
	protected const float PADDING2 = 64f;
	#endregion
	
	#region Members
	//UI
	public RGUIButton Heading;
	public RGUIButton Content;
	public RGUIButton Login;
	public RGUIButton Skip;
	public UISprite Underlay;
	public UISprite Overlay;
	public UISprite Subframe;
	
	//Content
	protected Vector2 _screen;
	protected float _outer;
	/// <summary>
	/// The content width minus padding on both sides. For example, a screen width of 640 gives an
	/// outer width of 592 and an inner width of 512.
	/// </summary>
	protected float _inner;
	
	//Text Strings
	string _heading;
	string _content;
	string _login;
	string _skip;

    /// <summary>
    /// Combined with OR during the splash wait, so one success is not lost to a later failure.
    /// </summary>
    bool _bSuccess;
	
	UserLoginStatus _target;
	#endregion
	#region Callbacks
	protected override void OnAwake()
	{
		base.OnAwake();
		GameManager.OnGetProfileDetails += OnGetProfileDetails;
	}
	
	protected override void OnStart()
	{
		base.OnStart();

		//Button listeners
		UIEventListener listener = UIEventListener.Get(this.Login.gameObject);
		listener.onClick = OnClickLogin;
		
		listener = UIEventListener.Get(this.Skip.gameObject);
		listener.onClick = OnClickSkip;
		
		Localize();
		FitToScreen();
	}
	
	private void OnDestroy()
	{
		GameManager.OnGetProfileDetails -= OnGetProfileDetails;
	}
	
	public override void Intro(bool instant)
	{
		// Reopening the panel puts it back to offline, so both buttons accept a tap again.
		_target = UserLoginStatus.OFFLINE;
		redraw();
		
		base.Intro(false);

		AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACETRANSITION, "upgrade", false, 1.0f);
	}
	#endregion
	
	#region Protected
	public override void Localize()
	{
		_heading 	= UILoc.Localize("LoginHeading");
		_content 	= UILoc.Localize("LoginContent");
		_login 		= UILoc.Localize("LoginWithFB");
		_skip		= UILoc.Localize("LoginGuest");
	}
	
	protected override void FitToScreen()
	{
		_screen = UIManager.RelativeSize;
		_outer = _screen.x - MARGIN * 2.0f;
		_inner = _outer - PADDING * 2.0f;
		
		Content.width = _outer;
		Login.width = _inner;
		
		Underlay.transform.localScale = _screen;
		Overlay.transform.localScale = _screen;
	}
	
	private void redraw()
	{
		//Set text
		this.Heading.text = _heading;
		this.Content.text = _content;
		this.Login.text = _login;
		this.Skip.text = _skip;
		
		//get string realative size and RGUI metrics
		float scale = Content.Label.transform.localScale.y;
		// Height of the rendered text in panel units. Its scale is applied because `relativeSize`
		// is measured before scaling.
		float relHeight = Content.Label.relativeSize.y * scale;
		float height = relHeight + (PADDING * 2.0f);

		// Total frame height is text + 2 × 40 + 64 + login height + 24 + skip height. For example,
		// text 100, login 80 and skip 60 give 100 + 80 + 64 + 80 + 24 + 60 = 408.
		height += PADDING2 + Login.height;
		height += MARGIN + Skip.height;
		
		//Set overall content size
		Content.height = height;
		
		//Align items accordingly
		Heading.bottom = Content.top - 1.0f;
		// Places the login button just below the text, with the same padding that was used to size
		// the frame.
		Login.top = Content.top - PADDING - relHeight - PADDING2;
		Skip.top = Login.bottom - MARGIN;
		Subframe.transform.localScale = Content.BaseSprite.transform.localScale - new Vector3(4f, 4f, 0f);
	}
	#endregion
	
	#region Events
	private void OnGetProfileDetails(bool success)
	{
		// A result that comes before the splash screen ends is held. The wait coroutine restarts
		// on each result and passes on the combined success once the splash is done.
		if (!PanelSplash.IsFinished)
		{
            _bSuccess |= success;
			StopAllCoroutines();
			StartCoroutine("WaitForSplashScreen");
		}
		else if(_target == UserLoginStatus.LOGGED_IN_FACEBOOK)
		{
			if(success)
			{
				if(GameManager.SaveData.TutorialWelcome)
				{
					TransitionTo(UIManager.PanelState.SELECT_GENDER);
				}
				else
				{
					TransitionTo(UIManager.PanelState.MAIN_MENU);
				}
			}
			else
			{
				// A failed Facebook login shows a popup and goes back to offline, so the buttons
				// work again.
				UIManager.Instance.RequestPopup(PopupData.FBLOGIN_FAILED);
				_target = UserLoginStatus.OFFLINE;
			}
		}
		else
		{
			// Without a pending Facebook login, the panel moves on whatever the result.
			if(GameManager.SaveData.TutorialWelcome)
			{
				TransitionTo(UIManager.PanelState.SELECT_GENDER);
			}
			else
			{
				TransitionTo(UIManager.PanelState.MAIN_MENU);
			}
		}
	}
	
	private IEnumerator WaitForSplashScreen()
	{
		while (!PanelSplash.IsFinished)
		{
			yield return null;
		}

        OnGetProfileDetails(_bSuccess);
	}
	
	private void OnClickLogin(GameObject g)
	{
		// Ignores taps while a choice is already in progress.
		if(_target != UserLoginStatus.OFFLINE)
		{
			return;
		}

		_target = UserLoginStatus.LOGGED_IN_FACEBOOK;
		UIManager.PlayAudio(UIManager.Audio.MENU);

		// Analytic: Login tapped (GameManager records the success once the login is made)
		MessageRouter.Instance.SendMessage(
			new AnalyticEventMessage 
			(
				new Message.Header(), 
				new AnalyticEvent("FTUE_FBLogin", "Login")
			)
		);
        
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Without a network, the panel shows a popup and goes back to offline instead of
            // trying to log in.
            UIManager.Instance.RequestPopup(PopupData.NO_INTERNET);
			_target = UserLoginStatus.OFFLINE;
        }
		else
		{
			if(GameManager.SaveData.TutorialRunning)
			{
				GameManager.Instance.FBLoginLocation = loginLocation.FTUE;
			}
			else
			{
				GameManager.Instance.FBLoginLocation = loginLocation.LOGIN_MENU;
			}

			GameManager.Instance.CreateFacebookAccountAndLogin();
		}
	}
	
	private void OnClickSkip(GameObject g = null)
	{
		if(_target != UserLoginStatus.OFFLINE)
		{
			return;
		}

		_target = UserLoginStatus.LOGGED_IN_GUEST;
		UIManager.PlayAudio(UIManager.Audio.MENU);
		
		// Analytic: Skip Login
		MessageRouter.Instance.SendMessage(
			new AnalyticEventMessage 
			(
				new Message.Header(), 
				new AnalyticEvent("FTUE_FBLogin", "Skip")
			)
		);
				
		// Skipping always goes to gender selection, whatever the tutorial state.
		TransitionTo(UIManager.PanelState.SELECT_GENDER);
	}
	
	private void TransitionTo(UIManager.PanelState p)
	{	
		MessageRouter.Instance.SendMessage(
			new UIManager.NavRequest(new Message.Header(), p));
	}
	
	/// <summary>
	/// Triggered by UI Intro Listener.
	/// </summary>
	public void triggerAndroidBackButton()
	{
		// The back button takes the guest path and follows the same in-progress guard.
		OnClickSkip();
	}
	#endregion
}
