using UnityEngine;

/// <summary>
/// Plays a rewarded video. A video started from the continue panel (PanelContinue sets
/// isVideoPanelconti) continues the run when it is watched; any other watched video earns free
/// coins ("Watch a video to earn free coins").
/// </summary>
public static class FreeRewardVideoAdHandler
{
	// Coins for one watched video.
	public const int VIDEO_REWARD_COINS = 100;
	
	public static void showVideoRewardAd()
	{
		RewardedVideoAd.Show(onVideoFinished);
	}
	
	private static void onVideoFinished(bool watched)
	{
		if(PanelContinue.isVideoPanelconti)
		{
			PanelContinue.isVideoPanelconti = false;
			if(watched)
				PanelContinue.onVideoSuccess();
			return;
		}
		
		if(!watched) return;
		
		Debug.Log("Rewarded video watched: +" + VIDEO_REWARD_COINS + " coins");
		GameManager.SaveData.AddCoins(VIDEO_REWARD_COINS);
		GameManager.SaveData.Save(true);
	}
}
