/*
 * Runs the main menu feed panel. It subscribes to game-manager, login and Play Games sign-in
 * events in OnAwake and removes every one of them in OnDestroy. It sizes its widgets from the
 * relative screen size and turns button taps into navigation requests sent through the message
 * router. OnStart creates the match and item lists, localizes, fits to screen and does a first
 * redraw; Redraw also creates the lists if an event arrives before that. Deleting a match goes
 * through a confirm popup, with the chosen item held in _focusedForDelete between the tap and the
 * popup's answer.
 */
using UnityEngine;
using System.Collections.Generic;
// asynch
using Async;
using Welderix.Util;

public class PanelMainFeed : RGUIPanel
{
	
	/// <summary>
	/// Local position the scroll panel is reset to on every Intro, so each visit starts from the
	/// same place in the feed.
	/// </summary>
	private readonly Vector3 DRAG_INIT_POSITION = new Vector3(0.0f, -265.0f, 15.0f);
	/// <summary>
	/// Margin used on each side: _outer is the screen width minus two paddings and _inner is _outer
	/// minus two more, so a width of 640 gives 592 and 544.
	/// </summary>
	public const float PADDING = 24.0f;
	/// <summary>
	/// Height of the drag panel's clip rectangle set in Intro; its width follows the screen width.
	/// </summary>
	private const float CLIP_HEIGHT = 800;
	private const float REFRESH_THRESHOLD = -320.0f;
	
	public MainFeedRank Ranking;
	
	public MainFeedItem ItemPrefab;
	
	public RGUIButton ViewAchievements;
	
	public UIPanel DragPanel;
	
	public RGUIButton NewGameButton;
	
	public RGUIButton FreeRunButton;
	
	public RGUIButton AchievementButton;
	
	public RGUIButton RefreshInfo;
	
	public TabRegion YourTurn;
	
	public TabRegion TheirTurn;
	
	public UIGrid YourTurnGrid;
	
	public UIGrid TheirTurnGrid;
	
	public UIScrollBar ScrollBar;

    /// <summary>
    /// Objects deactivated by HideAsyncControls on start and on every redraw; null or an empty
    /// array leaves nothing to hide.
    /// </summary>
    public GameObject[] HideInFreeMode = null;
	
	private UIDraggablePanel _dragPanel;	
	
	/// <summary>
	/// Returns the panel's own list instance, which is null until OnStart or Redraw creates it.
	/// </summary>
	public List<MatchData> data
    {
        get { return _data; }
    }
    
    private List<MatchData> _data;
	
	private List<MainFeedItem> _items;
	
	/// <summary>
	/// Item whose delete button was tapped, kept until the popup's confirm or cancel callback
	/// clears it.
	/// </summary>
	private MainFeedItem _focusedForDelete;
	
	/// <summary>
	/// Captions for the refresh hint states; Localize sets all three to empty strings.
	/// </summary>
	private string pullText;
	
	private string releaseText;
	
	private string refreshText;
	
	private Vector2 _screen;
	
	/// <summary>
	/// Widths derived in FitToScreen from PADDING; _inner is the width given to each feed item and
	/// grid cell.
	/// </summary>
	private float _outer;
	
	private float _inner;
	
	private bool _refreshQueued;
	
	/// <summary>
	/// Set when the view-achievements button starts a sign-in, so a successful sign-in then opens
	/// the Play Games panel; each sign-in outcome clears it.
	/// </summary>
	private bool AchievementClick = false;


        #region RGUIPanel overrides


	protected override void OnAwake()
	{
		base.OnAwake();
		
		// OnStart needs this component for the drag-finished callback, and Intro needs it to reset
		// the scroll position.
		_dragPanel = DragPanel.GetComponent<UIDraggablePanel>();
		// Each subscription here is removed in OnDestroy, so the static events stop calling this
		// panel once it is destroyed.
		GameManager.OnGamesListUpdated += OnGamesListUpdated;
		GameManager.OnLeaderboardUpdated += OnLBUpdated;
		GameManager.OnDistrictLeaderboardUpdated += OnDistrictLBUpdated;
		CF_LoginState.OnLoginStatusChanged += OnLoginStatusChanged;
		GPGManager.authenticationSucceededEvent += OnAchievementLoginSuccess;
		GPGManager.authenticationFailedEvent += OnAchievementLoginFailure;
		GPGManager.userSignedOutEvent += OnAchievementLogout;
	}
	
