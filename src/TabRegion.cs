using UnityEngine;

/// <summary>
/// A titled region of the main feed: a tab with the heading above a frame. size is a plain
/// field the panel changes in place, so the region redraws on the next frame after it changes.
/// </summary>
public class TabRegion : MonoBehaviour
{
	// Components:
	public RGUIButton Tab;
	public UISprite Frame;

	// Width and height of the region:
	public Vector2 size;

	private Vector2 _drawnSize;

	public string text
	{
		get { return Tab.text; }
		set { Tab.text = value; }
	}

	void Update()
	{
		if(size != _drawnSize)
			Redraw();
	}

	private void Redraw()
	{
		_drawnSize = size;
		Tab.width = size.x;
		Tab.left = -size.x * 0.5f;
		// The frame hangs below the tab.
		Frame.pivot = UIWidget.Pivot.Top;
		Frame.transform.localScale = new Vector3(size.x, size.y, 1f);
		Frame.transform.localPosition = new Vector3(0f, Tab.bottom, 1f);
	}
}
