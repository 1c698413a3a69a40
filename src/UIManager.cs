/*
 * Runs the game's UI as one persistent singleton. After each scene load it waits for atlas
 * swapping, creates that scene's panel prefabs and drives a panel state machine whose history sits
 * in one of two stacks, chosen by the current UIState. Navigation arrives as NavRequest messages
 * or direct DoTransition calls, which update the stack and then call TransitionToFrom to outro the
 * old panel, toggle the shared navbar and background, and intro the new one. A popup is shown at
 * once, queued by priority, or used to displace the current popup onto a shelf, and Update drains
 * the queue and shelf each frame. It also handles the Android back key, losing focus, a loading
 * screen across LoadLevel, URL image downloads with timeout retries, and UI sounds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Helpers;
using IAP;
using Welderix.Util;

/// <summary>
/// Scene-wide state (_state, the panel states, bounds, image collections) is static and survives
/// scene loads with the singleton; panel references are instance fields replaced on each scene
/// load.
/// </summary>
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Tells which scene family the UI is in. The LoadUI_ methods set it, and it picks both the
    /// panel stack and the back-key branch. NULL_STATE holds until the first scene UI loads, and
    /// OnMsg_NavRequest ignores requests while it does.
    /// </summary>
    public enum UIState
    {
        NULL_STATE,
        INTRO,
        FRONTEND,
        HUD
    }

    /// <summary>
    /// Each value is looked up in UILayout.Lookup by TransitionToFrom, including NULL_STATE, which
    /// is the previous state on a first transition. BACK, FREE_RUN and ASYNC_RUN are consumed
    /// inside DoTransition when the stack is not empty.
    /// </summary>
    public enum PanelState
    {
        NULL_STATE,
        BACK,

        // Non-Panels. Used only to help trigger state transition into FRONTEND or HUD
        FREE_RUN,        // FRONTEND -> HUD
        ASYNC_RUN,       // FRONTEND -> HUD
        MAIN_MENU,       // FRONTEND -> BACK, to FRONTEND

        // INTRO Panels: Present only at game launch, full layout assumes no participation of player
        SPLASH,       // INTRO
        LOGIN,        // INTRO
        SELECT_GENDER,// INTRO

        // FRONTEND Panels: Layout has access to RP.META_Rank and features related to modifying player assets. "In Frontend" icon NAV is visible.
        SETTINGS,     // FRONTEND
        LEADERBOARD,  // FRONTEND
        COIN_STORE,    // FRONTEND
        ATTRB_CRAFT,    // FRONTEND
        ARROW_CRAFT,      // FRONTEND
        CREATE_MATCH,   // FRONTEND
        FRIENDS_LIST,   // FRONTEND
        SPIN_BONUS,     // FRONTEND -> HUD

        // HUD Panels: Layout optimized for gameplay. "Navbar State" is displayed along side these panels. NAV is disabled.
        HUD_DEFAULT,    // HUD
        MATCH_SUMMARY,  // HUD
        PAUSE_MENU,     // HUD
        ROUND_SUMMARY,  // HUD
        CONTINUE,       // HUD
        REDEEM_CODE,    // UNIMPLEMENTED, HUD or FRONTEND
        GPGS,    // HUD or FRONTEND
    }

    /// <summary>
    /// Raised with true when ShowLoadingScreen puts up the loading panel and with false from
    /// DismissLoadingScreen; the null checks let it fire with no subscribers.
    /// </summary>
    public static event Action<bool> OnLoading;

    /// <summary>
    /// PlayAudio lowercases the member name to form the clip name, so renaming a member changes
    /// which sound is requested; SCORETALLY asks for "scoretally".
    /// </summary>
    public enum Audio
    {
        CONFIRM,  // click confirm
        CRAFT,    // click craft
        ERROR,    // click not craftable
        SPIN,     // click launch (from panel spin or daily reward)
        UPGRADE,  // upgrade complete (from either)
        MENU,     // navigate main menu
        REELDISPLAY,
        REELSTOP,
		SLOTLOOP,
		MPWIN,
		MPLOSE,
        SCORETALLY,
    }

    /// <summary>
    /// Set to true when the SPLASH panel starts the menu music in TransitionToFrom; this class
    /// never sets it back.
    /// </summary>
    [HideInInspector]
    public bool bMusicFromSplash;

    /// <summary>
    /// Seconds OnMsg_NavRequest blocks further navigation after accepting one; at 0 the timer is
    /// set to zero and no later request is blocked.
    /// </summary>
    private const float DELAY_INPUT_BUFFER = 0f;
    private const float DELAY_INTRO = 1f;

    /// <summary>
    /// Seconds one download attempt may run, counted down in loadImage with scaled frame time.
    /// </summary>
    private const float LOAD_IMAGE_TIMEOUT = 10f;
    /// <summary>
    /// Retry budget stored in _imageQueue on a URL's first timeout; loadImage counts it down.
    /// </summary>
    private const int   LOAD_IMAGE_RETRIES = 5;

    /// <summary>
    /// Popups below this priority go to the queue instead of showing, and ManagePopups takes the
    /// queue head only once its priority reaches this value, so raising it holds lower popups back
    /// until it is lowered again.
    /// </summary>
    [HideInInspector]
    public PopupData.Priority PopupPriorityThreshold = PopupData.Priority.LOWEST;

    // Rect-type structure containing boundaries of Relative Size with vector arg ordering: (left x, top y, right x, bottom y)
    private static Vector4 _relativeBounds = new Vector4(-360, 640, 360, -640);
    public static Vector4 RelativeBounds
    {
        get { return _relativeBounds; }
    }

    // Dimensions of the visible region at hand crafted resolution
    private static Vector2 _relativeSize = new Vector2(720, 1280);
    public static Vector2  RelativeSize
    {
        get { return _relativeSize; }
    }

    /// <summary>
    /// Remaining input-block time in seconds; Update subtracts the real time elapsed since
    /// _timeAtLastFrame.
    /// </summary>
    private static float _inputDelayTimer = 0f;
    private static float _timeAtLastFrame = 0f;

    /// <summary>
    /// Last status seen by OnWaitingForServer, so a repeated identical status does not re-run the
    /// panel's intro or outro.
    /// </summary>
    private static bool _waitingForServer = false;
    /// <summary>
    /// LateLoadUI_HUD resets this to false, so a value set before a HUD load affects only that
    /// load.
    /// </summary>
    private static bool _skipSpinMiniGame = false;
    /// <summary>
    /// Set when a run is started from the frontend and consumed by the next MAIN_MENU intro, which
    /// then attempts one main_menu ad.
    /// </summary>
    private static bool _eligibleForAd    = false;
    private static bool _giftRequestsInit = false;

    public bool SkipSpinMiniGame
    {
        get { return _skipSpinMiniGame; }
        set { _skipSpinMiniGame = value; }
    }

    /// <summary>
    /// Camera object every panel prefab is loaded under; cached once in Awake.
    /// </summary>
    private GameObject _container;

    /// <summary>
    /// Reassigned on every frontend load; outside the frontend scene it holds no live panel.
    /// </summary>
    public PanelArrowCraft _pnlArrowCraft;
    private PanelAttrbCraft  _pnlAttrbCraft;

    private PanelBackground  _pnlBackground;

    private PanelCoinStore   _pnlCoinStore;
    private PanelContinue    _pnlContinue;
    private PanelCreateMatch _pnlCreateMatch;
    private PanelFriends     _pnlFriends;
    private PanelFTUECraft   _pnlFTUECraft;
    private PanelHUD         _pnlHUD;

    private PanelLoadingScreen _pnlLoading;

    private PanelLogin       _pnlLogin;

    private PanelLeaderboard _pnlLeaderboard;

    private PanelMainFeed    _pnlMainFeed;

    /// <summary>
    /// Loaded in both the frontend and the HUD scenes, so each of those loads replaces it.
    /// </summary>
    public PanelMatchSummary _pnlMatchSummary;
    private PanelNavbar      _pnlNavbar;
    private PanelPopup       _pnlPopup;

    private PanelSelectGender _pnlSelectGender;
    private PanelSettings    _pnlSettings;

    private PanelSpin        _pnlSpin;

    private PanelSplash      _pnlSplash;

    private PanelPauseMenu _pnlPauseMenu;

    private PanelRoundSummary _pnlRoundSummary;

    /// <summary>
    /// Created lazily by OnWaitingForServer, not by any LoadUI_ method.
    /// </summary>
    private PanelWaitingForServer _pnlWaitingForServer;

	private PanelGPGS    _pnlGPGS;

// Private Data Members -----------------------------------------------------------

    private static UIManager _instance;
    /// <summary>
    /// Set by the first UIManager to wake; later copies destroy themselves in Awake, so this points
    /// at the same object while it lives.
    /// </summary>
    public  static UIManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Static like the panel states below, so they keep their values across scene loads; the stacks
    /// are instance fields created in Start.
    /// </summary>
    private static UIState        _state;

    /// <summary>
    /// Current panel in INTRO and in FRONTEND; intro panels share this slot and _feStack with the
    /// frontend.
    /// </summary>
    private static PanelState     _feState;
    private static PanelState     _hudState;

    /// <summary>
    /// Navigation history with the current panel on top. DoTransition uses _feStack in INTRO and
    /// FRONTEND and _hudStack in HUD.
    /// </summary>
    private        Stack<PanelState> _feStack;
    private        Stack<PanelState> _hudStack;

    public static UIState State
    {
        get { return _state; }
    }

    public static PanelState FEMenuState
    {
        get { return _feState; }
    }
    public static PanelState HUDMenuState
    {
        get { return _hudState; }
    }
    /// <summary>
    /// Reads or writes _hudState in HUD and _feState in every other UIState, including INTRO and
    /// NULL_STATE.
    /// </summary>
    public static PanelState CurrentPanelState
    {
        get
        {
            return (_state == UIState.HUD) ? _hudState : _feState;
        }
        private set
        {
            if (_state == UIState.HUD) _hudState = value;
            else _feState = value;
        }
    }

    // Houses additional popup functionality
    private Helpers.PriorityQueue<PopupData, PopupData.Priority> _popupQueue;
    /// <summary>
    /// Popups displaced by a higher-priority RequestPopup, most recent on top; ManagePopups brings
    /// them back once the popup panel is free.
    /// </summary>
    private Stack<PopupData> _popupShelf;

    /// <summary>
    /// Routes NavRequest and craft-update messages to this instance; OnDestroy removes its
    /// handlers.
    /// </summary>
    private Welderix.Util.MessageRouter.Handler _messageHandler;

    /// <summary>
    /// URL to texture. The entry is added when a download starts, so callers get one texture object
    /// before and after it is filled, and the entry stays even if the download fails.
    /// </summary>
    private static Dictionary<string, Texture2D> _imageCache;
    /// <summary>
    /// URL to remaining retries; a URL gets an entry only after its first timeout.
    /// </summary>
    private static Dictionary<string, int> _imageQueue;
    /// <summary>
    /// URLs with a download in flight; OnLevelWasLoaded restarts these because StopAllCoroutines
    /// also cancels their coroutines.
    /// </summary>
    private static List<string> _imageLoading;

    /// <summary>
    /// Guards Start's one-time setup of handlers, stacks, popup containers and bounds.
    /// </summary>
    private bool _firstStartFlag  = false;
	private bool _craftReadyPopup = false;
    /// <summary>
    /// True from ShowLoadingScreen until DismissLoadingScreen; the back key does nothing while it
    /// is set.
    /// </summary>
    private bool _loadingActiveFlag = false;

    /// <summary>
    /// Set by SwapAtlases; DelayedLoadLevelSpecificUI waits for it before loading any panel.
    /// </summary>
    private bool _atlasInitialized = false;

    /// <summary>
    /// Keeps the login coin popup from being requested twice, whether checkFBCoinsGift or
    /// OnGetProfileDetails asks for it; OnClickFBLoginCoins clears it.
    /// </summary>
    private bool _fbBonusPopupFlag = false;

    public bool AtlasInitialized
    {
        get { return _atlasInitialized; }
    }

    #region Unity Callbacks ------------------------------------------------------------

    /// <summary>
    /// The first instance becomes the singleton and survives scene loads; a later copy destroys its
    /// own game object and returns before subscribing to anything.
    /// </summary>
    private void Awake()
    {
        if (_instance)
        {
            /* Ensures persistence on scene change */
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(this);

        /* Cache camera container to create objects local to the camera */
        _container = UICamera.mainCamera.gameObject;

        // The image collections are static but rebuilt here, and only the instance that becomes
        // the singleton reaches this line.
        _imageCache = new Dictionary<string, Texture2D>();
        _imageQueue = new Dictionary<string, int>();
        _imageLoading = new List<string>();

        // OnDestroy undoes these subscriptions. A destroyed duplicate removes only delegates bound
        // to itself, which leaves the singleton's handlers in place.
        GameManager.OnGiftRequestsInitialized += OnGiftRequestsInitialized;
        GameManager.OnNotificationsUpdated += OnNotificationsUpdated;
        GameManager.OnWaitingForServer += OnWaitingForServer;
        GameManager.OnGetProfileDetails += OnGetProfileDetails;

        // Panels for the first scene are not loaded until this coroutine sets _atlasInitialized.
        StartCoroutine("SwapAtlases");
    }

    /// <summary>
    /// One frame passes between swapping atlases and UnloadUnusedAssets, and only after the unload
    /// is _atlasInitialized raised, which releases DelayedLoadLevelSpecificUI.
    /// </summary>
    IEnumerator SwapAtlases()
    {
        GetComponent<AtlasSwapper>().SwapAtlases();
        yield return 0;
        Resources.UnloadUnusedAssets();
        _atlasInitialized = true;
    }

    /// <summary>
    /// Stops this manager's pending coroutines from the previous scene before the new scene's
    /// panels are loaded; image downloads still under way are started again.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        // Copies being destroyed in Awake return here, so only the singleton reloads UI.
        if (_instance != this) return;
        // This also cancels image downloads, so each URL still in _imageLoading is restarted with
        // the texture already handed out; its retry count in _imageQueue is kept.
        StopAllCoroutines();
        foreach (string url in _imageLoading.ToArray()) StartCoroutine(loadImage(url, _imageCache[url]));
        
        // Start builds the UI for the scene the singleton woke in; this call builds it for each
        // scene loaded after that.
        LoadLevelSpecificUI();
    }

    private void Start()
    {
        if(_instance != this)   return;

        if (!_firstStartFlag)
        {
            _firstStartFlag = true;
            _messageHandler = new Welderix.Util.MessageRouter.Handler();
            _messageHandler.AddHandler<NavRequest>(OnMsg_NavRequest);
            _messageHandler.AddHandler<Craft.ArrowUpdate>(OnArrowComplete);
            _messageHandler.AddHandler<Craft.AttributeUpdate>(OnAttrbComplete);

            _feStack = new Stack<PanelState>();
            _hudStack = new Stack<PanelState>();

            _popupQueue = new Helpers.PriorityQueue<PopupData, PopupData.Priority>();
            _popupShelf = new Stack<PopupData>();

            // Replaces the default 720x1280 bounds with ones matched to the device aspect, before
            // the first panels are loaded.
            GetRelativeBounds();

			LoadLevelSpecificUI();
        }
    }

    private void Update()
    {
        if (_inputDelayTimer > 0f)
        {
            // Real time, so the block still runs down while Time.timeScale is 0, as during a
            // pause.
            _inputDelayTimer -= Time.realtimeSinceStartup - _timeAtLastFrame;
        }
        _timeAtLastFrame = Time.realtimeSinceStartup;

        // Popups are pumped every frame before the back key is looked at.
        ManagePopups();

        // Android back button
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Any floating ad is removed on every back press, whichever branch then runs.
            AdManager.RemoveFloatAd();
            bool debugAndroid = false;

            if (debugAndroid) Debug.Log("CURRENT: " + CurrentPanelState + " state: " + _state);

            if (_loadingActiveFlag)
            {
                if (debugAndroid) Debug.Log("ANDROID BACK: Loading - do nothing");
            }
            else if (PanelPopup.active)
            {
                if (debugAndroid) Debug.Log("ANDROID BACK: Popup - Confirm second button unless only one button");
                PlayAudio(Audio.SPIN);
                _pnlPopup.triggerAndroidBackButton();
            }
            else if (_state == UIState.FRONTEND)
            {
                if (_pnlNavbar.InboxMenu.isOpen)
                {
                    if (debugAndroid) Debug.Log("ANDROID BACK: Main Menu - Close Inbox");
                    PlayAudio(Audio.SPIN);
                    _pnlNavbar.InboxMenu.Close();
                }
                else if (_pnlNavbar.NavMenu.isOpen)
                { 
                    if (debugAndroid) Debug.Log("ANDROID BACK: Main Menu - Close NavMenu");
                    PlayAudio(Audio.SPIN);
                    _pnlNavbar.NavMenu.Close();
                }
                else if (_feState == PanelState.MAIN_MENU)
                {
                    if (debugAndroid) Debug.Log("ANDROID BACK: Main Menu - Quit Game Popup");
                    PlayAudio(Audio.SPIN);
                    // At the root of the frontend, back asks to quit instead of navigating.
                    AdManager.AttemptShowAd("quit");
					Instance.RequestPopup(PopupData.CONFIRM_QUIT);
                }
                else if (CurrentPanelState == PanelState.ARROW_CRAFT && GameManager.SaveData.TutorialArrowCraftFinished)
                {
                    if (debugAndroid) Debug.Log("ANDROID BACK: Ignore during Arrow Crafting");
                    // Do nothing, back button disabled during Arrow crafting after first arrow crafted
                }
                else if (CurrentPanelState == PanelState.ATTRB_CRAFT && GameManager.SaveData.TutorialAttributeCraftFinished)
                {
                    if (debugAndroid) Debug.Log("ANDROID BACK: Ignore during Attribute Crafting");
                    // Do nothing, back button disabled during Skill Crafting after first skill crafted
                }
                else
                {
                    if (debugAndroid) Debug.Log("ANDROID BACK: Frontend - Go Back");
                    PlayAudio(Audio.SPIN);
                    // DoTransition turns BACK in the frontend into MAIN_MENU, so back from any
                    // other frontend panel returns to the main feed.
                    DoTransition(PanelState.BACK);
                }
            }
            else if (_state == UIState.HUD && CurrentPanelState == PanelState.COIN_STORE)
            {
                if (debugAndroid) Debug.Log("ANDROID BACK: Spin Game Coin Store - Return to Spin Game");
                PlayAudio(Audio.SPIN);
                // In the HUD the coin store sits on _hudStack above the previous panel, and BACK
                // pops back to it.
                DoTransition(PanelState.BACK);
            } 
            else if (_state == UIState.HUD && CurrentPanelState == PanelState.MATCH_SUMMARY)
            {
                if (debugAndroid) Debug.Log("ANDROID BACK: Match Summary - Return to Main Menu");
                PlayAudio(Audio.SPIN);
                _pnlMatchSummary.triggerAndroidBackButton();
            } 
            else if (_state == UIState.HUD && CurrentPanelState == PanelState.ROUND_SUMMARY)
            {
                if (debugAndroid) Debug.Log("ANDROID BACK: Round Summary - go to Match Summary");
                PlayAudio(Audio.SPIN);
                _pnlRoundSummary.triggerAndroidBackButton();
            }
            else if (_state == UIState.HUD && CurrentPanelState == PanelState.PAUSE_MENU)
            {
                if (debugAndroid) Debug.Log("ANDROID BACK: Pause Menu - Resume");
                PlayAudio(Audio.SPIN);
                _pnlPauseMenu.triggerAndroidBackButton();
            }
            else if (_state == UIState.HUD && CurrentPanelState == PanelState.CONTINUE)
            {
                if (debugAndroid) Debug.Log("ANDROID BACK: Continue Run - Cancel");
                PlayAudio(Audio.SPIN);
                _pnlContinue.triggerAndroidBackButton();
            }
            else if (_state == UIState.HUD && CurrentPanelState == PanelState.SPIN_BONUS)
            {
                // Back is ignored while the reels are still spinning.
                if (!_pnlSpin.isSpinning())
                {
                    if (debugAndroid) Debug.Log("ANDROID BACK: Spin Bonus - Confrim Play");
                    PlayAudio(Audio.SPIN);
                    _pnlSpin.triggerAndroidBackButton();
                }
                else if (debugAndroid) Debug.Log("ANDROID BACK: Spin Bonus - do nothing, not done spinning");
            }
            else if (CurrentPanelState == PanelState.HUD_DEFAULT && GameManager.SaveData.TutorialWelcome)
            {
                if (debugAndroid) Debug.Log("ANDROID BACK: FTUE Welcome - Dismiss popup");
                PlayAudio(Audio.SPIN);
                _pnlHUD.triggerAndroidBackButton();
            }
			else if (_state == UIState.HUD && LevelManager.State == LevelManager.LevelState.GAME && !GameManager.SaveData.TutorialWelcome)
            {
                if (debugAndroid) Debug.Log("ANDROID BACK: In Game - Trigger Pause Menu");

                // No pause during a bail; the return leaves Update for this frame after popups
                // were already handled.
                if (PlayerController.Instance.playerPhysics.isInBail)
                {
                    return;
                }
                
				PlayAudio(Audio.SPIN);
				// Pause is sent as a NavRequest through the router, so it goes through
				// OnMsg_NavRequest's input block like any other navigation.
				MessageRouter.Instance.SendMessage( new NavRequest( new Welderix.Util.Message.Header(),
				                                                   PanelState.PAUSE_MENU ));
				if (LevelManager.Instance != null)
                {
                    LevelManager.Instance.AttemptStateChange(LevelManager.LevelState.PAUSED);
                }
            }
            
            else if (_feState == PanelState.SPLASH)
            {
                if (debugAndroid) Debug.Log("ANDROID BACK: Splash - do nothing");
                // Do nothing, prohibited from back button
            }
            else if (_state == UIState.INTRO)
            {
                // On the login panel back is forwarded to the login panel; other intro panels
                // ignore it.
                if (CurrentPanelState == PanelState.LOGIN)
                {
                    if (debugAndroid) Debug.Log("ANDROID BACK: Login - Login as Guest");
                    _pnlLogin.triggerAndroidBackButton();
                }
                else
                {
    				if (debugAndroid) Debug.Log("ANDROID BACK: Intro - do nothing");
                }
            }
            else
            {
                if (debugAndroid) Debug.Log("ANDROID BACK: not handled: " + CurrentPanelState);
            }
        }
    }

    void OnApplicationFocus(bool pausing)
    {
        // Unity passes true when focus is gained, so after this negation pausing is true when the
        // app loses focus.
        pausing = !pausing;

        log("in Game OnApplicationPause@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@");
        log("bool pausing @@@@@@@@@@@22222222222222" + pausing);
        // Trigger PAUSE state if we are backgrounding
        if (pausing && _state == UIState.HUD
                    && _hudState == PanelState.HUD_DEFAULT
			        && PlayerController.Instance != null
                    && !PlayerController.Instance.playerPhysics.isInBail
                    && !PlayerController.Instance.playerPhysics.GameplayPopup
                    && !GameManager.SaveData.TutorialRunning)
        {
            log("Pausing game");
            log("bool pausing @@@@@@@@@@@2333333333333333333333"+ pausing);
            if (LevelManager.Instance != null)
            {
                LevelManager.Instance.AttemptStateChange(LevelManager.LevelState.PAUSED);
            }
            // The level is switched to PAUSED before the pause panel is shown, in the same order
            // as the back-key path.
            DoTransition(PanelState.PAUSE_MENU);
        }
        log("bool pausing @@@@@@@@@@@4444444444444444444444444444" + pausing);
    }

    private void OnDestroy()
    {
        // Runs for destroyed duplicates too; their _messageHandler is null because Start returned
        // before creating it.
        if (_messageHandler != null) _messageHandler.RemoveAll();
        GameManager.OnWaitingForServer -= OnWaitingForServer;
        GameManager.OnGiftRequestsInitialized -= OnGiftRequestsInitialized;
        GameManager.OnNotificationsUpdated -= OnNotificationsUpdated;
        GameManager.OnGetProfileDetails -= OnGetProfileDetails;
    }

    #endregion

