using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Facebook friends: first the friends who play, then the others, each group in the name order
/// GameManager sorts them in. The ask button asks the friends for a gift of materials.
/// </summary>
public class PanelFriends : RGUIPanel
{
	private const float PADDING = 24f;
	private const float CLIP_HEIGHT = 900f;
	private readonly Vector3 DRAG_INIT_POSITION = new Vector3(0f, -140f, -1f);

	public RGUIButton Heading;
	public RGUIButton AskButton;
	public RGUIButton ItemPrefab;
	public UIGrid Grid;
	public UIDraggablePanel DragPanel;

	private List<RGUIButton> _items = new List<RGUIButton>();
	private float _outer;

	protected override void OnAwake()
	{
		base.OnAwake();
		GameManager.OnFriendsListUpdated += OnFriendsListUpdated;
		GameManager.OnRequestGiftSuccessful += OnRequestGiftSuccessful;
	}

	protected override void OnStart()
	{
		base.OnStart();
		UIEventListener.Get(AskButton.gameObject).onClick = onClickAsk;
		FitToScreen();
		Localize();
		Redraw();
	}

	private void OnDestroy()
	{
		GameManager.OnFriendsListUpdated -= OnFriendsListUpdated;
		GameManager.OnRequestGiftSuccessful -= OnRequestGiftSuccessful;
	}

	/// <summary>
	/// Shows the list held now and asks for a fresh one (Facebook login only); the update event
	/// redraws it.
	/// </summary>
	public override void Intro(bool instant)
	{
		base.Intro(instant);
		DragPanel.transform.localPosition = DRAG_INIT_POSITION;
		DragPanel.panel.clipRange = new Vector4(0f, 0f, _outer, CLIP_HEIGHT);
		Redraw();
		GameManager.Instance.GetFriendsList(0, LiveTuning.LT_MAX_FB_FRIEND_COUNT, FacebookFriendsListFilters.all);
	}

	public override void Localize()
	{
		Heading.text = UILoc.Localize("FBFriends");
		AskButton.text = UILoc.Localize("AskForHelp");
	}

	protected override void FitToScreen()
	{
		_outer = UIManager.RelativeSize.x - (PADDING * 2f);
		Heading.width = _outer;
		AskButton.width = _outer;
		Grid.cellWidth = _outer;
		for(int i = 0; i < _items.Count; i++)
			_items[i].width = _outer;
	}

	/// <summary>
	/// One row per friend; rows are made as needed and kept, and rows past the list are
	/// deactivated so the grid closes up.
	/// </summary>
	public void Redraw()
	{
		List<PB_Friend> friends = new List<PB_Friend>();
		if(GameManager.SortedFriendsList != null) friends.AddRange(GameManager.SortedFriendsList);
		if(GameManager.FriendsList != null) friends.AddRange(GameManager.FriendsList);

		while(_items.Count < friends.Count)
		{
			GameObject go = NGUITools.AddChild(Grid.gameObject, ItemPrefab.gameObject);
			RGUIButton item = go.GetComponent<RGUIButton>();
			item.width = _outer;
			_items.Add(item);
		}

		for(int i = 0; i < _items.Count; i++)
		{
			_items[i].gameObject.SetActive(i < friends.Count);
			if(i < friends.Count) drawFriend(_items[i], friends[i]);
		}
		Grid.Reposition();
	}

	private void drawFriend(RGUIButton item, PB_Friend friend)
	{
		item.text = (friend.first_name + " " + friend.last_name).Trim();

		// A friend who plays shows the district icon; the others the Facebook icon.
		if(string.IsNullOrEmpty(friend.status) || friend.status == "unregistered")
		{
			item.iconName = "icon_XXS_facebook";
		}
		else
		{
			item.iconName = "icon_XS_" + FacebookFriend.DistrictIcon(FacebookFriend.ParseDistrict(friend.district));
		}
	}

	private void onClickAsk(GameObject g)
	{
		UIManager.PlayAudio(UIManager.Audio.MENU);

		if(GameManager.LoginStatus != UserLoginStatus.LOGGED_IN_FACEBOOK)
		{
			GameManager.Instance.FBLoginLocation = loginLocation.RECONNECT;
			UIManager.Instance.RequestPopup(PopupData.FACEBOOK_LOGIN);
		}
		else if(!GameManager.Instance.AskForGift())
		{
			PopupData data = new PopupData { title = "RequestBlocked", body = "RequestBlockedDesc", localized = true, buttons = new PopupData.Button[] { PopupData.Button.OK } };
			UIManager.Instance.RequestPopup(data);
		}
	}

	private void OnFriendsListUpdated(bool success)
	{
		if(success) Redraw();
	}

	private void OnRequestGiftSuccessful()
	{
		if(!OnScreen) return;
		PopupData data = new PopupData { title = "RequestSent", body = "RequestSentDesc", localized = true, buttons = new PopupData.Button[] { PopupData.Button.OK } };
		UIManager.Instance.RequestPopup(data);
	}
}
