using UnityEngine;

/// <summary>
/// Main menu ranking: the player's global rank and best score, and the place of the player's
/// district. Filled from the last leaderboards received; offline it says so.
/// </summary>
public class MainFeedRank : MonoBehaviour
{
	// Components:
	public RGUIButton Player;
	public RGUIButton District;

	public void Redraw()
	{
		PopulatePlayerData();
		PopulateDistrictData();
	}

	public void ShowOffline()
	{
		Player.text = UILoc.Localize("Offline");
		District.text = FacebookFriend.DistrictName(getDistrict());
	}

	public void PopulatePlayerData()
	{
		PB_Score p = Leaderboard.Player;
		string rank = (p != null && p.rank_global > 0) ? string.Format("{0:n0}", p.rank_global) : "--";
		string best = p != null ? string.Format("{0:n0}", Mathf.Max(p.best, 0f)) : "--";
		Player.text = UILoc.Localize("Rank") + " " + rank + "\n" + UILoc.Localize("BestScore") + " " + best;
	}

	public void PopulateDistrictData()
	{
		int district = getDistrict();
		District.iconName = "icon_S_" + FacebookFriend.DistrictIcon(district);

		// District entries are named "District N", as in the district leaderboard.
		PB_Score entry = null;
		if(district > 0 && Leaderboard.District != null)
			entry = Leaderboard.District.Find( (s) => s.district == ("District " + district));

		string rank = (entry != null && entry.rank > 0) ? entry.rank.ToString() : "--";
		District.text = FacebookFriend.DistrictName(district) + "\n" + UILoc.Localize("Rank") + " " + rank;
	}

	// The player's district, 0 (the capital) while there is no save data.
	private int getDistrict()
	{
		return GameManager.SaveData != null ? GameManager.SaveData.GetDistrict() : 0;
	}
}
