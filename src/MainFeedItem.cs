using UnityEngine;
using Async;

/// <summary>
/// One match in the main feed: the opponent and whose move it is on the base button, which
/// plays the match, and a kill button that deletes it. Both buttons are children of the row, so
/// their click handlers find the row on their parent.
/// </summary>
public class MainFeedItem : MonoBehaviour
{
	// Components:
	public RGUIButton Base;
	public RGUIButton Kill;

	private float _width;
	private MatchData _data;

	public float width
	{
		get { return _width; }
		set
		{
			_width = value;
			Base.width = value;
			Kill.right = value * 0.5f;
		}
	}

	public MatchData data
	{
		get { return _data; }
		set
		{
			_data = value;
			Redraw();
		}
	}

	private void Redraw()
	{
		if(_data == null || _data.profile == null)
		{
			Base.text = string.Empty;
			return;
		}

		string name = (_data.profile.first_name + " " + _data.profile.last_name).Trim();
		string turn = UILoc.Localize(_data.Active ? "FeedYourMove" : "FeedTheirMove");
		Base.text = name + "\n" + turn;

		Base.iconName = "icon_XS_" + FacebookFriend.DistrictIcon(FacebookFriend.ParseDistrict(_data.profile.district));
		Kill.iconName = "icon_XXS_close";
	}
}