	protected override void OnStart()
	{
		base.OnStart();
		
		// The new game button is wired to the free-run handler.
		UIEventListener.Get(NewGameButton.gameObject).onClick = OnClickFreeRun;
		UIEventListener.Get(AchievementButton.gameObject).onClick = OnClickAchievement;
		
		// When a drag ends, refresh hides the refresh hint.
		_dragPanel.onDragFinished = refresh;	

		// Icons reflect sign-in state at start; the sign-in event handlers update
		// AchievementButton afterwards.
		if (!AchievementManager.IsUserAuthenticated())
		{
			ViewAchievements.iconName = "icon_M_playgames";
			AchievementButton.iconName = "icon_GooglePlusIcon";
		}
		else
		{
			AchievementButton.iconName = "icon_M_playgames";
		}
                Localize();
		FitToScreen();
        // The lists are created before the first redraw, which reads them.
        _data = new List<Async.MatchData>();
        _items = new List<MainFeedItem>();
		HideAsyncControls();
        // Calling the list handler directly gives the same redraw as an incoming update.
        OnGamesListUpdated();
		Ranking.Redraw();
        
        //Google Achievements Activities
        UIEventListener.Get(ViewAchievements.gameObject).onClick = OnViewAchievements;
        
	}
	
	private void OnDestroy()
	{
		GameManager.OnLeaderboardUpdated -= OnLBUpdated;
		GameManager.OnDistrictLeaderboardUpdated -= OnDistrictLBUpdated;
		GameManager.OnGamesListUpdated -= OnGamesListUpdated;
		CF_LoginState.OnLoginStatusChanged -= OnLoginStatusChanged;
		GPGManager.authenticationSucceededEvent -= OnAchievementLoginSuccess;
		GPGManager.authenticationFailedEvent -= OnAchievementLoginFailure;
		GPGManager.userSignedOutEvent -= OnAchievementLogout;
	}
	
	private void Update()
	{
	}
	
	public override void Intro(bool instant)
	{
		base.Intro(instant);

		// Resets the scroll position and clip size each time the panel is shown, then asks for
		// fresh games and leaderboards.
		_dragPanel.transform.localPosition = DRAG_INIT_POSITION;
        DragPanel.clipRange = new Vector4(0, 0, UIManager.RelativeSize.x, CLIP_HEIGHT);
        GameManager.Instance.RefreshGameList();
		// When GetLeaderboards returns false, the ranking shows its offline state instead of
		// waiting for an update event.
		if(!GameManager.Instance.GetLeaderboards())
			Ranking.ShowOffline();
	}
	
	public override void Localize()
	{
		NewGameButton.text = UILoc.Localize("RunForDist");
		YourTurn.text = string.Empty;
		TheirTurn.text = string.Empty;
		pullText = string.Empty;
		releaseText = string.Empty;
		refreshText = string.Empty;
		
		// The label text depends on the sign-in state at the time Localize runs.
		if (!AchievementManager.IsUserAuthenticated())
		{
			ViewAchievements.text = UILoc.Localize("ViewAchievementsOff_Android");
		}
		else
		{
			ViewAchievements.text = UILoc.Localize("ViewAchievementsOn");
		}
	}
	
	public void Redraw()
	{

        // _data and _items can be null before OnStart has run, for example when a list update
        // arrives first.
        if (_data == null)
            _data = new List<MatchData>();
        if (_items == null)
            _items = new List<MainFeedItem>();

		
		//update
		
		int delta = _data.Count - _items.Count;
		Vector3 pos = Vector3.zero;
		float height = 0;
		int myTurnIndex = 0;
		int theirTurnIndex = 0;
		
		// Async controls, the free-run button and the achievement button are hidden on every
		// redraw, whatever the number of matches.
		HideAsyncControls();

        FreeRunButton.Hide();
        AchievementButton.Hide();
		
	}
	
	
	protected override void FitToScreen()
	{
		_screen = UIManager.RelativeSize;
		_outer = _screen.x - (PADDING * 2.0f);
		_inner = _outer - (PADDING * 2.0f);
		
		NewGameButton.width = _outer;
		// Puts the button's left side 50 units in from -width/2, the left edge in these centred
		// coordinates.
		ViewAchievements.left = -_screen.x/2 + 50;
		
		YourTurn.size.x = _outer;
		YourTurnGrid.cellWidth = _inner;
		
		TheirTurn.size.x = _outer;
		TheirTurnGrid.cellWidth = _inner;
		
		NewGameButton.y = -550.0f;
		
	}



	
	#endregion
	
	
	private void hideItems(int n)
	{
	}
	
