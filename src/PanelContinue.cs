/*
 * Shows the continue-or-quit choice after a run ends, with a countdown, a coin meter and a
 * continue button whose label depends on whether a free revive applies. Intro resets the decision
 * time, lays out the labels through redraw, slides the two containers in and starts the countdown
 * coroutine. Running out of time takes the same quit path as Cancel and the Android back key. The
 * static GameManager._isFreeRevive flag is set by redraw and read by OnClickContinue to pick
 * between the offer wall and a rewarded video. It is cleared on quit, on Outro and on offer
 * success.
 */
using UnityEngine;
using System.Collections;
using Welderix.Util;

public class PanelContinue : RGUIPanel
{
	/// <summary>
	/// Set to true when the continue button requests a rewarded video.
	/// </summary>
	public static bool isVideoPanelconti = false;
	//*********************************************************************************************
	#region CONSTANTS
		private const float OFFSET_Y = 1280f;
		/// <summary>
		/// Length in seconds of the intro slide and background fade tweens.
		/// </summary>
		private const float ANIM_DELAY = 0.5f;
	#endregion
	//*********************************************************************************************
	#region MACROS
		protected const float GAP = 12f;
		protected const float MARGIN = 24f; // distance from edge of screen
		protected const float PADDING = 40f; // distance from edge of frame
		protected const float PADDING2 = 64f; // distance from edge of frame
	#endregion
	//*********************************************************************************************
	#region EDITOR
		public GameObject TwContainerUpper;
		public GameObject TwContainerLower;
		public RGUIButton Counter;
		public RGUIButton Heading;
		public RGUIButton Content;
		public RGUIButton Continue;
		public RGUIButton FreeVideo;
		public RGUIButton Quit;
		public UISprite Subframe;
		public UISprite Background;
		public UISprite Overlay;
		public UISprite Vignette;
	#endregion
	//*********************************************************************************************
	#region MEMBERS
		protected Vector2 _screen;
		protected float _outer;
		protected float _inner;
		private string _heading;
		private string _content;
		private string _quit;
		private float _timeInit;
		private float _timeLeft;
		private int _dispCoins; // coins displayed on coin meter
		private int _realCoins; // actual coins available to player
		/// <summary>
		/// Amount the meter moves per frame, recomputed by UpdateCoinDisplay from the gap it has to
		/// close.
		/// </summary>
		private int _coinStep = 1;
	#endregion
	//*********************************************************************************************
	#region PROPERTIES
	#endregion
	//*********************************************************************************************
	#region MONOBEHAVIOUR
		protected override void OnAwake()
		{
			base.OnAwake();

			PlayerSaveData.CoinsUpdatedEvent += UpdateCoinDisplay;
		}

		protected override void OnStart()
		{
			base.OnStart();

			UIEventListener.Get(this.Continue.gameObject).onClick = this.OnClickContinue;
			UIEventListener.Get(this.Quit.gameObject).onClick = this.OnClickQuit;

			// Localize message
			this.Localize();

			// Fit panel to screen
			this.FitToScreen();
		}

		void OnDestroy()
		{
			PlayerSaveData.CoinsUpdatedEvent -= UpdateCoinDisplay;
		}
	#endregion
	//*********************************************************************************************
	#region PANEL
		public override void Intro(bool instant)
		{
			// Reset on every Intro, so each showing of the panel gets the full live-tuned decision
			// time.
			_timeInit = LiveTuning.LT_CONTINUE_RUN_DECISION_TIMER;
			_timeLeft = _timeInit;

			// Runs before the countdown starts because it sets _isFreeRevive, which decides what
			// the continue button does.
			this.redraw();

			// Animate panel popup
			this.TwContainerLower.transform.localPosition = new Vector3(0, -OFFSET_Y, 0);
			var tpLower = TweenPosition.Begin(this.TwContainerLower, ANIM_DELAY, Vector3.zero);
			tpLower.method = UITweener.Method.EaseOut;

			this.TwContainerUpper.transform.localPosition = new Vector3(0, OFFSET_Y, 0);
			var tpUpper = TweenPosition.Begin(this.TwContainerUpper, ANIM_DELAY, Vector3.zero);
			tpUpper.method = UITweener.Method.EaseOut;

			this.Background.alpha = 0;
			TweenAlpha.Begin(this.Background.gameObject, ANIM_DELAY, 1f);

			base.Intro(false);

			// Snaps the meter to the current balance so it doesn't animate from a stale value.
			this.UpdateCoinDisplay(true);

			// The decision timer counts down from here; running out counts as quitting.
			StartCoroutine("countdown");
		}

