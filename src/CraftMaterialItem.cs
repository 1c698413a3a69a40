using UnityEngine;

/// <summary>
/// Material row of the craft panels: icon, name and the amount held, with the amount the focused
/// recipe needs ("3 / 5"). The row's origin is its left edge; width sets how far it reaches.
/// </summary>
public class CraftMaterialItem : MonoBehaviour
{
	public const string ICON_PREFIX = "icon_XS_material_";
	public const float PADDING = 24f;
	public const float ICON_SIZE = 48f;
	public const float FOCUS_ALPHA = 1f;
	public const float UNFOCUS_ALPHA = 0.4f;
	
	// Components:
	public UISprite Base;
	public UISprite Icon;
	public UILabel Name;
	public UILabel Count;
	
	private Craft.MaterialType _material;
	private float _width;
	private int _have;
	private int _need;
	
	// Accessor - the material; setting it re-skins the row:
	public Craft.MaterialType material
	{
		get{ return _material; }
		set{
			_material = value;
			Icon.spriteName = ICON_PREFIX + _material.ToString().ToLower();
			Name.text = UILoc.Localize(_material + "MaterialName");
		}
	}
	
	// Accessor - the row's width; the count sits at its right end:
	public float width
	{
		get{ return _width; }
		set{
			_width = value;
			
			Base.pivot = UIWidget.Pivot.Left;
			Base.transform.localPosition = Vector3.zero;
			Vector3 scale = Base.transform.localScale;
			scale.x = _width;
			Base.transform.localScale = scale;
			
			Icon.transform.localPosition = new Vector3(PADDING + ICON_SIZE * 0.5f, 0f, -1f);
			Name.pivot = UIWidget.Pivot.Left;
			Name.transform.localPosition = new Vector3(PADDING * 2f + ICON_SIZE, 0f, -1f);
			Count.pivot = UIWidget.Pivot.Right;
			Count.transform.localPosition = new Vector3(_width - PADDING, 0f, -1f);
		}
	}
	
	// Accessor - the amount held:
	public int have
	{
		get{ return _have; }
		set{
			_have = value;
			drawCount();
		}
	}
	
	// Accessor - the amount the focused recipe needs (0 = not used by it):
	public int need
	{
		get{ return _need; }
		set{
			_need = value;
			drawCount();
		}
	}
	
	// Materials the focused recipe uses are lit, the others dimmed:
	public void Focus(bool focus)
	{
		float a = focus ? FOCUS_ALPHA : UNFOCUS_ALPHA;
		Base.alpha = a;
		Icon.alpha = a;
		Name.alpha = a;
		Count.alpha = a;
	}
	
	private void drawCount()
	{
		if(_need > 0)
		{
			Count.text = string.Format("{0:n0}", _have) + " / " + string.Format("{0:n0}", _need);
			// Short of the recipe shows in red:
			Count.color = _have < _need ? Palette.FIRE3 : Palette.WHITE;
		}
		else
		{
			Count.text = string.Format("{0:n0}", _have);
			Count.color = Palette.WHITE;
		}
	}
}
