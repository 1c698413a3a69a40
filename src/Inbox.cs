using System;
using System.Collections.Generic;

/// <summary>
/// The player's messages: gift requests and gifts from friends, finished and started crafts.
/// InboxList draws them.
/// </summary>
public static class Inbox
{
	/// <summary>
	/// One message: a localized text (with the friend's or the item's name for {0}), an icon and,
	/// for a friend, the avatar url. A gift carries the material it gives.
	/// </summary>
	public class Entry
	{
		public string key;
		public string name;
		public string icon;
		public string url;
		public Craft.MaterialType material;

		public Entry(PB_GiftRequest request)
		{
			key = "InboxGiftRequest";
			name = (request.first_name + " " + request.last_name).Trim();
			url = request.icon_url;
			icon = "icon_XXS_facebook";
		}

		public Entry(PB_Gift gift)
		{
			key = "InboxGift";
			name = (gift.first_name + " " + gift.last_name).Trim();
			url = gift.icon_url;
			material = GameManager.GetGift();
			icon = "icon_XS_material_" + material.ToString().ToLower();
		}

		public Entry(TargetManager.ArrowType type)
		{
			key = "InboxCraftReady";
			name = UILoc.Localize(type + "ArrowName");
			icon = "icon_XS_arrow_" + type.ToString().ToLower();
		}

		public Entry(PlayerPhysics.AttributeType type)
		{
			key = "InboxCraftReady";
			name = UILoc.Localize(type + "Name");
			icon = "icon_XS_" + type.ToString().ToLower();
		}

		public Entry(Craft.Blueprint blueprint)
		{
			key = "InboxCraftStarted";
			if(blueprint is Craft.Arrow)
			{
				TargetManager.ArrowType type = ((Craft.Arrow)blueprint).Type;
				name = UILoc.Localize(type + "ArrowName");
				icon = "icon_XS_arrow_" + type.ToString().ToLower();
			}
			else if(blueprint is Craft.Attribute)
			{
				PlayerPhysics.AttributeType type = ((Craft.Attribute)blueprint).Type;
				name = UILoc.Localize(type + "Name");
				icon = "icon_XS_" + type.ToString().ToLower();
			}
		}

		public string text
		{
			get { return string.Format(UILoc.Localize(key), name); }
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