	/// <summary>
	/// Adds n feed items under the drag panel and sizes each one to _inner. A tap on the body opens
	/// the match and a tap on the kill button deletes it; both handlers find the item through the
	/// tapped object's parent.
	/// </summary>
	private void addItems(int n)
	{
		for(int i = 0; i < n; ++i)
		{
			GameObject go = NGUITools.AddChild(DragPanel.gameObject, ItemPrefab.gameObject);
			MainFeedItem item = go.GetComponent<MainFeedItem>();
			item.width = _inner;
			UIEventListener.Get(item.Base.gameObject).onClick = OnClickAsyncGame;
			UIEventListener.Get(item.Kill.gameObject).onClick = OnDeleteAsyncGame;
			_items.Add(item);
			
		}
	}
	
	private void refresh()
	{
		RefreshInfo.Hide();
	}
	
	/// <summary>
	/// All three hint methods put the right edge at half of _outer. Pull and release differ only in
	/// icon and colour, while refresh hides the icon by setting its alpha to zero.
	/// </summary>
	private void showPullText()
	{
		RefreshInfo.Show();
		RefreshInfo.iconName = "icon_XXXS_chevron";
		RefreshInfo.text = pullText;
		RefreshInfo.textPadding = new Vector4(64.0f, 6.0f, 48.0f, 6.0f);
		RefreshInfo.Icon.color = Palette.RG2;
		RefreshInfo.Label.color = Palette.RG2;
		RefreshInfo.right = _outer * 0.5f;
		ScrollBar.foreground.color = Palette.RG2;
	}
	
	private void showReleaseText()
	{
		RefreshInfo.Show();
		RefreshInfo.iconName = "icon_XXXS_chevron_emptyup";
		RefreshInfo.text = releaseText;
		RefreshInfo.textPadding = new Vector4(64.0f, 6.0f, 48.0f, 6.0f);
		RefreshInfo.Icon.color = Palette.RG1;
		RefreshInfo.Label.color = Palette.RG1;
		RefreshInfo.right = _outer * 0.5f;
		ScrollBar.foreground.color = Palette.RG1;
	}
	
	private void showRefreshText()
	{
		RefreshInfo.Show();
		RefreshInfo.text = refreshText;
		RefreshInfo.textPadding = new Vector4(24.0f, 6.0f, 48.0f, 6.0f);
		RefreshInfo.Icon.alpha = 0.0f;
		RefreshInfo.right = _outer * 0.5f;
	}
	
