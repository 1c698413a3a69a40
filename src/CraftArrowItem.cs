using UnityEngine;

/// <summary>
/// Arrow craft row: the arrow's name and icon on its button and the arrows held. The panel
/// listens to Button and finds the item on Button's parent, so Button is a direct child.
/// </summary>
public class CraftArrowItem : MonoBehaviour
{
	public const string ICON_PREFIX = "icon_S_arrow_";
	
	// Components:
	public RGUIButton Button;
	public UILabel Count;
	
	private Craft.Arrow _arrow;
	private int _count;
	
	// Accessor - the arrow's blueprint; setting it redraws the name and icon:
	public Craft.Arrow arrow
	{
		get{ return _arrow; }
		set{
			_arrow = value;
			Button.text = UILoc.Localize(_arrow.Type + "ArrowName");
			Button.iconName = ICON_PREFIX + _arrow.Type.ToString().ToLower();
		}
	}
	
	// Accessor - the arrows held:
	public int count
	{
		get{ return _count; }
		set{
			_count = value;
			Count.text = "x" + string.Format("{0:n0}", _count);
		}
	}
	
	// The focused row is lit, the others dimmed:
	public void Focus(bool focus)
	{
		Button.BaseSprite.color = focus ? Palette.RG2 : Palette.RG5;
	}
	
	// How much of a material one craft takes (0 if the recipe has none):
	public int MaterialCount(Craft.MaterialType type)
	{
		return _arrow.MaterialCount(type);
	}
}
