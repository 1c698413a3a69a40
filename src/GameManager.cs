/*
 * Runs as one persistent scene object that owns the player's save data and links it to the game
 * server, Facebook login and in-app billing. Awake loads localisation, save data and live-tuned
 * values and subscribes to the callback events; Start then sends the first login request. Each
 * server request has an OnSuccess_/OnFailure_ handler pair that continues the flow, updates shared
 * static state and raises this class's static events for the UI, with many failures retried until
 * _retryConnectionCount passes LiveTuning.LT_MAX_RETRY_COUNT. Crafting is timed against server
 * time: requests wait in _craftQueue until a time response starts them, and finished items found
 * by the updateCrafting coroutine are claimed on the next response. Coin purchases go query
 * inventory, purchase, consume, then receipt check and coin grant, and OnDestroy removes each
 * server, Facebook and billing handler that Awake adds.
 */
using UnityEngine;
using Robomodo.Util;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using IFacebook;
using PlayHaven;
using ItemShop;
using IAPVerification;
/// <summary>
/// Scene singleton. Most state is static so other classes can read it through static members
/// without holding a reference, while the Unity callbacks and coroutines run on the one surviving
/// instance.
/// </summary>
public class GameManager : MonoBehaviour {
    /// ===============================
    /// Constants
    ///
    public const string FB_ACCESS_TOKEN_ID  = "FB_ACCESS_TOKEN";
    public const UserLoginStatus LOGIN_NONE = UserLoginStatus.OFFLINE;

    /// <summary>
    /// Passed as the count to GetRandomUsers; OnSuccess_GetRandomUsers only looks at the first
    /// profile returned.
    /// </summary>
    private const int MAX_RANDOM_USER_RETURN    = 1;

    private const int AD_COUNT_VIDEO = 3;
    /// ===============================
    /// Shorthand Classes
    ///
    public enum GameState {
        INTRO, MENU, LOADING, GAME
    }

    /// ===============================
    /// Events
    ///
    public static event Action<bool>                    OnFriendsListUpdated;
    /// <summary>
    /// Static events deliver callback results to UI listeners without a GameManager reference;
    /// because they are static, a listener stays subscribed across scene loads until it removes
    /// itself.
    /// </summary>
    public static event Action                          OnGamesListUpdated;
    public static event Action                          OnLeaderboardUpdated;
    public static event Action                          OnDistrictLeaderboardUpdated;
    public static event Action<List<PB_GiftRequest>>    OnGiftRequestsInitialized;
    public static event Action<PB_Notifications>        OnNotificationsUpdated;
    public static event Action<bool>                    OnSendMove;
    public static event Action                          OnGetTimeSuccessful;
    public static event Action                          OnRequestGiftSuccessful;
    /// <summary>
    /// Raised with true when a request the UI must wait on is sent, and with false when that flow
    /// ends, whether in success, failure or after retries run out.
    /// </summary>
    public static event Action<bool>                    OnWaitingForServer;
    public static event Action<bool>                    OnGetProfileDetails;
    public static event Action                          OnSuccessCheckChallengePossibility;
    public static event Action                          OnFailureCheckChallengePossibility;
    public static event Action                          OnFailureFacebookChallengePossiblity;
    public static event Action                          OnProcessingIAPTransaction;

    /// ===============================
    /// Private Vars
    ///
    private static readonly string      _version = "1.0.22";
    /// <summary>
    /// Set to the first instance in Awake; any later instance destroys itself, so this always
    /// points at the surviving object.
    /// </summary>
    private static GameManager          _instance = null;
    /// <summary>
    /// Holds default(DateTime), the minimum value, until the first AskForGift, so the first request
    /// of a session always passes the throttle; it is static and not saved, so it starts over on
    /// each launch.
    /// </summary>
    private static DateTime             _lastGiftRequest;

    /// <summary>
    /// Created in Start and used to receive material pickup messages; OnDestroy removes all its
    /// routes.
    /// </summary>
    private Robomodo.Util.MessageRouter.Handler _handler;
    private static PlayerSaveData       _playerSaveData;

    /// <summary>
    /// Holds ArrowType or AttributeType values waiting to start crafting. GetCurrentTime(Enum)
    /// keeps entries unique, and OnSuccess_GetCurrentTime drains it once the server time is known.
    /// </summary>
    private Queue<System.Enum>          _craftQueue = new Queue<System.Enum>();

    /// <summary>
    /// Crafts that updateCrafting found finished and that wait to be claimed on the next time
    /// response; the Contains checks keep each type in at most once.
    /// </summary>
    private List<TargetManager.ArrowType>           arrowRequest = new List<TargetManager.ArrowType>();
    private List<PlayerPhysics.AttributeType>       attrbRequest = new List<PlayerPhysics.AttributeType>();

    /// <summary>
    /// Gate for PollNotificationsFromServer: READY sends one request and moves to PENDING, PENDING
    /// and BLOCK wait, OFFLINE ends the coroutine.
    /// </summary>
    private static NotifcationPollStatus _notifStatus = NotifcationPollStatus.OFFLINE;
    private static CF_LoginState _loginState = new CF_LoginState();
    private static MatchmakingStatus _matchmakingStatus = MatchmakingStatus.OFFLINE;
    /// <summary>
    /// Leaderboard requests chain through SCORE_PENDING and DISTANCE_PENDING back to READY; a new
    /// request only starts from READY.
    /// </summary>
    private static LeaderboardStatus _leaderboardStatus = LeaderboardStatus.READY;
    /// <summary>
    /// Cleared by GetLeaderboards and set again only when the distance step finishes or a
    /// leaderboard request fails, so the whole score-then-distance chain runs as one request.
    /// </summary>
    private bool _bCanRequestLeaderboard = true;
    /// <summary>
    /// Cleared when a friend list request is sent and set again in both its success and failure
    /// handlers, so at most one friend request is in flight.
    /// </summary>
    private bool _bCanRequestFriends = true;
    /// <summary>
    /// The Facebook identity a guest profile is being migrated to; read back by the migration
    /// handlers to create the new profile.
    /// </summary>
    private string cachedUserID;
    private string cachedUserMode;
    /// <summary>
    /// Shared by profile creation, profile fetch, moves and cloud saves. A success in any of these
    /// resets it, and each failure adds one; a flow gives up once the count is greater than
    /// LiveTuning.LT_MAX_RETRY_COUNT.
    /// </summary>
    private int _retryConnectionCount;
    /// <summary>
    /// Server time minus device time, set from each time response; zero until the first response
    /// arrives.
    /// </summary>
    private static TimeSpan _timeOffset = TimeSpan.Zero;
    /// <summary>
    /// Stops GetCurrentTime from sending a second time request while one is outstanding; both time
    /// handlers clear it.
    /// </summary>
    private bool _bRequestingTime;

    public static bool _isFreeRevive = false;
    /// <summary>
    /// Continue state for the current run: count used so far, how many are allowed and the cost of
    /// the last one granted. OnLevelWasLoaded resets the count and sets the maximum for each
    /// gameplay scene.
    /// </summary>
    private static int _continueCount = 0;
    private static int _continueMax = 0;
    private static int _continueCost = 0;

    /// <summary>
    /// Only read in Awake; while it is false the PlayHaven prefab is instantiated and AppsFlyer is
    /// initialised.
    /// </summary>
    private bool _oldDevice;

    /// <summary>
    /// Gates most diagnostic logging in the server handlers.
    /// </summary>
    private static bool _bShowLogs = false;
    /// <summary>
    /// Set by the billing-support callbacks; purchases and store refreshes are refused while it is
    /// false.
    /// </summary>
    private static bool _bPurchaseAvailable = false;

    /// ===============================
    /// Public Vars
    ///
    public static GameState             State {
        // State and the public static _state field below share the same storage, so a write
        // through either is seen through both.
        get { return _state; }
        set { _state = value; }
    }
    public static GameManager Instance {
        get { return _instance; }
    }

    public static string Version {
        get { return _version; }
    }
    public static PlayerSaveData SaveData {
        get { return _playerSaveData; }
        // Replacing the save data, as OnSuccess_GetProfileDetails does with a newer cloud copy,
        // also calls AddCoins(0) and AddArrows(Rue, 0) on the new object.
        protected set { _playerSaveData = value;
            _playerSaveData.AddCoins(0);
            _playerSaveData.AddArrows(TargetManager.ArrowType.Rue, 0);
        }
    }
    public static bool PurchaseAvailable {
        get { return _bPurchaseAvailable; }
    }
    public static MatchmakingStatus MatchmakingStatus {
        get { return _matchmakingStatus; }
        set { _matchmakingStatus = value; }
    }

    public static bool IsMatchmakingAvailable() {
        // Relies on the declared order of MatchmakingStatus: READY and every status declared after
        // it count as available, and the player must also be logged in.
        return _matchmakingStatus >= MatchmakingStatus.READY && LoginStatus != UserLoginStatus.OFFLINE;
    }

    public static bool isInternetAvailable {
        get {
            // True for either Wi-Fi/LAN or carrier data reachability; NotReachable gives false.
            return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ||
                   Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        }
    }

    /// <summary>
    /// Takes the cost for the next continue from the single-player or multiplayer table by the
    /// current count, then counts it. For example, with a three-entry table _continueMax is 3: the
    /// first call uses cost index 0 and leaves the count at 1, and the fourth call returns false
    /// without changing ContinueCost.
    /// </summary>
    public static bool ContinueRun () {
        if(_continueCount < _continueMax) {
            if(PersistentData.Opponent == null)
                _continueCost = LiveTuning.LT_COST_CONTINUE_RUN[_continueCount];
            else
                _continueCost = LiveTuning.LT_COST_CONTINUE_RUN_MP[_continueCount];
            _continueCount++;
            return true;
        }
        return false;
    }

    public static int ContinueCost {
        get{ return _continueCost; }
    }

    public static int ContinueCount {
        get { return _continueCount; }
    }

    public static System.DateTime GameDateTime {
        get {
            // Device UTC shifted by the server offset, so craft timers started and checked with it
            // follow server time rather than the device clock.
            return DateTime.UtcNow.Add(_timeOffset);
        }
    }

    public static UserLoginStatus   LoginStatus {
        get { return _loginState.Status; }
    }

    /// <summary>
    /// Polled by the Updateleaderboard coroutine, which calls GetLeaderboards while it is set;
    /// GetLeaderboards clears it.
    /// </summary>
    public static bool              shouldRequestLeaderboard       = false;

    /// <summary>
    /// After each friend list response, FriendsList keeps the friends with no status or status
    /// "unregistered", and SortedFriendsList gets the rest, both in name order.
    /// </summary>
    public static List<PB_Friend>   FriendsList             = null;
    public static List<PB_Friend>   SortedFriendsList       = null;
    /// <summary>
    /// The profile from the last successful fetch; set to null when a fetch fails.
    /// </summary>
    public PB_Profile currentlyLoadedProfile;

    public static bool              offlineWarningShown     = false;
    public static GameState         _state                  = GameState.INTRO;
    /// <summary>
    /// Chooses which analytics event OnSuccess_CreateProfile sends for a Facebook login, then is
    /// reset to RECONNECT there.
    /// </summary>
    public loginLocation            FBLoginLocation         = loginLocation.RECONNECT;

    /// <summary>
    /// Replaced wholesale by the lists carried in notification responses, not merged.
    /// </summary>
    public static List<PB_GiftRequest> CurrentGiftRequests = new List<PB_GiftRequest>();
    public static List<PB_Gift>        CurrentGiftResponses = new List<PB_Gift>();

    public static int                  rewardItemId = 24168;

    public static bool                 PlayphoneUserAuthenticated = false;
    public static bool                 submitScorePainding = false;

    /// <summary>
    /// Rebuilt from scratch on each successful inventory query and handed to the coin store panels.
    /// </summary>
    public List<IAP.Data>               IAPdata                  = new List<IAP.Data>();
    /// <summary>
    /// The product ids queried from the store; GetCoinCount must have a matching entry for each or
    /// the purchase grants zero coins.
    /// </summary>
    private string[]                    IAPskus                  = new string[]
    {
        "coin_1",
        "coin_2",
        "coin_3",
        "coin_4",
        "coin_5"
    };

    /// <summary>
    /// The PlayHaven purchase being processed. Set when a purchase is presented, cleared once its
    /// result is reported to PlayHaven, and compared in OnSuccess_QueryInventory so the purchase in
    /// flight is not consumed twice.
    /// </summary>
    public PlayHaven.Purchase currentPurchase = null;
    /// ===============================
    /// Methods
    ///

