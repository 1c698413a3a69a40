using UnityEngine;

/// <summary>
/// Skill upgrade row: the attribute's name and icon on its button and its rank. The panel
/// listens to Button and finds the item on Button's parent, so Button is a direct child.
/// </summary>
public class CraftAttrbItem : MonoBehaviour
{
	public const string ICON_PREFIX = "icon_S_";
	
	// Components:
	public RGUIButton Button;
	public UILabel Level;
	
	private Craft.Attribute _attribute;
	private int _level;
	
	// Accessor - the upgrade's blueprint; setting it redraws the name and icon:
	public Craft.Attribute attribute
	{
		get{ return _attribute; }
		set{
			_attribute = value;
			Button.text = UILoc.Localize(_attribute.Type + "Name");
			Button.iconName = ICON_PREFIX + _attribute.Type.ToString().ToLower();
		}
	}
	
	// Accessor - the rank shown (level 0, not learned yet, shows none):
	public int level
	{
		get{ return _level; }
		set{
			_level = value;
			Level.text = _level > 0 ? UILoc.Localize("Rank") + " " + _level : string.Empty;
		}
	}
	
	// The focused row is lit, the others dimmed:
	public void Focus(bool focus)
	{
		Button.BaseSprite.color = focus ? Palette.RG2 : Palette.RG5;
	}
	
	// How much of a material the upgrade takes (0 if the recipe has none):
	public int MaterialCount(Craft.MaterialType type)
	{
		return _attribute.MaterialCount(type);
	}
}
