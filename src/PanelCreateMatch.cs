/*
 * Lets the player start a match with a friend or with a random opponent. Both buttons are disabled
 * as soon as either is pressed, so a second tap can't start another request. They are enabled
 * again on each failure path: the login popup, a false return from StartGameWithRandomUser, and
 * the GameManager result events, which are subscribed in OnAwake and removed in OnDestroy. Intro
 * also enables both buttons every time the panel is shown.
 */
using System;

using UnityEngine;

public class PanelCreateMatch : RGUIPanel
{
	//*********************************************************************************************
	#region CONSTANTS
	#endregion
	//*********************************************************************************************
	#region MACROS
		const float PADDING = 48f;
	#endregion
	//*********************************************************************************************
	#region EDITOR
		public RGUIButton FacebookButton = null;
		public RGUIButton RandomButton = null;
	#endregion
	//*********************************************************************************************
	#region MEMBERS
	#endregion
	//*********************************************************************************************
	#region PROPERTIES
	#endregion
	//*********************************************************************************************
	#region DISPLAY
		public override void Localize ()
		{
			this.FacebookButton.text = UILoc.Localize("FBFriends");
			this.RandomButton.text = UILoc.Localize("Random");
		}
	#endregion
	//*********************************************************************************************
	#region MONOBEHAVIOUR
		protected override void OnAwake ()
		{
			base.OnAwake ();
			// The result of the random-match check arrives through these events rather than as a
			// return value.
			GameManager.OnSuccessCheckChallengePossibility += OnRandomSuccess;
			GameManager.OnFailureCheckChallengePossibility += OnRandomFail;
		}
		protected override void OnStart()
		{
			base.OnStart();

			UIEventListener facebook = UIEventListener.Get(this.FacebookButton.gameObject);
			facebook.onClick = this.OnClickFBGame;

			UIEventListener random = UIEventListener.Get(this.RandomButton.gameObject);
			random.onClick = this.OnClickRandomGame;

			this.FitToScreen();
			this.Localize();
		}
		void OnDestroy()
		{
			GameManager.OnSuccessCheckChallengePossibility -= OnRandomSuccess;
			GameManager.OnFailureCheckChallengePossibility -= OnRandomFail;
		}
	#endregion
	//*********************************************************************************************
	#region PANEL
		public override void Intro(bool instant)
		{
			// The create-match tutorial flag is cleared and saved the first time this panel is
			// shown.
			if (GameManager.SaveData.TutorialCreateMatch) {
				GameManager.SaveData.TutorialCreateMatch = false;
				GameManager.SaveData.Save(true);
			}

			this.FacebookButton.isEnabled = true;
			this.RandomButton.isEnabled = true;

			base.Intro(instant);
		}
	#endregion
	//*********************************************************************************************
	#region METHODS
		protected override void FitToScreen ()
		{
			// Buttons span the screen width less PADDING, so a 720-wide screen gives 672.
			float width = UIManager.RelativeSize.x - PADDING;
			this.FacebookButton.ButtonWidth = width;
			this.RandomButton.ButtonWidth = width;
		}
	#endregion
	//*********************************************************************************************
	#region CALLBACKS
		private void OnClickFBGame(GameObject g)
		{
			this.FacebookButton.isEnabled = false;
			this.RandomButton.isEnabled = false;

			UIManager.PlayAudio(UIManager.Audio.MENU);

			// Without the Facebook login status, the RECONNECT location is stored and a login
			// popup is requested. The buttons are then given back so the player can retry.
			if(GameManager.LoginStatus != UserLoginStatus.LOGGED_IN_FACEBOOK)
			{
				GameManager.Instance.FBLoginLocation = loginLocation.RECONNECT;
				UIManager.Instance.RequestPopup(PopupData.FACEBOOK_LOGIN);
				this.FacebookButton.isEnabled = true;
				this.RandomButton.isEnabled = true;
			}
			else
			{
				// When logged in, the buttons stay disabled while the friends list opens; the next
				// Intro enables them again.
				Welderix.Util.MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Welderix.Util.Message.Header(), UIManager.PanelState.FRIENDS_LIST));
				Welderix.Util.MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Welderix.Util.Message.Header(), new AnalyticEvent("Create_Match", "Friends", string.Empty, string.Empty, string.Empty)));
			}
		}
		private void OnClickRandomGame(GameObject g)
		{
			this.FacebookButton.isEnabled = false;
			this.RandomButton.isEnabled = false;

			UIManager.PlayAudio(UIManager.Audio.CONFIRM);
			Welderix.Util.MessageRouter.Instance.SendMessage(new AnalyticEventMessage(new Welderix.Util.Message.Header(), new AnalyticEvent("Create_Match", "Random", string.Empty, string.Empty, string.Empty)));

			// A false return means the request couldn't start, so a connection error is shown at
			// once. On true, the outcome arrives later through OnRandomSuccess or OnRandomFail.
			if(!GameManager.Instance.StartGameWithRandomUser())
			{
				UIManager.Instance.RequestPopup(PopupData.CONNECTION_ERROR);
				this.FacebookButton.isEnabled = true;
				this.RandomButton.isEnabled = true;
			}
		}
		private void OnRandomFail()
		{
			// Reacts only while the panel is on screen, so a result arriving after the player has
			// left raises no popup.
			if(this.OnScreen)
			{
				UIManager.Instance.RequestPopup(PopupData.SERVER_ERROR);
				this.RandomButton.isEnabled = true;
				this.FacebookButton.isEnabled = true;
			}
		}
		private void OnRandomSuccess()
		{
			// Success only restores the buttons; no navigation happens here.
			if(this.OnScreen)
			{
				this.RandomButton.isEnabled = true;
				this.FacebookButton.isEnabled = true;
			}
		}
	#endregion
	//*********************************************************************************************
}
