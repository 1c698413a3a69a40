/*
 * Sizes and lays out a framed popup. calc derives outer and inner frame sizes from width, padding,
 * stroke and the grid's active row count. Redraw applies them to the outer and inner sprites and
 * places the grid, so it must run after options are added to Grid for the height to match.
 */
using UnityEngine;

// Popup List Panel:
public class PopupListPanel : UIPanel
{
	////////////////////////////////////////////////////////////////////////////
	// Properties:
	
	public float width = 720;
	public float cellHeight = 128;
	public float cellWidth
	{
		// Gives -1 with no Grid, otherwise the width inside both padding and stroke; for example,
		// 720 - (16 + 4) * 2 = 680.
		get{ 
			if(Grid != null) {
				return width - (padding + stroke) * 2;
			}
			return -1f;
		}
	}
	
	////////////////////////////////////////////////////////////////////////////
	// Objects:
	
	public UIGrid Grid;
	public UISprite MainOuter;
	public UISprite MainInner;
	public UISprite TabOuter;
	public Vector3 mainOffset = Vector3.zero;
	
	public float stroke, padding, spriteOffset;
	public float minHeight;
	
	private Vector2 _inner, _outer;
	
	public void Redraw()
	{
		// Precompute scale:
		calc();
			
		// Outer/Inner sprite centers are slightly off:
		float half = spriteOffset * 0.5f;
			
		// Draw the outer and inner sprites:
		MainOuter.transform.localScale = _outer;
		MainOuter.transform.localPosition = mainOffset;
		MainInner.transform.localScale = _inner;
		// The inner sprite sits stroke plus half of spriteOffset below and left of the outer
		// sprite's offset.
		MainInner.transform.localPosition = new Vector3(
			mainOffset.x - (stroke + half),
			mainOffset.y - (stroke + half),
			mainOffset.z);
			
		// Respace the grid:
		if(Grid != null) {		
			// Set before Reposition so the rows are laid out at the inner width minus both
			// paddings.
			Grid.cellWidth = _inner.x - padding * 2;
			Grid.Reposition();
			Grid.transform.localPosition = new Vector3(
				mainOffset.x - width * 0.5f,
				mainOffset.y - padding - Grid.cellHeight * 0.5f,
				0);
		}
	}
	
	private void calc()
	{
		// Class members:
		float doublePadding = padding * 2;
		float doubleStroke = stroke * 2;
		_inner = Vector2.one;
		_outer = Vector2.one;
		
		// Calculate height:
		float height = doublePadding;
		// Example: width 720, padding 16, stroke 4, spriteOffset 2 and three active rows of 128
		// give a height of 32 + 384 = 416. That makes the outer frame 720 by 416 and the inner 710
		// by 406. An empty or missing grid adds minHeight instead of rows.
		if(Grid != null)
		{
			Grid.Reposition();
			if(Grid.ActiveCount > 0) {
				height += Grid.cellHeight * Grid.ActiveCount;
			}else {
				height += minHeight;	
			}
		}else {
			height += minHeight;
		}
		
		_outer.x = width;
		_outer.y = height;
		_inner.x = _outer.x - (doubleStroke + spriteOffset);
		_inner.y = _outer.y - (doubleStroke + spriteOffset);
	}
}
