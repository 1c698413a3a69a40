using UnityEngine;

/// <summary>
/// HUD marker for a friend's (or the opponent's, or the player's best) distance, shown as the
/// runner passes it: the name and the distance. It slides in from the right and back out.
/// </summary>
public class DistanceHUDItem : MonoBehaviour
{
	public const float ANIM_TIME = 0.5f;
	public const float OFFSET_X = 512f;
	
	// Components:
	public UILabel Name;
	public UILabel Distance;
	
	private Vector3 _shownPosition;
	private bool _visible = true;
	
	void Awake()
	{
		_shownPosition = transform.localPosition;
		Hide(true);
	}
	
	// Draws the marker's runner:
	public void Redraw(PB_Score score)
	{
		Name.text = (score.first_name + " " + score.last_name).Trim();
		Distance.text = string.Format("{0:n0}", Mathf.RoundToInt(score.distance));
	}
	
	public void Show(bool instant)
	{
		// Redundancy check:
		if(_visible) return;
		
		TweenPosition tween = TweenPosition.Begin(gameObject, instant ? 0f : ANIM_TIME, _shownPosition);
		tween.method = UITweener.Method.EaseOut;
		_visible = true;
	}
	
	public void Hide(bool instant)
	{
		// Redundancy check:
		if(!_visible) return;
		
		TweenPosition tween = TweenPosition.Begin(gameObject, instant ? 0f : ANIM_TIME, _shownPosition + new Vector3(OFFSET_X, 0f, 0f));
		tween.method = UITweener.Method.EaseIn;
		_visible = false;
	}
}
