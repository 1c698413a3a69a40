using UnityEngine;

/// <summary>
/// Score row of the round summary: the row's name (a text table key) at the left, the score on
/// Base at the right, and the score bonus applied to it, if any, beside the score.
/// </summary>
public class RoundSummaryItem : MonoBehaviour
{
	public const string ICON_PREFIX = "icon_S_";
	public const float PADDING = 24f;
	
	// Components:
	public RGUIButton Base;
	public RGUIButton Bonus;
	public UILabel Title;
	
	private string _label;
	private int _score;
	private ScoreBonus _bonus;
	
	// Accessor - the row name's text table key:
	public string label
	{
		get{ return _label; }
		set{
			_label = value;
			Title.text = UILoc.Localize(_label);
		}
	}
	
	// Accessor - the score shown on Base:
	public int score
	{
		get{ return _score; }
		set{
			_score = value;
			Base.text = string.Format("{0:n0}", _score);
		}
	}
	
	// Accessor - the bonus applied to this row (null clears it):
	public ScoreBonus bonus
	{
		get{ return _bonus; }
		set{
			_bonus = value;
			if(_bonus == null)
			{
				Bonus.Hide();
				return;
			}
			Bonus.iconName = ICON_PREFIX + _bonus.Type.ToString().ToLower();
			Bonus.text = _bonus.Multiplier ? "x" + _bonus.Value.ToString("0.0#") : "+" + string.Format("{0:n0}", _bonus.Value);
			Bonus.Show();
		}
	}
	
	// Accessor - the row width; the name sits at the left end and the bonus at the middle:
	public float width
	{
		get{ return Base.width; }
		set{
			Base.textAlign = UIWidget.Pivot.Right;
			Base.textPadding = new Vector4(PADDING, 0f, PADDING, 0f);
			Base.width = value;
			Title.pivot = UIWidget.Pivot.Left;
			Title.transform.localPosition = new Vector3(-Base.width * 0.5f + PADDING, 0f, -1f);
			Bonus.x = 0f;
		}
	}
}
