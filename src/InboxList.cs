using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Navbar inbox: a button showing how many messages wait, which opens a list of them. Closing
/// the list marks the messages read.
/// </summary>
public class InboxList : MonoBehaviour
{
	// Inspector objects:
	public RGUIButton Button;
	public RGUIButton EntryPrefab;
	public UIGrid Grid;

	private List<RGUIButton> _rows = new List<RGUIButton>();
	private bool _open;

	// Accessor - Is the message list open?
	public bool isOpen
	{
		get { return _open; }
	}

	void Awake()
	{
		Inbox.OnChanged += drawCount;
	}

	void Start()
	{
		UIEventListener.Get(Button.gameObject).onClick = onClick;
		drawCount();
	}

	void OnDestroy()
	{
		Inbox.OnChanged -= drawCount;
	}

	public void Close()
	{
		bool wasOpen = _open;
		_open = false;
		for(int i = 0; i < _rows.Count; i++)
			Destroy(_rows[i].gameObject);
		_rows.Clear();
		Button.pressed = false;

		// The messages were read while the list was open:
		if(wasOpen) Inbox.Clear();
	}

	public void Hide()
	{
		// Close the list, if open, and hide the button:
		Close();
		Button.Hide();
	}

	private void onClick(GameObject g)
	{
		UIManager.PlayAudio(UIManager.Audio.SPIN);

		if(_open || Inbox.Entries.Count == 0)
			Close();
		else
			open();
	}

	private void open()
	{
		_open = true;
		float width = UIManager.RelativeSize.x - PopupList.PADDING_X;
		for(int i = 0; i < Inbox.Entries.Count; i++)
		{
			GameObject go = NGUITools.AddChild(Grid.gameObject, EntryPrefab.gameObject);
			RGUIButton row = go.GetComponent<RGUIButton>();
			row.text = Inbox.Entries[i].text;
			row.iconName = Inbox.Entries[i].icon;
			row.width = width;
			_rows.Add(row);
		}
		Grid.Reposition();
		Button.pressed = true;
	}

	private void drawCount()
	{
		int count = Inbox.Entries.Count;
		Button.text = count > 0 ? count.ToString() : string.Empty;
	}
}
