using System.Collections;
using UnityEngine;

/// <summary>
/// What the run is measured against: the opponent's score in a match reply, the opponent alone
/// on a first move, or the best score in a solo run. The HUD shows it for a few seconds at the
/// start of a run and shows the archery accuracy after a shooting area; the pause menu keeps it up.
/// </summary>
public class HUDVersusInfo : MonoBehaviour
{
	public const float SHOW_TIME = 3f;
	
	// Components:
	public UILabel Heading;
	public UILabel Info;
	
	// Shows the versus info for a while:
	public void Intro()
	{
		drawVersus();
		show(true);
	}
	
	// Shows the accuracy of the last shooting area (0..1) for a while:
	public void IntroShooting(float percent)
	{
		// No arrow shot gives NaN (PlayerPhysics divides by the arrows shot).
		if(float.IsNaN(percent)) percent = 0f;
		
		Heading.text = UILoc.Localize("ShootingResult");
		Info.text = Mathf.RoundToInt(percent * 100f) + "%";
		show(true);
	}
	
	// Shows the versus info until the next intro:
	public void IntroPause()
	{
		drawVersus();
		show(false);
	}
	
	private void drawVersus()
	{
		PB_Profile opponent = PersistentData.Opponent;
		if(opponent != null)
		{
			Heading.text = UILoc.Localize("Versus") + " " + opponent.first_name;
			// The opponent's score is known only when replying to their move.
			if(GameManager.MatchmakingStatus == MatchmakingStatus.WAITING_FOR_SEND_REPLY)
				Info.text = string.Format("{0:n0}", (int)opponent.rp);
			else
				Info.text = string.Empty;
		}
		else
		{
			Heading.text = UILoc.Localize("BestScore");
			Info.text = string.Format("{0:n0}", GameManager.SaveData.BestScore);
		}
	}
	
	private void show(bool timed)
	{
		StopCoroutine("hideLater");
		setAlpha(1f);
		if(timed)
			StartCoroutine("hideLater");
	}
	
	private IEnumerator hideLater()
	{
		yield return new WaitForSeconds(SHOW_TIME);
		setAlpha(0f);
	}
	
	private void setAlpha(float a)
	{
		Heading.alpha = a;
		Info.alpha = a;
	}
}
