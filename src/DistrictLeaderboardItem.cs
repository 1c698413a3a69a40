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
			Base.text = FacebookFriend.DistrictName(FacebookFriend.ParseDistrict(_data.district));
		}
	}
}
