using UnityEngine;


using Welderix.Util;

using GreedyGame.Runtime;
using GreedyGame.Runtime.Common;

public class AdManager : MonoBehaviour {
	public const int AD_COUNT_VIDEO = 3;

	//AdColony
	public const string ADC_APPID_IOS = "YOUR_ADCOLONY_APP_ID_IOS";
	public const string ADC_ZONEID_IOS = "YOUR_ADCOLONY_ZONE_ID_IOS";
	public const string ADC_APPID_AND = "YOUR_ADCOLONY_APP_ID_ANDROID";
	public const string ADC_ZONEID_AND = "YOUR_ADCOLONY_ZONE_ID_ANDROID";
	public const string ADC_APPID_AMZ = "YOUR_ADCOLONY_APP_ID_AMAZON";
	public const string ADC_ZONEID_AMZ = "YOUR_ADCOLONY_ZONE_ID_AMAZON";

	//Chartboost
	public const string CB_APPID_IOS = "YOUR_CHARTBOOST_APP_ID_IOS";
	public const string CB_APPSIG_IOS = "YOUR_CHARTBOOST_APP_SIGNATURE_IOS";
	public const string CB_APPID_AND = "YOUR_CHARTBOOST_APP_ID_ANDROID";
	public const string CB_APPSIG_AND = "YOUR_CHARTBOOST_APP_SIGNATURE_ANDROID";
	public const string CB_APPID_AMZ = "YOUR_CHARTBOOST_APP_ID_AMAZON";
	public const string CB_APPSIG_AMZ = "YOUR_CHARTBOOST_APP_SIGNATURE_AMAZON";

	private static bool _oldDevice = false;

	//ad priorities
	static private int _adCount = 0;

	public void Initialize() {
		_adCount = 0;
	}
	
	// - Greedy GameAds
	
	public static void ShowFloatAd(string floatID) {
		GreedyAdManager.Instance.FetchAdHead(floatID);
	}
	
	public static void RemoveFloatAd() {
		GreedyAdManager.Instance.RemoveAllAdHead();
	}

	public static void AttemptShowAd(string tag) {
		
		if (GameManager.SaveData.TutorialSpinMiniGame) {
			Debug.Log("SPIN TUTORIAL NOT FINISHED, NO ADS!");
			return;
		}
		
	}

	public static void ShowAd_AdColonyVideo() {

		string AD_ZONE = null;
#if UNITY_IPHONE
		AD_ZONE = ADC_ZONEID_IOS;
#elif UNITY_ANDROID
		AD_ZONE = ADC_ZONEID_AND;
#else
		AD_ZONE = ADC_ZONEID_AMZ;
#endif
	
	}

	public static void ShowAd_AdColonyVideoOffer(bool prePopup, bool postPopup) {

		string AD_ZONE = null;
#if UNITY_IPHONE
		AD_ZONE = ADC_ZONEID_IOS;
#elif UNITY_ANDROID
		AD_ZONE = ADC_ZONEID_AND;
#else
		AD_ZONE = ADC_ZONEID_AMZ;
#endif
	
	}

	void OnAdComplete_AdColonyVideo() {
		Debug.Log("OnAdComplete - AdColonyVideo");
		
		// --- only un-mute if mute is not set via options menu...
		if (PlayerPrefs.GetInt("musicMuted", 0) == 0) {
			AudioManager.Instance.VolumeMusic = 0.5f;
		}
	}

	void OnAdComplete_AdColonyVideoOffer(bool success, string name, int amount) {
		Debug.Log("OnAdComplete - Ad Colony Video Offer");
		
		// --- only un-mute if mute is not set via options menu...
		if (PlayerPrefs.GetInt("musicMuted", 0) == 0) {
			AudioManager.Instance.VolumeMusic = 0.5f;
		}

		if (success) {
			Debug.Log("AdColony V4VC Success: " + amount + " " + name);
	
			GameManager.SaveData.AddCoins(amount);
	
			GameManager.SaveData.Save(true);
		}
		else {
			Debug.Log("AdColony V4VC Failed");
		}
	}

	public static void CacheAd_ChartboostAd(string tag = null) {
		Debug.Log("Caching Ad - Chartboost");		
	}

	public static void ShowAd_ChartboostAd(string tag) {
		
		Debug.Log("Showing Ad - Chartboost: " + (!string.IsNullOrEmpty(tag) ? tag : string.Empty));
	}
	
	#region - ChartboostDelegate Methods

	private void didFailToLoadInterstitialEvent(string s) {
		Debug.Log("Failed to Load Interstitial: " + s);
	}

	private void didCloseInterstitialEvent(string s) {
		Debug.Log("Closed interstitial: " + s);
	}

	private void didCacheInterstitialEvent(string s) {
		Debug.Log("Cached Interstitial: " + s);
	}

	private void didShowInterstitialEvent(string s) {
		Debug.Log("Showed Interstitial: " + s);
	}

	#endregion
	
	void OnApplicationPause(bool paused) {
		if (!paused) {
		}
	}
	
	void OnDestroy() {
    }
}
