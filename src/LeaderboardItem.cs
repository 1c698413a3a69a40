using UnityEngine;

/// <summary>
/// One leaderboard row: rank on the left, name and district (or capital) icon on the base
/// button, best score on the right. Setting data redraws the row.
/// </summary>
public class LeaderboardItem : MonoBehaviour
{
	public const float PADDING = 24f;

	/// <summary>
	/// Which of the entry's ranks the row shows: DEFAULT is the rank of the list it came from.
	/// </summary>
	public enum RankMode
	{
		DEFAULT,
		FRIENDS,
		GLOBAL
	}

	// Components:
	public RGUIButton Rank;
	public RGUIButton Base;
	public UILabel Score;

	// Row data:
	public RankMode mode = RankMode.DEFAULT;
	public float width;
	// The row's place in the source list, set by the panel that recycles the rows.
	public int index;

	protected Leaderboard.Entry _data;
	// Prefix of the district icon sprite, e.g. "icon_XS_" + "district03".
	protected string _iconPrefix = "icon_XS_";

	public Leaderboard.Entry data
	{
		get { return _data; }
		set
		{
			_data = value;
			Redraw();
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	// Redraw the GUI Item:
	public virtual void Redraw()
	{
		// Layout: the base spans the row, the rank sits at its left end and the score at its right.
		Base.width = width;
		Rank.left = -width * 0.5f + PADDING;
		Score.pivot = UIWidget.Pivot.Right;
		Score.transform.localPosition = new Vector3(width * 0.5f - PADDING, 0f, -2f);

		if(_data == null)
		{
			Rank.text = "--";
			Base.text = string.Empty;
			Score.text = string.Empty;
			return;
		}

		int rank;
		if(mode == RankMode.FRIENDS)
			rank = _data.rank_friends;
		else if(mode == RankMode.GLOBAL)
			rank = _data.rank_global;
		else
			rank = _data.rank;

		// Ranks never sent (-1) or withheld show as "--".
		Rank.text = rank > 0 ? string.Format("{0:n0}", rank) : "--";
		Base.text = _data.name;
		Score.text = string.Format("{0:n0}", Mathf.Max(_data.score, 0f));

		Base.iconName = _iconPrefix + FacebookFriend.DistrictIcon(FacebookFriend.ParseDistrict(_data.district));
	}
}
