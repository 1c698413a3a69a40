/*
 * Drives a HUD quiver made of a count label and a row of arrow sprites skinned by arrow type. The
 * number of visible arrows follows the ammo count, and a slide tween shows or hides the whole
 * item. ArrowCount and ArrowType both feed SetArrowSprites, while UpdateArrowCount sets each
 * sprite's alpha. With no ammo the label is blank and every arrow shows with the basic skin.
 */
using System;
using UnityEngine;

public class QuiverDisplayItem : MonoBehaviour
{
	/////////////////////////////////////////////////////////
	// Constants:
	
	public const float ANIM_TIME = 0.5f;
	public const float OFFSET_X = -256f;
	
	/////////////////////////////////////////////////////////
	// Object Data:
	
	public UILabel AmmoCount;
	public UISprite QuiverSprite;
	public UISprite[] ArrowSprites;
		
	
	/////////////////////////////////////////////////////////
	// Component Data:
	
	private TargetManager.ArrowType _ammoType;
	private TweenPosition _tween;
	private int _ammoCount;
	private bool _visible = true;
	
	/////////////////////////////////////////////////////////
	// Setters/Getters:
	
	// Accessor - the arrow type of the ammo:
	public TargetManager.ArrowType ArrowType
	{
		get{ return _ammoType; }	
		set{
			_ammoType = value;			
			// With no ammo the type is only stored, and the basic skin stays until a positive
			// count restores it.
			if(_ammoCount > 0)	// reset sprites...
				SetArrowSprites(_ammoType);
		}
	}	
	// Accessor - the number of ammo to display:
	public int ArrowCount
	{
		get{ return _ammoCount; }
		set{		
				
			if(value > 0) 
			{
				AmmoCount.text = string.Format("{0:n0}", value);
				UpdateArrowCount(value);		
				
				// _ammoCount still holds the old value here because it is assigned last, so the
				// stored type's skin is restored only when going from empty to non-empty.
				if(_ammoCount == 0) 
					SetArrowSprites(_ammoType); // Restore!!!
			}
			else
			{
				AmmoCount.text = string.Empty; // clear label
				// A zero or negative count shows every arrow rather than none.
				UpdateArrowCount(ArrowSprites.Length);
				SetArrowSprites(TargetManager.ArrowType.Basic);
			}
			_ammoCount = value;
		}
	}	
	
	/////////////////////////////////////////////////////////
	// Methods:
	
	// Set all quiver/arrow sprites:
	public void SetArrowSprites(TargetManager.ArrowType t)
	{		
		string quiverName, arrowName;
		switch(t)
		{
			case TargetManager.ArrowType.Katniss:
				quiverName = "hud_quiver_katniss";
				arrowName = "hud_arrow_katniss";
				break;
			case TargetManager.ArrowType.Primrose:
				quiverName = "hud_quiver_primrose";
				arrowName = "hud_arrow_primrose";
				break;
			case TargetManager.ArrowType.Rue:
				quiverName = "hud_quiver_rue";
				arrowName = "hud_arrow_rue";
				break;
			default:
				quiverName = "hud_quiver_default";
				arrowName = "hud_arrow_default";
				break;
		}
		QuiverSprite.spriteName = quiverName;
		for(int i = 0, c = ArrowSprites.Length; i < c; i++)
			ArrowSprites[i].spriteName = arrowName;
	}
	
	// Show the specified number of arrows:
	public void UpdateArrowCount(int c)
	{
		for(int i = 0, n = ArrowSprites.Length; i < n; i++)
		{
			// The first c sprites get alpha 1 and the rest 0; for example, c = 3 with five sprites
			// gives 1,1,1,0,0, and any c at or above the array length shows all.
			ArrowSprites[i].alpha = i <= c - 1 ? 1: 0;
		}
	}
	
	/////////////////////////////////////////////////////////
	// Commands:
	
	public void Show()
	{
		// Redundancy check:
		if(_visible) return;
		
		// Begin the show tween:
		_tween = TweenPosition.Begin(gameObject, ANIM_TIME, 
			new Vector3(50,0,0));
		_tween.method = UITweener.Method.EaseOut;
		
		// Update visibility flag:
		_visible = true;
	}	
	/// <summary>
	/// _visible starts true, so Show does nothing until Hide has run; Hide eases x to OFFSET_X and
	/// Show eases it back to 50, each over ANIM_TIME.
	/// </summary>
	public void Hide()
	{
		// Redundancy check:
		if(!_visible) return;
				
		// Begin the hide tween:
		_tween = TweenPosition.Begin(gameObject,ANIM_TIME, 
			new Vector3(OFFSET_X,0,0));
		_tween.method = UITweener.Method.EaseIn;
		
		// Update visibility flag:
		_visible = false;
	}
}
