using System;
using System.Collections.Generic;

/// <summary>
/// The player's messages: gift requests and gifts from friends, finished and started crafts.
/// InboxList draws them.
/// </summary>
public static class Inbox
{
	/// <summary>
	/// One message: a localized text (with the friend's or the item's name for {0}) and an icon.
	/// A gift carries the material it gives.
	/// </summary>
	public class Entry
	{
		public string key;
		public string name;
		public string icon;
		public Craft.MaterialType material;

		public Entry(PB_GiftRequest request)
		{
			key = "InboxGiftRequest";
			name = (request.first_name + " " + request.last_name).Trim();
			icon = "icon_XXS_facebook";
		}

		public Entry(PB_Gift gift)
		{
			key = "InboxGift";
			name = (gift.first_name + " " + gift.last_name).Trim();
			material = GameManager.GetGift();
			icon = "icon_XS_material_" + material.ToString().ToLower();
		}

		public Entry(TargetManager.ArrowType type)
		{
			key = "InboxCraftReady";
			setArrow(type);
		}

		public Entry(PlayerPhysics.AttributeType type)
		{
			key = "InboxCraftReady";
			setAttribute(type);
		}

		public Entry(Craft.Blueprint blueprint)
		{
			key = "InboxCraftStarted";
			if(blueprint is Craft.Arrow)
				setArrow(((Craft.Arrow)blueprint).Type);
			else if(blueprint is Craft.Attribute)
				setAttribute(((Craft.Attribute)blueprint).Type);
		}

		public string text
		{
			get { return string.Format(UILoc.Localize(key), name); }
		}

		private void setArrow(TargetManager.ArrowType type)
		{
			name = UILoc.Localize(type + "ArrowName");
			icon = "icon_XS_arrow_" + type.ToString().ToLower();
		}

		private void setAttribute(PlayerPhysics.AttributeType type)
		{
			name = UILoc.Localize(type + "Name");
			icon = "icon_XS_" + type.ToString().ToLower();
		}
	}

	private static List<Entry> _entries = new List<Entry>();

	public static event Action OnChanged;

	public static List<Entry> Entries
	{
		get { return _entries; }
	}

	public static void Push(Entry e)
	{
		_entries.Add(e);
		if(OnChanged != null) OnChanged();
	}

	/// <summary>
	/// Drops every message once the player has seen them.
	/// </summary>
	public static void Clear()
	{
		_entries.Clear();
		if(OnChanged != null) OnChanged();
	}
}