// Public methods -----------------------------------------------------------------
    public void LoadLevel(string level)
    {
        // Panels and pending popups are discarded before the loading panel is created, so the new
        // loading panel is not caught by the unload.
        UnloadUI();
        StartCoroutine("ShowLoadingScreen", level);
    }

    IEnumerator ShowLoadingScreen(string level)
    {
        // Set before anything else so a back press during the load is ignored.
        _loadingActiveFlag = true;
        _pnlLoading = RGUIPanel.Load<PanelLoadingScreen>(_container, "Prefabs/UI/Panels/Panel_LoadingScreen");
        _pnlLoading.Intro(false);
        if (OnLoading != null) OnLoading(true);

        // Waiting for end of frame lets a frame render with the loading panel before the async
        // load starts.
        yield return new WaitForEndOfFrame();

        // The returned operation is not kept. The new scene's UI comes from OnLevelWasLoaded, and
        // this class dismisses the loading panel only for build indexes 0 and 1.
        Application.LoadLevelAsync(level);
    }

    public void DismissLoadingScreen()
    {
        // With no loading panel it still raises OnLoading(false) and clears the flag.
        if (_pnlLoading != null)
        {
            // The outro is instant because the object is destroyed on the next line.
            _pnlLoading.Outro(true);
            Destroy(_pnlLoading.gameObject);
        }
        if (OnLoading != null) OnLoading(false);

        _loadingActiveFlag = false;
    }

    public void ForceRefreshOfCraftPanels()
    {
        // Refreshes only in FRONTEND, the only scene that loads both craft panels; the null checks
        // cover panels not yet loaded.
        if (_state == UIState.FRONTEND)
        {
            if (_pnlArrowCraft != null) _pnlArrowCraft.Refresh();
            if (_pnlAttrbCraft != null) _pnlAttrbCraft.Refresh();
        }
    }

    public void ForceRefreshOfCoinPanels(List<Data> data)
    {
        // The coin store also exists in the HUD scene, but only the frontend one is repopulated
        // here.
        if (_state == UIState.FRONTEND && _pnlCoinStore != null)
        {
            _pnlCoinStore.PopulateWithList(data);
        }
    }

