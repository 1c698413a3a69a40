/*
 * Describes which shared UI elements a panel state uses, as a bit set of Template flags. Five
 * fixed layouts combine the flags, and Lookup maps each UIManager panel state to one of them.
 * HasAttribute and SharedAttribute test the flags, for example whether two layouts both show the
 * navbar.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class UILayout {
    /// <summary>
    /// The constructor is private, so these five are the only instances.
    /// </summary>
    public static readonly UILayout NullState = new UILayout(0);
    /// <summary>
    /// Flags 1, 2, 4, 32 and 16 sum to 55.
    /// </summary>
    public static readonly UILayout FEMain = new UILayout((int)(Template.InstantIntro|Template.InstantOutro|Template.Navbar|Template.Background|Template.CoinStoreLink));
    public static readonly UILayout FESub = new UILayout((int)(Template.InstantOutro|Template.Navbar|Template.BackButton|Template.Background|Template.CoinStoreLink));
    public static readonly UILayout HUD = new UILayout((int)Template.InstantOutro);
    public static readonly UILayout HUDMenu = new UILayout((int)(Template.InstantIntro|Template.InstantOutro|Template.Background));

    public enum Template {
        InstantIntro = (1 << 0),
        InstantOutro = (1 << 1),
        Navbar = (1 << 2),
        BackButton = (1 << 3),
        CoinStoreLink = (1 << 4),
        Background = (1 << 5)
    }

	public static Dictionary<UIManager.PanelState, UILayout> Lookup = new Dictionary<UIManager.PanelState, UILayout>()
	{
		{UIManager.PanelState.NULL_STATE, NullState},
		{UIManager.PanelState.SPLASH, NullState},
		{UIManager.PanelState.LOGIN, NullState},
		{UIManager.PanelState.SELECT_GENDER, NullState},
		{UIManager.PanelState.MAIN_MENU, FEMain},

        {UIManager.PanelState.ARROW_CRAFT, FESub},
        {UIManager.PanelState.ATTRB_CRAFT, FESub},
		{UIManager.PanelState.CREATE_MATCH, FESub},
		{UIManager.PanelState.COIN_STORE, FESub},
		{UIManager.PanelState.FRIENDS_LIST, FESub},
		{UIManager.PanelState.LEADERBOARD, FESub},
		{UIManager.PanelState.SETTINGS, FESub},
		{UIManager.PanelState.GPGS, FESub},

	    {UIManager.PanelState.HUD_DEFAULT, HUD},
        {UIManager.PanelState.CONTINUE, HUD},

        {UIManager.PanelState.SPIN_BONUS, HUDMenu},
		{UIManager.PanelState.MATCH_SUMMARY, HUDMenu},
		{UIManager.PanelState.PAUSE_MENU, HUDMenu},
		{UIManager.PanelState.ROUND_SUMMARY, HUDMenu},
	};

	private UILayout(int attributes)
    {
        Attributes = attributes;
	}

	public int Attributes { get; private set; }

    public bool HasAttribute(Template t) {
        // Each flag is a single low bit, so any nonzero AND means the flag is set: HUD (2) has
        // InstantOutro but not Navbar (2 & 4 = 0).
        return (Attributes & (int)t) > 0;
    }

	public static bool SharedAttribute(UILayout layout1, UILayout layout2, Template t) {
		// FEMain and FESub share Navbar and Background, but not BackButton, which only FESub has.
		return layout1.HasAttribute(t) && layout2.HasAttribute(t);
	}

	/// <summary>
	/// Lets a layout be used directly as its flag value.
	/// </summary>
	public static implicit operator int (UILayout layout) {
		return layout.Attributes;
	}
}
