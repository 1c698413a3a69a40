/*
 * Runs the tutorial step that crafts one fixed arrow type or upgrades one fixed attribute, chosen
 * by CraftMode. Refresh fills the labels for the current mode and switches the single craft button
 * between a Craft action and a Rush action by rebinding its click handler. Pressing Craft spends
 * the blueprint materials and starts a timed progress coroutine; a second later a popup appears
 * whose OK makes the button pulse again. Pressing Rush, or letting the timer run out, charges the
 * rush cost, grants the item and shows a completion popup whose OK runs exitPanel. The static
 * ACTIVE flag stays true from Intro until exitPanel.
 */
using System;

using UnityEngine;
using System.Collections;
using Welderix.Util;

public class PanelFTUECraft : RGUIPanel
{
	public enum Mode
	{
        NULL = 0,
        ARROW = 1,
        ATTRIBUTE = 2
    }
	//*********************************************************************************************
	#region CONSTANTS
	#endregion
	//*********************************************************************************************
	#region MACROS
		private const float PADDING_X = 20f;
	#endregion
	//*********************************************************************************************
	#region EDITOR
		public GameObject BaseCollider;
		public CraftProgressBar ProgressBar;
		public RGUIButton CraftButton;
		public RGUIButton ItemTime;
		public UILabel ItemName;
		public UILabel ItemDesc;
		public UISprite Baseboard;
		public UISprite Vignette;
		public UISprite Fill;
		public UISprite UpperPinstripe;
		public UISprite LowerPinstripe;
		public UISprite FocusVignette;
		public ParticleSystem UIExplosion;
	#endregion
	//*********************************************************************************************
	#region MEMBERS
		public static bool ACTIVE = false;
		
		/// <summary>
		/// UTC time at which Craft was pressed; updateCraftProgress measures the countdown from it.
		/// </summary>
		private DateTime _startTime;
		private Mode _mode;
		private Vector2 _screen;
		private int _lineWidth;

		/// <summary>
		/// True between Craft and Rush, and decides which form of the button Refresh builds.
		/// </summary>
		private bool _isCrafting;