// Private methods ----------------------------------------------------------------

    private void UnloadUI()
    {
        // StopCoroutine with a string stops only coroutines started with the same string, which is
        // how each LateLoadUI_ routine is started.
        StopCoroutine("LateLoadUI_Intro");
        StopCoroutine("LateLoadUI_Frontend");
        StopCoroutine("LateLoadUI_HUD");

        // Destroy takes effect at the end of the frame, so each panel's coroutines are stopped
        // first to keep them from running until then.
        foreach (RGUIPanel panel in GetComponentsInChildren<RGUIPanel>())
        {
            panel.StopAllCoroutines();
            Destroy(panel.gameObject);
        }

        // New containers drop every popup queued or shelved for the old scene.
        _popupQueue = new Helpers.PriorityQueue<PopupData, PopupData.Priority>();
        _popupShelf = new Stack<PopupData>();
    }

    private void LoadLevelSpecificUI()
    {
        StartCoroutine("DelayedLoadLevelSpecificUI");
    }

    IEnumerator DelayedLoadLevelSpecificUI()
    {
        // Polls each frame until the atlases are swapped, then picks the panel set by build index:
        // 0 intro, 1 frontend, any other index HUD.
        while (!_atlasInitialized) { yield return 0; }
        switch (Application.loadedLevel)
        {
            case 0:         LoadUI_Intro(); DismissLoadingScreen(); break;
            case 1:         LoadUI_Frontend(); DismissLoadingScreen(); break;
            // The HUD path leaves the loading screen up; nothing in this class dismisses it for
            // that scene.
            default:        LoadUI_HUD(); break;
        }
    }

    // Instantiate all panels for intro scene
    void LoadUI_Intro()
    {
        log("Loading Intro UI...");
        string path = "Prefabs/UI/Panels/";

        _pnlSplash = RGUIPanel.Load<PanelSplash>(_container, path + "Panel_Splash");
        _pnlBackground = RGUIPanel.Load<PanelBackground>(_container, path + "Panel_Background");
        _pnlPopup = RGUIPanel.Load<PanelPopup>(_container, path + "Panel_Popup");

        _pnlLogin = RGUIPanel.Load<PanelLogin>(_container, path + "Panel_Login");
        _pnlSelectGender = RGUIPanel.Load<PanelSelectGender>(_container, path + "Panel_SelectGender");

        // _state is set only after the panels exist, so the stack choice and back-key handling
        // switch to INTRO from here on.
        _state = UIState.INTRO;

        // The first transition is deferred to the end of the frame in which the panels were
        // loaded.
        StartCoroutine("LateLoadUI_Intro");
    }

    IEnumerator LateLoadUI_Intro()
    {
        yield return new WaitForEndOfFrame();
        // On launch _feStack is empty, so SPLASH is pushed and shown with NULL_STATE as the
        // previous panel.
        DoTransition(PanelState.SPLASH);
    }

    // Instantiate all panels for frontend scene
    private void LoadUI_Frontend()
    {
        log("Loading Frontend UI...");
        string path = "Prefabs/UI/Panels/";

        _pnlArrowCraft = RGUIPanel.Load<PanelArrowCraft>(_container, path + "Panel_ArrowCraft");
        _pnlAttrbCraft = RGUIPanel.Load<PanelAttrbCraft>(_container, path + "Panel_AttrbCraft");
        _pnlBackground = RGUIPanel.Load<PanelBackground>(_container, path + "Panel_Background");

        _pnlCoinStore = RGUIPanel.Load<PanelCoinStore>(_container, path + "Panel_CoinStore");
        _pnlCreateMatch = RGUIPanel.Load<PanelCreateMatch>(_container, path + "Panel_CreateMatch");
        _pnlFriends = RGUIPanel.Load<PanelFriends>(_container, path + "Panel_Friends");
        _pnlFTUECraft = RGUIPanel.Load<PanelFTUECraft>(_container, path + "Panel_FTUECraft");
        _pnlLeaderboard = RGUIPanel.Load<PanelLeaderboard>(_container, path + "Panel_Leaderboard");
        _pnlMainFeed = RGUIPanel.Load<PanelMainFeed>(_container, path + "Panel_MainFeed");
        _pnlMatchSummary = RGUIPanel.Load<PanelMatchSummary>(_container, path + "Panel_MatchSummary");
        _pnlNavbar = RGUIPanel.Load<PanelNavbar>(_container, path + "Panel_Navbar");
        _pnlPopup = RGUIPanel.Load<PanelPopup>(_container, path + "Panel_Popup");
        _pnlSettings = RGUIPanel.Load<PanelSettings>(_container, path + "Panel_Settings");
        _pnlGPGS = RGUIPanel.Load<PanelGPGS>(_container, path + "Panel_GPGS");

        // _feStack is not cleared here; the MAIN_MENU transition below clears it when it holds
        // anything.
        _state = UIState.FRONTEND;

        StartCoroutine("LateLoadUI_Frontend");
    }

    IEnumerator LateLoadUI_Frontend()
    {
        yield return new WaitForEndOfFrame();
        // With an empty stack MAIN_MENU is pushed and shown with NULL_STATE as previous, which
        // TransitionToFrom treats as a fresh arrival and uses to run the review prompt and startup
        // popup checks.
        DoTransition(PanelState.MAIN_MENU);
    }

    // Instantiate all panels for HUD scene
    private void LoadUI_HUD()
    {
        log("Loading HUD UI...");
        string path = "Prefabs/UI/Panels/";

        _pnlBackground = RGUIPanel.Load<PanelBackground>(_container, path + "Panel_Background");

        _pnlContinue = RGUIPanel.Load<PanelContinue>(_container,path + "Panel_Continue");
        _pnlCoinStore = RGUIPanel.Load<PanelCoinStore>(_container, path + "Panel_CoinStore");
        _pnlHUD = RGUIPanel.Load<PanelHUD>(_container, path + "Panel_HUD");
        _pnlMatchSummary = RGUIPanel.Load<PanelMatchSummary>(_container, path + "Panel_MatchSummary");
        _pnlNavbar = RGUIPanel.Load<PanelNavbar>(_container, path + "Panel_Navbar");
        _pnlPopup = RGUIPanel.Load<PanelPopup>(_container, path + "Panel_Popup");
        _pnlSpin = RGUIPanel.Load<PanelSpin>(_container, path + "Panel_Spin");
        
        _pnlPauseMenu = RGUIPanel.Load<PanelPauseMenu>(_container, path + "Panel_PauseMenu");
        _pnlRoundSummary = RGUIPanel.Load<PanelRoundSummary>(_container, path + "Panel_RoundSummary");

        // Both histories are cleared, so BACK in the HUD can't reach frontend panels and the next
        // frontend load starts from an empty stack.
        _state = UIState.HUD;
        _feStack.Clear();
        _hudStack.Clear();

        StartCoroutine("LateLoadUI_HUD");
    }

    IEnumerator LateLoadUI_HUD()
    {
        yield return new WaitForEndOfFrame();

        if (_skipSpinMiniGame)
        {
            // Cleared here so the flag applies to a single HUD load.
            _skipSpinMiniGame = false;

            log("~~~~~~~~~~~~~~~~ TODO: Free Retry: Use the same Bonuses as the previous Game");
            StartCoroutine("BypassSpinMiniGame");
        }
        else if (GameManager.SaveData.TutorialRunning)
        {
            StartCoroutine("BypassSpinMiniGame");
        }
        else
        {
            StartCoroutine("BypassSpinMiniGame");
        }
    }

    /// <summary>
    /// Waits for LevelManager to exist, then retries the GAME state change every frame until it is
    /// accepted, and only then shows HUD_DEFAULT as the first entry on the cleared HUD stack.
    /// </summary>
    IEnumerator BypassSpinMiniGame()
    {
        while (!LevelManager.Instance)
        {
            yield return 0;
        }

        while (!LevelManager.Instance.AttemptStateChange(LevelManager.LevelState.GAME))
        {
            yield return 0;
        }

        DoTransition(PanelState.HUD_DEFAULT);
    }

    // Transitions between Panel States
    void DoTransition(PanelState nextState)
    {
        // INTRO and FRONTEND share _feStack; only HUD uses _hudStack.
        Stack<PanelState> UIStack = (_state == UIState.HUD) ? _hudStack : _feStack;

        PanelState prevState = PanelState.NULL_STATE;

        // An empty stack takes the request as its first entry without the switch below, so no
        // special state is interpreted here.
        if (UIStack.Count < 1)
        {
            UIStack.Push(nextState);
            TransitionToFrom(nextState);
        }
        else
        {
            prevState = UIStack.Peek();

            switch (nextState)
            {
                // MAIN_MENU always clears the history. Outside the frontend it loads a scene
                // instead of showing a panel: "Prototype" when leaving the intro while the
                // tutorial runs, "Main" otherwise.
                case PanelState.MAIN_MENU:
                    UIStack.Clear();
                    if (_state != UIState.FRONTEND)
                    {
                        if (_state == UIState.INTRO && GameManager.SaveData.TutorialRunning)
                        {
                            LoadLevel("Prototype");
                        }
                        else
                        {
                            LoadLevel("Main");
                        }
                        // Returns before TransitionToFrom; the loaded scene's UI makes its own
                        // first transition.
                        return;
                    }
                    else
                    {
                        UIStack.Push(nextState);
                    }
                    break;
                case PanelState.BACK:
                    // In the frontend BACK always lands on MAIN_MENU with a one-entry stack. In
                    // the HUD it pops the top when more than one entry remains and shows the new
                    // top; [HUD_DEFAULT, PAUSE_MENU] pops PAUSE_MENU and shows HUD_DEFAULT.
                    if (_state == UIState.FRONTEND)
                    {
                        nextState = PanelState.MAIN_MENU;
                        UIStack.Clear();
                        UIStack.Push(nextState);
                    }
                    else
                    {
                        // With one entry nothing is popped, so next equals previous and the
                        // duplicate branch below runs without a transition.
                        if(UIStack.Count > 1)
                        {
                            prevState = UIStack.Pop();
                        }

                        nextState = UIStack.Peek();
                        
                        if (nextState == PanelState.MAIN_MENU)
                        {
                            UIStack.Clear();
                            UIStack.Push(nextState);
                        }
                    }
                    break;
                // Both run types leave the frontend for the gameplay scene, mark the next main
                // menu for an ad and pre-cache one, with no panel transition here.
                case PanelState.FREE_RUN:
                case PanelState.ASYNC_RUN:
                    UIStack.Clear();
                    LoadLevel("Prototype");
                    _eligibleForAd = true;
                    AdManager.CacheAd_ChartboostAd(null);
                    return;
                default:
                    // A request for the current panel changes nothing; other states are pushed
                    // through PushExclusive.
                    if (nextState != prevState)
                    {
                        StackOperations<PanelState>.PushExclusive(ref UIStack, nextState);
                    }
                    break;
            }

            // prevState is the top before this call, or the popped entry for a HUD BACK.
            if (nextState != prevState)
            {
                TransitionToFrom(nextState, prevState);
            }
            else
            {
                warn("DoTransition() Duplicate state requested");
            }
        }
    }

    void TransitionToFrom(PanelState nextState, PanelState prevState = PanelState.NULL_STATE)
    {
        log("TransitionToFrom(" + nextState.ToString() + ", " + prevState.ToString() + ")");
        // Recorded before any outro or intro runs, so code called from an intro already sees the
        // new panel as current.
        CurrentPanelState = nextState;

        // Lookup needs an entry for each PanelState that reaches here, including NULL_STATE for
        // first transitions.
        UILayout nextLayout = UILayout.Lookup[nextState];
        UILayout prevLayout = UILayout.Lookup[prevState];
        // Instant intro is a property of the incoming layout and instant outro of the outgoing
        // one.
        bool instantIntro = nextLayout.HasAttribute(UILayout.Template.InstantIntro);
        bool instantOutro = prevLayout.HasAttribute(UILayout.Template.InstantOutro);

        // The old panel's outro starts before the new panel's intro; states with no panel, such as
        // NULL_STATE, skip this step.
        switch (prevState)
        {
            case PanelState.SPLASH:         _pnlSplash.Outro(instantOutro);             break;
            case PanelState.LOGIN:          _pnlLogin.Outro(instantOutro);              break;
            case PanelState.SELECT_GENDER:  _pnlSelectGender.Outro(instantOutro);       break;
            case PanelState.MAIN_MENU:      _pnlMainFeed.Outro(instantOutro);           break;
            case PanelState.ARROW_CRAFT:    _pnlArrowCraft.Outro(instantOutro);         break;
            case PanelState.ATTRB_CRAFT:    _pnlAttrbCraft.Outro(instantOutro);         break;
            case PanelState.COIN_STORE:     _pnlCoinStore.Outro(instantOutro);          break;
            case PanelState.CREATE_MATCH:   _pnlCreateMatch.Outro(instantOutro);        break;
            case PanelState.FRIENDS_LIST:   _pnlFriends.Outro(instantOutro);            break;
            case PanelState.LEADERBOARD:    _pnlLeaderboard.Outro(instantOutro);        break;
            case PanelState.MATCH_SUMMARY:  _pnlMatchSummary.Outro(instantOutro);       break;
            case PanelState.SETTINGS:       _pnlSettings.Outro(instantOutro);           break;
            case PanelState.SPIN_BONUS:     _pnlSpin.Outro(instantOutro);               break;
            case PanelState.HUD_DEFAULT:    _pnlHUD.Outro(instantOutro);                break;
            case PanelState.PAUSE_MENU:     _pnlPauseMenu.Outro(instantOutro);          break;
            case PanelState.ROUND_SUMMARY:  _pnlRoundSummary.Outro(instantOutro);       break;
            case PanelState.CONTINUE:       _pnlContinue.Outro(instantOutro);           break;
			case PanelState.GPGS:			_pnlGPGS.Outro(instantOutro);				break;
            default: break;
        }
		
        // Navbar and background are shared. Each gets an intro when the new layout uses it, even
        // if the old layout did too; it gets an outro when only the old layout used it, and is
        // left alone when neither does.
        if (nextLayout.HasAttribute(UILayout.Template.Navbar))
        {
            _pnlNavbar.Intro(instantIntro);
        }
        else if (prevLayout.HasAttribute(UILayout.Template.Navbar))
        {
            _pnlNavbar.Outro(instantOutro);
        }

        if (nextLayout.HasAttribute(UILayout.Template.Background))
        {
            _pnlBackground.Intro(instantIntro);
        }
        else if (prevLayout.HasAttribute(UILayout.Template.Background))
        {
            _pnlBackground.Outro(instantOutro);
        }

        switch (nextState)
        {
            case PanelState.SPLASH:
                _pnlSplash.Intro(instantIntro);
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.MUSIC, "musicMenu", true);
                bMusicFromSplash = true;
                break;
            case PanelState.LOGIN:      _pnlLogin.Intro(instantIntro);              break;
            case PanelState.SELECT_GENDER: _pnlSelectGender.Intro(instantIntro);    break;
            case PanelState.MAIN_MENU:
                if (_eligibleForAd)
                {
                    AdManager.AttemptShowAd("main_menu");
                    _eligibleForAd = false;
                }
                // NULL_STATE as previous means the frontend was just loaded, so the review prompt
                // and startup popups run once per frontend load and not on every return to the
                // main feed.
                if (prevState == PanelState.NULL_STATE)
				{
					EtceteraAndroid.askForReview(5, 0, LiveTuning.LT_ASK_REVIEW_HOURS_BETWEEN_PROMPTS,
					                             UILoc.Localize("RateUsTitle"), 
					                             UILoc.Localize("RateUsMessage"), false);
                    checkFBCoinsGift();
                    checkMainTutorialPopups();
                    checkOutOfArrows();
                    checkFreeArrows();
                }
                // The craft-ready check runs on every arrival at the main menu.
                checkCraftReady();
                _pnlMainFeed.Intro(instantIntro);
                CheckForCraftUnlocks();
                break;
            case PanelState.ARROW_CRAFT:
                checkCraftArrowTutorial();
                _pnlArrowCraft.Intro(instantIntro);
                break;
            case PanelState.ATTRB_CRAFT: 
                checkCraftAttributeTutorial();
                _pnlAttrbCraft.Intro(instantIntro);
                break;
            case PanelState.COIN_STORE:     
                _pnlCoinStore.Intro(instantIntro);
                // An ad is attempted each time the store opens, after its intro starts.
                AdManager.AttemptShowAd("Store_open");
                break;
            case PanelState.CREATE_MATCH:   _pnlCreateMatch.Intro(instantIntro);       break;
            case PanelState.FRIENDS_LIST:   _pnlFriends.Intro(instantIntro);           break;
            case PanelState.LEADERBOARD:    _pnlLeaderboard.Intro(instantIntro);       break;
            case PanelState.MATCH_SUMMARY:  _pnlMatchSummary.Intro(instantIntro);      break;
            case PanelState.SETTINGS:       _pnlSettings.Intro(instantIntro);          break;
            case PanelState.SPIN_BONUS:     _pnlSpin.Intro(instantIntro);              break;
            case PanelState.HUD_DEFAULT:    _pnlHUD.Intro(instantIntro);               break;
            case PanelState.PAUSE_MENU:     
                _pnlPauseMenu.Intro(instantIntro);
                // An ad is attempted each time the pause menu opens.
                AdManager.AttemptShowAd("pause_menu");
                break;
            case PanelState.ROUND_SUMMARY:  _pnlRoundSummary.Intro(instantIntro);      break;
            case PanelState.CONTINUE:       _pnlContinue.Intro(instantIntro);          break;
			case PanelState.GPGS:	       	_pnlGPGS.Intro(instantIntro);     	      break;
            default: break;
        }
    }

    #region Popups

    /// <summary>
    /// A popup below the threshold waits in the queue. While another popup is showing, the new one
    /// replaces it only when it has strictly higher priority and the current one isn't firing; the
    /// displaced popup goes onto the shelf. Otherwise it waits in the queue. With no popup showing
    /// it is shown at once.
    /// </summary>
    public void RequestPopup(PopupData data)
    {
        if (data.priority < PopupPriorityThreshold)
        {
            _popupQueue.Enqueue(data, data.priority);
        }
        else if (PanelPopup.active)
        {
            if (!PanelPopup.firing && _pnlPopup.data != null && data.priority > _pnlPopup.data.priority)
            {
                _popupShelf.Push(_pnlPopup.data);
                _pnlPopup.Initialize(data);
            }
            else
            {
                _popupQueue.Enqueue(data, data.priority);
            }
        }
        else
        {
            _pnlPopup.Initialize(data);
        }
    }

    /// <summary>
    /// Lets a caller reuse a stored popup definition with its own button actions. The copy gets a
    /// new button array, so data's buttons are not altered.
    /// </summary>
    public void RequestPopup(PopupData data, PopupData.Button.Delegate action1, PopupData.Button.Delegate action2 = null, PopupData.Button.Delegate action3 = null)
    {
        PopupData copy = new PopupData(data.title, data.body, data.localized, data.icon, data.buttons, data.priority);
        if (data.buttons != null)
        {
            int     buttonCount = data.buttons.Length;
            PopupData.Button[] buttons = new PopupData.Button[buttonCount];

            if (buttonCount > 0)
            {
                PopupData.Button b = data.buttons[0];
                // A null action keeps the original button, action included; the same rule applies
                // to the second and third buttons.
                if (action1 != null)
                {
                    buttons[0] = new PopupData.Button(b.Text, b.Localized, b.DefaultIcon, b.PressedIcon, action1); 
                }
                else
                {
                    buttons[0] = b;
                }
            }
            if (buttonCount > 1)
            {
                PopupData.Button b = data.buttons[1];
                if (action2 != null)
                {
                    buttons[1] = new PopupData.Button(b.Text, b.Localized, b.DefaultIcon, b.PressedIcon, action2);
                }
                else
                {
                    buttons[1] = b;
                }
            }
            if (buttonCount > 2)
            {
                PopupData.Button b = data.buttons[2];
                if (action3 != null)
                {
                    buttons[2] = new PopupData.Button(b.Text, b.Localized, b.DefaultIcon, b.PressedIcon, action3);
                }
                else
                {
                    buttons[2] = b;
                }
            }

            copy.buttons = buttons;
        }

        // The copy goes through the same priority rules as any other request.
        RequestPopup(copy);
    }

    #endregion

    // Refreshes all text elements to current language
    public void Localize()
    {
        // FindObjectsOfType returns only active objects, so an inactive panel keeps its old text
        // until it is localized again.
        foreach(RGUIPanel panel in FindObjectsOfType(typeof(RGUIPanel)))
        {
            panel.Localize();
        }
    }

    /// <summary>
    /// Keeps the authored height from UIRoot.manualHeight and sets the width from the screen
    /// aspect, rounding up. At 1080x1920 with height 1280 the width is ceil(0.5625*1280)=720 and
    /// the bounds are (-360, 640, 360, -640); at 1536x2048 the width is 960 and the half-width 480.
    /// </summary>
    void GetRelativeBounds()
    {
        float realW = Screen.width;
        float realH = Screen.height;

        float relH = GetComponent<UIRoot>().manualHeight;
        float relW = Mathf.Ceil((realW / realH) * relH);
        
        float halfHeight = Mathf.Ceil(relH * 0.5f);
        float halfWidth = Mathf.Ceil(relW * 0.5f);

        _relativeSize = new Vector2(relW, relH);
        _relativeBounds = new Vector4(-halfWidth, halfHeight, halfWidth, -halfHeight);
    }

    /// <summary>
    /// A cached URL returns its texture at once. A new URL returns an x-by-y placeholder that
    /// loadImage fills later, so callers must keep the returned object rather than expect its
    /// pixels at once.
    /// </summary>
    public Texture2D LoadImageFromURL(string url, int x = 1, int y = 1)
    {
        if (string.IsNullOrEmpty(url))
        {
            warn("[LoadImageFromURL] Null Request"); return null;
        }

        if (_imageCache.ContainsKey(url)) return _imageCache[url];

        Texture2D tex;

        // The format comes from the extension, matched case-sensitively at the very end of the
        // URL: .jpg gives RGB24, .png RGBA32. Anything else, including an extension followed by a
        // query string, returns null and caches nothing.
        if (url.EndsWith(".jpg"))
        {
            tex = new Texture2D(x, y, TextureFormat.RGB24, false);
        }
        else if (url.EndsWith(".png"))
        {
            tex = new Texture2D(x, y, TextureFormat.RGBA32, false);
        }
        else
        {
            warn("[LoadImageFromURL] Invalid Request: File extension must be PNG or JPG");
            return null;
        }

        if (!_imageCache.ContainsKey(url))
        {
            _imageCache.Add(url, tex);
            _imageLoading.Add(url);
            StartCoroutine(loadImage(url, tex));
        }

        return _imageCache[url];
    }

    /// <summary>
    /// Runs one download attempt with its own timeout. Success or an error ends the attempt and
    /// removes the URL from _imageLoading; a timeout disposes the request and starts a fresh
    /// attempt for the same texture.
    /// </summary>
    private IEnumerator loadImage(string url, Texture2D tex)
    {
        WWW loader = new WWW(url);
        float timer = LOAD_IMAGE_TIMEOUT;

        while (!loader.isDone && timer > 0)
        {
            // Scaled delta time, so the timeout does not run down while Time.timeScale is 0.
            timer -= Time.deltaTime;
            yield return 0;
        }

        if (loader.isDone)
        {
            _imageLoading.Remove(url);
            // On error the blank placeholder stays in the cache, so later LoadImageFromURL calls
            // return it without a new download.
            if (!string.IsNullOrEmpty(loader.error))
            {
                warn("[LoadImageFromURL] " + loader.error + "\n" + url);
                yield break;
            }
            else
            {
                log("[LoadImageFromURL] Request loaded OK (" + loader.bytes.Length + " bytes)\n" + url);
                // Fills the texture object callers already hold and resizes it to the downloaded
                // image.
                loader.LoadImageIntoTexture(tex);
                yield break;
            }
        }
        else
        {
            loader.Dispose();
            log("[LoadImageFromURL] Request timed out after " + UIManager.LOAD_IMAGE_TIMEOUT + " seconds\n" + url);

            // The first timeout stores LOAD_IMAGE_RETRIES (5) and retries, and each later timeout
            // decrements while the count is above 1. The counts 5, 4, 3, 2, 1 give six attempts in
            // all before the URL is dropped from _imageQueue and _imageLoading.
            if (_imageQueue.ContainsKey(url))
            {
                if (_imageQueue[url] > 1)
                {
                    _imageQueue[url]--;
                    StartCoroutine(loadImage(url, tex));
                }
                else
                {
                    warn("[LoadImageFromURL] Request failed after " + UIManager.LOAD_IMAGE_RETRIES + " attempts\n" + url);
                    _imageQueue.Remove(url);
                    _imageLoading.Remove(url);
                    yield break;
                }
            }
            else
            {
                _imageQueue.Add(url, UIManager.LOAD_IMAGE_RETRIES);
                StartCoroutine(loadImage(url, tex));
            }
        }
    }

	#region Random popup functions

	private void checkCraftReady()
	{
		// Attribute-ready takes precedence, and at most one of the two popups is requested, at
		// HIGHEST priority, with OK leading to the matching craft panel.
		if(GameManager.SaveData.AttribReady.Count > 0 && !_craftReadyPopup) {
			RequestPopup(new PopupData("AttrbCraftReadyPop", "AttrbCraftReadyPopDesc", true, string.Empty,
            		                       new PopupData.Button[] { new PopupData.Button("OK", true, null, null, OnClickAttrbCraft),
                                                                new PopupData.Button("NotNow", true, null, null, null) },
                                       PopupData.Priority.HIGHEST));
		} else if (GameManager.SaveData.ArrowReady.Count > 0 && !_craftReadyPopup) {
			RequestPopup(new PopupData("ArrowCraftReadyPop", "ArrowCraftReadyPopDesc", true, string.Empty,
                                       new PopupData.Button[] { new PopupData.Button("OK", true, null, null, OnClickArrowCraft),
                                                                new PopupData.Button("NotNow", true, null, null, null) },
                                       PopupData.Priority.HIGHEST));
		}
	}

	private void checkOutOfArrows()
	{
		// Skipped when any of these tutorial or match flags is set, or when any arrow is crafting
		// or ready.
		if (GameManager.SaveData.TutorialAttributeCraftFinished ||
		    GameManager.SaveData.TutorialArrowCraftFinished ||
            GameManager.SaveData.TutorialCreateMatch            ||
		    GameManager.SaveData.ArrowCrafting.Count > 0        ||
		    GameManager.SaveData.ArrowReady.Count > 0)
		{
			return;
		}
		// Shown only when all three arrow types count zero; OK opens arrow crafting on Rue and
		// Skip records analytics.
		if (GameManager.SaveData.GetArrowCount(TargetManager.ArrowType.Rue) == 0 &&
        	GameManager.SaveData.GetArrowCount(TargetManager.ArrowType.Primrose) == 0 &&
        	GameManager.SaveData.GetArrowCount(TargetManager.ArrowType.Katniss) == 0) {
			RequestPopup(new PopupData("OutOfArrows", "OutOfArrowsDesc", true, string.Empty,
                                       new PopupData.Button[] { new PopupData.Button("OK", true, null, null, OnClickOutOfArrowsCraft),
                                                                new PopupData.Button("Skip", true, null, null, trackOutOfArrowsSkip) },
                                       PopupData.Priority.UI));
		}
	}

	private void checkFreeArrows()
	{
		// Same tutorial gating as checkOutOfArrows, then the popup appears once the games counter
		// reaches the live-tuned threshold; OnClickFreeArrows grants the arrows and resets the
		// counter.
		if (GameManager.SaveData.TutorialAttributeCraftFinished ||
		    GameManager.SaveData.TutorialArrowCraftFinished     ||
            GameManager.SaveData.TutorialCreateMatch) return;

		if (GameManager.SaveData.GamesUntilFreeArrows >= LiveTuning.LT_GAMES_UNTIL_FREE_ARROWS) {
			RequestPopup(new PopupData("FreeArrowsPerGame", "FreeArrowsPerGameDesc", true, string.Empty,
            	                       new PopupData.Button[] { new PopupData.Button("OK", true, null, null, OnClickFreeArrows) },
                                       PopupData.Priority.UI));
		}
	}

    private void checkFBCoinsGift()
    {
        // Needs a Facebook login, an unclaimed bonus and no request of this popup still pending.
        if (!GameManager.SaveData.LoginFBCoinBonus  && 
             GameManager.LoginStatus == UserLoginStatus.LOGGED_IN_FACEBOOK && 
             !_fbBonusPopupFlag)
        {
            _fbBonusPopupFlag = true;
            RequestPopup(new PopupData("FBLoginCoins", "FBLoginCoinsDesc", true, string.Empty, 
                                       new PopupData.Button[] { new PopupData.Button("OK", true, null, null, OnClickFBLoginCoins) },
                                       PopupData.Priority.HIGHEST));
        }
    }

	private void checkMainTutorialPopups()
	{
		// Arrow-tutorial-finished wins over attribute-tutorial-finished, and both are suppressed
		// once TutorialCreateMatch is set.
		if (GameManager.SaveData.TutorialArrowCraftFinished && !GameManager.SaveData.TutorialCreateMatch) {
			RequestPopup(new PopupData("FTUE_CraftArrow", "FTUE_CraftArrowClickDesc", true, string.Empty,
                    new PopupData.Button[] { new PopupData.Button("OK", true, null, null, FTUE_OnClickArrowCraft) }, PopupData.Priority.UI));
		} else if (GameManager.SaveData.TutorialAttributeCraftFinished && !GameManager.SaveData.TutorialArrowCraftFinished && !GameManager.SaveData.TutorialCreateMatch) {
			RequestPopup(new PopupData("FTUE_CraftAttribute", "FTUE_CraftAttributeClickDesc", true, string.Empty,
                    new PopupData.Button[] { new PopupData.Button("OK", true, null, null, FTUE_OnClickAttributeCraft) }, PopupData.Priority.UI));
		}
	}

	private void checkCraftArrowTutorial()
	{
		// Requested on every entry to arrow crafting while the flag is set; its OK button clears
		// the flag.
		if(GameManager.SaveData.TutorialArrowCraft) {
			RequestPopup(new PopupData("FTUE_CraftArrow", "FTUE_CraftArrowVisitDesc", true, string.Empty,
                    new PopupData.Button[] { new PopupData.Button("OK", true, null, null, FTUE_OnClickArrowCraft) }, PopupData.Priority.UI));
		}
	}

	private void checkCraftAttributeTutorial()
	{
		// Requested on every entry to attribute crafting while the flag is set; its OK button
		// clears the flag.
		if(GameManager.SaveData.TutorialAttributeCraft) {
			RequestPopup(new PopupData("FTUE_CraftAttribute", "FTUE_CraftAttributeVisitDesc", true, string.Empty,
                    new PopupData.Button[] { new PopupData.Button("OK", true, null, null, FTUE_OnClickAttributeCraft) }, PopupData.Priority.UI));
		}
	}

    private void OnClickCreateMatch()
    {
        StartCoroutine("DelayOnClickCreateMatch");
    }

    IEnumerator DelayOnClickCreateMatch()
    {
        yield return new WaitForEndOfFrame();
        PlayAudio(Audio.MENU);
        if (GameManager.LoginStatus == UserLoginStatus.UNINITIALIZED)
        {
            Instance.RequestPopup(PopupData.CONNECTION_ERROR);
        }
        else
        {
            DoTransition(PanelState.CREATE_MATCH);
            PlayAudio(Audio.MENU);
            MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Welderix.Util.Message.Header(),
                                                                        new AnalyticEvent("MP_Popup", "Create_Match", string.Empty, string.Empty, string.Empty)));

            GameManager.SaveData.TutorialCreateMatch = false;
            GameManager.SaveData.Save();
        }
    }

	private void OnGetProfileDetails(bool success)
	{
		// Covers a login whose profile arrives after the main menu's own check, and shares
		// _fbBonusPopupFlag with checkFBCoinsGift so only one popup is requested.
		if (success && 
            State == UIState.FRONTEND && 
            !_fbBonusPopupFlag        && 
            !GameManager.SaveData.LoginFBCoinBonus && 
            GameManager.LoginStatus == UserLoginStatus.LOGGED_IN_FACEBOOK)
		{
        	_fbBonusPopupFlag = true;

			RequestPopup(new PopupData("FBLoginCoins", "FBLoginCoinsDesc", true, string.Empty, new PopupData.Button[] { new PopupData.Button("OK", true, null, null, OnClickFBLoginCoins) }, PopupData.Priority.HIGHEST));
		}
	}

    private void OnClickFBLoginCoins()
    {
        PlayAudio(Audio.CRAFT);

        // The bonus flag is checked again at click time, so coins are granted once even if two
        // popups were shown; the popup flag is cleared either way.
        if (!GameManager.SaveData.LoginFBCoinBonus)
        {
            GameManager.SaveData.AddCoins(LiveTuning.LT_COINS_EARNED_FBLOGIN);
            GameManager.SaveData.LoginFBCoinBonus = true;
            GameManager.SaveData.Save();
            int coins = GameManager.SaveData.GetCoins();
            MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Welderix.Util.Message.Header(),
					new AnalyticEvent("FBLogin", "Earn_Coins", 1.ToString(), LiveTuning.LT_COINS_EARNED_FBLOGIN.ToString(), coins.ToString())));
        }

        _fbBonusPopupFlag = false;
    }

	private void FTUE_trackMPSkip()
	{
		PlayAudio (Audio.ERROR);
		MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Welderix.Util.Message.Header(), new AnalyticEvent(
		                            "MP_Popup", "Skip", string.Empty, string.Empty, string.Empty)));
	}

	private void OnClickArrowCraft()
	{
		PlayAudio(Audio.MENU);
		// Opens arrow crafting on the first ready type in the order Katniss, Primrose, Rue; with
		// none ready only the sound plays.
		if (GameManager.SaveData.isArrowReady(TargetManager.ArrowType.Katniss)) {
			navRequest(PanelState.ARROW_CRAFT, TargetManager.ArrowType.Katniss);
		} else if (GameManager.SaveData.isArrowReady(TargetManager.ArrowType.Primrose)) {
			navRequest(PanelState.ARROW_CRAFT, TargetManager.ArrowType.Primrose);
		} else if (GameManager.SaveData.isArrowReady(TargetManager.ArrowType.Rue)) {
			navRequest(PanelState.ARROW_CRAFT, TargetManager.ArrowType.Rue);
		}	
	}
	
	private void OnClickAttrbCraft()
	{
		PlayAudio(Audio.MENU);
		// Opens attribute crafting on the first ready attribute in the order shown; with none
		// ready only the sound plays.
		if (GameManager.SaveData.isAttribReady(PlayerPhysics.AttributeType.SparkValueUp)) {
			navRequest(PanelState.ATTRB_CRAFT, PlayerPhysics.AttributeType.SparkValueUp);		
		} else if (GameManager.SaveData.isAttribReady(PlayerPhysics.AttributeType.ArrowCraftUp)) {
			navRequest (PanelState.ATTRB_CRAFT, PlayerPhysics.AttributeType.ArrowCraftUp);		
		} else if (GameManager.SaveData.isAttribReady(PlayerPhysics.AttributeType.MultiplierDuration)) {
			navRequest (PanelState.ATTRB_CRAFT, PlayerPhysics.AttributeType.MultiplierDuration);		
		} else if (GameManager.SaveData.isAttribReady(PlayerPhysics.AttributeType.MagnetDuration)) {
			navRequest (PanelState.ATTRB_CRAFT, PlayerPhysics.AttributeType.MagnetDuration);		
		} else if (GameManager.SaveData.isAttribReady(PlayerPhysics.AttributeType.SpeedBurstDuration)) {
			navRequest (PanelState.ATTRB_CRAFT, PlayerPhysics.AttributeType.SpeedBurstDuration);		
		} else if (GameManager.SaveData.isAttribReady(PlayerPhysics.AttributeType.ShieldDuration)) {
			navRequest (PanelState.ATTRB_CRAFT, PlayerPhysics.AttributeType.ShieldDuration);		
		}
	}

	private void OnClickOutOfArrowsCraft()
	{
		PlayAudio(Audio.MENU);
		MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Welderix.Util.Message.Header(), new AnalyticEvent(
						                        "OutOfArrows", "OK", string.Empty, string.Empty, string.Empty)));
		// Always focuses Rue in the arrow craft panel, whatever the player holds.
		navRequest (PanelState.ARROW_CRAFT, TargetManager.ArrowType.Rue);
	}

	private void trackOutOfArrowsSkip()
	{
		PlayAudio(Audio.ERROR);
		MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Welderix.Util.Message.Header(), new AnalyticEvent(
                                        "OutOfArrows", "Skip", string.Empty, string.Empty, string.Empty)));
	}

	private void OnClickFreeArrows()
	{
		PlayAudio(Audio.MENU);
		// Threshold and amount are joined with a semicolon, so values 5 and 3 send "5;3".
		string val = LiveTuning.LT_GAMES_UNTIL_FREE_ARROWS + ";" + LiveTuning.LT_FREE_ARROWS_AMOUNT;
		MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Welderix.Util.Message.Header(), new AnalyticEvent(
		                                                    "FreeArrows", "OK", val, string.Empty, string.Empty)));

		// Grants the live-tuned amount as Katniss arrows and saves, together with the counter
		// reset.
		GameManager.SaveData.AddArrows(TargetManager.ArrowType.Katniss, LiveTuning.LT_FREE_ARROWS_AMOUNT);
		GameManager.SaveData.ResetGamesFreeArrowCount();
		GameManager.SaveData.Save();
	}

	private void FTUE_OnClickArrowCraft()
	{
		PlayAudio(Audio.MENU);
        MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Welderix.Util.Message.Header(),
			                                             new AnalyticEvent("FTUE_ArrowCraft_Popup", "Ok", string.Empty, string.Empty, string.Empty)));
		// Clears the visit flag, which stops checkCraftArrowTutorial from asking again.
		GameManager.SaveData.TutorialArrowCraft = false;
		// With the force flag set, the player gets the Rue blueprint's materials plus coins equal
		// to the instant-craft cost, then arrow crafting opens focused on Rue with the FTUE
		// overlay; clearing the flag at the end makes this happen once.
		if (GameManager.SaveData.TutorialArrowCraftForce) {
			TargetManager.ArrowType type = TargetManager.ArrowType.Rue;
			Craft.Blueprint bp = Craft.GetBlueprint(type);
			for (int i = 0; i < bp.Elements.Length; i++) {
				GameManager.SaveData.AddMaterial(bp.Elements[i].Type, bp.Elements[i].Amount);
			}
			GameManager.SaveData.AddCoins(LiveTuning.LT_COST_CRAFT_RUE_ARROW_GET_NOW);
			RequestPopup(new PopupData("FTUE_CraftArrowForce", "FTUE_CraftArrowForceDesc", true, string.Empty, new PopupData.Button[] { PopupData.Button.OK }, PopupData.Priority.UI));
			// Called directly, so it bypasses the NavRequest input block.
			DoTransition(PanelState.ARROW_CRAFT);

			_pnlArrowCraft.FocusByType(type);
            _pnlFTUECraft.CraftMode = PanelFTUECraft.Mode.ARROW;
			_pnlFTUECraft.Intro(true);
			GameManager.SaveData.TutorialArrowCraftForce = false;
		}
	}

	private void FTUE_OnClickAttributeCraft()
	{
		PlayAudio(Audio.MENU);
        MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Welderix.Util.Message.Header(),
			                        new AnalyticEvent("FTUE_UpgradeSkill_Popup", "Ok", string.Empty, string.Empty, string.Empty)));
		GameManager.SaveData.TutorialAttributeCraft = false;
		// Same forced flow as arrows, using the level 1 MultiplierDuration blueprint and the first
		// entry of the live-tuned cost table.
		if (GameManager.SaveData.TutorialAttributeCraftForce) {
			PlayerPhysics.AttributeType type = PlayerPhysics.AttributeType.MultiplierDuration;
			Craft.Blueprint bp = Craft.GetBlueprint(type, 1);
			for (int i = 0; i < bp.Elements.Length; i++) {
				GameManager.SaveData.AddMaterial(bp.Elements[i].Type, bp.Elements[i].Amount);
			}
			GameManager.SaveData.AddCoins(LiveTuning.LT_COST_CRAFT_ATTRIBUTE_POWERUP_LEVEL_GET_NOW[0]);
			RequestPopup(new PopupData("FTUE_CraftAttributeForce", "FTUE_CraftAttributeForceDesc", true, string.Empty, new PopupData.Button[] { PopupData.Button.OK }, PopupData.Priority.UI));
			DoTransition(PanelState.ATTRB_CRAFT);
			
			_pnlAttrbCraft.FocusByType(type);
            _pnlFTUECraft.CraftMode = PanelFTUECraft.Mode.ATTRIBUTE;
			_pnlFTUECraft.Intro(true);

			GameManager.SaveData.TutorialAttributeCraftForce = false;

		}
	}

    #endregion

    #region Frontend Navigation

	public void changeArrowFocus(TargetManager.ArrowType type)
	{
		// These helpers forward to the craft panels that LoadUI_Frontend creates; in other scenes
		// those fields hold no live panel.
		_pnlArrowCraft.FocusByType(type);
	}
	public CraftArrowItem getArrowFocus(TargetManager.ArrowType type)
	{
		return _pnlArrowCraft.GetArrowFocus(type);
	}
	public void changeSkillFocus(PlayerPhysics.AttributeType type)
	{
		_pnlAttrbCraft.FocusByType(type);
	}
	public CraftAttrbItem getSkillFocus(PlayerPhysics.AttributeType type)
	{
		return _pnlAttrbCraft.GetSkillFocus(type);
	}

	public void navRequest(PanelState state, TargetManager.ArrowType type)
	{
		// A NavRequest is sent only when not already on the target panel, so a repeat just
		// refocuses; the focus call runs either way.
		if (CurrentPanelState != state) {
			MessageRouter.Instance.SendMessage(new NavRequest(new Welderix.Util.Message.Header(), state));
		}
		Instance.changeArrowFocus(type);
	}

	public void navRequest(PanelState state, PlayerPhysics.AttributeType type)
	{
		if (CurrentPanelState != state) {
			MessageRouter.Instance.SendMessage(new NavRequest(new Welderix.Util.Message.Header(), state));
		}
		Instance.changeSkillFocus(type);
	}
	public void redrawArrowCraft()
	{
		_pnlArrowCraft.Refresh();
	}
	public void redrawAttrbCraft()
	{
		_pnlAttrbCraft.Refresh();
	}

    #endregion

    void ManagePopups()
    {
        // The queue counts only when its head meets PopupPriorityThreshold, which keeps lower
        // popups waiting.
        bool shelfHasPopups = _popupShelf.Count > 0;
        bool queueHasPopups = _popupQueue.Count > 0 && PopupPriorityThreshold <= _popupQueue.Peek().priority;

        // Does nothing while a popup is showing, so at most one popup leaves the shelf or queue
        // per free frame.
        if (!PanelPopup.active && (shelfHasPopups || queueHasPopups))
        {
            if (shelfHasPopups)
            {
                if(queueHasPopups)
                {
                    // The shelf wins ties; a queued popup goes first only when its priority is
                    // strictly greater than the shelf top's.
                    if (_popupQueue.Peek().priority > _popupShelf.Peek().priority)
                    {
                        _pnlPopup.Initialize(_popupQueue.Dequeue());
                    }
                    else
                    {
                        _pnlPopup.Initialize(_popupShelf.Pop());
                    }
                }
                else
                {
                    _pnlPopup.Initialize(_popupShelf.Pop());
                }
            }
            else
            {
                _pnlPopup.Initialize(_popupQueue.Dequeue());
            }
        }
    }

    #region UIManager Callbacks

    void OnMsg_NavRequest(NavRequest msg)
    {
        // Ignored before any scene UI has loaded, while _state is still NULL_STATE.
        if( _state != UIState.INTRO && 
            _state != UIState.FRONTEND && 
            _state != UIState.HUD)
        {
               return;
        }
        
        // Ignored while the input timer is running; an accepted request restarts the timer.
        if (_inputDelayTimer > 0f)
        {
            return;
        }
        
        _inputDelayTimer = DELAY_INPUT_BUFFER;
        // The message converts implicitly to its PanelState.
        DoTransition(msg);
    }

    void OnGiftRequestsInitialized(List<PB_GiftRequest> data)
    {
    }

    void OnNotificationsUpdated(PB_Notifications data)
    {
    }

    void OnWaitingForServer(bool status)
    {
        // Acts only when the status changes. The panel is created on first use and shown or hidden
        // with a non-instant intro or outro.
        if(status != _waitingForServer)
        {
            _waitingForServer = status;
            if(_pnlWaitingForServer == null)
            {
                _pnlWaitingForServer = RGUIPanel.Load<PanelWaitingForServer>(_container, "Prefabs/UI/Panels/Panel_WaitingForServer");
            }

            if (_waitingForServer)
            {
                _pnlWaitingForServer.Intro(false);
            }
            else
            {
                _pnlWaitingForServer.Outro(false);
            }
        }
    }

    void OnArrowComplete(Craft.ArrowUpdate msg)
    {
    }

    void OnAttrbComplete(Craft.AttributeUpdate msg)
    {
    }

    public void CheckForCraftUnlocks()
    {
        bool doSave = false;

        if (doSave)
        {
            GameManager.SaveData.Save();
        }
    }

    #endregion