		public override void Outro(bool instant)
		{
			GameManager._isFreeRevive = false;

			// Stops the countdown, so it can't fire the quit path after the panel leaves, and
			// stops any running coin animation.
			base.StopAllCoroutines();
			base.Outro(instant);
		}
	#endregion
	//*********************************************************************************************
	#region DISPLAY
		public override void Localize()
		{
			this._heading = UILoc.Localize("ContinueHeading");
			this._content = UILoc.Localize("ContinueContent");
			this._quit = UILoc.Localize("Cancel");
		}
		public void UpdateCoinDisplay()
		{
			this.UpdateCoinDisplay(false);
		}
		/// <summary>
		/// Reads the balance and either jumps the meter to it or animates toward it. The coroutine
		/// is stopped and started by name, because StopCoroutine(string) only stops coroutines
		/// started by name, so only one animation runs at a time. The step is 30% of the gap and at
		/// least 1: from 0 to 1000 the step is 300, so the meter reads 300, 600, 900, then clamps
		/// to 1000. A gap of 2 gives a step of 1.
		/// </summary>
		public void UpdateCoinDisplay(bool instant)
		{
			// Stop incrementing coins
			StopCoroutine("incrCoins");

			// Update the amount of coins tracked
			this._realCoins = GameManager.SaveData.GetCoins();

			if(instant)
			{
				this._dispCoins = this._realCoins;
			}
			else
			{
				float delta = Mathf.Abs(this._realCoins - this._dispCoins);
				this._coinStep = Mathf.Max(1, (int)(delta * 0.3f));

				StartCoroutine("incrCoins");
			}
		}
	#endregion
	//*********************************************************************************************
	#region METHODS
		protected override void FitToScreen()
		{
			// On a 720-wide screen, outer is 720 - 48 = 672 and inner is 672 - 80 = 592.
			this._screen = UIManager.RelativeSize;
			this._outer = this._screen.x - 2 * MARGIN;
			this._inner = this._outer - 2 * PADDING;

			this.Content.width = this._outer;

			this.Background.transform.localScale = this._screen + new Vector2(4, 4);
			this.Vignette.transform.localScale = this._screen + new Vector2(4, 4);

			this.Overlay.transform.localScale = new Vector3(this._screen.x, 724f, 1f);
		}
	#endregion
	//*********************************************************************************************
	#region COROUTINES
		IEnumerator countdown()
		{
			float pct = 0f;
			int count = 0;

			this.Counter.Show();

			// Runs once per frame until the remaining time rounds to 0, which is at 0.5 seconds or
			// less, since Mathf.RoundToInt rounds halves to even. With a 10-second timer the label
			// counts from 10 down to 1. A timer of 0 skips the loop and quits at once, so pct
			// never divides by zero.
			while(Mathf.RoundToInt(_timeLeft) > 0)
			{
				// The fraction of time left drives the radial fill: 7 of 10 seconds left gives
				// 0.7.
				pct = _timeLeft / _timeInit;
				count = Mathf.RoundToInt(_timeLeft);

				this.Counter.text = count.ToString();
				this.Counter.Icon.fillAmount = pct;

				_timeLeft -= Time.deltaTime;

				yield return 0;
			}

			this.OnClickQuit();
		}

