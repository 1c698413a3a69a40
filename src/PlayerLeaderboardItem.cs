/*
 * Fills a leaderboard row for the local player. After the base redraw it picks an avatar texture
 * and places it just right of the rank. It then rewrites the rank text and district icon for the
 * current mode. The district comes from save data, or is 0 without it, and is used both to find
 * the district score and to build the icon name.
 */
using System;
using UnityEngine;

public class PlayerLeaderboardItem : LeaderboardItem
{
	
	// Components:
	public UITexture Avatar;
	public Texture2D DefaultAvatar;
	
	// Redraw the GUI Item:
	public override void Redraw()
	{		
		// Construct the icon name prefix:
		_iconPrefix = "icon_XS_";
		
		// Get the current district index:
		int district = 0; 
		if(GameManager.SaveData != null)
			district = GameManager.SaveData.GetDistrict();
		
		// Run the default redraw:
		base.Redraw();
		
		// Update the avatar:
		if(_data != null && !string.IsNullOrEmpty(_data.url))
		{
			// Only URLs ending in ".jpg" or ".png" (case-sensitive) are loaded. Any other
			// non-empty URL gets the Facebook default avatar, and null data or an empty URL gets
			// the inspector DefaultAvatar.
			if(_data.url.EndsWith(".jpg") || _data.url.EndsWith(".png"))
			{
				Avatar.mainTexture = UIManager.Instance.LoadImageFromURL(_data.url, 1, 1);
			}
			else
			{			
				Avatar.mainTexture = FacebookFriend.DefaultAvatar();
			}
		}
		else
		{
			Avatar.mainTexture = DefaultAvatar;
		}
		
		// Recompute the avatar repositioning:
		Vector3 pos = Vector3.zero;
		// Example: with Rank.right at 100 and an avatar x scale of 64, x = 100 + 12 + 32 = 144.
		pos.x = Rank.right + 12 + (Avatar.transform.localScale.x * 0.5f);
		pos.z = -2;
		Avatar.transform.localPosition = pos;
		
		// Get the player rank:
		if(_data != null)
		{
			int rank = -1;
			if(mode == RankMode.FRIENDS)
			{
				rank = _data.rank_friends;
				Rank.text = string.Format("{0:n0}",rank);
			}
			else if(mode == RankMode.GLOBAL)
			{
				rank = _data.rank_global;
				Rank.text = string.Format("{0:n0}",rank);
			}
			else
			{
				// Modes other than FRIENDS and GLOBAL rank by the entry whose district reads
				// "District N" for the saved district.
				PB_Score entry = Leaderboard.District.Find( (s) => s.district == ("District " + district));				
				// With no such entry the method returns here, after the avatar update, leaving the
				// rank text and icon as base.Redraw set them.
				if(entry == null) return;
				rank = getPlace(entry.rank);
				Rank.text = string.Format("{0:n0}",rank);
			}
			
			// Safety:
			if(rank <= 0)
				Rank.text = string.Empty;
				
			// District 3 gives "icon_XS_district03"; district 0 gives "icon_XS_capital".
			if(district > 0)
				Base.iconName = _iconPrefix + "district" + district.ToString("d2");
			else
				Base.iconName = _iconPrefix + "capital";
					
		}
	}
	
	/// <summary>
	/// Ranks 1 to 12 come back unchanged and anything else gives 0, which the rank &lt;= 0 check
	/// then blanks.
	/// </summary>
	private int getPlace(int rank)
	{
		switch(rank)
		{
			case 1:
				return 1;			
			case 2:
				return 2;			
			case 3:
				return 3;			
			case 4:
				return 4;			
			case 5:
				return 5;			
			case 6:
				return 6;			
			case 7:
				return 7;			
			case 8:
				return 8;			
			case 9:
				return 9;			
			case 10:
				return 10;			
			case 11:
				return 11;			
			case 12:
				return 12;			
			default:
				return 0;
		}
	}
}
