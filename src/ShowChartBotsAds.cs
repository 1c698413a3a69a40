/*
 * Requests a Chartboost interstitial at the default location when the object starts, unless one
 * has already been displayed, and listens for the SDK's ad callbacks while the component is
 * enabled. OnEnable and OnDisable add and remove the same handlers, and Unity calls OnEnable
 * before Start, so they are in place before the request. Most handlers only log. The interstitial
 * handlers share two static flags and the music volume: display sets shownAdd, clears
 * chartBoostPause and silences the music, while close sets chartBoostPause and, like dismiss,
 * restores the music to 0.5 unless musicMuted is set.
 */
using UnityEngine;


public class ShowChartBotsAds : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives this component; once true, no later ShowChartBotsAds instance
    /// requests another interstitial for the rest of the run.
    /// </summary>
    public static bool shownAdd = false;
    /// <summary>
    /// True only from an interstitial closing until the next one displays; nothing in this class
    /// reads it.
    /// </summary>
    public static bool chartBoostPause = false;

    /// <summary>
    /// Runs once per component, after OnEnable has subscribed the handlers.
    /// </summary>
    void Start()
    {
        ShowAd();
    }

    /// <summary>
    /// Only requests the ad; shownAdd is set in didDisplayInterstitial, so a request that fails to
    /// load leaves it false and a later Start tries again.
    /// </summary>
    void ShowAd()
    {

        // Because the flag is static, this check covers every instance and every scene load for
        // the run.
        if (!shownAdd)
        {
            // CBLocation.Default is the only location used; the outcome arrives through the
            // handlers subscribed in OnEnable.
            ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
            Debug.Log("ShowChartBotsAds CBPlugin  ######################################################");
        }
    }

    #region monobahviour

    /// <summary>
    /// Each handler added here has a matching removal in OnDisable, so a disabled or destroyed
    /// component stops receiving SDK callbacks; adding one without removing it would leave a stale
    /// subscription, and re-enabling would call it twice.
    /// </summary>
    void OnEnable()
    {
        Debug.Log("ShowChartBotsAds CBPlugin  SetupDelegates ");
        ChartboostSDK.Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
        ChartboostSDK.Chartboost.didDismissInterstitial += didDismissInterstitial;
        ChartboostSDK.Chartboost.didCloseInterstitial += didCloseInterstitial;
        ChartboostSDK.Chartboost.didClickInterstitial += didClickInterstitial;
        ChartboostSDK.Chartboost.didCacheInterstitial += didCacheInterstitial;
        ChartboostSDK.Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
        ChartboostSDK.Chartboost.didDisplayInterstitial += didDisplayInterstitial;


        ChartboostSDK.Chartboost.didFailToLoadMoreApps += didFailToLoadMoreApps;
        ChartboostSDK.Chartboost.didDismissMoreApps += didDismissMoreApps;
        ChartboostSDK.Chartboost.didCloseMoreApps += didCloseMoreApps;
        ChartboostSDK.Chartboost.didClickMoreApps += didClickMoreApps;
        ChartboostSDK.Chartboost.didCacheMoreApps += didCacheMoreApps;
        ChartboostSDK.Chartboost.didDisplayMoreApps += didDisplayMoreApps;
        ChartboostSDK.Chartboost.didFailToRecordClick += didFailToRecordClick;


        ChartboostSDK.Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        ChartboostSDK.Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
        ChartboostSDK.Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
        ChartboostSDK.Chartboost.didClickRewardedVideo += didClickRewardedVideo;
        ChartboostSDK.Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
        ChartboostSDK.Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        ChartboostSDK.Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;


        ChartboostSDK.Chartboost.didCacheInPlay += didCacheInPlay;
        ChartboostSDK.Chartboost.didFailToLoadInPlay += didFailToLoadInPlay;
        ChartboostSDK.Chartboost.didPauseClickForConfirmation += didPauseClickForConfirmation;
        ChartboostSDK.Chartboost.willDisplayVideo += willDisplayVideo;
    }


    /// <summary>
    /// Mirrors OnEnable handler for handler; keep the two lists in step when adding callbacks.
    /// </summary>
    void OnDisable()
    {
        ChartboostSDK.Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
        ChartboostSDK.Chartboost.didDismissInterstitial -= didDismissInterstitial;
        ChartboostSDK.Chartboost.didCloseInterstitial -= didCloseInterstitial;
        ChartboostSDK.Chartboost.didClickInterstitial -= didClickInterstitial;
        ChartboostSDK.Chartboost.didCacheInterstitial -= didCacheInterstitial;
        ChartboostSDK.Chartboost.shouldDisplayInterstitial -= shouldDisplayInterstitial;
        ChartboostSDK.Chartboost.didDisplayInterstitial -= didDisplayInterstitial;

        ChartboostSDK.Chartboost.didFailToLoadMoreApps -= didFailToLoadMoreApps;
        ChartboostSDK.Chartboost.didDismissMoreApps -= didDismissMoreApps;
        ChartboostSDK.Chartboost.didCloseMoreApps -= didCloseMoreApps;
        ChartboostSDK.Chartboost.didClickMoreApps -= didClickMoreApps;
        ChartboostSDK.Chartboost.didCacheMoreApps -= didCacheMoreApps;
        ChartboostSDK.Chartboost.didDisplayMoreApps -= didDisplayMoreApps;
        ChartboostSDK.Chartboost.didFailToRecordClick -= didFailToRecordClick;


        ChartboostSDK.Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
        ChartboostSDK.Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
        ChartboostSDK.Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
        ChartboostSDK.Chartboost.didClickRewardedVideo -= didClickRewardedVideo;
        ChartboostSDK.Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
        ChartboostSDK.Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        ChartboostSDK.Chartboost.didDisplayRewardedVideo -= didDisplayRewardedVideo;


        ChartboostSDK.Chartboost.didCacheInPlay -= didCacheInPlay;
        ChartboostSDK.Chartboost.didFailToLoadInPlay -= didFailToLoadInPlay;
        ChartboostSDK.Chartboost.didPauseClickForConfirmation -= didPauseClickForConfirmation;
        ChartboostSDK.Chartboost.willDisplayVideo -= willDisplayVideo;
    }
    #endregion




    #region Interstitials

    /// <summary>
    /// Logs only, so shownAdd stays false and the next Start requests again.
    /// </summary>
    void didFailToLoadInterstitial(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
    {
        Debug.Log(string.Format("ShowChartBotsAds CBPlugin didFailToLoadInterstitial: {0} at location {1}", error, location));
    }


    /// <summary>
    /// Restores the music like didCloseInterstitial but leaves chartBoostPause unchanged.
    /// </summary>
    void didDismissInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("ShowChartBotsAds CBPlugin didDismissInterstitial: " + location);
        // The music comes back at 0.5 unless the player muted it in the options menu.
        if (PlayerPrefs.GetInt("musicMuted", 0) == 0)
            AudioManager.Instance.VolumeMusic = 0.5f;
    }


    void didCloseInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("ShowChartBotsAds CBPlugin didCloseInterstitial: " + location);
        // Set only on close, marking that the interstitial has ended; didDisplayInterstitial
        // clears it.
        chartBoostPause = true;
        // Same volume rule as didDismissInterstitial, so either callback alone brings the music
        // back.
        if (PlayerPrefs.GetInt("musicMuted", 0) == 0)
            AudioManager.Instance.VolumeMusic = 0.5f;

    }


    void didClickInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("ShowChartBotsAds CBPlugin didClickInterstitial: " + location);
    }


    /// <summary>
    /// Caching is logged only; ShowAd does not wait for it before requesting.
    /// </summary>
    void didCacheInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("ShowChartBotsAds CBPlugin didCacheInterstitial: " + location);
    }


    /// <summary>
    /// Returning true lets the SDK display every interstitial at any location; the empty string
    /// appended to the log adds nothing.
    /// </summary>
    bool shouldDisplayInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("ShowChartBotsAds CBPlugin shouldDisplayInterstitial @" + location + " : " + "");
        return true;
    }


    void didDisplayInterstitial(ChartboostSDK.CBLocation location)
    {
        // Set on display rather than on request, so only an ad that actually appeared stops later
        // requests.
        shownAdd = true;
        Debug.Log("ShowChartBotsAds CBPlugin  didDisplayInterstitial: " + location);
        // Writes only when the music is audible. The close and dismiss handlers restore it unless
        // musicMuted is 1.
        if (AudioManager.Instance.VolumeMusic > 0)
        {
            AudioManager.Instance.VolumeMusic = 0f;
        }
        // Cleared on display so a flag left over from the previous close does not carry into this
        // ad.
        chartBoostPause = false;
    }
    #endregion


    #region More Apps

    /// <summary>
    /// The More Apps handlers below only log; none touches the flags or the music.
    /// </summary>
    void didFailToLoadMoreApps(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
    {
        Debug.Log(string.Format("ShowChartBotsAds CBPlugin didFailToLoadMoreApps: {0} at location: {1}", error, location));
    }


    void didDismissMoreApps(ChartboostSDK.CBLocation location)
    {
        Debug.Log(string.Format("ShowChartBotsAds CBPlugin didDismissMoreApps at location: {0}", location));
    }


    void didCloseMoreApps(ChartboostSDK.CBLocation location)
    {
        Debug.Log(string.Format("ShowChartBotsAds CBPlugin ShowChartBotsAds CBPlugin didCloseMoreApps at location: {0}", location));
    }


    void didClickMoreApps(ChartboostSDK.CBLocation location)
    {
        Debug.Log(string.Format("ShowChartBotsAds CBPlugin didClickMoreApps at location: {0}", location));
    }


    void didCacheMoreApps(ChartboostSDK.CBLocation location)
    {
        Debug.Log(string.Format("ShowChartBotsAds CBPlugin didCacheMoreApps at location: {0}", location));
    }


    void didDisplayMoreApps(ChartboostSDK.CBLocation location)
    {
        Debug.Log("ShowChartBotsAds CBPlugin didDisplayMoreApps: " + location);
    }


    /// <summary>
    /// Click-recording failures are logged with their error and otherwise ignored.
    /// </summary>
    void didFailToRecordClick(ChartboostSDK.CBLocation location, ChartboostSDK.CBClickError error)
    {
        Debug.Log(string.Format("ShowChartBotsAds CBPlugin didFailToRecordClick: {0} at location: {1}", error, location));
    }
    #endregion


    #region Rewarded Videos

    /// <summary>
    /// Rewarded video handlers only log; didCompleteRewardedVideo reports the reward amount but
    /// grants nothing.
    /// </summary>
    void didFailToLoadRewardedVideo(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
    {
        Debug.Log(string.Format("didFailToLoadRewardedVideo: {0} at location {1}", error, location));
    }


    void didDismissRewardedVideo(ChartboostSDK.CBLocation location)
    {
        Debug.Log("ShowChartBotsAds CBPlugin didDismissRewardedVideo: " + location);
    }


    void didCloseRewardedVideo(ChartboostSDK.CBLocation location)
    {
        Debug.Log("ShowChartBotsAds CBPlugin didCloseRewardedVideo: " + location);
    }


    void didClickRewardedVideo(ChartboostSDK.CBLocation location)
    {
        Debug.Log("ShowChartBotsAds CBPlugin didClickRewardedVideo: " + location);
    }


    void didCacheRewardedVideo(ChartboostSDK.CBLocation location)
    {
        Debug.Log("ShowChartBotsAds CBPlugin didCacheRewardedVideo: " + location);
    }


    void didCompleteRewardedVideo(ChartboostSDK.CBLocation location, int reward)
    {
        Debug.Log(string.Format("ShowChartBotsAds CBPlugin didCompleteRewardedVideo: reward {0} at location {1}", reward, location));
    }


    void didDisplayRewardedVideo(ChartboostSDK.CBLocation location)
    {
        Debug.Log("ShowChartBotsAds CBPlugin didDisplayRewardedVideo: " + location);
    }
    #endregion


    // InPlay
    #region InPlay

    void didCacheInPlay(ChartboostSDK.CBLocation location)
    {
        // Logged only, like the InPlay failure case below.
        Debug.Log("ShowChartBotsAds CBPlugin didCacheInPlay called: " + location);
    }


    void didFailToLoadInPlay(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
    {
        Debug.Log(string.Format("ShowChartBotsAds CBPlugin didFailToLoadInPlay: {0} at location: {1}", error, location));
    }
    #endregion


    #region Native Banners

    /// <summary>
    /// Takes no location, unlike the other callbacks; logged only.
    /// </summary>
    void didPauseClickForConfirmation()
    {
        Debug.Log("ShowChartBotsAds CBPlugin didPauseClickForConfirmation called");
    }
    #endregion


    #region video events

    /// <summary>
    /// Logged only; the music is silenced in didDisplayInterstitial, not here.
    /// </summary>
    void willDisplayVideo(ChartboostSDK.CBLocation location)
    {
        Debug.Log("ShowChartBotsAds CBPlugin willDisplayVideo: " + location);
    }
    #endregion
}