// UI Sound -----------------------------------------------------------------------

    public static void PlayAudio(Audio type)
    {
        // Audio.REELSTOP requests "reelstop" on the USERINTERFACE source without looping; nothing
        // plays when there is no AudioManager.
        string name = type.ToString().ToLower();
        if (AudioManager.Instance != null) 
            AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACE, name, false);
    }

// Debug helpers ------------------------------------------------------------------
    private void TestInputFunctions()
    {
        if (Input.GetKeyDown(KeyCode.Keypad0)) DoTransition(PanelState.MAIN_MENU);        
        if (Input.GetKeyDown(KeyCode.Home))
        {
            AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACETRANSITION, "upgrade");
            RequestPopup(PopupData.CONNECTION_ERROR);
        }
        if (Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            GameManager.SaveData.AddCoins(1000);
            GameManager.SaveData.Save();
        }
        if (Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            GameManager.SaveData.SpendCoins(1000);
            GameManager.SaveData.Save();
        }
        if (Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            GameManager.SaveData.SpendCoins(GameManager.SaveData.GetCoins());
            GameManager.SaveData.Save();
        }
        if (Input.GetKeyDown(KeyCode.F2))
        {
            PB_Score score = new PB_Score();
            score.first_name = "Captain";
            score.last_name = "Bunghole";
            score.icon_url = "http://i.imgur.com/7Rb5hxZ.jpg";
            score.rp = 327332130f;
            MessageRouter.Instance.SendMessage(new PlayerPhysics.UpdateFriendDistanceMessage(new Welderix.Util.Message.Header(), score));
        }
        if (Input.GetKeyDown(KeyCode.F5))
        {
            Inbox.Push(new Inbox.Entry(new PB_GiftRequest() { first_name = "Rando", icon_url = "http://i.imgur.com/7Rb5hxZ.jpg" }));
        }
        if (Input.GetKeyDown(KeyCode.F6))
        {
            Inbox.Entry e = new Inbox.Entry(new PB_Gift() { first_name = "Rando", icon_url = "http://i.imgur.com/7Rb5hxZ.jpg" });
            GameManager.SaveData.AddMaterial(e.material, LiveTuning.LT_GIFT_MATERIAL_AMOUNT);
            Inbox.Push(e);
        }
        if (Input.GetKeyDown(KeyCode.F7))
        {
            Inbox.Push(new Inbox.Entry(TargetManager.ArrowType.Primrose));
        }
        if (Input.GetKeyDown(KeyCode.F8))
        {
            Inbox.Push(new Inbox.Entry(Craft.GetBlueprint(TargetManager.ArrowType.Primrose)));
        }
        if (Input.GetKeyDown(KeyCode.F9))
        {
            Inbox.Push(new Inbox.Entry(PlayerPhysics.AttributeType.SpeedBurstDuration));
        }
        if (Input.GetKeyDown(KeyCode.F10))
        {
            Inbox.Push(new Inbox.Entry(Craft.GetBlueprint(PlayerPhysics.AttributeType.SpeedBurstDuration, 1)));
        }
    }

	/// <summary>
	/// Sends a Not_Enough_Coins Cancel analytics event and changes no UI state.
	/// </summary>
	public void TrackCancelAddCoins() {
		MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Welderix.Util.Message.Header(),
		                                                            new AnalyticEvent("Not_Enough_Coins",
		                                                                              "Cancel",
		                                                                              string.Empty,
		                                                                              string.Empty,
		                                                                              string.Empty)));
	}

    /// <summary>
    /// Both helpers discard their text, so the log and warn calls in this class produce no output.
    /// </summary>
    private void log(string s) { }
    private void warn(string s) { }

    // Class to allow navigation between panels outside of UIManager scope. 
    public sealed class NavRequest : Welderix.Util.Message
    {
        /// <summary>
        /// The target panel is fixed at construction; Value has a private setter.
        /// </summary>
        public NavRequest(Welderix.Util.Message.Header h, PanelState state) : base(h) 
        { Value = state; }
        public PanelState Value { get; private set; }

        /// <summary>
        /// Lets a NavRequest be passed where a PanelState is expected, as OnMsg_NavRequest does
        /// with DoTransition(msg).
        /// </summary>
        public static implicit operator PanelState(NavRequest n) { return n.Value; }
    }
}
