using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// HUD feed of running power-ups and recent pickups, one row each (icon and text), stacked down
/// from the feed's origin. A power-up row counts its seconds down; a pickup row adds up the
/// pickups of its type until it has been left alone for its duration. Rows fade in and out.
/// </summary>
public class HUDEventFeed : MonoBehaviour
{
	public const float ROW_HEIGHT = 56f;
	public const float FADE_TIME = 0.25f;
	
	// Row template: a sprite and a label (kept hidden; rows are copies of it):
	public GameObject EntryPrefab;
	
	private class Row
	{
		public HUDEvent evt;
		public GameObject obj;
		public UISprite icon;
		public UILabel label;
		public float timeLeft;
		public float alpha;
		public bool removing;
	}
	
	private List<Row> _rows = new List<Row>();
	
	void Awake()
	{
		EntryPrefab.SetActive(false);
	}
	
	// Adds an event, or refreshes the row of its type:
	public void Add(HUDEvent evt, bool instant)
	{
		Row row = find(evt.type);
		if(row == null)
		{
			row = new Row();
			row.evt = evt;
			row.obj = NGUITools.AddChild(gameObject, EntryPrefab);
			row.obj.SetActive(true);
			row.icon = row.obj.GetComponentInChildren<UISprite>();
			row.label = row.obj.GetComponentInChildren<UILabel>();
			row.icon.spriteName = evt.Icon;
			row.alpha = instant ? 1f : 0f;
			_rows.Add(row);
			reposition();
		}
		else if(!evt.PowerUp)
		{
			row.evt.amount += evt.amount;
		}
		row.evt.duration = evt.duration;
		row.timeLeft = evt.duration;
		row.removing = false;
		draw(row);
	}
	
	// Removes the row of the event's type (any instance of that type will do):
	public void Remove(HUDEvent evt, bool instant)
	{
		Row row = find(evt.type);
		if(row == null) return;
		
		if(instant)
			destroy(row);
		else
			row.removing = true;
	}
	
	void Update()
	{
		float dt = Time.deltaTime;
		for(int i = _rows.Count - 1; i >= 0; i--)
		{
			Row row = _rows[i];
			row.timeLeft -= dt;
			if(row.timeLeft <= 0f)
				row.removing = true;
			
			row.alpha = Mathf.Clamp01(row.alpha + (row.removing ? -dt : dt) / FADE_TIME);
			if(row.removing && row.alpha <= 0f)
			{
				destroy(row);
				continue;
			}
			draw(row);
		}
	}
	
	private Row find(HUDEvent.Type type)
	{
		return _rows.Find((r) => r.evt.type == type);
	}
	
	private void draw(Row row)
	{
		if(row.evt.PowerUp)
			row.label.text = row.evt.Name + " " + Mathf.CeilToInt(Mathf.Max(row.timeLeft, 0f)) + "s";
		else
			row.label.text = "+" + string.Format("{0:n0}", row.evt.amount) + " " + row.evt.Name;
		row.icon.alpha = row.alpha;
		row.label.alpha = row.alpha;
	}
	
	private void destroy(Row row)
	{
		_rows.Remove(row);
		Destroy(row.obj);
		reposition();
	}
	
	private void reposition()
	{
		for(int i = 0, c = _rows.Count; i < c; i++)
			_rows[i].obj.transform.localPosition = new Vector3(0f, -ROW_HEIGHT * i, 0f);
	}
}