		/// <summary>
		/// The tutorial always crafts this arrow and upgrades the attribute below at level 1.
		/// </summary>
		private readonly TargetManager.ArrowType FTUE_ARROW = TargetManager.ArrowType.Rue;
		private readonly PlayerPhysics.AttributeType FTUE_ATTRB = PlayerPhysics.AttributeType.MultiplierDuration;
	#endregion
	//*********************************************************************************************
	#region PROPERTIES
		public Mode CraftMode
		{
			get
			{
				return this._mode;
			}
			set
			{
				// Setting the mode redraws at once, so the labels follow the new mode.
				this._mode = value;
				this.Refresh();
			}
		}
	#endregion
	//*********************************************************************************************
	#region MONOBEHAVIOUR
		protected override void OnStart()
		{
			base.OnStart();

			this.Localize();
			this.FitToScreen();

			UIEventListener.Get(this.CraftButton.gameObject).onClick = onClickCraft;
		}
	#endregion
	//*********************************************************************************************
	#region PANEL
		public override void Intro(bool instant)
		{
			// With no mode chosen, the panel stays hidden and ACTIVE isn't set.
			if(this._mode == Mode.NULL)
			{
				return;
			}
			PanelFTUECraft.ACTIVE = true;
			this.FocusVignette.alpha = 0f;
			TweenAlpha.Begin(this.FocusVignette.gameObject, 0.5f, 1f);

			base.Intro(false);

			this.Refresh();
			this.startPulse();
		}
		public override void Outro(bool instant)
		{
			StopAllCoroutines();

			base.Outro(false);
		}
	#endregion
	//*********************************************************************************************
	#region DISPLAY
		public override void Localize()
		{
			this.Refresh();
		}
		public void Refresh()
		{
			// Stops every coroutine on this panel, including a pending popup or progress timer.
			StopAllCoroutines();

			Craft.Blueprint bp;
			string name;
			string desc;
			string cost;
			int rush;

			switch(_mode)
			{
				case Mode.ARROW:
					Craft.Arrow arrow = Craft.GetBlueprint(FTUE_ARROW);
					bp = arrow;
					UIManager.Instance.changeArrowFocus(FTUE_ARROW);
					// The name line joins the arrow name, the score description and the live-tuned
					// multiplier as a percentage.
					name = UILoc.Localize(FTUE_ARROW + "ArrowName") + "  -  " + UILoc.Localize("ArrowScoreDesc") + " + " + LiveTuning.LT_ARROW_RUE_MULTI + "%";
					desc = UILoc.Localize(FTUE_ARROW + "ArrowDesc");
					cost = UILoc.Localize("Craft") + " x" + string.Format("{0:n0}", bp.Value);
					rush = Craft.GetRushCost(arrow);
					break;
				case Mode.ATTRIBUTE:
					Craft.Attribute attrb = Craft.GetBlueprint(FTUE_ATTRB, 1);
					bp = attrb;
					UIManager.Instance.changeSkillFocus(FTUE_ATTRB);
					name = UILoc.Localize(FTUE_ATTRB + "Name");
					desc = UILoc.Localize(FTUE_ATTRB + "Desc");
					cost = UILoc.Localize("Upgrade");
					rush = Craft.GetRushCost(attrb);
					break;
				// Any other mode leaves the labels and button untouched.
				default:
					return;
			}

			// Update labels
			this.ItemName.text = name;
			this.ItemDesc.text = desc;
			// Shows the full tutorial craft duration from live tuning, not the time remaining.
			this.ItemTime.text = RGUITools.Timestamp(LiveTuning.LT_FTUE_CRAFT_TIME, true);

			// Deal with  crafting mode
			if(this._isCrafting)
			{
				// While crafting, the progress bar comes on screen and the duration label hides.
				// The button becomes Rush, showing its coin cost and the icon.
				this.ProgressBar.transform.localPosition = Vector3.zero;
				this.ItemTime.Hide();

				StartCoroutine("updateCraftProgress");

				this.CraftButton.text = string.Format("{0:n0}", rush) + " " + UILoc.Localize("Rush");
				// Rebinding replaces the previous handler, so one button serves both Craft and
				// Rush.
				UIEventListener.Get(this.CraftButton.gameObject).onClick = this.onClickRush;
				this.currencyMode(true);
			}
			else
			{
				// When not crafting, the bar is parked off screen and the button offers Craft or
				// Upgrade without the icon.
				this.ProgressBar.position = OffPosition;
				
				this.CraftButton.text = cost;
				UIEventListener.Get(this.CraftButton.gameObject).onClick = this.onClickCraft;
				this.currencyMode(false);
				this.ItemTime.Show();
			}
		}
	#endregion
	//*********************************************************************************************
	#region METHODS
		protected override void FitToScreen()
		{
			this._screen = UIManager.RelativeSize;
			// Labels wrap at the screen width less 20 units per side, so a 720-wide screen gives
			// 680.
			this._lineWidth = Mathf.RoundToInt(this._screen.x - 2 * PADDING_X);

			// Update item data
			this.ItemName.lineWidth = this._lineWidth;
			this.ItemDesc.lineWidth = this._lineWidth;
			this.ItemDesc.maxLineCount = 2;

			// Update widget size
			this.BaseCollider.transform.localScale = this._screen;

			// Stretched widgets keep their own height and take only the screen width.
			Vector3 scale = this.Baseboard.transform.localScale;
			scale.x = this._screen.x;
			this.Baseboard.transform.localScale = scale;

			scale = this.Vignette.transform.localScale;
			scale.x = this._screen.x;
			this.Vignette.transform.localScale = scale;

			scale = this.Fill.transform.localScale;
			scale.x = this._screen.x;
			this.Fill.transform.localScale = scale;

			scale = this.UpperPinstripe.transform.localScale;
			scale.x = this._screen.x;
			this.UpperPinstripe.transform.localScale = scale;

			scale = this.LowerPinstripe.transform.localScale;
			scale.x = this._screen.x;
			this.LowerPinstripe.transform.localScale = scale;

			this.FocusVignette.transform.localScale = new Vector3(this._screen.x + 4f, 1064f, 1f);
		}
		/// <summary>
		/// Always shows the button, which is how Refresh brings it back after onClickCraft hides
		/// it. The icon variant widens the left text padding from 48 to 96 to make room for the
		/// icon and changes the button colour.
		/// </summary>
		private void currencyMode(bool showIcon)
		{
			this.CraftButton.x = 0f;
        	this.CraftButton.Show();

			if(showIcon)
			{
				this.CraftButton.textPadding = new Vector4(96f, 12f, 48f, 12f);
				this.CraftButton.BaseSprite.color = Palette.RG2;
				this.CraftButton.Icon.alpha = 1f;
			}
			else
			{
				this.CraftButton.textPadding = new Vector4(48f, 12f, 48f, 12f);
				this.CraftButton.BaseSprite.color = Palette.RG3;
				this.CraftButton.Icon.alpha = 0f;
			}
		}
	#endregion
	//*********************************************************************************************
	#region COROUTINES
		IEnumerator updateCraftProgress()
		{
			// Uses UTC wall-clock time rather than frame time, so the remaining time stays correct
			// however far apart the updates fall.
			DateTime endTime = this._startTime.AddSeconds(LiveTuning.LT_FTUE_CRAFT_TIME);
			
			while(endTime > DateTime.UtcNow)
			{
				TimeSpan remaining = endTime - DateTime.UtcNow;
				this.ItemDesc.text = UILoc.Localize("Crafting") + "... " + RGUITools.Timestamp(remaining.TotalSeconds, false);
				
				double delay = LiveTuning.LT_FTUE_CRAFT_TIME;
				// Progress is the elapsed fraction with a floor of 0.01: with 60 seconds in total
				// and 45 left it is 15 / 60 = 0.25.
				this.ProgressBar.progress = Mathf.Max((float)((delay - remaining.TotalSeconds) / delay), 0.01f);
				
				yield return new WaitForSeconds(1f);
			}

			// When the timer expires, the same completion path runs as when Rush is pressed.
			if(endTime <= DateTime.UtcNow)
			{
				this.onClickRush(new GameObject());
			}
		}
	#endregion
	//*********************************************************************************************
	#region CALLBACKS
		private void onClickCraft(GameObject g)
		{
			UIManager.PlayAudio(UIManager.Audio.UPGRADE);
			this.CraftButton.Unpulse();
			this.CraftButton.Redraw(true);
			this.CraftButton.Hide();
			// The start time is recorded before Refresh, because Refresh starts the progress
			// coroutine that reads it.
			this._startTime = DateTime.UtcNow;

			this._isCrafting = true;
			// Refresh switches the button to Rush and shows it again. The popup coroutines below
			// start after this call because Refresh stops all coroutines.
			this.Refresh();

			// Deal with  crafting mode
			switch(_mode)
			{
				case Mode.ARROW:
					Craft.Arrow bp_arrow = Craft.GetBlueprint(FTUE_ARROW);
					// Every blueprint element is spent from the save data at the moment Craft is
					// pressed.
					for(int i = 0, l = bp_arrow.Elements.Length; i < l; i++)
					{
						GameManager.SaveData.SpendMaterial(bp_arrow.Elements[i].Type, bp_arrow.Elements[i].Amount);
					}
					// After one second a popup prompts the player to rush, and its OK button
					// restarts the pulse.
					StartCoroutine("rushArrowFTUE");
					break;
				case Mode.ATTRIBUTE:
					Craft.Attribute bp_attrb = Craft.GetBlueprint(FTUE_ATTRB, 1);
					for(int i = 0, l = bp_attrb.Elements.Length; i < l; i++)
					{
						GameManager.SaveData.SpendMaterial(bp_attrb.Elements[i].Type, bp_attrb.Elements[i].Amount);
					}
					StartCoroutine("rushAttrbFTUE");
					break;
				default:
					return;
			}
		}
		private void onClickRush(GameObject g)
		{
			this.ProgressBar.transform.localPosition = OffPosition;
			this.ItemTime.Hide();
			// Stops the progress timer, even when called from it, before the completion coroutine
			// starts, so the new coroutine survives.
			StopAllCoroutines();
			UIManager.PlayAudio(UIManager.Audio.UPGRADE);

			this._isCrafting = false;

			this.CraftButton.Unpulse();
			this.CraftButton.Hide();
			
			// Deal with  crafting mode
			switch(_mode)
			{
				case Mode.ARROW:
					// Take spoils of rush
					Craft.Arrow bp_arrow = Craft.GetBlueprint(FTUE_ARROW);
					GameManager.SaveData.SpendCoins(Craft.GetRushCost(bp_arrow));

					// Start storm of fail
					this.UIExplosion.transform.position = UIManager.Instance.getArrowFocus(this.FTUE_ARROW).transform.position+new Vector3(-0.21875f, 0.0f, -0.15625f);
					this.UIExplosion.Play();
					
					// Do it to it
					GameManager.SaveData.AddArrows(bp_arrow.Type, bp_arrow.Value);
					this.StartCoroutine("completeArrowFTUE");

					string analyticsVariable = bp_arrow.Type.ToString() + ";" + bp_arrow.Value.ToString();
                    MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Craft_Arrows", analyticsVariable, string.Empty, string.Empty, string.Empty)));

					// The balance is read after the rush charge, so the analytic records the coins
					// left.
					int currentCoins = GameManager.SaveData.GetCoins();
					MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("ArrowRush", bp_arrow.Type.ToString(), 1.ToString(), Craft.GetRushCost(bp_arrow).ToString(), currentCoins.ToString())));
					break;
				case Mode.ATTRIBUTE:
					// Take spoils of rush
					Craft.Attribute bp_attrb = Craft.GetBlueprint(FTUE_ATTRB, 1);
					GameManager.SaveData.SpendCoins(Craft.GetRushCost(bp_attrb));

