using UnityEngine;
using System.Collections;
using Robomodo.Util;

public class PanelSplash : RGUIPanel 
{
	
	public UITexture Background;
	public UISprite Nameplate;
	public UILabel Label;
	
	private bool startpause;
	
	private static bool _bIsFinished = false;
	
	public static bool IsFinished { get { return _bIsFinished; } }
	
	public override void Localize() 
	{
		Label.text =  UILoc.Localize( "COPYRIGHT" ); 
	}
	
	protected override void OnStart ()
	{
		base.OnStart ();
		Localize();
	}
	
	public override void Intro( bool instant )
	{
		// Both start hidden so that animate can fade them in.
		Nameplate.alpha = 0;
		Label.alpha = 0;

		log("in pauseeeeeeeeeeeeeeeee");
		
		base.Intro( instant );
		StartCoroutine( "animate" );
	}
	
	private IEnumerator animate()
	{		
		// Polls once per frame until the atlas is initialized, then waits 1 s before fading in
		// over 0.75 s.
		while( !UIManager.Instance.AtlasInitialized ) { yield return 0; }
		
		log( "Splash Animate!" );		

		yield return new WaitForSeconds( 1f );
		
		TweenAlpha.Begin( Nameplate.gameObject, 0.75f, 1 );
		TweenAlpha.Begin( Label.gameObject, 0.75f, 1 );
			
		// Taps are only accepted after the fade begins.
		UIEventListener.Get( Background.gameObject ).onClick = OnContinue;
		
	
		
		yield return new WaitForSeconds( 2.25f );
		
		log( "Splash Transitioning!" );
		
		// Continues even without a tap; a tap before this stops the coroutine, so it navigates once.
		OnContinue( null );
	}
	
	private void OnContinue( GameObject g = null )
	{
		// Stops the timer so that a tap navigates only once.
		StopCoroutine( "animate" );
		UIManager.PanelState target = UIManager.PanelState.MAIN_MENU;

		string uniqueKey = PlayerPrefs.GetString("PB_userId", null);
		
		string platform = PlayerPrefs.GetString("PB_mode", null);
		
		GameManager.SaveData.IsCharacterMale = true;
		// Either stored value being non-empty records GenderSelected as 1 and flushes PlayerPrefs.
		if(!(string.IsNullOrEmpty(uniqueKey)) || !(string.IsNullOrEmpty(platform)))
		{
			PlayerPrefs.SetInt("GenderSelected", 1);
			PlayerPrefs.Save();
		}
		
		// Both branches choose MAIN_MENU.
		if( GameManager.IsLoginCached() )
		{
			target = UIManager.PanelState.MAIN_MENU;
		}
		else
		{
			GameManager.SaveData.IsCharacterMale = true;
			target = UIManager.PanelState.MAIN_MENU;
		}
		
		MessageRouter.Instance.SendMessage( new UIManager.NavRequest(new Message.Header(), target ) );
	}
}