    private int GetCoinCount(string productID)
    {
        // Maps a product id to the coins it grants by exact string match; for example "coin_3"
        // gives 9000. Any unlisted id, including an empty one, returns 0, so its consumption adds
        // no coins.
        if (productID == "coin_1")
        {
            return 1500;
        }
        if (productID == "coin_2")
        {
            return 4000;
        }
        if (productID == "coin_3")
        {
            return 9000;
        }
        if (productID == "coin_4")
        {
            return 28000;
        }
        if (productID == "coin_5")
        {
            return 65000;
        }

        // These two were not being used until recently
        if (productID == "offer_1")
        {
            return 50;
        }
        if (productID == "offer_2") // 100 for $1.99
        {
            return 10;
        }

        return 0;
    }

    public Dictionary<string, int> NotifsToCancel = new Dictionary<string, int>();

    /// <summary>
    /// Runs before any Start, so the singleton check, save loading and event subscriptions are all
    /// in place before Start sends the first login request.
    /// </summary>
    protected void Awake () {
        // This ensures that only one instance of GameManager can exist.
        //  if another is created, it is self-destroyed
        //  BUT, this Monobehaviour will not allow a null comparison to exist (it will Handle a destructor which is not existing)
        if(_instance)
        {
            // The duplicate returns before subscribing to anything. Its OnDestroy still runs the
            // removals, but removing a delegate that was never added does nothing in C#, and
            // delegates bound to a different instance do not match, so the survivor's
            // subscriptions are untouched.
            Destroy(this.gameObject);
            return;
        }

        _instance = this;

        // We persist this object across scenes, since the Game Manager will be
        //  responsible for maintaining state, etc.
        DontDestroyOnLoad(gameObject);

        // Set language
        switch (Application.systemLanguage.ToString())
        {
            // The device language only picks the default; a "Language" value already saved in
            // PlayerPrefs wins over it. Any language not listed falls back to US English.
            case("French"):
                UILoc.Load(PlayerPrefs.GetString("Language", Language.FRENCH_FR));
                break;
            case("German"):
                UILoc.Load(PlayerPrefs.GetString("Language", Language.GERMAN_DE));
                break;
            case("Italian"):
                UILoc.Load(PlayerPrefs.GetString("Language", Language.ITALIAN_IT));
                break;
            case("Spanish"):
                UILoc.Load(PlayerPrefs.GetString("Language", Language.SPANISH_ES));
                break;
            default:
                UILoc.Load(PlayerPrefs.GetString("Language", Language.ENGLISH_US));
                break;
        }

        // Loaded before the crafting coroutine starts, since updateCrafting reads the crafting
        // tables on its first pass.
        _playerSaveData = new PlayerSaveData();
        _playerSaveData.Load();

        // Defaults first, then cached values over them, then the server download;
        // RebuildCraftBlueprints is subscribed before the download starts so blueprints are
        // rebuilt when new values arrive.
        LiveTuning.SetDefaultValues();
        LiveTuning.LoadCachedData();
        LiveTuning.LiveTuneUpdated += RebuildCraftBlueprints;
        StartCoroutine(LiveTuning.DownloadAndUpdateFromServer());

        GetComponent<AchievementManager>().Initialize();

        // Add the Debug Manager, for tracking purposes
        this.gameObject.AddComponent<DebugManager>();
        this.gameObject.AddComponent<RoboAnalytics>();

        if (!_oldDevice)
        {
            GameObject playhaven = Resources.Load("Prefabs/PlayHavenManager", typeof(GameObject)) as GameObject;
            if (playhaven != null) Instantiate(playhaven);
			
			AppsFlyer.initialize("YOUR_APPSFLYER_DEV_KEY",
					DeviceUtility.DeviceUtilityManager.GetDeviceAndroidId());
        }

        // Verification is initialised here because OnSuccess_ConsumePurchase checks every receipt
        // through IAPVerificationManager.
        string key = "YOUR_IAP_VERIFICATION_KEY";
        IAPVerificationManager.Initialize(key, "YOUR_IAP_APP_ID", Version, 10);

        // Started by name, so renaming updateCrafting breaks it silently, with no compile error.
        StartCoroutine("updateCrafting");

        #region PlayBlazerManager Event Assignments
        // Assign event callback after user has been logged in
        PlayblazerManager.OnCreateProfileSuccess        += OnSuccess_CreateProfile;
        PlayblazerManager.OnCreateProfileFailure        += OnFailure_CreateProfile;
        PlayblazerManager.OnGetProfileSuccess           += OnSuccess_GetProfileDetails;
        PlayblazerManager.OnGetProfileFailure           += OnFailure_GetProfileDetails;
        PlayblazerManager.OnNotificationUpdate          += OnSuccess_GetNotifications;
        PlayblazerManager.OnNotificationFailure         += OnFailure_GetNotifications;
        PlayblazerManager.OnRandomProfilesSuccess       += OnSuccess_GetRandomUsers;
        PlayblazerManager.OnRandomProfilesFailure       += OnFailure_GetRandomUsers;
        PlayblazerManager.OnNewChallengeSuccess         += OnSuccess_SendNewChallenge;
        PlayblazerManager.OnNewChallengeFailure         += OnFailure_SendNewChallenge;
        PlayblazerManager.OnChallengeReplySuccess       += OnSuccess_SendChallengeReply;
        PlayblazerManager.OnChallengeReplyFailure       += OnFailure_SendChallengeReply;
        PlayblazerManager.OnChallengePossiblitySuccess  += OnSuccess_CheckChallengePossibility;
        PlayblazerManager.OnChallengePossiblityFailure  += OnFailure_CheckChallengePossibility;
        PlayblazerManager.OnDeleteSessionSuccess        += OnSuccess_DeleteSession;
        PlayblazerManager.OnDeleteSessionFailure        += OnFailure_DeleteSession;
        PlayblazerManager.OnTokenSuccess                += OnSuccess_SetFacebookToken;
        PlayblazerManager.OnTokenFailure                += OnFailure_SetFacebookToken;
        PlayblazerManager.OnMigrateProfileSuccess       += OnSuccess_MigrateProfile;
        PlayblazerManager.OnMigrateProfileFailure       += OnFailure_MigrateProfile;
        PlayblazerManager.OnFriendListUpdate            += OnSuccess_GetFriendList;
        PlayblazerManager.OnFriendListFailure           += OnFailure_GetFriendList;
        PlayblazerManager.OnCurrentTimeSuccess          += OnSuccess_GetCurrentTime;
        PlayblazerManager.OnCurrentTimeFailure          += OnFailure_GetCurrentTime;
        PlayblazerManager.OnUpdateProfileSuccess        += OnSuccess_UpdateProfile;
        PlayblazerManager.OnUpdateProfileFailure        += OnFailure_UpdateProfile;
        PlayblazerManager.OnGetGlobalLeaderboardSuccess += OnGetDistrictLeaderboardSuccess;
        PlayblazerManager.OnGetGlobalLeaderboardFailure += OnGetDistrictLeaderboardFailure;
        PlayblazerManager.OnGetUserLeaderboardSuccess   += OnGetUserLeaderboardSuccess;
        PlayblazerManager.OnGetUserLeaderboardFailure   += OnGetUserLeaderboardFailure;
        PlayblazerManager.OnGetGiftRequestsFailure      += OnFailure_GetGiftRequest;
        PlayblazerManager.OnGetGiftRequestsSuccess      += OnSuccess_GetGiftRequest;
        PlayblazerManager.OnSendGiftRequestSuccess      += OnSuccess_SendGiftRequest;
        PlayblazerManager.OnSendGiftRequestFailure      += OnFailure_SendGiftRequest;
        PlayblazerManager.OnReplyGiftRequestSuccess     += OnSuccess_ReplyGiftRequest;
        PlayblazerManager.OnReplyGiftRequestFailure     += OnFailure_ReplyGiftRequest;
        PlayblazerManager.OnRegisterTokenFailure        += OnFailure_RegisterDeviceToken;
        PlayblazerManager.OnRegisterTokenSuccess        += OnSuccess_RegisterDeviceToken;
        #endregion

        #region FacebookLogin Event Assignments
        FacebookLogin.fbNetworkError                    += fbNetworkError;
        FacebookLogin.fbUserLoginFailed                 += fbUserLoginFailed;
        FacebookLogin.fbUserLogout                      += fbUserLogout;
        FacebookLogin.fbUserLogin                       += fbUserLogin;
        FacebookLogin.fbUserLoginWithReAuth             += fbUserLoginWithReAuth;
        FacebookLogin.fbUserLoginWithoutReAuth          += fbUserLoginWithoutReAuth;
        FacebookLogin.appRequestFailed                  += fbAppRequestFailed;
        #endregion

        Debug.Log("In AMAZON INAppPurchase 00000000000000000000000000000000000");
        Debug.Log("In PLAYPHONE_PURCHASE INAppPurchase 00000000000000000000000000000000000");

        Debug.Log("In Google INAppPurchase 00000000000000000000000000000000000");
        // Billing handlers are attached before GoogleIAB.init so the billing-supported or
        // not-supported event cannot arrive before they are listening.
        GoogleIABManager.billingSupportedEvent                  += OnSuccess_BillingSupported;
        Debug.Log("In Google INAppPurchase 222222222222222222222222222222222221");
        GoogleIABManager.billingNotSupportedEvent               += OnFailure_BillingSupported;
        GoogleIABManager.queryInventorySucceededEvent           += OnSuccess_QueryInventory;
        GoogleIABManager.queryInventoryFailedEvent              += OnFailure_QueryInventory;
        GoogleIABManager.purchaseSucceededEvent                 += OnSuccess_PurchaseIAP;
        GoogleIABManager.purchaseFailedEvent                    += OnFailure_PurchaseIAP;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent  += OnAwaitingVerification_PurchaseIAP;
        GoogleIABManager.consumePurchaseSucceededEvent          += OnSuccess_ConsumePurchase;
        GoogleIABManager.consumePurchaseFailedEvent             += OnFailure_ConsumePurchase;
        Debug.Log("In Google INAppPurchase 333333333333333333333333333333333333333333");
        GoogleIAB.enableLogging(Debug.isDebugBuild);

        Debug.Log("In Google INAppPurchase 444444444444444444444444444444444444");
        GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
        Debug.Log("In Google INAppPurchase 666666666666666666666666666666666666666666");
    }

    /// <summary>
    /// Runs when the application quits to lower the PlayPhone tracking count.
    /// </summary>
    void OnApplicationQuit() {
        // Make sure we decrement the tracking value
        PlayPhone.Plugin.DecrementTracking ();
    }

    private void OnApplicationPause(bool paused) {
        if (!paused) {
            // On resume, the coin store is queried again after 0.1 s; Invoke uses the method name
            // as a string, so renaming ForceCoinStoreRefresh breaks this without a compile error.
            Invoke("ForceCoinStoreRefresh", 0.1f);
        }
    }

    /// <summary>
    /// With purchases marked unavailable, PHPurchasePresentedTriggerHandler and
    /// ForceCoinStoreRefresh refuse to talk to the store.
    /// </summary>
    void OnFailure_BillingSupported(string error) {
        Debug.LogError("GoogleIAB not supported, error: " + error);
        _bPurchaseAvailable = false;
    }

    void OnSuccess_BillingSupported() {
        Debug.Log("GoogleIAB supported!");

        // Marks purchases available, then queries the known SKUs, which leads to
        // OnSuccess_QueryInventory building the store data.
        _bPurchaseAvailable = true;
        GoogleIAB.queryInventory(IAPskus);
    }

    void OnFailure_QueryInventory(string error) {
        Debug.LogError("GoogleIAB query inventory failed, error: " + error);
    }

