using UnityEngine;

/// <summary>
/// Score box of the match summary: a heading (a text table key) over a score. Its position is
/// its centre; left and right place its edges once width is set.
/// </summary>
public class MatchSummaryItem : MonoBehaviour
{
	public const float TITLE_Y = 32f;
	public const float SCORE_Y = -16f;
	
	// Components:
	public UISprite Base;
	public UILabel Title;
	public UILabel Score;
	
	private string _label;
	private int _score;
	private float _width;
	
	// Accessor - the heading's text table key:
	public string label
	{
		get{ return _label; }
		set{
			_label = value;
			Title.text = UILoc.Localize(_label);
		}
	}
	
	// Accessor - the score shown:
	public int score
	{
		get{ return _score; }
		set{
			_score = value;
			Score.text = string.Format("{0:n0}", _score);
		}
	}
	
	// Accessor - the box width:
	public float width
	{
		get{ return _width; }
		set{
			_width = value;
			Base.pivot = UIWidget.Pivot.Center;
			Base.transform.localPosition = Vector3.zero;
			Vector3 scale = Base.transform.localScale;
			scale.x = _width;
			Base.transform.localScale = scale;
			Title.transform.localPosition = new Vector3(0f, TITLE_Y, -1f);
			Score.transform.localPosition = new Vector3(0f, SCORE_Y, -1f);
		}
	}
	
	// Edge positions:
	public float left
	{
		get{ return transform.localPosition.x - _width * 0.5f; }
		set{ setX(value + _width * 0.5f); }
	}
	public float right
	{
		get{ return transform.localPosition.x + _width * 0.5f; }
		set{ setX(value - _width * 0.5f); }
	}
	
	public void Show()
	{
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	private void setX(float x)
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(x);
		transform.localPosition = pos;
	}
}