		IEnumerator incrCoins()
		{
			// Moves by _coinStep in either direction and clamps at the real value, so the meter
			// never overshoots and the loop ends.
			while(this._dispCoins != this._realCoins)
			{
				this._dispCoins = (this._realCoins > this._dispCoins) ? Mathf.Min(this._dispCoins + this._coinStep,  this._realCoins) : Mathf.Max(this._dispCoins - this._coinStep,  this._realCoins);

				yield return 0;
			}
		}
	#endregion
	//*********************************************************************************************
	#region CALLBACKS
		private void redraw()
		{
			this.Heading.text = this._heading;
			this.Content.text = this._content;

			this.Quit.text = this._quit;

			// A free revive is offered only on the first continue when the player can't afford
			// ContinueCost. The button then reads Revive and the flag routes OnClickContinue to
			// the offer wall.
			if(GameManager.ContinueCount == 1 && GameManager.SaveData.GetCoins() < GameManager.ContinueCost)
			{
				this.Continue.text = UILoc.Localize("Revive");
				GameManager._isFreeRevive = true;
			}
			else
			{
				this.Continue.text = UILoc.Localize("Continue");
			}

			// Calculate space available for heading and content
			float lblHeight = this.Content.Label.transform.localScale.y;
			// The label height in panel units is its relative size times its scale. The frame adds
			// a fixed 80, then the padding and height of the continue button, then the margin and
			// height of the quit button.
			float cntHeight = this.Content.Label.relativeSize.y * lblHeight;
			float subHeight = cntHeight + 80f;
			subHeight += PADDING2 + this.Continue.height;
			subHeight += MARGIN + this.Quit.height;

			this.Content.height = subHeight;

			this.Heading.bottom = this.Content.top - 1f;
			// Stacks downward from the content top: padding, the text, PADDING2, the continue
			// button, MARGIN, then quit. The counter sits PADDING2 above the heading.
			this.Continue.top = this.Content.top - PADDING - cntHeight - PADDING2;
			this.Quit.top = this.Continue.bottom - MARGIN;
			this.Counter.bottom = Heading.top + PADDING2;

			// Tweak the alpha
			this.Background.alpha = 0f;
			this.Subframe.transform.localScale = this.Content.BaseSprite.transform.localScale - new Vector3(4, 4, 0);
		}

		private void OnClickContinue(GameObject g = null)
		{
			Debug.Log("OnClickContinue 11111111111111111");
			// Neither branch resumes the run directly; that happens in onVideoSuccess or
			// onofferSuccess.
			if(GameManager._isFreeRevive)
			{
				Debug.Log("OnClickContinue Revive for offer-wall");
				FyberSDKManager.Instance.launchOfferWall();
			}
			else
			{
				Debug.Log("OnClickContinue RewaredVideo");
				FreeRewardVideoAdHandler.showVideoRewardAd();
				isVideoPanelconti = true;
			}
		}

		public static void onVideoSuccess()
		{
			Debug.Log("### OnMBEResultReceived onVideoSuccess ");
			GameManager.SaveData.Save(true);
			PlayerController.Instance.playerPhysics.ContinueRun();
			Welderix.Util.MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.HUD_DEFAULT));
		}

		public static void onofferSuccess()
		{
			// Unlike onVideoSuccess, this also clears the free-revive flag before resuming.
			GameManager._isFreeRevive = false;
			GameManager.SaveData.Save(true);
			PlayerController.Instance.playerPhysics.ContinueRun();
			Welderix.Util.MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.HUD_DEFAULT));
		}

		/// <summary>
		/// Shared by Cancel, the countdown running out and the Android back key.
		/// </summary>
		private void OnClickQuit(GameObject g = null)
		{
			GameManager._isFreeRevive = false;
			UIManager.PlayAudio(UIManager.Audio.ERROR);

			int cost = GameManager.ContinueCost;

			// A null opponent is logged as the end of a single-player run, and otherwise as the
			// end of a multiplayer match. Both events carry the continue cost.
			if (PersistentData.Opponent == null) {
				MessageRouter.Instance.SendMessage (new AnalyticEventMessage (new Message.Header (), new AnalyticEvent ("Free_Run_End", "Cancel", cost.ToString (), string.Empty, string.Empty)));
			} else {
				MessageRouter.Instance.SendMessage (new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("MP_MatchEnd", "Cancel", cost.ToString(), string.Empty, string.Empty)));
			}
			Debug.Log("OnClick Cancel for fyber ads");

			base.StopAllCoroutines();
			MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.ROUND_SUMMARY));
		}
		private void OnClickCoins(GameObject g)
		{
			this.openCoinStore();
		}
		private void openCoinStore()
		{
			// Play audio
			UIManager.PlayAudio(UIManager.Audio.CRAFT);

			// log an analytic event that storeButton has been pressed
			MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Not_Enough_Coins", "Add_Coins", string.Empty, string.Empty, string.Empty)));

			MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), UIManager.PanelState.COIN_STORE));
		}

		private void resumeCountdown()
		{
			// log an analytic event that the coin store was cancelled
			MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Message.Header(), new AnalyticEvent("Not_Enough_Coins", "Cancel", string.Empty, string.Empty, string.Empty)));
		}
		public void triggerAndroidBackButton()
		{
			this.OnClickQuit();
		}
	#endregion
}