    /// <summary>
    /// Does two jobs: consumes owned purchases left unconsumed, which lets
    /// OnSuccess_ConsumePurchase grant their coins, and rebuilds IAPdata for the coin store from
    /// the SKU details.
    /// </summary>
    void OnSuccess_QueryInventory(List<GooglePurchase> history, List<GoogleSkuInfo> skus) {
        Debug.Log("GooglePurchase List Count: " + history.Count + ", GoogleSkuInfo List Count: " + skus.Count);

        List<string> skusToConsume = new List<string>(); // For whatever reason after a purchase is successful it's not actually a purchase q.q
        for (int i = 0, imax = history.Count; i < imax; i++)
        {
            Debug.Log("GooglePurchase " + (i + 1) + "/n" + history[i].ToString());
            // A product matching currentPurchase is skipped because the purchase callbacks will
            // consume it; queueing it here as well would start a second consumption of the same
            // purchase.
            if (currentPurchase == null || currentPurchase.productIdentifier != history[i].productId) {  // Prevent this event from double-consuming w/ consumption event
                skusToConsume.Add(history[i].productId);
                Debug.Log("Adding " + history[i].productId + " to consume list");
            }
            else {
                Debug.Log("This is currently being purchased, don't queue for auto-consumption.");
            }

        }
        if (skusToConsume.Count > 0)
        {
            Debug.Log("Consuming " + skusToConsume.Count + " products!");
            GoogleIAB.consumeProducts(skusToConsume.ToArray());
        }

        // Ordered by product id; with single-digit suffixes "coin_1" to "coin_5" this string order
        // is also the numeric order.
        skus.Sort(delegate(GoogleSkuInfo x, GoogleSkuInfo y)
        {
            return x.productId.CompareTo(y.productId);
        });

        IAPdata.Clear();

        for (int i = 0, imax = skus.Count; i < imax; i++)
        {
            Debug.Log("GoogleSkuInfo " + (i + 1) + "/n" + skus[i].ToString());
            // Each entry gets its 1-based position after sorting and its coin amount from
            // GetCoinCount.
            IAP.Data newIAP = new IAP.Data(skus[i].title, skus[i].description, skus[i].price, skus[i].productId, i+1, GetCoinCount(skus[i].productId));
            IAPdata.Add(newIAP);
            Debug.Log("IAP.Data newIAP " + newIAP);
        }

        UIManager.Instance.ForceRefreshOfCoinPanels(IAPdata);
    }

    /// <summary>
    /// An "Item Already Owned" error with a purchase in flight is turned into a consume, whose
    /// callbacks finish the tracking and release the UI. Any other error reports the purchase to
    /// PlayHaven as an error, clears it and releases the UI at once.
    /// </summary>
    void OnFailure_PurchaseIAP(string error) {
        Debug.LogError("GoogleIAB Purchase Failed, error: " + error);
        // Prevent an issue where purchases would get stuck, this isn't fool proof
        if (currentPurchase != null && error.Contains("Item Already Owned")) {
            GoogleIAB.consumeProduct(currentPurchase.productIdentifier);
        }
        else {
            // The tracking call is wrapped so an exception there cannot stop
            // OnProcessingIAPTransaction from being raised below.
            try {
                if (currentPurchase != null) {
                    PlayHavenManager.Instance.ProductPurchaseTrackingRequest(
                        currentPurchase,
                        PurchaseResolution.Error);
                    currentPurchase = null;
                }
                else {
                    Debug.LogWarning("currentPurchase was not set!");
                }
            }
            catch (System.Exception e) {
                Debug.Log("An Exception was caught with: " + e.Message);
            }
            // Placing this conditional down one layer matters, b/c Purchase Complete will consume purchase
            if (OnProcessingIAPTransaction != null)
            {
                OnProcessingIAPTransaction();
            }
        }

    }

    /// <summary>
    /// No coins are granted here; the purchase is consumed first and coins come only from
    /// OnSuccess_ConsumePurchase.
    /// </summary>
    void OnSuccess_PurchaseIAP(GooglePurchase gp)
    {
        Debug.Log("GoogleIAB Purchase Succeeded!  GooglePurchase: " + gp.ToString());
        GoogleIAB.consumeProduct(gp.productId);
    }

    /// <summary>
    /// Only logs; the purchase continues through the consume callbacks.
    /// </summary>
    void OnAwaitingVerification_PurchaseIAP(string str1, string str2)
    {
        Debug.LogWarning("OnAwaitingVerification PurchaseIAP...\n" + str1 + "\n" + str2);
    }

    /// <summary>
    /// Reports the purchase as an error and releases the UI so the player is not left waiting on a
    /// purchase that cannot be consumed.
    /// </summary>
    void OnFailure_ConsumePurchase(string error)
    {
        Debug.LogError("GoogleIAB Consume Purchase Failed, error: " + error);
        // This isn't the optimal way of handling this situation, but it's only a back-up as well
        try {
            if (currentPurchase != null) {
                PlayHavenManager.Instance.ProductPurchaseTrackingRequest(
                    currentPurchase,
                    PurchaseResolution.Error);
                currentPurchase = null;
            }
            else {
                Debug.LogWarning("currentPurchase was not set!");
            }
        }
        catch (System.Exception e) {
            Debug.Log("An Exception was caught with: " + e.Message);
        }
        
        // Placing this conditional down one layer matters, b/c Purchase Complete will consume purchase
        if (OnProcessingIAPTransaction != null)
        {
            OnProcessingIAPTransaction();
        }
    }

    /// <summary>
    /// Grants coins only after a consumed purchase passes the receipt check. When the check fails,
    /// no coins are added and none of the steps below run.
    /// </summary>
    void OnSuccess_ConsumePurchase(GooglePurchase gp)
    {
        Debug.Log("GoogleIAB Consume Purchase Succeeded!  GooglePurchase: " + gp.ToString());
        if (IAPVerificationManager.IsReceiptAuthentic("com.ralletec.wazir", gp.productId, gp.purchaseToken)) {
            int coins = GetCoinCount(gp.productId);
            // Saved at once so the granted coins persist even if the app closes before the next
            // save.
            SaveData.AddCoins(coins);
            SaveData.Save(true);
            UIManager.Instance.RequestPopup(PopupData.PURCHASE_COMPLETE);   
            int corenumber = SaveData.GetCoins();
            
            // Analytics fields: product id, a quantity of 1, coins granted and the new coin
            // balance.
            MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Store", gp.productId, (1).ToString(), coins.ToString(), corenumber.ToString())));

            // Cross-platform tracking to tell PlayHaven about purchases that completed successfully
            try {
                if (currentPurchase != null) {
                    PlayHavenManager.Instance.ProductPurchaseTrackingRequest(
                        currentPurchase,
                        PurchaseResolution.Purchased);
                    currentPurchase = null;
                }
                else {
                    Debug.LogWarning("currentPurchase was not set!");
                }
            }
            catch (System.Exception e) {
                Debug.Log("An Exception was caught with: " + e.Message);
            }
            
            // Placing this conditional down one layer matters, b/c Purchase Complete will consume purchase
            if (OnProcessingIAPTransaction != null)
            {
                OnProcessingIAPTransaction();  // If server verification is stuck in limbo, this will allow the player to leave that state
            }
        }
    }

    public void QuitApplication() {
        // The quit is delayed 0.2 s through a coroutine started by name, giving the current frame
        // and pending work a moment before Application.Quit.
        StartCoroutine("DelayQuitApplication");
    }

    IEnumerator DelayQuitApplication () {
        yield return new WaitForSeconds(0.2f);
        Application.Quit();
    }

// Cross-platform

    void PHPurchasePresentedTriggerHandler(int requestId, Purchase purchase)
    {
        // The purchase is stored first so every later billing callback can report its outcome to
        // PlayHaven; when billing is unavailable it is cleared again and nothing is bought.
        currentPurchase = purchase;
        if (PurchaseAvailable) {
            GoogleIAB.purchaseProduct(purchase.productIdentifier);
        }
        else {
            Debug.LogError("GoogleIAP Not Available");
            currentPurchase = null;
        }
    }

    /// <summary>
    /// Public re-query of the store; the results arrive through OnSuccess_QueryInventory, which
    /// also consumes any unconsumed purchases.
    /// </summary>
    public void ForceCoinStoreRefresh()
    {
        Debug.Log("Forcing Coin Store Refresh Request!!");
        if (PurchaseAvailable)
        {
            GoogleIAB.queryInventory(IAPskus);
        }
        else
        {
            Debug.LogError("Google IAB Unavailable");
        }
    }
    
    /// <summary>
    /// The duplicate instance destroyed in Awake must not initialise services or register handlers,
    /// so it stops here.
    /// </summary>
    void Start () {
        // Duplicate destroy call
        if(_instance != this)
            return;

        // Facebook and the server manager are initialised before ConnectToPB, which may send the
        // first request straight away.
        FacebookLogin.Instance.FB_Init();

        PlayblazerManager.Init();

        // If on the first ever login of this device, do not log in, let FTUE login flow do it
        if (IsLoginCached()) {
            ConnectToPB();
        }

        // An existing Facebook session gets its access token sent right away, alongside any login
        // above.
        if (FacebookLogin.isUserLoggedIn()) {
            fbSetToken();
        }

        // Initialize the Ad Manager
        GetComponent<AdManager>().Initialize();

        // Material pickups reach OnMessage_CollectMaterial through the message router; OnDestroy
        // removes this route.
        _handler = new MessageRouter.Handler();
        _handler.AddHandler<PlayerPhysics.CollectMaterialMessage>(OnMessage_CollectMaterial);

        // Push notification registration (put in your proper AppId and SenderId)
        string appId    = "YOUR_PUSH_APP_ID";
        string senderId = "YOUR_PUSH_SENDER_ID";

        // Initialisation comes before the registration query, which needs it.
        PushNotificationManager.Initialize(appId, senderId);

        // Query Registration
        PushNotificationManager.RegisterForPushNotifications();
    }
    
    /// <summary>
    /// With a stored login id and mode the profile is logged in directly through GoOnline;
    /// otherwise a guest profile is created from the device id.
    /// </summary>
    public void ConnectToPB() {
        if(!string.IsNullOrEmpty(PlayblazerManager.USER_LOGIN_ID) && !string.IsNullOrEmpty(PlayblazerManager.USER_LOGIN_MODE)) {
            GoOnline();
        } else {
            // Do not log in w/ Facebook
            CreateGuestAccountAndLogin();
        }
    }
    