	private void OnClickNewGame(GameObject g)
	{
		UIManager.PlayAudio(UIManager.Audio.REELSTOP);
		// In degraded login mode the error popup is shown instead of navigating to match creation.
		if(GameManager.LoginStatus != UserLoginStatus.NONE__DEGRADED_MODE)
		{
			MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Main_Menu", "New_Match", 
               	string.Empty, string.Empty, string.Empty)));
			MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.CREATE_MATCH));
		}
		else
		{
			AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACETRANSITION, "upgrade", false, 1.0f);
			UIManager.Instance.RequestPopup(PopupData.CONNECTION_ERROR);
		}


	}
	
	private void OnClickFreeRun(GameObject g)
	{
		UIManager.PlayAudio(UIManager.Audio.CONFIRM);
		MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Main_Menu", "Free_Run", 
               		string.Empty, string.Empty, string.Empty)));
		MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.FREE_RUN));
	}
	
	private void OnClickAsyncGame(GameObject g)
	{
		
		// The tap lands on the item's Base child, so the MainFeedItem is found on its parent; taps
		// on inactive matches are ignored.
		MainFeedItem item = g.transform.parent.GetComponent<MainFeedItem>();
		if(item != null && item.data.Active)
		{
			UIManager.PlayAudio(UIManager.Audio.CONFIRM);
			PersistentData.Opponent = item.data.profile;
			PersistentData.SessionID = item.data.SessionID;
            PersistentData.OpponentDistance = item.data.OpDistance;
			// A new match means sending the first move; otherwise the player sends a reply.
			// PanelMatchSummary compares scores only when the status is WAITING_FOR_SEND_REPLY.
			GameManager.MatchmakingStatus = item.data.NewMatch ? MatchmakingStatus.WAITING_FOR_SEND_FIRST_MOVE : MatchmakingStatus.WAITING_FOR_SEND_REPLY;
			MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.ASYNC_RUN));
		}
	}
	
	private void OnClickAchievement(GameObject g)
	{
			UIManager.PlayAudio(UIManager.Audio.MENU);
		
			// If the achievements UI cannot be shown, an unsigned user is sent to sign in and a
			// signed-in user gets a server error.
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
	
	private void OnDeleteAsyncGame(GameObject g)
	{
		MainFeedItem item = g.transform.parent.GetComponent<MainFeedItem>();
		if(item != null)
		{
			// Stored because the popup callbacks take no arguments and must still know which match
			// to drop.
			_focusedForDelete = item;
			AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACETRANSITION, "upgrade", false, 1.0f);
			UIManager.Instance.RequestPopup(PopupData.CONFIRM_DELETE, new PopupData.Button.Delegate(ConfirmDeleteAsyncGame), new PopupData.Button.Delegate(CancelDeleteAsyncGame), null);
		}
	}
	
	private void ConfirmDeleteAsyncGame()
	{
		if(_focusedForDelete != null)
		{
			UIManager.PlayAudio(UIManager.Audio.UPGRADE);
			// Quits the match through GameManager, then removes it locally and redraws without
			// waiting for a list update.
			GameManager.Instance.PermanentlyQuitMatch(_focusedForDelete.data);
			_data.Remove(_focusedForDelete.data);
			Redraw();
			// Cleared after use, so a second confirm does nothing.
			_focusedForDelete = null;
		}
	}
	
	private void CancelDeleteAsyncGame()
	{
		_focusedForDelete = null;
	}
	
	private void OnGamesListUpdated()
	{
		Redraw();
	}
	
	private void OnLBUpdated()
	{
		Ranking.PopulatePlayerData();
	}
	
	private void OnDistrictLBUpdated()
	{
		Ranking.PopulateDistrictData();
	}
	
	private void OnLoginStatusChanged(UserLoginStatus status)
	{
		if(status == UserLoginStatus.NONE__DEGRADED_MODE)
		{
			// On dropping to degraded mode, the feed gets a fresh empty list and both the feed and
			// the ranking are redrawn.
			_data = new List<MatchData>();
			Redraw();
			Ranking.Redraw();
		}
	}
	
	private void OnGameCenterLogin(bool success)
	{
	}
	
	//Android Login Event and Logout Event
	private void OnAchievementLoginSuccess(string str)
	{
		// Navigates only if the sign-in came from the view-achievements button; the flag is
		// cleared when that sign-in ends, so later sign-ins do not navigate.
		if (AchievementClick) MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.GPGS));
		AchievementClick = false;
		
		AchievementButton.iconName = "icon_M_playgames";
	}
	
	private void OnAchievementLoginFailure(string str)
	{
		// Failure and logout both clear the pending flag and restore the sign-in icon.
		AchievementClick = false;
		AchievementButton.iconName = "icon_GooglePlusIcon";
	}
	
	private void OnAchievementLogout()
	{
		AchievementClick = false;
		AchievementButton.iconName = "icon_GooglePlusIcon";
	}
	
	private void HideAsyncControls()
	{
		if (HideInFreeMode != null && HideInFreeMode.Length > 0)
        	{
            		for (int i = 0; i < HideInFreeMode.Length; i++)
            		{
                		HideInFreeMode[i].gameObject.SetActive(false);
            		}
        	}
	}
	
	private void OnViewAchievements(GameObject g)
	{
		UIManager.PlayAudio(UIManager.Audio.MENU);
		
		// The flag is set before sign-in so OnAchievementLoginSuccess knows to navigate; users who
		// are already signed in navigate at once.
		AchievementClick = true;
		
		if(!AchievementManager.IsUserAuthenticated())
		{
			AchievementManager.Instance.AuthenticateUser();
		}
		else
		{
			MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.GPGS));
		}
		
	}
}
