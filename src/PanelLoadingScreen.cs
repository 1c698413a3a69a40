/*
 * Shows the loading screen: three tips in the intro state, otherwise one random tip chosen from 1
 * to 15. The welcome-tutorial flag decides which background and labels are active. The tip label
 * wraps to the screen width minus 128.
 */
using System;

using UnityEngine;

public class PanelLoadingScreen : RGUIPanel
{
	#region Members

	public UITexture Background;
	public UITexture BackgroundFTUI;
	public UILabel Label;
	public UILabel LabelNew;
	public UILabel Sublabel;

	public UILabel Sublabel1;
	public UILabel Sublabel2;
	public UILabel Sublabel3;

	private const int TIP_COUNT = 15;

	#endregion

	#region Public

	public override void Intro(bool instant)
	{
		if(UIManager.State == UIManager.UIState.INTRO)
		{
			Sublabel.alpha = 0.0f;
			Sublabel1.text = UILoc.Localize("NewTips1");
			Sublabel2.text = UILoc.Localize("NewTips2");
			Sublabel3.text = UILoc.Localize("NewTips3");

			Sublabel1.alpha = 1.0f;
			Sublabel2.alpha = 2.0f;
			Sublabel3.alpha = 3.0f;

			FitToScreen();
		}
		else
		{
			// The upper bound of the integer overload of `Range` is exclusive, so this picks a tip
			// number from 1 to 15.
			int tipNumber = UnityEngine.Random.Range(1, TIP_COUNT + 1);
	 		Sublabel.text = UILoc.Localize("LoadingTip" + tipNumber);
	 		Sublabel.alpha = 1.0f;
			Sublabel1.alpha = 0.0f;
			Sublabel2.alpha = 0.0f;
			Sublabel3.alpha = 0.0f;

			FitToScreen();
		}
		Localize();
		base.Intro(false);

	    // In the welcome tutorial, the first-time background and the new label replace the normal
	    // ones. Otherwise the three tip labels are switched off as well.
	    if(GameManager.SaveData.TutorialWelcome)
	    {
			BackgroundFTUI.gameObject.SetActive(true);
			Background.gameObject.SetActive(false);
			Label.gameObject.SetActive(false);
			LabelNew.gameObject.SetActive(true);
	    }
	    else
	    {
			BackgroundFTUI.gameObject.SetActive(false);
			Background.gameObject.SetActive(true);
			Sublabel1.gameObject.SetActive(false);
			Sublabel2.gameObject.SetActive(false);
			Sublabel3.gameObject.SetActive(false);
			LabelNew.gameObject.SetActive(false);
	    }
	}

	public override void Localize()
	{
		this.Label.text = UILoc.Localize("Loading");
	}

	#endregion

	#region Protected

	protected override void FitToScreen()
	{
		// For example, a screen width of 1024 wraps the tip at 896.
		this.Sublabel.lineWidth = (int)UIManager.RelativeSize.x - 128;
	}

	#endregion
}
