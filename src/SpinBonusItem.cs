using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One reel of the spin screen. Spin rolls random bonus faces until its stop delay, then lands on
/// the drawn bonus: its icon, name and value. A bonus that lands at its top rank is Upgraded.
/// </summary>
public class SpinBonusItem : MonoBehaviour
{
	public const string ICON_PREFIX = "icon_S_";
	public const float ROLL_STEP = 0.1f;
	
	// Components:
	public RGUIButton Base;
	public UILabel Value;
	
	private ScoreBonus _bonus;
	private bool _upgraded;
	private bool _landed;
	private bool _spinning;
	
	// Accessor - did the reel land on a top rank bonus?
	public bool Upgraded
	{
		get{ return _upgraded; }
	}
	
	// Accessor - the reel's width:
	public float width
	{
		get{ return Base.width; }
		set{ Base.width = value; }
	}
	
	// Accessor - the bonus the reel lands on; shown at once unless the reel is reset or rolling:
	public ScoreBonus bonus
	{
		get{ return _bonus; }
		set{
			_bonus = value;
			if(_landed && !_spinning)
				drawFace(_bonus.Type, _bonus);
		}
	}
	
	// Rolls the reel and lands on bonus after stopDelay seconds:
	public void Spin(float stopDelay)
	{
		StopAllCoroutines();
		_upgraded = false;
		_spinning = true;
		StartCoroutine("roll", stopDelay);
	}
	
	// Blanks the reel until its next spin:
	public void Reset()
	{
		StopAllCoroutines();
		_upgraded = false;
		_landed = false;
		_spinning = false;
		Base.text = string.Empty;
		Base.iconName = string.Empty;
		Value.text = string.Empty;
	}
	
	private IEnumerator roll(float stopDelay)
	{
		int types = Enum.GetValues(typeof(ScoreManager.BonusType)).Length;
		for(float t = 0f; t < stopDelay; t += ROLL_STEP)
		{
			drawFace((ScoreManager.BonusType)UnityEngine.Random.Range(0, types), null);
			yield return new WaitForSeconds(ROLL_STEP);
		}
		
		_spinning = false;
		_landed = true;
		if(_bonus != null)
		{
			drawFace(_bonus.Type, _bonus);
			_upgraded = _bonus.Rank >= _bonus.MaxRank;
		}
	}
	
	// Draws a bonus face; the value shows only for the landed bonus:
	private void drawFace(ScoreManager.BonusType type, ScoreBonus b)
	{
		Base.text = UILoc.Localize(type + "Name");
		Base.iconName = ICON_PREFIX + type.ToString().ToLower();
		if(b == null)
			Value.text = string.Empty;
		else if(b.Multiplier)
			Value.text = "x" + b.Value.ToString("0.0#");
		else
			Value.text = "+" + string.Format("{0:n0}", b.Value);
	}
}
