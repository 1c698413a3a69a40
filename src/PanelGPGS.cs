/*
 * Shows the Google Play Games heading and achievements button, each as wide as the screen less 24
 * units on each side. The button's label follows the sign-in state. It is set in OnStart and
 * Intro, and again on each GPGManager sign-in success, sign-in failure or sign-out event. The
 * panel subscribes to those events on wake and releases them on destroy.
 */
using UnityEngine;

/// <summary>
/// Google Play Games screen: opening it shows the achievements through AchievementManager; its
/// button shows them again, or signs in first.
/// </summary>
public class PanelGPGS : RGUIPanel
{
	private const float PADDING = 24f;

	public RGUIButton Heading;
	public RGUIButton ViewAchievements;

	protected override void OnAwake()
	{
		base.OnAwake();
		GPGManager.authenticationSucceededEvent += OnAchievementLoginChanged;
		GPGManager.authenticationFailedEvent += OnAchievementLoginChanged;
		GPGManager.userSignedOutEvent += OnAchievementLogout;
	}

	protected override void OnStart()
	{
		base.OnStart();
		UIEventListener.Get(ViewAchievements.gameObject).onClick = OnViewAchievements;
		ViewAchievements.iconName = "icon_M_playgames";
		FitToScreen();
		Localize();
	}

	private void OnDestroy()
	{
		GPGManager.authenticationSucceededEvent -= OnAchievementLoginChanged;
		GPGManager.authenticationFailedEvent -= OnAchievementLoginChanged;
		GPGManager.userSignedOutEvent -= OnAchievementLogout;
	}

	public override void Intro(bool instant)
	{
		base.Intro(instant);
		Localize();
		AchievementManager.ShowAchievementUI();
	}

	public override void Localize()
	{
		Heading.text = UILoc.Localize("GooglePlayGames");
		// Reads the sign-in state at the moment it is called, so the event handlers below call it
		// again whenever that state changes.
		if(!AchievementManager.IsUserAuthenticated())
			ViewAchievements.text = UILoc.Localize("ViewAchievementsOff_Android");
		else
			ViewAchievements.text = UILoc.Localize("ViewAchievementsOn");
	}

	protected override void FitToScreen()
	{
		float outer = UIManager.RelativeSize.x - (PADDING * 2f);
		Heading.width = outer;
		ViewAchievements.width = outer;
	}

	private void OnViewAchievements(GameObject g)
	{
		UIManager.PlayAudio(UIManager.Audio.MENU);
		// A false return means the achievements did not show. Without sign-in it starts sign-in,
		// whose events then relabel the button; when already signed in it shows the server error
		// popup instead.
		if(!AchievementManager.ShowAchievementUI())
		{
			if(!AchievementManager.IsUserAuthenticated())
				AchievementManager.Instance.AuthenticateUser();
			else
				UIManager.Instance.RequestPopup(PopupData.SERVER_ERROR);
		}
	}

	private void OnAchievementLoginChanged(string str)
	{
		Localize();
	}

	private void OnAchievementLogout()
	{
		Localize();
	}
}
