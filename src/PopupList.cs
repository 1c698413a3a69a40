/*
 * Turns a button into a drop-down menu. Populate picks entries from a bit mask, and a click builds
 * a panel under the button with one option button per entry. Pressing an entry logs an analytics
 * event and asks the UI manager to switch panels. The panel exists only while open:
 * OnSelect(false), Close and Hide destroy it. _lookup maps each created option button back to its
 * Option until the next open, and Populate only affects the panel built on the next open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Welderix.Util;

// Popup List Button:
[ExecuteInEditMode]
public class PopupList : MonoBehaviour
{
	////////////////////////////////////////////////////////////////////////////
	// Constants:
	
	public const float PADDING_X = 64.0f;
	
	////////////////////////////////////////////////////////////////////////////
	// Options:
	
	public sealed class Option
	{
		/// <summary>
		/// Each option pairs a localization key, a single-bit mask and the panel state it opens;
		/// the masks are distinct powers of two, so any combination fits in one int.
		/// </summary>
		public static readonly Option
			
			// Options:
			CREATE_MATCH = new Option("CreateMatch",1,UIManager.PanelState.CREATE_MATCH),
			FREE_RUN = new Option("FreeRun",2,UIManager.PanelState.FREE_RUN),
			COIN_STORE = new Option("CoinStore",4, UIManager.PanelState.COIN_STORE),
			ARROW_CRAFT = new Option("ArrowCraft",8,UIManager.PanelState.ARROW_CRAFT),
			ATTRB_CRAFT = new Option("AttrbCraft",16,UIManager.PanelState.ATTRB_CRAFT),
			LEADERBOARD = new Option("Leaderboard",32,UIManager.PanelState.LEADERBOARD),
			SETTINGS = new Option("Settings",64,UIManager.PanelState.SETTINGS),
			REDEEM_CODE = new Option("RedeemCodeoffer",128,UIManager.PanelState.REDEEM_CODE);
			

		// Array lookup:
		public static readonly Option[] Index = new Option[] 
			{
				CREATE_MATCH,
				FREE_RUN,
				COIN_STORE,
				ARROW_CRAFT,
				ATTRB_CRAFT,
				LEADERBOARD,
				SETTINGS,
				REDEEM_CODE
			};
			

		/// <summary>
		/// Private by default, so these static fields are the only Option instances.
		/// </summary>
		Option (string name, int mask, UIManager.PanelState state)
		{
			Name = name;
			Mask = mask;
			State = state;
		}
			
		public string Name
		{
			get; private set;
		}			
		public int Mask
		{
			get;private set;
		}			
		public UIManager.PanelState State
		{
			get;private set;
		}
		
		/// <summary>
		/// Lets an Option stand in for its mask in integer expressions such as the bitwise test in
		/// Populate; a null Option throws here.
		/// </summary>
		public static implicit operator int(Option op)
		{
			return op.Mask;
		}
	}
	
	////////////////////////////////////////////////////////////////////////////
	// Inspector objects:
	
	public RGUIButton Button;
	public RGUIButton OptionPrefab;
	
	public PopupListPanel PanelPrefab;
	private PopupListPanel _panel;
	
	////////////////////////////////////////////////////////////////////////////
	// Button properties:

	private List<Option> _options = new List<Option>();
	/// <summary>
	/// Rebuilt on each open so navRequest can map the pressed RGUIButton back to its Option.
	/// </summary>
	private Dictionary<RGUIButton,Option> _lookup 
		= new Dictionary<RGUIButton,Option>();
	
	// Accessor - Is the popup panel open?
	public bool isOpen
	{
		get{ return _panel != null; }
	}
	
	////////////////////////////////////////////////////////////////////////////
	// Event Callbacks:
	
	void OnSelect(bool isSelected)
	{
		// Closing happens only on deselection with a panel open; it unpresses the button and
		// destroys the whole panel, option buttons included.
		if( !isSelected && _panel != null)
		{
			Button.pressed = false;
			Destroy(_panel.gameObject);
			_panel = null;
		}
	}
	void OnClick()
	{
		UIManager.PlayAudio(UIManager.Audio.SPIN);
		
		// A click with a panel already open, or with no options populated, falls to the else
		// branch and closes instead, so the button toggles the menu.
		if( _panel == null && _options.Count > 0)
		{
			// Lazy instantiate panel:
			_lookup.Clear();
			GameObject panelGo = 
				NGUITools.AddChild(gameObject,PanelPrefab.gameObject);
			panelGo.layer = gameObject.layer;
			
			// Move the menu panel:
			Transform t = panelGo.transform;
			t.parent = transform;
			t.localPosition = new Vector3(0,0,-20);
			
			// Cache the panel reference:
			_panel = panelGo.GetComponent<PopupListPanel>();
			
			// Compute panel width:
			_panel.width = UIManager.RelativeSize.x - PADDING_X;
			// Read after width is set because the panel derives cellWidth from it; for example, a
			// relative width of 1024 gives a panel width of 960.
			float cellWidth = _panel.cellWidth; 
			
			// Instatiate each option:
			for(int i = 0, c = _options.Count; i < c; i++)
			{
				// Instantiate the option button:
				GameObject optionGo = NGUITools.AddChild(
					_panel.Grid.gameObject, 
					OptionPrefab.gameObject);
				RGUIButton option = optionGo.GetComponent<RGUIButton>();
				option.text = UILoc.Localize(_options[i].Name);
				// The width setter rounds, applies the button's minimum, makes the width even and
				// redraws.
				option.width = cellWidth; // compute width from UIGrid...					
				
				// Add a nav callback:
				UIEventListener listener = UIEventListener.Get(option.gameObject);
				// Fires on both press and release; navRequest acts on the press only.
				listener.onPress = this.navRequest;
				
				// Insert into the lookup:
				_lookup.Add(option, _options[i]);
			}
			
			// Reposition everything:
			_panel.Redraw();
			
			// Re-press this button:
			Button.pressed = true;
		}
		else
		{
			OnSelect(false);
		}
	}
	private void navRequest(GameObject go, bool isPressed)
	{			
		if(!isPressed) return;
		
		// The listener's GameObject is the option button itself, so its RGUIButton is the key
		// added when the panel was built.
		UIManager.PanelState state = _lookup[go.GetComponent<RGUIButton>()].State;
		UIManager.PlayAudio(UIManager.Audio.MENU);
		
		// Store, arrow crafting and skill upgrades log named events, other states log the state's
		// name, and all of these then send a NavRequest.
		if(state == UIManager.PanelState.COIN_STORE) {
			MessageRouter.Instance.SendMessage(
				new AnalyticEventMessage(new Message.Header(),
					new AnalyticEvent("Main_Menu", "Store", string.Empty, string.Empty, string.Empty)));
		} else if (state == UIManager.PanelState.ARROW_CRAFT) {
			MessageRouter.Instance.SendMessage(
				new AnalyticEventMessage(new Message.Header(),
					new AnalyticEvent("Main_Menu", "Craft_Arrows", string.Empty, string.Empty, string.Empty)));		
		} else if (state == UIManager.PanelState.ATTRB_CRAFT) {
			MessageRouter.Instance.SendMessage(
				new AnalyticEventMessage(new Message.Header(),
					new AnalyticEvent("Main_Menu", "Upgrade_Skills", string.Empty, string.Empty, string.Empty)));		
		} else if (state == UIManager.PanelState.REDEEM_CODE) {
			// Redeem code clears the saved "RedeemCodePref" value and opens the redeem popup,
			// returning before any analytics or navigation message.
			PlayerPrefs.SetString("RedeemCodePref", string.Empty);
			UIManager.Instance.RequestPopup(PopupData.REDEEM_CODE);
			return;
		} else {
			MessageRouter.Instance.SendMessage(
				new AnalyticEventMessage(new Message.Header(),
					new AnalyticEvent("Main_Menu", state.ToString(), string.Empty, string.Empty, string.Empty)));		
		}
		MessageRouter.Instance.SendMessage(
			new UIManager.NavRequest(new Message.Header(),state));
	}
		
	////////////////////////////////////////////////////////////////////////////
	// Public Methods:
		
	public void Populate(int optionMask)
	{
		_options.Clear();
		// Options keep Index order whatever the mask; for example, mask 37 (1 + 4 + 32) yields
		// CreateMatch, CoinStore and Leaderboard, and bits outside the eight masks are ignored.
		for(int i = 0; i < Option.Index.Length; i++)
		{
			if((optionMask & Option.Index[i]) > 0) 
				_options.Add(Option.Index[i]);
		}
	}
	public void Close()
	{
		OnSelect(false);
	}
	public void Hide()
	{
		// Close the active popup, if any:
		OnSelect(false);
		
		// Hide the button:
		Button.Hide();
	}
	public void Show()
	{
		// Show the button:
		Button.Show();
	}
}