					// Start storm of fail
					this.UIExplosion.transform.position = UIManager.Instance.getSkillFocus(this.FTUE_ATTRB).transform.position+new Vector3(-0.21875f, 0.0f, -0.15625f);
					this.UIExplosion.Play();
					
					// Do it to it
					GameManager.SaveData.IncreaseAttribute(this.FTUE_ATTRB);
					this.StartCoroutine("completeAttrbFTUE");
                    MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Upgrade_Skills", bp_attrb.Type.ToString(), string.Empty, string.Empty, string.Empty)));
					// Reuses the variable currentCoins declared in the ARROW case. In C# its scope
					// covers the whole switch block.
					currentCoins = GameManager.SaveData.GetCoins();
					MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("UpgradeRush", bp_attrb.Type.ToString(), 1.ToString(), Craft.GetRushCost(bp_attrb).ToString(), currentCoins.ToString())));
					break;
				default:
					return;
			}
		}
		
		// FTUE Callback
		private void startPulse()
		{
			// Used by Intro and as the OK handler of the rush-prompt popups, so the button pulses
			// again whenever a prompt closes.
			UIManager.PlayAudio(UIManager.Audio.MENU);
			this.CraftButton.Pulse(1f, 0f);
			this.CraftButton.Pulse(1.075f, 0.2f);
		}
		IEnumerator rushArrowFTUE()
		{
			// Wait for crafting to flutter
			yield return new WaitForSeconds(1);
			
			// Show message to get arrow
			UIManager.Instance.RequestPopup(new PopupData("FTUE_CraftArrowBuyNow", "FTUE_CraftArrowBuyNowDesc", true, string.Empty,
			                                              new PopupData.Button[] { new PopupData.Button("OK", true, null, null, this.startPulse) }, PopupData.Priority.UI, false, false));
		}
		IEnumerator rushAttrbFTUE()
		{
			// Wait for crafting to flutter
			yield return new WaitForSeconds(1);
			
			// Show message to get attribute
			UIManager.Instance.RequestPopup(new PopupData("FTUE_CraftAttributeBuyNow", "FTUE_CraftAttributeBuyNowDesc", true, string.Empty,
			                                              new PopupData.Button[] { new PopupData.Button("OK", true, null, null, this.startPulse) }, PopupData.Priority.UI, false, false));
		}
		/// <summary>
		/// Half a second after rush, this writes the arrow tutorial flag and shows the finished
		/// popup, whose OK button runs exitPanel.
		/// </summary>
		IEnumerator completeArrowFTUE()
		{
			// Wait for crafting to flutter
			yield return new WaitForSeconds(0.5f);

			// Save for persistance
            GameManager.SaveData.TutorialArrowCraftFinished = false;
			MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("FTUE_ArrowComplete_Popup", "Ok", string.Empty, string.Empty, string.Empty)));
			// Show message that the arrow is finished
			UIManager.Instance.RequestPopup(new PopupData("FTUE_CraftArrowFinished", "FTUE_CraftArrowFinishedDesc", true, string.Empty,
			                                              new PopupData.Button[] { new PopupData.Button("OK", true, null, null, this.exitPanel) }, PopupData.Priority.UI, false, false));
		}
		IEnumerator completeAttrbFTUE()
		{
			// Wait for crafting to flutter
			yield return new WaitForSeconds(0.5f);
			
			// Save for persistance
            GameManager.SaveData.TutorialAttributeCraftFinished = false;
			MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("FTUE_SkillComplete_Popup", "Ok", string.Empty, string.Empty, string.Empty)));
			// Show message that the attribute is finished
			UIManager.Instance.RequestPopup(new PopupData("FTUE_CraftAttributeFinished", "FTUE_CraftAttributeFinishedDesc", true, string.Empty,
			                                              new PopupData.Button[] { new PopupData.Button("OK", true, null, null, this.exitPanel) }, PopupData.Priority.UI, false, false));
		}

		/// <summary>
		/// Refreshes the craft panels and saves before the outro; ACTIVE is cleared only after
		/// Outro has been called.
		/// </summary>
		private void exitPanel()
		{
			UIManager.PlayAudio(UIManager.Audio.MENU);
            UIManager.Instance.ForceRefreshOfCraftPanels();
            GameManager.SaveData.Save(true);
			this.Outro(true);

			PanelFTUECraft.ACTIVE = false;
		}
	#endregion
	//*********************************************************************************************
}
