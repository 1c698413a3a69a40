/*
 * Shows a scrolling leaderboard in three modes (global, friends, district) from a fixed pool of
 * recycled row items. Entering the panel, changing the filter or a leaderboard update rebuilds
 * `_srcList` from the matching `Leaderboard` list, and `setFilter` picks the grid and row pool for
 * the mode. `updateDisplayList` then binds each pooled row to the source entry at `_currentIndex`
 * plus its row position. While the list is dragged, `Update` moves that window one row at a time
 * and shifts the panel back by one cell. The pinned player row is refreshed from the loaded
 * profile each time.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
public class PanelLeaderboard : RGUIPanel
{
	#region Constants
	/// <summary>
	/// Number of pooled rows for global and friends modes; district mode uses `DISTRICT_COUNT`
	/// instead.
	/// </summary>
	private const int DISPLAY_COUNT = 20;
	private const int DISTRICT_COUNT = 12;
	/// <summary>
	/// Height of the clip area; `setFilter` divides it by the cell height to get `_visibleCount`.
	/// </summary>
	private const float CLIP_HEIGHT = 750f;
	private const float SLIDER_OFFSET_X = 16f;
	private const float DEFAULT_GRID_Y = 339f;
	private const float DISTRICT_GRID_Y = 290f;
	#endregion

	#region Members
	public LeaderboardItem DefaultItemPrefab;
	public DistrictLeaderboardItem DistrictItemPrefab;
	public PlayerLeaderboardItem PlayerItem;
	public RGUIButton BottomTitle;
	public RGUIButton FilterButton;
	public GameObject GridContainer;
	public UIDraggablePanel DragPanel;
	public UIGrid DefaultGrid;
	public UIGrid DistrictGrid;
	/// <summary>
	/// Whichever grid `setFilter` last activated; its cell height drives the drag threshold and the
	/// panel shift.
	/// </summary>
	private UIGrid _grid;

	/// <summary>
	/// Holds the rows of the active pool, copied from `_defaultList` or `_districtList`, so
	/// scrolling code can work on either pool the same way.
	/// </summary>
	private List< LeaderboardItem > _displayList;
	private List< LeaderboardItem > _defaultList;
	private List< DistrictLeaderboardItem > _districtList;
	private List< Leaderboard.Entry > _srcList;
	private Leaderboard.Mode _mode;

	Vector2 _screen;
	float _cellWidth;
	float _dragThreshold;
	int _visibleCount;
	/// <summary>
	/// Source index bound to the first pooled row; scrolling changes it by one per step.
	/// </summary>
	int _currentIndex;

	bool _defaultPopulated = false;
	bool _districtPopulated = false;
	/// <summary>
	/// Set by `checkIfEndReached` once the last pooled row reaches the last source entry; it stops
	/// further downward steps.
	/// </summary>
	bool _endReached;

	readonly Vector3 DRAG_INIT_POSITION = new Vector3(0f, -96f, 15f);
	bool _dragTrigger;

	// Enum to avoid negative number comparisons
	private enum move
	{
		DOWN = -1,
		NONE = 0,
		UP = 1
	}
	#endregion

	#region Callbacks
	protected override void OnAwake()
	{
		base.OnAwake();
		_defaultPopulated = false;
		_districtPopulated = false;
		_srcList = new List<Leaderboard.Entry>();
		_displayList = new List< LeaderboardItem >();
		_defaultList = new List< LeaderboardItem >();
		_districtList = new List< DistrictLeaderboardItem >();
		
		// These handlers are removed in `OnDestroy`, so the events don't go on calling a destroyed
		// panel.
		GameManager.OnLeaderboardUpdated += onLBUpdated;
		GameManager.OnDistrictLeaderboardUpdated += onDistrictLBUpdated;
	}

	protected override void OnStart()
	{
		base.OnStart();

		_mode = Leaderboard.Mode.GLOBAL;

		UIEventListener listener = UIEventListener.Get(FilterButton.gameObject);
		listener.onClick = onClickChangeFilter;

		DragPanel.onDragFinished = onDragFinished;

		Localize();
		FitToScreen();
		// `setFilter` builds the pool for the starting global mode before any data arrives.
		setFilter();
	}

	/// <summary>
	/// Smoothly increment and decrement panel as it is being manually dragged.
	/// </summary>
	private void Update()
	{
		// Scrolling needs the default pool, because `_displayList` is empty until a pool is built.
		if(OnScreen && _defaultPopulated)
		{
			if(_dragTrigger || DragPanel.isPressed)
			{
				float y = DragPanel.transform.localPosition.y;

				// Dragging past the threshold shows the next source entry. With 20 rows of height
				// 60, the threshold is 20 × 60 × 0.4 = 480 units above the start position.
				if(!_endReached && y > DRAG_INIT_POSITION.y + _dragThreshold)
				{
					movePanelDown();
				}
				else if(_currentIndex > 0 && y < DRAG_INIT_POSITION.y)
				{
					// Dragging below the start position steps back one entry, unless the first
					// entry is already shown.
					movePanelUp();
				}
			}
		}
	}

	private void OnDestroy()
	{
		GameManager.OnLeaderboardUpdated -= onLBUpdated;
		GameManager.OnDistrictLeaderboardUpdated -= onDistrictLBUpdated;
	}

	public void ChangeFilter()
	{
		// Friends mode needs a Facebook login. Without one, `_mode` is set to friends and the
		// method runs again, so it moves on to the mode after friends.
		Leaderboard.Mode mode = getNextMode();

		if (mode == Leaderboard.Mode.FRIENDS && GameManager.LoginStatus != UserLoginStatus.LOGGED_IN_FACEBOOK)
		{
			_mode = mode;
			ChangeFilter();
		}
		else
		{
			ChangeFilter(mode);
		}

	}

	/// <summary>
	/// Update the visible leaderboard items.
	/// Gets source list and updates display list accordingly.
	public void ChangeFilter(Leaderboard.Mode m)
	{
		_mode = m;
		updateTitleBar();

		// Each filter change starts again at the top of the list.
		_currentIndex = 0;
		resetClipping();

		getSourceList();
		updateDisplayList();
	}

	#endregion

	#region Protected
	protected override void FitToScreen()
	{
		_screen = UIManager.RelativeSize;

		_cellWidth = _screen.x - SLIDER_OFFSET_X;
		DefaultGrid.cellWidth = _cellWidth;
		DistrictGrid.cellWidth = _cellWidth;

		DefaultGrid.transform.localPosition = new Vector3(-8f, 0f, 0f);
		DistrictGrid.transform.localPosition = new Vector3(-8f, 0f, 0f);
		PlayerItem.width = _screen.x;
		PlayerItem.Redraw();
		BottomTitle.width = _screen.x;
	}

	#endregion

	#region Public
	public override void Localize()
	{
		this.BottomTitle.text = UILoc.Localize("LB" + _mode);
		this.FilterButton.text = UILoc.Localize("ChangeFilter");
	}
	
	//Resets listing and view, refreshes data
	public override void Intro(bool instant)
	{
		_currentIndex = 0;
		resetClipping();
		
		updateTitleBar();
		getSourceList();
		updateDisplayList();

		base.Intro(false);

		// The fetch result arrives later through `onLBUpdated` or `onDistrictLBUpdated`, which
		// refresh the list again.
		if(GameManager.shouldRequestLeaderboard)
		{
			GameManager.Instance.GetLeaderboards();
		}
	}

	/// <summary>
	/// The setter runs the full `ChangeFilter` path, so assigning a value rebuilds the list.
	/// </summary>
	public Leaderboard.Mode CurrentMode { get { return _mode; } set { ChangeFilter(value); } }

	#endregion

	#region Private
	//Updates UI based on _mode changes
	private void updateTitleBar()
	{
		this.BottomTitle.text = UILoc.Localize("LB" + _mode);

		// Show icons on bottom title if a non-default mode
		if(_mode == Leaderboard.Mode.FRIENDS)
		{
			BottomTitle.iconName = "icon_XXS_facebook";
			BottomTitle.Icon.color = Palette.WHITE;
		}
		// World mode should have town/welcome scene icon too
		else
		{
			BottomTitle.iconName = "icon_XXS_capital";
			BottomTitle.Icon.color = Palette.RG5;
		}
	}

	/// <summary>
	/// Gets the next mode in the enum.
	/// Defaults to initial mode if current one is the final.
	private Leaderboard.Mode getNextMode()
	{
		// Modes cycle in their declared order. With three values, the last wraps to the first, and
		// a mode not found stays unchanged.
		var allModes = Enum.GetValues(typeof(Leaderboard.Mode)) as Leaderboard.Mode[];
		Leaderboard.Mode ret = _mode; // default case

		for (int i = 0; i < allModes.Length; ++i)
		{
			if (_mode == allModes[i])
			{
				if (i < (allModes.Length - 1))
				{
					ret = allModes[i + 1];
				}
				else
				{
					ret = allModes[0];
				}

				break;
			}
		}

		return ret;
	}

	/// <summary>
	/// Refresh the _srcList, if all ranks are sorted, source list is simply an offset from a rank of 1.
	/// Updates _displayList accordingly.
	private void getSourceList()
	{
		// Stops coroutines on this panel before the list is rebuilt.
		base.StopAllCoroutines();
		_srcList.Clear();

		//Source list data
		List< PB_Score > serverList = new List< PB_Score >();
		switch(this._mode)
		{
		case Leaderboard.Mode.DISTRICT: 		serverList = Leaderboard.District; 	break;
		case Leaderboard.Mode.FRIENDS:			serverList = Leaderboard.Friends; 	break;
		case Leaderboard.Mode.GLOBAL:			serverList = Leaderboard.Global; 	break;
		}

		//Verify current player's name, district, and icon URL for the loaded account.
		Debug.Log( "Leader entry" );
		// With a loaded profile, the pinned row shows the `Leaderboard.Player` score with the
		// name, icon and district from the profile, so a missing score entry shows as 0. Without
		// one, the pinned row has no data.
		if( GameManager.Instance.currentlyLoadedProfile != null )
		{
			if( Leaderboard.Player == null )
			{
				Leaderboard.Player = new PB_Score();
				Leaderboard.Player.best = 0.0f;
			}
			else
			{
				Debug.Log( "Previous Leader player was valid" );
				Leaderboard.Player.console();
			}
			
			//Update player strings with those from profile
			Leaderboard.Player.first_name = GameManager.Instance.currentlyLoadedProfile.first_name;
			
			Leaderboard.Player.last_name = GameManager.Instance.currentlyLoadedProfile.last_name;
			
			Leaderboard.Player.icon_url = GameManager.Instance.currentlyLoadedProfile.icon_url;

			Leaderboard.Player.district = GameManager.Instance.currentlyLoadedProfile.district;
			
			//Update the player entry
			this.PlayerItem.data = new Leaderboard.Entry(Leaderboard.Player);
			
			Debug.Log( "Current user profile data..." );
			Leaderboard.Player.console();
		}
		else
		{
			Debug.Log( "Loaded user's profile data is NULL" );
			PlayerItem.data = null;
		}

		//Convert list into Leaderboard.Entries
		if(serverList != null)
		{
			// Entries keep the server order, and row N of the window shows entry `_currentIndex` +
			// N.
			for(int i = 0, ii = serverList.Count; i < ii; ++i)
			{
				Leaderboard.Entry entry = new Leaderboard.Entry(serverList[i]);
				_srcList.Add(entry);
			}
		}

		//Compare and Update displaylist
		setFilter();
	}
	
	//Adds or removes items from display list based on currently selected filter
	private void setFilter()
	{
		float y;

		// District mode uses its own 12-row pool and grid offset, and the player row always shows
		// a rank of -1.
		if( _mode == Leaderboard.Mode.DISTRICT )
		{
			if( !_districtPopulated ) populateDistrictList();

			PlayerItem.mode = LeaderboardItem.RankMode.DEFAULT;
			int rank = -1; // remove district leaderboard indexing for the player's placement... always display "--"

			y = DISTRICT_GRID_Y;
			DefaultGrid.gameObject.SetActive( false );
			DistrictGrid.gameObject.SetActive( true );
			_grid = DistrictGrid;
			
			// always re-populate list
			_displayList.Clear();
			for( int i = 0, ii = _districtList.Count; i < ii; i++ )
				_displayList.Add( _districtList[i] );

			if( PlayerItem.data != null )
			{
				PlayerItem.data.rank = rank;
			}

			// The drag threshold is 40% of the pool height, so the district threshold is based on
			// 12 rows instead of 20.
			_dragThreshold = DISTRICT_COUNT * _grid.cellHeight * 0.40f;
		}
		else
		{
			if( !_defaultPopulated ) populateDefaultList();

			y = DEFAULT_GRID_Y;
			DefaultGrid.gameObject.SetActive( true );
			DistrictGrid.gameObject.SetActive( false );
			_grid = DefaultGrid;

			// always re-populate list
			_displayList.Clear();
			for( int i = 0, ii = _defaultList.Count; i < ii; i++ )
				_displayList.Add( _defaultList[i] );
			
			_dragThreshold = DISPLAY_COUNT * _grid.cellHeight * 0.40f;
		}

		// This sets the player row's rank style again for every mode; for district the result
		// matches the value set above.
		if(_mode == Leaderboard.Mode.FRIENDS)
		{
			PlayerItem.mode = LeaderboardItem.RankMode.FRIENDS;
		}
		else if(_mode == Leaderboard.Mode.GLOBAL)
		{
			PlayerItem.mode = LeaderboardItem.RankMode.GLOBAL;
		}
		else
		{
			PlayerItem.mode = LeaderboardItem.RankMode.DEFAULT;
		}

		PlayerItem.Redraw();

		GridContainer.transform.localPosition = new Vector3(0f, y, 0f);
		// Number of rows that fit in the clip area; for example, a cell height of 60 gives
		// ceil(750 / 60) = 13.
		_visibleCount = Mathf.CeilToInt(CLIP_HEIGHT / _grid.cellHeight);
	}

	private void resetClipping()
	{
		DragPanel.transform.localPosition = DRAG_INIT_POSITION;
		// The clip width follows the current screen width, and the height stays fixed.
		DragPanel.panel.clipRange = new Vector4(0f, 0f, UIManager.RelativeSize.x, CLIP_HEIGHT);
	}

	private void movePanelUp()
	{
		movePanel(move.UP);
	}

	private void movePanelDown()
	{
		movePanel(move.DOWN);
	}

	private void movePanel(move delta)
	{
		base.StopAllCoroutines();
		
		int equiv = (int)delta;//0, 1, -1 -> 0, -1, 1
		// A downward step adds one to the index, and the panel moves back by one cell height, so
		// the same rows stay under the view while their data shifts by one entry.
		_currentIndex -= equiv;
		updateDisplayList(delta);
		
		float offset = _grid.cellHeight * equiv;
		DragPanel.MoveRelative(new Vector3(0f, offset, 0f));
		// Clears the trigger after the step, so a step only repeats while the panel is still
		// pressed.
		_dragTrigger = false;
	}

	//Refreshes the list of items displayed in the mode (filter)
	private void updateDisplayList(move delta = 0)
	{

		base.StopAllCoroutines();

		// Builds the pool for the mode if needed, so the binding below has rows to fill.
		if( !_defaultPopulated && _mode != Leaderboard.Mode.DISTRICT ) populateDefaultList();
		if( !_districtPopulated && _mode == Leaderboard.Mode.DISTRICT ) populateDistrictList();

		int displayCount = _displayList.Count, sourceCount = _srcList.Count;
		// Keeps the window from running past the data. With 50 entries and 13 visible rows, an
		// index of 45 is clamped to 37.
		if(_currentIndex + _visibleCount > sourceCount)
		{
			_currentIndex = Mathf.Max(sourceCount - _visibleCount, 0);
		}
		
		// The whole pool fits inside the data, so every row is bound. A downward step binds the
		// rows from first to last, and an upward step from last to first.
		if(_currentIndex + displayCount <= sourceCount)
		{
			switch(delta)
			{
			case move.DOWN:
				for(int i = 0; i < displayCount; ++i)
				{
					shiftDisplayItem(i, _currentIndex);
				}
				break;
				
			case move.UP:
				for(int i = displayCount - 1; i >= 0; --i)
				{
					shiftDisplayItem(i, _currentIndex);
				}
				break;
				
			case move.NONE:
			default:
				for(int i = 0; i < displayCount; ++i)
				{
					_displayList[i].Show();
					shiftDisplayItem(i, _currentIndex);
				}
				break;
			}
			
			checkIfEndReached();
		}
		else
		{
			// More rows than entries: for example, 5 friends in a 20-row pool show rows 0–4 and
			// hide rows 5–19.
			for(int i = 0; i < displayCount; ++i)
			{
				if(i < sourceCount)
				{
					_displayList[i].Show();
					shiftDisplayItem(i, _currentIndex);
				}
				else
				{
					_displayList[i].Hide();
				}
			}
			
			checkIfEndReached();
		}
	}

	private void checkIfEndReached()
	{
		if(_displayList.Count + _currentIndex >= _srcList.Count)
		{
			_endReached = true;
		}
		else if(_endReached)
		{
			_endReached = false;
		}
	}

	private void populateDefaultList()
	{
		_defaultList.Clear();
		for(int i = 0; i < DISPLAY_COUNT; ++i)
		{
			// Each row is created only once per panel; the `_defaultPopulated` flag stops later
			// calls from adding rows again.
			GameObject go;
			LeaderboardItem item;
			
			go = NGUITools.AddChild(DefaultGrid.gameObject, DefaultItemPrefab.gameObject);
			item = go.GetComponent< LeaderboardItem >();
			item.width = _cellWidth;
			_defaultList.Add(item);
		}
		
		// Lays out the new children in the grid with the cell width set in `FitToScreen`.
		DefaultGrid.Reposition();
		_defaultPopulated = true;
	}

	private void populateDistrictList()
	{
		_districtList.Clear();
		for(int i = 0; i < DISTRICT_COUNT; ++i)
		{
			GameObject go;
			DistrictLeaderboardItem item;
			
			go = NGUITools.AddChild(DistrictGrid.gameObject, DistrictItemPrefab.gameObject);
			item = go.GetComponent< DistrictLeaderboardItem >();
			item.width = _cellWidth;
			_districtList.Add(item);
		}
		
		DistrictGrid.Reposition();
		_districtPopulated = true;
	}

	//Due to scrolling infinite list system, updates content to appropriate index. Must factor in the offset of the start index.
	private void shiftDisplayItem(int index, int offset)
	{
		int i = index + offset;
		// Rows past the end of the source list are left unchanged; `updateDisplayList` hides them.
		if(i >= _srcList.Count) return;

		if(_mode == Leaderboard.Mode.DISTRICT)
		{
			// The index is written into the matching pool, chosen by `_mode`, not into
			// `_displayList`.
			_districtList[index].index = i;
			_districtList[index].data = _srcList[i];
		}
		else
		{
			_defaultList[index].index = i;
			_defaultList[index].data = _srcList[i];
		}
	}

	#endregion

	#region Events

	private void onLBUpdated()
	{
		// Refreshes the pinned row even when the visible mode ignores this update; district mode
		// keeps the player's rank at -1, as setFilter sets it.
		if( Leaderboard.Player != null ) PlayerItem.data = new Leaderboard.Entry( Leaderboard.Player );
		if( _mode == Leaderboard.Mode.DISTRICT && PlayerItem.data != null ) { PlayerItem.data.rank = -1; PlayerItem.Redraw(); }

		// A global or friends update rebuilds the source list, even if the panel is hidden. It
		// only rebinds rows while the panel is on screen.
		if( _mode != Leaderboard.Mode.DISTRICT )
		{
			getSourceList();
		
			if(OnScreen) updateDisplayList();
		}
	}

	private void onDistrictLBUpdated()
	{
		// District updates are used only while district mode is showing.
		if( _mode == Leaderboard.Mode.DISTRICT )
		{
			getSourceList();
		
			if(OnScreen) updateDisplayList();
		}
	}

	private void onClickChangeFilter(GameObject g)
	{
		// Taps are ignored while the panel is off screen.
		if(OnScreen)
		{
			UIManager.PlayAudio(UIManager.Audio.MENU);
			ChangeFilter();
		}
	}

	private void onDragFinished()	{}

	#endregion
}
