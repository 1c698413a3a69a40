using UnityEngine;

/// <summary>
/// Craft progress bar of the craft panels: the fill shows how much of the craft time has passed.
/// The panels park it off screen through position when nothing is crafting.
/// </summary>
public class CraftProgressBar : MonoBehaviour
{
	// Components:
	public UISprite Fill;
	
	private float _progress;
	
	// Accessor - done share of the craft, 0..1:
	public float progress
	{
		get{ return _progress; }
		set{
			_progress = Mathf.Clamp01(value);
			Fill.fillAmount = _progress;
		}
	}
	
	// Accessor - where the bar sits in its panel:
	public Vector3 position
	{
		get{ return transform.localPosition; }
		set{ transform.localPosition = value; }
	}
}