    /// <summary>
    /// Entering "Main" plays menu music unless the splash already started it. Any other scene is
    /// treated as gameplay: game music starts, notification polling is blocked and the continue
    /// limit is reset.
    /// </summary>
    void OnLevelWasLoaded(int level) {
        if (Application.loadedLevelName == "Main") {
            if (!UIManager.Instance.bMusicFromSplash) {
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.MUSIC, "musicMenu", true, 1.0f);
            }
        } else {
            AudioManager.Instance.PlayAudio(AudioManager.SourceType.MUSIC, "musicGame", true, 1.0f);
            UIManager.Instance.bMusicFromSplash = false;
            if (_notifStatus != NotifcationPollStatus.OFFLINE) {
                _notifStatus = NotifcationPollStatus.BLOCK;
            }
            // The maximum is the length of the cost table for the mode, multiplayer when an
            // opponent is set. For example, a three-entry table allows three continues, indexed 0
            // to 2 by ContinueRun.
            _continueCount = 0;
            if(PersistentData.Opponent == null)
                _continueMax = LiveTuning.LT_COST_CONTINUE_RUN.Length;
            else
                _continueMax = LiveTuning.LT_COST_CONTINUE_RUN_MP.Length;
        }
    }

    /// <summary>
    /// Removes exactly the server, Facebook and billing handlers that Awake adds, so these static
    /// events do not keep calling into a destroyed object.
    /// </summary>
    void OnDestroy () {
        PlayblazerManager.OnCreateProfileSuccess        -= OnSuccess_CreateProfile;
        PlayblazerManager.OnCreateProfileFailure        -= OnFailure_CreateProfile;
        PlayblazerManager.OnGetProfileSuccess           -= OnSuccess_GetProfileDetails;
        PlayblazerManager.OnGetProfileFailure           -= OnFailure_GetProfileDetails;
        PlayblazerManager.OnNotificationUpdate          -= OnSuccess_GetNotifications;
        PlayblazerManager.OnNotificationFailure         -= OnFailure_GetNotifications;
        PlayblazerManager.OnRandomProfilesSuccess       -= OnSuccess_GetRandomUsers;
        PlayblazerManager.OnRandomProfilesFailure       -= OnFailure_GetRandomUsers;
        PlayblazerManager.OnNewChallengeSuccess         -= OnSuccess_SendNewChallenge;
        PlayblazerManager.OnNewChallengeFailure         -= OnFailure_SendNewChallenge;
        PlayblazerManager.OnChallengeReplySuccess       -= OnSuccess_SendChallengeReply;
        PlayblazerManager.OnChallengeReplyFailure       -= OnFailure_SendChallengeReply;
        PlayblazerManager.OnChallengePossiblitySuccess  -= OnSuccess_CheckChallengePossibility;
        PlayblazerManager.OnChallengePossiblityFailure  -= OnFailure_CheckChallengePossibility;
        PlayblazerManager.OnDeleteSessionSuccess        -= OnSuccess_DeleteSession;
        PlayblazerManager.OnDeleteSessionFailure        -= OnFailure_DeleteSession;
        PlayblazerManager.OnTokenSuccess                -= OnSuccess_SetFacebookToken;
        PlayblazerManager.OnTokenFailure                -= OnFailure_SetFacebookToken;
        PlayblazerManager.OnMigrateProfileSuccess       -= OnSuccess_MigrateProfile;
        PlayblazerManager.OnMigrateProfileFailure       -= OnFailure_MigrateProfile;
        PlayblazerManager.OnFriendListUpdate            -= OnSuccess_GetFriendList;
        PlayblazerManager.OnFriendListFailure           -= OnFailure_GetFriendList;
        PlayblazerManager.OnCurrentTimeSuccess          -= OnSuccess_GetCurrentTime;
        PlayblazerManager.OnCurrentTimeFailure          -= OnFailure_GetCurrentTime;
        PlayblazerManager.OnUpdateProfileSuccess        -= OnSuccess_UpdateProfile;
        PlayblazerManager.OnUpdateProfileFailure        -= OnFailure_UpdateProfile;
        PlayblazerManager.OnGetGlobalLeaderboardSuccess -= OnGetDistrictLeaderboardSuccess;
        PlayblazerManager.OnGetGlobalLeaderboardFailure -= OnGetDistrictLeaderboardFailure;
        PlayblazerManager.OnGetUserLeaderboardSuccess   -= OnGetUserLeaderboardSuccess;
        PlayblazerManager.OnGetUserLeaderboardFailure   -= OnGetUserLeaderboardFailure;
        PlayblazerManager.OnGetGiftRequestsFailure      -= OnFailure_GetGiftRequest;
        PlayblazerManager.OnGetGiftRequestsSuccess      -= OnSuccess_GetGiftRequest;
        PlayblazerManager.OnSendGiftRequestSuccess      -= OnSuccess_SendGiftRequest;
        PlayblazerManager.OnSendGiftRequestFailure      -= OnFailure_SendGiftRequest;
        PlayblazerManager.OnReplyGiftRequestSuccess     -= OnSuccess_ReplyGiftRequest;
        PlayblazerManager.OnReplyGiftRequestFailure     -= OnFailure_ReplyGiftRequest;
        PlayblazerManager.OnRegisterTokenFailure        -= OnFailure_RegisterDeviceToken;
        PlayblazerManager.OnRegisterTokenSuccess        -= OnSuccess_RegisterDeviceToken;

        FacebookLogin.fbNetworkError            -= fbNetworkError;
        FacebookLogin.fbUserLoginFailed         -= fbUserLoginFailed;
        FacebookLogin.fbUserLogout              -= fbUserLogout;
        FacebookLogin.fbUserLogin               -= fbUserLogin;
        FacebookLogin.fbUserLoginWithReAuth     -= fbUserLoginWithReAuth;
        FacebookLogin.fbUserLoginWithoutReAuth  -= fbUserLoginWithoutReAuth;
        FacebookLogin.appRequestFailed          -= fbAppRequestFailed;
        GoogleIABManager.billingSupportedEvent  -= OnSuccess_BillingSupported;
        GoogleIABManager.billingNotSupportedEvent   -= OnFailure_BillingSupported;
        GoogleIABManager.queryInventorySucceededEvent -= OnSuccess_QueryInventory;
        GoogleIABManager.queryInventoryFailedEvent -= OnFailure_QueryInventory;
        GoogleIABManager.purchaseSucceededEvent -= OnSuccess_PurchaseIAP;
        GoogleIABManager.purchaseFailedEvent -= OnFailure_PurchaseIAP;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= OnAwaitingVerification_PurchaseIAP;
        GoogleIABManager.consumePurchaseSucceededEvent -= OnSuccess_ConsumePurchase;
        GoogleIABManager.consumePurchaseFailedEvent -= OnFailure_ConsumePurchase;

        if(_handler != null) _handler.RemoveAll();
    }

    /// <summary>
    /// Adds the amount from each pickup message to the save data.
    /// </summary>
    private void OnMessage_CollectMaterial(PlayerPhysics.CollectMaterialMessage msg) {
        _playerSaveData.AddMaterial(msg.materialType, msg.Amount);
    }

    /// <summary>
    /// True only when every element's required amount is at most the amount owned; a blueprint with
    /// no elements counts as affordable. For example, needing 3 Wood with 2 owned returns false.
    /// </summary>
    public bool HasEnoughMaterials(Craft.Blueprint item) {
        for(int i = 0, imax = item.Elements.Length; i < imax; i++) {
            Craft.Element e = item.Elements[i];
            if(e.Amount > _playerSaveData.GetMaterialCount(e.Type))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Runs for the life of the app. Each tick it checks every active craft against server time and
    /// marks finished ones for claiming, but never changes the crafting tables, since they are
    /// being enumerated; claiming happens later in OnSuccess_GetCurrentTime.
    /// </summary>
    private IEnumerator updateCrafting() {
        while (Application.isPlaying) {
            if (_playerSaveData.ArrowCrafting.Count > 0) {
                foreach (KeyValuePair<TargetManager.ArrowType, DateTime> entry in _playerSaveData.ArrowCrafting) {
                    TargetManager.ArrowType type = entry.Key;
                    Craft.Arrow piece = Craft.GetBlueprint(type);
                    DateTime start = entry.Value;
                    DateTime end = start.AddSeconds(piece.Delay);

                    // A craft is finished when its start time plus the blueprint delay is at or
                    // before server time. For example, a craft started at 12:00:00 with a 600 s
                    // delay finishes at 12:10:00.
                    if (end <= GameDateTime && !arrowRequest.Contains(type)) {
                        arrowRequest.Add(type);
                    }
                }
            }
            
            if (_playerSaveData.AttribCrafting.Count > 0) {
                foreach (KeyValuePair<PlayerPhysics.AttributeType, DateTime> entry in _playerSaveData.AttribCrafting) {
                    PlayerPhysics.AttributeType type = entry.Key;
                    // The attribute being crafted is the next level, so the delay comes from the
                    // level-plus-one blueprint, the same one OnSuccess_GetCurrentTime used to
                    // start it.
                    int level = _playerSaveData.GetAttributeLevel(type) + 1;
                    Craft.Attribute piece = Craft.GetBlueprint(type, level);
                    DateTime start = entry.Value;
                    DateTime end = start.AddSeconds(piece.Delay);

                    if (end <= GameDateTime && !attrbRequest.Contains(type)) {
                        attrbRequest.Add(type);
                    }
                }
            }

            // Any finished craft asks for fresh server time; the claim happens in that response,
            // after the offset is updated.
            if (arrowRequest.Count + attrbRequest.Count > 0) {
                GetCurrentTime();
            }

            // The wait is read from LiveTuning on each pass, so a live-tuning update changes the
            // polling rate without a restart.
            yield return new WaitForSeconds(LiveTuning.LT_CRAFT_UPDATE_DELAY);
        }
    }

    /// <summary>
    /// Moves a finished arrow from crafting to ready and announces it. Called only from
    /// OnSuccess_GetCurrentTime, outside any enumeration of the crafting tables.
    /// </summary>
    private void onCraftComplete(TargetManager.ArrowType t) {
        Craft.Arrow a = Craft.GetBlueprint(t);

        _playerSaveData.ArrowCrafting.Remove(t);
        _playerSaveData.ArrowReady.Add(t);

        if (Robomodo.Util.MessageRouter.Instance != null) {
            Robomodo.Util.MessageRouter.Instance.SendMessage(new Craft.ArrowUpdate(new Robomodo.Util.Message.Header(), t));
        }
    }

    /// <summary>
    /// Same move for an attribute craft, announced with an AttributeUpdate message.
    /// </summary>
    private void onCraftComplete(PlayerPhysics.AttributeType t) {
        _playerSaveData.AttribCrafting.Remove(t);
        _playerSaveData.AttribReady.Add(t);

        if (Robomodo.Util.MessageRouter.Instance != null) {
            Robomodo.Util.MessageRouter.Instance.SendMessage(new Craft.AttributeUpdate(new Robomodo.Util.Message.Header(), t));
        }
    }

    /// <summary>
    /// Runs on every live-tuning update so blueprint costs and delays follow the new values.
    /// </summary>
    private void RebuildCraftBlueprints() {
        Craft.BuildArrowBlueprints();
        Craft.BuildAttributeBlueprints();
    }

    IEnumerator MemoryPrint() {
        Debug.Log("*** Memory in code! ***");
        Debug.Log("GC.GetTotalMemory(false): " + GC.GetTotalMemory(false));
        Debug.Log("GC.GetTotalMemory(true): " + GC.GetTotalMemory(true));
        GC.Collect();
        yield return new WaitForSeconds(1f);
        Debug.Log("*** After GC Collect! ***");
        Debug.Log("GC.GetTotalMemory(false): " + GC.GetTotalMemory(false));
        Debug.Log("GC.GetTotalMemory(true): " + GC.GetTotalMemory(true));
        yield return Resources.UnloadUnusedAssets();
        Debug.Log("*** After Unloading Assets! ***");
        Debug.Log("GC.GetTotalMemory(false): " + GC.GetTotalMemory(false));
        Debug.Log("GC.GetTotalMemory(true): " + GC.GetTotalMemory(true));
    }

    private void Update () {
    }

    #region Events

    /// <summary>
    /// Code -10004 is treated as success and continues into login. Any other code retries profile
    /// creation until the shared retry count passes the limit, then goes offline. A response
    /// without a "code" entry is ignored.
    /// </summary>
    void OnFailure_CreateProfile(System.Collections.Hashtable obj) {
        if(obj.ContainsKey("code")) {
            int code = (int)obj["code"];
            switch(code) {
                case -10004: // Profile already exists
                    OnSuccess_CreateProfile();
                break;
                default:
                    // For example, with a limit of 3 the fourth failure in a row is the first
                    // where the count exceeds it, so it goes offline instead of retrying.
                    _retryConnectionCount++;
                    if(_retryConnectionCount > LiveTuning.LT_MAX_RETRY_COUNT) {
                        GoOffline();
                    } else {
                        PlayblazerManager.Instance.CreateProfile(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, null);
                    }
                break;
            }
        }
    }

    /// <summary>
    /// Completes a login: logs the profile in, registers the push token if one exists, and for
    /// Facebook profiles sends the access token and records where the login started.
    /// </summary>
    void OnSuccess_CreateProfile() {
        Debug.Log ("#### OnSuccess_CreateProfile");

        GoOnline();

        // For Push Notifications in Playblazer REST API
        string token = PushNotificationManager.GetGcmRegistrationId();
        // The push token is only sent when the push plugin already has one; otherwise the push
        // registration is skipped for this login.
        if (!string.IsNullOrEmpty(token)) {
            Debug.Log("Sending Push Token");
            PlayblazerManager.Instance.RegisterDeviceToken(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, token);
        }
        else {
            Debug.LogError("token was null with no registration error");
        }

        // Only Facebook logins send the access token and a login analytics event; guest logins
        // skip this block.
        if (PlayblazerManager.USER_LOGIN_MODE == "fb") {
            fbSetToken();

            switch (FBLoginLocation) {
                case (loginLocation.FTUE) :
                    MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("FTUE_FBLogin", "LoginSuccess;" + PlayblazerManager.USER_LOGIN_ID, string.Empty, string.Empty, string.Empty)));
                break;
                case (loginLocation.SETTINGS) :
                    MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Settings", "FBLogin;LoginSuccess;" + PlayblazerManager.USER_LOGIN_ID, string.Empty, string.Empty, string.Empty)));
                break;
                case (loginLocation.LOGIN_MENU) :
                    MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("FBlogin", "Login_success;" + PlayblazerManager.USER_LOGIN_ID, string.Empty, string.Empty, string.Empty)));
                break;
                case (loginLocation.RECONNECT) :
                    MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("FBlogin", "Login_success;" + PlayblazerManager.USER_LOGIN_ID, string.Empty, string.Empty, string.Empty)));
                break;
            }

            // Reset so a later login that does not set a location is recorded as a reconnect.
            FBLoginLocation = loginLocation.RECONNECT;
        }
    }

    /// <summary>
    /// Grants the Facebook login coin bonus once; the LoginFBCoinBonus flag is saved with the coins
    /// so the grant is not repeated in a later session.
    /// </summary>
    void OnClickFBLoginCoins() {
        UIManager.PlayAudio(UIManager.Audio.CRAFT);
        if(!_playerSaveData.LoginFBCoinBonus) {
            _playerSaveData.AddCoins(LiveTuning.LT_COINS_EARNED_FBLOGIN);
            _playerSaveData.LoginFBCoinBonus = true;
            _playerSaveData.Save(true);
            int corenumber = SaveData.GetCoins();
            MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("FBLogin", "Earn_Coins", (1).ToString(), LiveTuning.LT_COINS_EARNED_FBLOGIN.ToString(), corenumber.ToString())));
        }
    }

    /// <summary>
    /// Code -10006 creates a fresh profile for the cached Facebook identity; any other code just
    /// releases the waiting UI. A response without a "code" entry does nothing.
    /// </summary>
    void OnFailure_MigrateProfile(System.Collections.Hashtable obj) {
        if (_bShowLogs)
        {
            Debug.Log("Failed to Migrate Profile :(");
        }
        PlayblazerManager.PB_DebugLog(obj);
        if(obj.ContainsKey("code")) {
            int code = (int)obj["code"];
            switch(code) {
                case -10006:
                    if(!string.IsNullOrEmpty(cachedUserID) && !string.IsNullOrEmpty(cachedUserMode)) {
                        PlayblazerManager.Instance.CreateProfile(cachedUserID, cachedUserMode, null);
                    }
                    break;
                default:
                    OnWaitingForServer(false);
                    break;
            }
        }
    }

    /// <summary>
    /// After migration the Facebook profile is created from the cached identity;
    /// OnSuccess_CreateProfile then finishes the login.
    /// </summary>
    void OnSuccess_MigrateProfile() {
        if (_bShowLogs)
        {
            Debug.Log("Migrating to: " + cachedUserID + ", " + cachedUserMode + "\nMigrating from: " + PlayblazerManager.USER_LOGIN_ID + ", " + PlayblazerManager.USER_LOGIN_MODE);
        }
        if (!string.IsNullOrEmpty(cachedUserID) && !string.IsNullOrEmpty(cachedUserMode)) {
            PlayblazerManager.Instance.CreateProfile(cachedUserID, cachedUserMode, null);
        }
    }

    /// <summary>
    /// Retries the fetch with the stored login; once the shared count passes the limit it goes
    /// offline and tells listeners the fetch failed.
    /// </summary>
    void OnFailure_GetProfileDetails(System.Collections.Hashtable obj) {
        _retryConnectionCount++;
        currentlyLoadedProfile = null;
        if(_retryConnectionCount > LiveTuning.LT_MAX_RETRY_COUNT) {
            GoOffline();
            if(OnGetProfileDetails != null) {
                OnGetProfileDetails(false);
            }
        } else {
            PlayblazerManager.Instance.GetProfile(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE);
        }
    }

    /// <summary>
    /// Besides the game list, a profile fetch brings cloud save data, the file owner and the
    /// district, each applied here before listeners are told the fetch succeeded.
    /// </summary>
    void OnSuccess_GetProfileDetails(PB_Profile profile) {
        _retryConnectionCount = 0; 
        currentlyLoadedProfile = profile;

        // Cloud data is only considered when the profile carries a "save_data" entry that parses
        // with LoadFromCloudString.
        if (profile.extras != null && profile.extras.ContainsKey("save_data")) {
            string data = profile.extras["save_data"] as string;
            if (_bShowLogs)
            {
                Debug.Log("Found Cloud save data! \nData: " + data);
            }
            PlayerSaveData cloudData = new PlayerSaveData();
            if(cloudData.LoadFromCloudString(data)) {
                // A negative result from SaveData.Compare(cloudData) makes the cloud copy replace
                // the local one through the SaveData setter; zero or positive keeps the local
                // data.
                if(SaveData.Compare(cloudData) < 0) {
                    if (_bShowLogs)
                    {
                        Debug.Log("Replacing local save with Cloud Data");
                    }
                    SaveData = cloudData;
                }
            }
        }

        // The owner is set only for Facebook profiles that carry a Facebook id.
        if (profile.mode == "fb" && !string.IsNullOrEmpty(profile.fbId)) {
            if (_bShowLogs)
            {
                Debug.Log("Setting file Owner to fbId: " + profile.fbId);
            }
            SaveData.SetOwner(profile.fbId);
        }

        // The district string is parsed by FacebookFriend.ParseDistrict; an empty one leaves the
        // saved district unchanged.
        if (!string.IsNullOrEmpty(profile.district)) {
            SaveData.SetDistrict(FacebookFriend.ParseDistrict(profile.district));
        }
        else {
            if (_bShowLogs)
            {
                Debug.LogError("District Number Not Found!");
            }
        }

        List<Async.MatchData> sessions = new List<Async.MatchData>();
        List<string> sessionsToTimeout = new List<string>();
        if (PersistentData.ActiveSessions != null) PersistentData.ActiveSessions.Clear();
        PersistentData.ActiveSessions = new List<Async.MatchData>( sessions );
        
        if (OnGamesListUpdated != null) {
            OnGamesListUpdated();
        }

        if (sessionsToTimeout.Count > 0) {
            PlayblazerManager.Instance.BulkDeleteSessions(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, sessionsToTimeout);
        }

        // Starts the leaderboard polling coroutine by its name.
        StartCoroutine("Updateleaderboard");
        
        OnWaitingForServer(false);
        if(OnGetProfileDetails != null) {
            OnGetProfileDetails(true);
        }
    }

    /// <summary>
    /// Any notification response resets the shared retry count. Game-list changes trigger a profile
    /// refresh, and gift data replaces the stored lists before OnNotificationsUpdated is raised;
    /// other notification kinds raise nothing.
    /// </summary>
    void OnSuccess_GetNotifications(PB_Notifications notifs) {
        _retryConnectionCount = 0;

        // A response marked NONE stops here, so no refresh or event follows it.
        if(notifs.isDataPresent(PB_Notifications.PB_NotificationsType.NONE)) {
            return;
        }

        if (notifs.isDataPresent(PB_Notifications.PB_NotificationsType.NEW_CHALLENGE) ||
            notifs.isDataPresent(PB_Notifications.PB_NotificationsType.SESSIONS_DELETED)) {
            RefreshGameList();
        }
        
        if (notifs.isDataPresent(PB_Notifications.PB_NotificationsType.GIFT) ||
            notifs.isDataPresent(PB_Notifications.PB_NotificationsType.GIFT_REQUEST)) {
            
            // A response may carry both GIFT and GIFT_REQUEST; each kind present is stored.
            if (notifs.isDataPresent(PB_Notifications.PB_NotificationsType.GIFT)) {
                CurrentGiftResponses = notifs.gift_updates;
            }
            if (notifs.isDataPresent(PB_Notifications.PB_NotificationsType.GIFT_REQUEST)) {
                CurrentGiftRequests = notifs.gift_request_updates;
            }
            
            if (OnNotificationsUpdated != null) { 
                OnNotificationsUpdated(notifs);
            }
        }
    }

    void OnFailure_GetNotifications(System.Collections.Hashtable obj) {
        if (_bShowLogs)
        {
            Debug.Log("OnFailure - GetNotifications!");
        }
    }

    /// <summary>
    /// Sends at most one notification request per READY state and then waits in PENDING; it keeps
    /// looping through PENDING and BLOCK, and ends only when the status is OFFLINE.
    /// </summary>
    private IEnumerator PollNotificationsFromServer() {
        while(true) 
        {
            if(_notifStatus == NotifcationPollStatus.READY) 
            {
                PlayblazerManager.Instance.GetNotifications(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, LiveTuning.LT_NOTIFICATIONS_LIMIT);
                _notifStatus = NotifcationPollStatus.PENDING;
            } 
            else if(_notifStatus == NotifcationPollStatus.OFFLINE)
            {
                yield break;
            }
            yield return new WaitForSeconds(LiveTuning.LT_NOTIFICATION_POLL_DELAY);
        }
    }

    /// <summary>
    /// While shouldRequestLeaderboard is set it calls GetLeaderboards on each pass. When the flag
    /// is clear it ends if the player is logged in and keeps waiting if offline.
    /// </summary>
    private IEnumerator Updateleaderboard() 
    {
        while(true) 
        {
            if(shouldRequestLeaderboard) 
            {
                GetLeaderboards();
            } 
            else if(LoginStatus != UserLoginStatus.OFFLINE)
            {
                yield break;
            }
            yield return new WaitForSeconds(LiveTuning.LT_NOTIFICATION_POLL_DELAY);
        }
    }

    /// <summary>
    /// Takes the first profile returned. A profile with an id and mode becomes the opponent and a
    /// challenge check is sent; an empty list or incomplete profile returns matchmaking to READY.
    /// </summary>
    void OnSuccess_GetRandomUsers(List<PB_Profile> users) {
        _retryConnectionCount = 0;
        PB_Profile user = (users.Count > 0)? users[0] : null;

        if(user != null && !string.IsNullOrEmpty(user.userId) && !string.IsNullOrEmpty(user.mode)) {
            _matchmakingStatus = MatchmakingStatus.CHECKING_CAN_PLAY;
            PersistentData.Opponent = user;
            PlayblazerManager.Instance.CheckChallengePossiblity(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, user.userId, user.mode);
        } else {
            _matchmakingStatus = MatchmakingStatus.READY;
            OnWaitingForServer(false);
        }
    }

    void OnFailure_GetRandomUsers(System.Collections.Hashtable obj) {
        _matchmakingStatus = MatchmakingStatus.READY;
        OnWaitingForServer(false);
    }

    /// <summary>
    /// A challenge is allowed only when the server permits it and there is no existing session id;
    /// the game then waits for the first move and opens the async run panel. Otherwise the player
    /// is told a game is already running and matchmaking returns to READY.
    /// </summary>
    void OnSuccess_CheckChallengePossibility(PB_ChallengePossiblity challenge) {
        OnWaitingForServer(false);
        _retryConnectionCount = 0;
        if (challenge.bCanChallenge && string.IsNullOrEmpty(challenge.sessId))
        {
            _matchmakingStatus = MatchmakingStatus.WAITING_FOR_SEND_FIRST_MOVE;
            MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.ASYNC_RUN));
        } else {
            UIManager.Instance.RequestPopup(PopupData.ALREADY_PLAYING);
            PersistentData.Opponent = null;
            _matchmakingStatus = MatchmakingStatus.READY;
        }
        if(OnSuccessCheckChallengePossibility != null) {
            OnSuccessCheckChallengePossibility();
        }
    }

    /// <summary>
    /// Matchmaking returns to READY and the opponent is cleared in every case; the error code only
    /// chooses which popup or events follow.
    /// </summary>
    void OnFailure_CheckChallengePossibility(System.Collections.Hashtable obj) {
        OnWaitingForServer(false);
        _matchmakingStatus = MatchmakingStatus.READY;
        if(obj.ContainsKey("code")) {
            int code = (int)obj["code"];
            switch(code) {
                case -40005: // You have max games
                    UIManager.Instance.RequestPopup(PopupData.MAX_GAMES);
                    break;
                case -40006: // Opponent has max games
                    UIManager.Instance.RequestPopup(PopupData.MAX_GAMES_OPPO);
                    break;
                default:
                    if (OnFailureFacebookChallengePossiblity != null)
                    {
                        OnFailureFacebookChallengePossiblity();
                    }
                    if(OnFailureCheckChallengePossibility != null) {
                        OnFailureCheckChallengePossibility();
                    }
                    break;
            }
        }
        PersistentData.Opponent = null;
    }
    
    /// <summary>
    /// A new challenge counts one match for the local player before any result is known; clearing
    /// the cached move, opponent and session then ends this matchmaking round.
    /// </summary>
    void OnSuccess_SendNewChallenge(PB_NewChallenge challenge) {
        _retryConnectionCount = 0;
        _matchmakingStatus = MatchmakingStatus.READY;

        // Increment local match lost count
        SaveData.UpdateMatchData(1, 0);
        SaveData.Save(true);

        // Cleared only on success, so the failure handler can still resend the same cached score.
        ClearCachedMoveData();
        PersistentData.Opponent = null;
        PersistentData.SessionID = string.Empty;
        OnWaitingForServer(false);
        if(OnSendMove != null) {
            OnSendMove(true);
        }
        
        // Be nice and refresh the entire game list }:
        RefreshGameList();
    }

    /// <summary>
    /// Resends the cached move until the shared count passes the limit, then releases the UI and
    /// reports the failure through OnSendMove(false).
    /// </summary>
    void OnFailure_SendNewChallenge(System.Collections.Hashtable hash) {
        _retryConnectionCount++;
        if(_retryConnectionCount > LiveTuning.LT_MAX_RETRY_COUNT) {
            OnWaitingForServer(false);
            if(OnSendMove != null) {
                OnSendMove(false);
            }
        } else {
            SendMove(PersistentData.MatchScore,
                     PersistentData.MatchSparksCollected,
                     PersistentData.MatchDistance,
                     PersistentData.MatchScoreBonus);
        }
    }

    /// <summary>
    /// Records the match with a win only when the player's score is strictly higher. For example,
    /// 1200 against 1200 adds a match and no win.
    /// </summary>
    void OnSuccess_SendChallengeReply(PB_ChallengeReply challenge) {
        _retryConnectionCount = 0;
        _matchmakingStatus = MatchmakingStatus.WAITING_FOR_SEND_FIRST_MOVE;
        SaveData.UpdateMatchData(1, challenge.yourScore > challenge.oppnScore? 1 : 0); // Increment the loss count of local MatchData or win
        SaveData.Save(true);    // Because the death/win did not register on it's own
        ClearCachedMoveData();
        if(OnSendMove != null) {
            OnSendMove(true);
        }
        OnWaitingForServer(false);
        RefreshGameList();
    }

    /// <summary>
    /// Retry works like the new-challenge failure: the cached move is sent again until the limit is
    /// passed.
    /// </summary>
    void OnFailure_SendChallengeReply(System.Collections.Hashtable hash) {
        _retryConnectionCount++;
        if(_retryConnectionCount > LiveTuning.LT_MAX_RETRY_COUNT) {
            OnWaitingForServer(false);
            if(OnSendMove != null) {
                OnSendMove(false);
            }
        } else {
            SendMove(PersistentData.MatchScore,
                     PersistentData.MatchSparksCollected,
                     PersistentData.MatchDistance,
                     PersistentData.MatchScoreBonus);
        }
    }
    
    /// <summary>
    /// Session changes are shown by fetching the profile again, which rebuilds the game list.
    /// </summary>
    void OnSuccess_DeleteSession(string sessionID) {
        _retryConnectionCount = 0;
        // Be nice and refresh the entire game list }:
        RefreshGameList();
    }
    
    void OnFailure_DeleteSession(System.Collections.Hashtable hash) {
        // Challenge was already completed, or not found but system is still stuck on this status
        // Be nice and refresh the entire game list 
        RefreshGameList();
    }

    /// <summary>
    /// Handles each time response in three steps: it updates the server offset, starts every queued
    /// craft using the corrected time, then claims the crafts updateCrafting marked finished. Saves
    /// once at the end if anything changed.
    /// </summary>
    void OnSuccess_GetCurrentTime(long time, string timeStr) {
        if (_bShowLogs) { Debug.Log("long time: " + time + "\ntime string: " + timeStr); }

        // Offline, this string comes from GetCurrentTime in a "yyyy-MM-dd HH:mm:ss.fffffff"
        // format, which DateTime.Parse reads back.
        DateTime utc = DateTime.Parse(timeStr);
        if (_bShowLogs) { Debug.Log("parsed times: " + utc.ToString()); }

        // The offset is server minus local. For example, if the device reads 12:00:10 and the
        // server 12:00:00, the offset is -10 s, so GameDateTime reads the server's time.
        _timeOffset = utc.Subtract(DateTime.UtcNow);

        bool bSaveRequired = false;
        // Each entry is peeked, handled, then dequeued at the end of the pass. A type already
        // crafting is dequeued early and the loop continues, and an enum of any other type is
        // dequeued and ignored.
        while (_craftQueue.Count > 0) {
            System.Enum request = _craftQueue.Peek();
            if (_bShowLogs) { Debug.Log("Requesting to craft type: " + request.GetType().Name + "\n\n1 - " + typeof(TargetManager.ArrowType).Name + "\n2 - " + typeof(PlayerPhysics.AttributeType).Name); }
            switch (request.GetType().Name) {
                case ("ArrowType") :
                    TargetManager.ArrowType askType = (TargetManager.ArrowType) request;
                    // Only one craft per arrow type can run at once, so a request for a type
                    // already crafting is dropped.
                    if (SaveData.ArrowCrafting.ContainsKey(askType)) {
                        _craftQueue.Dequeue();
                        continue;
                    }

                    Craft.Arrow arrow = Craft.GetBlueprint(askType);
                    // S T A R T  C R A F T I N G
                    // Deduct Materials
                    foreach (Craft.Element e in arrow.Elements) {
                        SaveData.SpendMaterial(e.Type, e.Amount);
                    }
                    // Start Craft Timer
                    string arrowNotifMsg;
                    // The notification id is kept by type name; any older id for that type is
                    // removed first because Dictionary.Add throws on a duplicate key.
                    if(NotifsToCancel.ContainsKey(arrow.Type.ToString()))
                        NotifsToCancel.Remove(arrow.Type.ToString());
                    Debug.Log("Scheduling Notification for " + arrow.Type.ToString());
                   
                    arrowNotifMsg = UILoc.Localize("ArrowCraftNotif") + " - " + UILoc.Localize(arrow.Type.ToString() + "ArrowName");
                    // The craft delay is cast to whole seconds for the scheduler, and the payload
                    // is the request's type name and the craft type joined by "||".
                    int arrowid = EtceteraAndroid.scheduleNotification((long)arrow.Delay, "Panem Run", arrowNotifMsg, arrowNotifMsg, request.GetType().Name + "||" + arrow.Type.ToString());
                    NotifsToCancel.Add(arrow.Type.ToString(), arrowid);
                    Debug.Log("Notif ID == " + arrowid);
                    // The start time uses server-corrected time, the same clock updateCrafting
                    // compares against.
                    SaveData.ArrowCrafting.Add(arrow.Type, GameDateTime);

                    bSaveRequired = true;
                    break;
                case ("AttributeType") :
                    PlayerPhysics.AttributeType attrbType = (PlayerPhysics.AttributeType) request;
                    // Attributes follow the same rule: one running craft per type, and a request
                    // for a type already crafting is dropped.
                    if (SaveData.AttribCrafting.ContainsKey(attrbType)) {
                        _craftQueue.Dequeue();
                        continue;
                    }

                    // The upgrade takes the attribute to its next level, the blueprint whose
                    // Delay updateCrafting measures completion with.
                    Craft.Attribute attrb = Craft.GetBlueprint(attrbType, SaveData.GetAttributeLevel(attrbType) + 1);
                    // S T A R T  C R A F T I N G
                    // Deduct Materials
                    foreach (Craft.Element e in attrb.Elements) {
                        SaveData.SpendMaterial(e.Type, e.Amount);
                    }
                    // Start Craft Timer
                    string attrbNotifMsg;
                    if(NotifsToCancel.ContainsKey(attrb.Type.ToString()))
                        NotifsToCancel.Remove(attrb.Type.ToString());
                    Debug.Log("Scheduling Notification for " + attrb.Type.ToString());
                    attrbNotifMsg = UILoc.Localize("AttrbCraftNotif") + " - " + UILoc.Localize(attrb.Type.ToString() + "Name");
                   
                    // Scheduled the same way as arrows, with the type name and attribute joined by
                    // "||" as the payload.
                    int attrbid = EtceteraAndroid.scheduleNotification((long)attrb.Delay, "Panem Run", attrbNotifMsg, attrbNotifMsg, request.GetType().Name + "||" + attrb.Type.ToString());
                    NotifsToCancel.Add(attrb.Type.ToString(), attrbid);
                    Debug.Log("Notif ID == " + attrbid);
                    SaveData.AttribCrafting.Add(attrb.Type, GameDateTime);

                    bSaveRequired = true;
                    break;
                default:
                    break;
            }
            _craftQueue.Dequeue();
        }

        // Listeners hear of the new time after queued crafts have started and before finished ones
        // are claimed.
        if(OnGetTimeSuccessful != null) {
            OnGetTimeSuccessful();
        }

        // Now that all the craft requests have been dispatch, claim all item that have finished the crafting process.
        if (arrowRequest.Count > 0) {
            // Since queued crafts start before finished ones are claimed, a request for a type
            // whose previous craft is finished but not yet claimed is still dropped by the
            // ContainsKey check above.
            bSaveRequired = true;
            for (int i = 0, imax = arrowRequest.Count; i < imax; i++) {
                onCraftComplete(arrowRequest[i]);
            }
            arrowRequest.Clear();
        }

        if (attrbRequest.Count > 0) {
            bSaveRequired = true;
            for (int i = 0, imax = attrbRequest.Count; i < imax; i++) {
                onCraftComplete(attrbRequest[i]);
            }
            attrbRequest.Clear();
        }

        // One save covers every craft started and claimed in this response.
        if (bSaveRequired) {
            _playerSaveData.Save(true);
        }

        // Cleared only at the end, so further GetCurrentTime calls made while this handler runs do
        // not send another request.
        _bRequestingTime = false;
    }

    /// <summary>
    /// Clearing the flag lets the next updateCrafting tick ask again; queued and finished crafts
    /// stay waiting until a time response arrives.
    /// </summary>
    void OnFailure_GetCurrentTime(System.Collections.Hashtable hash) {
        _bRequestingTime = false;
    }

    /// <summary>
    /// Only logs whether the update carried save data; it expects profile.extras to be present.
    /// </summary>
    void OnSuccess_UpdateProfile(PB_Profile profile) {
        if (profile.extras.ContainsKey("save_data")) {
            string data = profile.extras["save_data"] as string;
            if (_bShowLogs)
            {
                Debug.Log("Cloud Save Successful!  \n Data: " + data);
            }
        }
        else {
            if (_bShowLogs)
            {
                Debug.LogWarning("Update Profile returned success, but without Save Data...");
            }
        }
    }

    /// <summary>
    /// Retries the cloud save until the shared count passes the limit, then releases the UI and
    /// goes offline.
    /// </summary>
    void OnFailure_UpdateProfile(System.Collections.Hashtable hash) {
        _retryConnectionCount++;
        if(_retryConnectionCount > LiveTuning.LT_MAX_RETRY_COUNT) {
            OnWaitingForServer(false);
            GoOffline();
        } else {
            SaveData.SaveToCloud();
           }

    }
    /// <summary>
    /// Only logs; nothing else depends on the registration result.
    /// </summary>
    void OnSuccess_RegisterDeviceToken() {
        if (_bShowLogs)
        {
            Debug.LogWarning("Successfully Registered Device Token to PlayBlazer!");
        }
    }
    void OnFailure_RegisterDeviceToken(System.Collections.Hashtable hash) {
        if (_bShowLogs)
        {
            Debug.LogError("Error registering device token for Push Notifcations...");
        }
        if (_bShowLogs)
        {
            PlayblazerManager.PB_DebugLog(hash);
        }
    }
    #endregion
    #region Members

    /// <summary>
    /// Logs the stored identity in with device details, sets the login status from the mode and
    /// starts a game-list refresh and leaderboard fetch. A fresh Hashtable is needed because
    /// AddDeviceDetails uses Add, which throws on duplicate keys.
    /// </summary>
    private void GoOnline() {
        Hashtable addData = new Hashtable();
        AddDeviceDetails(ref addData);
        _retryConnectionCount = 0;
        PlayblazerManager.Instance.SetProfileLogin(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, addData);
        // Only moves matchmaking out of OFFLINE, so a match already in progress keeps its status
        // on reconnect.
        if (_matchmakingStatus == MatchmakingStatus.OFFLINE) {
            _matchmakingStatus = MatchmakingStatus.READY;
        }
        // Mode "fb" means a Facebook login; any other mode is treated as a plain server login.
        _loginState.Status = (PlayblazerManager.USER_LOGIN_MODE == "fb")? UserLoginStatus.LOGGED_IN_FACEBOOK : UserLoginStatus.PB_LOGIN;
        RefreshGameList();
        GetLeaderboards();
    }

    /// <summary>
    /// Setting notifications to OFFLINE ends the polling coroutine, and setting the login status to
    /// OFFLINE makes the API methods here refuse to send requests.
    /// </summary>
    private void GoOffline() {
        OnWaitingForServer(false);
        _notifStatus = NotifcationPollStatus.OFFLINE;
        _loginState.Status = UserLoginStatus.OFFLINE;
    }

    /// <summary>
    /// Logs out of Facebook, clears the cached friends and leaderboards so another account's data
    /// is not shown, then falls back to a guest login.
    /// </summary>
    public void LogoutFBLoginAnon() {
        MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Settings", "FBLogout;LogoutSuccess;" + PlayblazerManager.USER_LOGIN_ID, string.Empty, string.Empty, string.Empty)));
        FacebookLogin.Instance.FB_Logout();
        if(FriendsList != null) FriendsList.Clear();
        if(SortedFriendsList != null) SortedFriendsList.Clear();
        if(Leaderboard.Friends != null) Leaderboard.Friends.Clear();        
        if(Leaderboard.Global  != null) Leaderboard.Global.Clear();        
        Leaderboard.Player = null;
        _loginState.Status = UserLoginStatus.OFFLINE;
        CreateGuestAccountAndLogin();
    }
    
    /// <summary>
    /// Both calls are gated: friends only load for Facebook logins, and leaderboards only when no
    /// leaderboard request is already running.
    /// </summary>
    private void RefreshFriendsAndLeaderboards() {
        int limit = LiveTuning.LT_MAX_FB_FRIEND_COUNT;
        GetFriendsList(0, limit, FacebookFriendsListFilters.all);
        GetLeaderboards();
    }
    
    /// <summary>
    /// Android and iPhone report the OS string as is; any other platform gets an "Other-" prefix.
    /// </summary>
    private static string GetPlatform() {
        switch(Application.platform) {
            case RuntimePlatform.Android:
                return  SystemInfo.operatingSystem;
            case RuntimePlatform.IPhonePlayer:
                return  SystemInfo.operatingSystem;
            default:
                return "Other-" + SystemInfo.operatingSystem;
        }
    }

    private static string GetDeviceModel() {
        return SystemInfo.deviceModel;
    }
    
    /// <summary>
    /// An empty device id becomes "no_device_id", which CreateGuestAccountAndLogin treats as having
    /// no id.
    /// </summary>
    private static string GetDeviceID() {
        string output = DeviceUtility.DeviceUtilityManager.GetDeviceAndroidId();
        
        output = output != string.Empty? output : "no_device_id";
        return output;
    }
    
    /// <summary>
    /// Adds platform, app version, device id, device model and screen resolution to the login data,
    /// with a fallback label for each empty value. Does nothing when given null.
    /// </summary>
    private void AddDeviceDetails(ref Hashtable hashData) {
        if(hashData != null) {
            string platform = GetPlatform ();
            platform        = platform != string.Empty ? platform : "no_platform";
            hashData.Add("platform",    platform);
            
            // The app version comes from the "version" PlayerPrefs key, with "no_version" when
            // missing or empty.
            string app_ver  = PlayerPrefs.GetString("version", "no_version");
            app_ver         = app_ver != string.Empty ? app_ver : "no_version";
            hashData.Add("app_ver",     app_ver);
            
            string device_id= GetDeviceID ();
            hashData.Add("device_id",   device_id);

            string oem_str = GetDeviceModel ();
            oem_str = oem_str != string.Empty ? oem_str : "no_oem_str";
            hashData.Add("oem_str", oem_str);

            string screenSize = string.Format("{0}x{1}", Screen.width, Screen.height);
            screenSize = screenSize != string.Empty ? screenSize : "no_screen_resolution";
            hashData.Add("screen_resolution", screenSize);
        }
    }

    /// <summary>
    /// Only starts the Facebook login; the server side follows from the fbUserLogin callback.
    /// </summary>
    public void CreateFacebookAccountAndLogin() {
        OnWaitingForServer(true);
        FacebookLogin.Instance.FB_Login();
    }
    
    /// <summary>
    /// A guest profile is keyed by the device id; without a usable id the game goes offline rather
    /// than sending a request.
    /// </summary>
    private void CreateGuestAccountAndLogin() {
        OnWaitingForServer(true);
        string deviceId = GetDeviceID();
        if(!string.IsNullOrEmpty(deviceId) && deviceId != "no_device_id") {
            PlayblazerManager.Instance.CreateProfile(deviceId, "guest", null);
        } else {
            GoOffline();
        }
    }

    #region Long Poll Data Clearing Methods
    /// <summary>
    /// Resets the cached move to -1 sentinels and drops the bonus list. It expects MatchScoreBonus
    /// to be non-null, since it calls Clear before nulling it.
    /// </summary>
    private void ClearCachedMoveData() {
        PersistentData.MatchScore = -1;
        PersistentData.MatchSparksCollected = -1;
        PersistentData.MatchDistance = -1;
        PersistentData.MatchScoreBonus.Clear();
        PersistentData.MatchScoreBonus = null;
    }
    #endregion

    #endregion

    #region API Methods

    /// <summary>
    /// The game list is rebuilt by fetching the whole profile; returns false and sends nothing
    /// while offline.
    /// </summary>
    public bool RefreshGameList() {
        bool bResult = (_loginState.Status != UserLoginStatus.OFFLINE);
        if(bResult) {
            PlayblazerManager.Instance.GetProfile(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE);
        }
        return bResult;
    }
    
    /// <summary>
    /// Returns false without sending when matchmaking is not available; otherwise
    /// OnSuccess_GetRandomUsers continues the flow.
    /// </summary>
    public bool StartGameWithRandomUser() {
        bool bResult = IsMatchmakingAvailable();
        if(bResult) {
            _matchmakingStatus = MatchmakingStatus.SEARCHING_FOR_OPPONENT;
            PlayblazerManager.Instance.GetRandomUsers(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, MAX_RANDOM_USER_RETURN, "level", 3, 7, true);
            OnWaitingForServer(true);
        }
        return bResult;
    }
    
    /// <summary>
    /// The user must be non-null, and must have a mode and id; on success the same challenge check
    /// as random matchmaking follows.
    /// </summary>
    public bool StartMatchWithUser(PB_Profile user) {
        bool bResult = IsMatchmakingAvailable();
        bResult &= LoginStatus != UserLoginStatus.OFFLINE;
        bResult &= !string.IsNullOrEmpty(user.mode);
        bResult &= !string.IsNullOrEmpty(user.userId);
        if(bResult) {
            _matchmakingStatus = MatchmakingStatus.CHECKING_CAN_PLAY;
            PersistentData.Opponent = user;
            PlayblazerManager.Instance.CheckChallengePossiblity(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, user.userId, user.mode);
            OnWaitingForServer(true);
        }
        return bResult;
    }
    
    /// <summary>
    /// Caches the move in PersistentData first so the failure handlers can resend it. The
    /// matchmaking status decides the request: a first move starts a new challenge, a reply answers
    /// the stored session, and any other status sends nothing and returns false.
    /// </summary>
    public bool SendMove(int score, int sparksCollected, int distance, List<ScoreBonus> scoreBonus) {
        Hashtable addData = new Hashtable();
        addData.Add("distance", distance.ToString());
            
        // Read before the status check, so PersistentData.Opponent must be set even when sending a
        // reply.
        string opponentUserID = PersistentData.Opponent.userId;
        string opponentMode   = PersistentData.Opponent.mode;
        string sessionID      = PersistentData.SessionID;
        bool bResult = false;   // Starts assuming false

        PersistentData.MatchScore = score;
        PersistentData.MatchSparksCollected = sparksCollected;
        PersistentData.MatchDistance = distance; 
        PersistentData.MatchScoreBonus = scoreBonus;
        switch(_matchmakingStatus) {
            case MatchmakingStatus.WAITING_FOR_SEND_FIRST_MOVE:
                if(!string.IsNullOrEmpty(opponentUserID) && !string.IsNullOrEmpty(opponentMode)) {
                    PlayblazerManager.Instance.SendNewChallenge(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, opponentUserID, opponentMode, score.ToString(), addData, true);
                    bResult = true;
                } else {
                    PlayblazerManager.PB_DebugLog(string.Format("ERR: Couldn't send move because a required field was missing. opponentID: {0} - opponentMode: {1}", opponentUserID, opponentMode));
                }
                break;
            case MatchmakingStatus.WAITING_FOR_SEND_REPLY:
                if(!string.IsNullOrEmpty(sessionID)) {
                    PlayblazerManager.Instance.SendChallengeReply(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, sessionID, score.ToString(), addData, true);
                    bResult = true;
                } else {
                    PlayblazerManager.PB_DebugLog(string.Format("ERR: Couldn't send move because a required field was missing. sessionID: {0}", sessionID));
                }
                break;
        }
        
        // The UI waits only when a request was actually sent.
        OnWaitingForServer(bResult);
        
        return bResult;
    }
    
    /// <summary>
    /// Deleting the session on the server; the delete handlers refresh the game list whether it
    /// succeeds or fails.
    /// </summary>
    private void PermanentlyQuitMatch(string sessionID) {
        PlayblazerManager.Instance.DeleteSession(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, sessionID);
    }
    
    public void PermanentlyQuitMatch(Async.MatchData match) {
        PermanentlyQuitMatch(match.SessionID);
    }

    /// <summary>
    /// A login counts as cached once "GenderSelected" holds a nonzero value; a missing key reads as
    /// 0.
    /// </summary>
    public static bool IsLoginCached()
    {
        if (PlayerPrefs.GetInt("GenderSelected", 0) == 0)
        {
            return false;
        }
        return true;
    }

    #endregion

    #region Time Estimation

    /// <summary>
    /// Offline, the device clock stands in for server time: the success handler runs at once with
    /// the current UTC time, so the offset becomes about zero and queued crafts still start.
    /// </summary>
    public void GetCurrentTime() {
        if (LoginStatus == UserLoginStatus.OFFLINE) {
            OnSuccess_GetCurrentTime(0, DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff"));
            return;
        }

        // Only one server time request is kept in flight.
        if (!_bRequestingTime) {
            _bRequestingTime = true;
            PlayblazerManager.Instance.GetCurrentTime(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE);
        }
    }

    /// <summary>
    /// Queues a craft type once, whatever the number of taps, and asks for time; the craft starts
    /// in OnSuccess_GetCurrentTime.
    /// </summary>
    public void GetCurrentTime(System.Enum craftType) {
        if (!_craftQueue.Contains(craftType)) {
            _craftQueue.Enqueue(craftType);
        }
        GetCurrentTime();
    }

    #endregion

    #region Facebook Responses
    /// <summary>
    /// Releases the waiting UI and reports the profile fetch as failed, so screens waiting on login
    /// can move on.
    /// </summary>
    void fbNetworkError() {
        if(OnWaitingForServer != null) {
            OnWaitingForServer(false);
        }
        if(OnGetProfileDetails != null) {
            OnGetProfileDetails(false);
        }
    }
    
    /// <summary>
    /// Handled like a network error: the UI stops waiting and the profile fetch is reported as
    /// failed.
    /// </summary>
    void fbUserLoginFailed(string error) {
        if (_bShowLogs)
        {
            Debug.Log("FB Login Failed.  Error: " + error);
        }
        if(OnWaitingForServer != null) {
            OnWaitingForServer (false);
        }
        if(OnGetProfileDetails != null) {
            OnGetProfileDetails(false);
        }	
    }
    
    void fbUserLogout() {}
    
    /// <summary>
    /// A completed Facebook login is mapped to a server profile by the Facebook id.
    /// </summary>
    void fbUserLogin() {
        PB_LoginAsFacebookUser(FacebookLogin.GetFB_ID());
    }
    
    /// <summary>
    /// Both re-auth outcomes only resend the current access token to the server.
    /// </summary>
    void fbUserLoginWithReAuth() {
        fbSetToken();
    }
    
    void fbUserLoginWithoutReAuth() {
        fbSetToken();
    }

    /// <summary>
    /// Any failed Facebook app request shows the generic server error popup.
    /// </summary>
    void fbAppRequestFailed() {
        UIManager.Instance.RequestPopup(PopupData.SERVER_ERROR);
    }
    #endregion

    #region OnEvents

    /// <summary>
    /// Friends can only be requested once the login status is LOGGED_IN_FACEBOOK, so the status is
    /// set before the request.
    /// </summary>
    void OnSuccess_SetFacebookToken() {
        // FINALLY, we may choose to grab the friends from this user
        _loginState.Status = UserLoginStatus.LOGGED_IN_FACEBOOK;
        
        int limit = LiveTuning.LT_MAX_FB_FRIEND_COUNT;
        GetFriendsList(0, limit, FacebookFriendsListFilters.all);
    }
    
    void OnFailure_SetFacebookToken(System.Collections.Hashtable hash) {
    }

    #region ApiGetFriends

    /// <summary>
    /// Copies the list, sorts it by name, then moves registered friends to SortedFriendsList.
    /// Listeners are told before the request gate is reopened.
    /// </summary>
    void OnSuccess_GetFriendList(List<PB_Friend> friends) {
        FriendsList = new List<PB_Friend>(friends);
        // First names are compared only when both are non-empty, and last names only when that
        // comparison gives 0 and both are non-empty. A friend with no names compares equal to
        // everyone, so their position is not fixed.
        FriendsList.Sort(delegate(PB_Friend x, PB_Friend y) {
            int comparison = 0;
            if (!string.IsNullOrEmpty(x.first_name) && !string.IsNullOrEmpty(y.first_name)) {
                comparison = x.first_name.CompareTo(y.first_name);
            }
            if (comparison == 0 && (!string.IsNullOrEmpty(x.last_name) && !string.IsNullOrEmpty(y.last_name))) {
                comparison = x.last_name.CompareTo(y.last_name);
            }
            return comparison;
        });

        SortedFriendsList = new List<PB_Friend>();
        // Moving an item shifts the rest down, so the index steps back to avoid skipping the next
        // friend; both lists keep the sorted order.
        for (int i = 0; i < FriendsList.Count; i++) {
            if (!string.IsNullOrEmpty(FriendsList[i].status) && FriendsList[i].status != "unregistered") {
                SortedFriendsList.Add(FriendsList[i]);
                FriendsList.RemoveAt(i);
                i--;
            }
        }
        if (OnFriendsListUpdated != null) {
            OnFriendsListUpdated(true);
        }
        _bCanRequestFriends = true;
    }

    void OnFailure_GetFriendList(System.Collections.Hashtable obj) {
        if (OnFriendsListUpdated != null) {
            OnFriendsListUpdated(false);
        }
        _bCanRequestFriends = true;
    }

    #endregion

    #endregion
    
    #region API Methods - User Registration, Facebook Login

    /// <summary>
    /// With no login mode a Facebook profile is created directly. Any other mode is migrated to
    /// Facebook, with the target cached for the migration handlers. A profile already in Facebook
    /// mode gets no request.
    /// </summary>
    public void PB_LoginAsFacebookUser(string userID) {
        if (string.IsNullOrEmpty(PlayblazerManager.USER_LOGIN_MODE))
        {
            PlayblazerManager.Instance.CreateProfile(userID, "fb", null);
        }
        else if (PlayblazerManager.USER_LOGIN_MODE != "fb")
        {
            cachedUserID = userID;
            cachedUserMode = "fb";
            PlayblazerManager.Instance.MigrateProfile(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, userID, "fb");
        }
    }

    /// <summary>
    /// Returns false and sends nothing unless the login is Facebook; a request already in flight is
    /// also skipped, though true is still returned.
    /// </summary>
    public bool GetFriendsList(int startIndex, int limit, FacebookFriendsListFilters filter) {
        bool bResult = (_loginState.Status == UserLoginStatus.LOGGED_IN_FACEBOOK);
        if(bResult) {
            getFriendsList(startIndex, limit, filter);
        }
        return bResult;
    }

    private void getFriendsList(int startIndex, int limit, FacebookFriendsListFilters filter) {
        if (_bCanRequestFriends)
        {
            _bCanRequestFriends = false;
            PlayblazerManager.Instance.GetFriendList(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, startIndex, limit, filter.ToString());
        }
    }

    /// <summary>
    /// Without an access token no request is sent.
    /// </summary>
    private void fbSetToken() {
        string fbAccessToken = FacebookLogin.Instance.AccessToken;
        if(!string.IsNullOrEmpty(fbAccessToken)) {
            PlayblazerManager.Instance.SetFacebookToken(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, fbAccessToken, 3600);
        }
    }

    #endregion
    
    #region API Methods - Leaderboards

    /// <summary>
    /// Clears the poll flag, then asks for the district and score leaderboards. Returns true
    /// whenever online and ready, even when the request gate skips the actual request.
    /// </summary>
    public bool GetLeaderboards() {
        shouldRequestLeaderboard = false;
        if(LoginStatus != UserLoginStatus.OFFLINE && _leaderboardStatus == LeaderboardStatus.READY) {
            if (_bCanRequestLeaderboard)
            {
                _bCanRequestLeaderboard = false;
                _leaderboardStatus = LeaderboardStatus.SCORE_PENDING;
                int limit = LiveTuning.LT_MAX_LEADERBOARD_COUNT;
                PlayblazerManager.Instance.GetGlobalLeaderboard("district", 12);
                PlayblazerManager.Instance.GetUserLeaderboard(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, "best", limit);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Second step of the chain; sent from the score success handler once it sets the status back
    /// to READY.
    /// </summary>
    public bool GetDistanceLeaderboards() {
        if(LoginStatus != UserLoginStatus.OFFLINE && _leaderboardStatus == LeaderboardStatus.READY) {
            _leaderboardStatus = LeaderboardStatus.DISTANCE_PENDING;
            int limit = LiveTuning.LT_MAX_LEADERBOARD_COUNT;
            PlayblazerManager.Instance.GetUserLeaderboard(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, "distance", limit);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the district data's full list is stored; a null response is ignored.
    /// </summary>
    private void OnGetDistrictLeaderboardSuccess(PB_GlobalLeaderboard data) {
        if(data != null) {
            Leaderboard.District  = data.all;
            if(OnDistrictLeaderboardUpdated != null) {
                OnDistrictLeaderboardUpdated();
            }
        }
    }

    /// <summary>
    /// The pending status tells which request this response belongs to: score data fills the
    /// global, friend and player entries, and distance data fills only the friends-by-distance
    /// list.
    /// </summary>
    private void OnGetUserLeaderboardSuccess(PB_UserLeaderboard data) {
        if(data != null) {
            if(_leaderboardStatus == LeaderboardStatus.SCORE_PENDING) {
                Leaderboard.Global  = data.global;
                Leaderboard.Friends = data.friends;
                Leaderboard.Player  = data.you;
                if(OnLeaderboardUpdated != null) {
                    OnLeaderboardUpdated();
                }
            } else if(_leaderboardStatus == LeaderboardStatus.DISTANCE_PENDING) {
                Leaderboard.FriendsDistance = data.friends;
            }
        }

        // A score response moves on to the distance request and keeps the request gate closed. A
        // distance response or a null response ends the chain and reopens the gate.
        if(_leaderboardStatus == LeaderboardStatus.SCORE_PENDING && data != null) {
            _leaderboardStatus = LeaderboardStatus.READY;
            GetDistanceLeaderboards();
        } else {
            _leaderboardStatus = LeaderboardStatus.READY;
            _bCanRequestLeaderboard = true;
        }        
    }

    /// <summary>
    /// Reopens both the gate and the status so the next GetLeaderboards can try again.
    /// </summary>
    private void OnGetUserLeaderboardFailure(System.Collections.Hashtable error) {
        _bCanRequestLeaderboard = true;
        PlayblazerManager.PB_DebugLog("GetUserLeaderboard failed: ");
        PlayblazerManager.PB_DebugLog(error);
        _leaderboardStatus = LeaderboardStatus.READY;
    }

    /// <summary>
    /// Reopens the request gate but leaves the leaderboard status as it is, which the user
    /// leaderboard handlers manage.
    /// </summary>
    private void OnGetDistrictLeaderboardFailure(System.Collections.Hashtable error) {
        _bCanRequestLeaderboard = true;
        PlayblazerManager.PB_DebugLog("GetDistrictLeaderboard failed: ");
        PlayblazerManager.PB_DebugLog(error);
    }
    
    #endregion
    
    #region API Methods - Gifts

    /// <summary>
    /// Refuses requests made within LiveTuning.LT_GIFT_REQUEST_DELAY seconds of the last one. For
    /// example, with a 300 s delay a request 120 s after the last returns false, and one 301 s
    /// after is sent.
    /// </summary>
    public bool AskForGift() {
        if ((DateTime.UtcNow - _lastGiftRequest).TotalSeconds < LiveTuning.LT_GIFT_REQUEST_DELAY) {
            return false;
        }
        PlayblazerManager.Instance.SendGiftRequest(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, string.Empty, 3600);
        _lastGiftRequest = DateTime.UtcNow;
        return true;
    }

    void OnSuccess_SendGiftRequest(string value) {
        if (OnRequestGiftSuccessful != null) {
            OnRequestGiftSuccessful();
        }
    }

    void OnFailure_SendGiftRequest(System.Collections.Hashtable error) {
    }

    /// <summary>
    /// Asks for the first 20 outstanding gift requests in ascending order; the list reaches
    /// listeners through OnGiftRequestsInitialized.
    /// </summary>
    void AskForOutstandingGiftRequests() {
        PlayblazerManager.Instance.GetGiftRequests(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, 0, 20, "asc");
    }

    void OnFailure_GetGiftRequest(Hashtable error) {
        if (_bShowLogs)
        {
            Debug.Log("Gift Request Failure");
        }
        PlayblazerManager.PB_DebugLog(error);
    }

    void OnSuccess_GetGiftRequest(List<PB_GiftRequest> gifts) {
        if (OnGiftRequestsInitialized != null) {
            OnGiftRequestsInitialized(gifts);
        }
    }
    
    /// <summary>
    /// Accepting replies with a "gift" and "accept" and records an analytics event; denying sends
    /// no gift and "deny".
    /// </summary>
    public void RespondToGiftRequest(string gid, bool response) {
        string gifts;
        string request;

        if (response) {
            if (_bShowLogs)
            {
                Debug.Log("Request accepted");
            }
            gifts = "gift";
            request = "accept";
            MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Craft_Arrows_Help", "Sent_Success", string.Empty, string.Empty, string.Empty)));
        } else {
            if (_bShowLogs)
            {
                Debug.Log("Request from denied");
            }
            gifts = null;
            request = "deny";
        }

        PlayblazerManager.Instance.ReplyGiftRequest(PlayblazerManager.USER_LOGIN_ID, PlayblazerManager.USER_LOGIN_MODE, gid, gifts, request);
    }
    
    /// <summary>
    /// Rolls once to choose a rarity tier, then gives the material of that tier the player owns
    /// least. For example, with common 0.6 and uncommon 0.3 the thresholds are 0.6 and 0.9, so a
    /// roll of 0.75 picks among Net, Solenoid and Coal.
    /// </summary>
    public static Craft.MaterialType GetGift() {
        float common    = LiveTuning.LT_SPAWN_COMMON_PERCENT;
        float uncommon  = (common + LiveTuning.LT_SPAWN_UNCOMMON_PERCENT);
        float roll      = UnityEngine.Random.Range(0f, 1f);

        List<Craft.MaterialType> choices = new List<Craft.MaterialType>();
        if(roll < common) {
            choices.Add(Craft.MaterialType.Bread);
            choices.Add(Craft.MaterialType.Metal);
            choices.Add(Craft.MaterialType.Wood);
        } else if(roll >= common && roll < uncommon) {
            choices.Add(Craft.MaterialType.Net);
            choices.Add(Craft.MaterialType.Solenoid);
            choices.Add(Craft.MaterialType.Coal);
        } else {
            choices.Add(Craft.MaterialType.Katniss);
            choices.Add(Craft.MaterialType.Primrose);
            choices.Add(Craft.MaterialType.Rue);
        }

        // Sorted by owned count, lowest first; when counts tie, List.Sort does not keep the listed
        // order, so which tied material is returned is not fixed.
        choices.Sort(compareMaterialCount);

        return choices[0];
    }

    /// <summary>
    /// Orders materials by how many the player owns, using the static save data.
    /// </summary>
    private static int compareMaterialCount(Craft.MaterialType x, Craft.MaterialType y) {
        return _playerSaveData.GetMaterialCount(x).CompareTo(_playerSaveData.GetMaterialCount(y));
    }

    void OnSuccess_ReplyGiftRequest() {
        if (_bShowLogs)
        {
            Debug.Log("Reply Gift Request completed successfully");
        }
    }

    void OnFailure_ReplyGiftRequest(System.Collections.Hashtable error) {
        if (_bShowLogs)
        {
            Debug.Log("Reply Gift Request failed");
        }
    }
    
    #endregion

    public ItemShop.Item getItem(string itemName)
    {
        return null;
    }

}
