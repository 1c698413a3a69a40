/// <summary>
/// Leaderboard row for one district: its place, name, icon and best score.
/// </summary>
public class DistrictLeaderboardItem : LeaderboardItem
{
	public override void Redraw()
	{
		base.Redraw();

		// District entries carry no player name; the row is named after the district instead.
		if(_data != null)
		{
			int district = string.IsNullOrEmpty(_data.district) ? -1 : FacebookFriend.ParseDistrict(_data.district);
			Base.text = district > 0 ? UILoc.Localize("district" + district.ToString("d2")) : UILoc.Localize("panem");
		}
	}
}
