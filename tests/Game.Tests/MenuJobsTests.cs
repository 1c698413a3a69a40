// One test per front-end job: start and login, crafting, upgrades, store, leaderboards, settings, matches, Facebook, saves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives the game from its main menu through clicks and waits, then checks the save
/// data, the login state, the shown labels and the server's replies.
/// </summary>
public class MenuJobsTests : GameFixture
{
    /// <summary>
    /// Reads GameManager.SaveData on every access instead of keeping a copy, so after Restart() or
    /// Fresh() it returns whatever save the game holds at that moment.
    /// </summary>
    static PlayerSaveData Save { get { return GameManager.SaveData; } }

    [Fact]
    public void StartToMainMenuWithGuestLogin()
    {
        // The guest login is expected to use this device id as its login id, and the server's
        // guest profile is fetched under it.
        string device = Environment.GetEnvironmentVariable("DEVICE_ID");
        Assert.True(MainMenuShown);
        Assert.Equal(UserLoginStatus.PB_LOGIN, GameManager.LoginStatus);
        Assert.Equal("guest", PlayblazerManager.USER_LOGIN_MODE);
        Assert.Equal(device, PlayblazerManager.USER_LOGIN_ID);
        // the profile the server made, read back by the game
        Assert.Contains("\"status\":\"ok\"", ServerGet("profile/guest/" + device));
        Assert.Equal(device, GameManager.Instance.currentlyLoadedProfile.userId);
    }

    [Fact]
    public void ArrowCrafting()
    {
        TargetManager.ArrowType rue = TargetManager.ArrowType.Rue;
        Craft.Arrow blueprint = Craft.GetBlueprint(rue);
        // Each material is stocked at twice its recipe amount, e.g. an element needing 3 gets 6,
        // so the first craft leaves exactly 3 and the second craft leaves 0.
        foreach (Craft.Element e in blueprint.Elements) Save.AddMaterial(e.Type, 2 * e.Amount);
        // The arrow and coin counts are taken before any click, so every later check is relative
        // to them.
        int arrows = Save.GetArrowCount(rue), coins = Save.GetCoins();
        Navigate(UIManager.PanelState.ARROW_CRAFT);
        GameObject button = Find<PanelArrowCraft>().CraftButton.gameObject;

        // craft: started on the server's time, the materials spent
        Click(button);
        Wait(0.5f);
        Assert.True(Save.ArrowCrafting.ContainsKey(rue));
        foreach (Craft.Element e in blueprint.Elements) Assert.Equal(e.Amount, Save.GetMaterialCount(e.Type));

        // rush: the arrows now, for coins
        Click(button);
        // A second click on the same button while the craft is running rushes it: the entry leaves
        // ArrowCrafting, the arrows arrive and the rush cost is paid.
        Assert.False(Save.ArrowCrafting.ContainsKey(rue));
        Assert.Equal(arrows + blueprint.Value, Save.GetArrowCount(rue));
        Assert.Equal(coins - Craft.GetRushCost(blueprint), Save.GetCoins());

        // craft again; once its time has passed on the server's clock it is ready, and collected
        Click(button);
        Wait(0.5f);
        // Moving the recorded start earlier by the blueprint's Delay makes the craft count as
        // finished without waiting out the real delay; the 1.5 s wait then lets the game move it
        // into ArrowReady.
        Save.ArrowCrafting[rue] = Save.ArrowCrafting[rue].AddSeconds(-blueprint.Delay);
        Wait(1.5f);
        Assert.Contains(rue, Save.ArrowReady);
        // Clicking while the arrows are ready collects them, adding a second Value to the count.
        Click(button);
        Assert.Empty(Save.ArrowReady);
        Assert.Equal(arrows + 2 * blueprint.Value, Save.GetArrowCount(rue));

        // instant: no materials left, coins for everything
        coins = Save.GetCoins();
        // Both recipes' worth of materials are now spent, so this click pays the instant cost in
        // coins.
        Click(button);
        Assert.Equal(arrows + 3 * blueprint.Value, Save.GetArrowCount(rue));
        Assert.Equal(coins - Craft.GetInstantCost(blueprint), Save.GetCoins());
    }

    [Fact]
    public void SkillUpgradesToTheTopLevel()
    {
        PlayerPhysics.AttributeType shield = PlayerPhysics.AttributeType.ShieldDuration;
        Craft.Attribute first = Craft.GetBlueprint(shield, 1);
        // Only one recipe's worth is stocked, so the craft must bring each of these counts to
        // exactly 0.
        foreach (Craft.Element e in first.Elements) Save.AddMaterial(e.Type, e.Amount);
        // Enough coins for the rush at level 2 and for every coin-bought level up to
        // MAX_ATTRIBUTE_LEVEL.
        Save.AddCoins(20000);
        Navigate(UIManager.PanelState.ATTRB_CRAFT);
        PanelAttrbCraft panel = Find<PanelAttrbCraft>();
        // Selecting the shield item in the grid is what makes the craft button act on that
        // attribute.
        Click(panel.AttrbGrid.GetComponentsInChildren<CraftAttrbItem>().First(i => i.attribute.Type == shield).Button.gameObject);

        // the first level with materials, on the server's time, then collected
        Click(panel.CraftButton.gameObject);
        Wait(0.5f);
        Assert.True(Save.AttribCrafting.ContainsKey(shield));
        foreach (Craft.Element e in first.Elements) Assert.Equal(0, Save.GetMaterialCount(e.Type));
        Save.AttribCrafting[shield] = Save.AttribCrafting[shield].AddSeconds(-first.Delay);
        Wait(1.5f);
        Craft.Attribute second = Craft.GetBlueprint(shield, 2);
        // The second level's materials are stocked here so that its craft spends them, and each
        // count can be checked at 0 afterwards.
        foreach (Craft.Element e in second.Elements) Save.AddMaterial(e.Type, e.Amount);
        Click(panel.CraftButton.gameObject);
        Assert.Equal(1, Save.GetAttributeLevel(shield));

        // the second level spends its own recipe (twice the first's), then is rushed
        Click(panel.CraftButton.gameObject);
        Wait(0.5f);
        foreach (Craft.Element e in second.Elements) Assert.Equal(0, Save.GetMaterialCount(e.Type));
        // Clicking while level 2 is crafting rushes it.
        Click(panel.CraftButton.gameObject);
        Assert.Equal(2, Save.GetAttributeLevel(shield));

        // the rest for coins, up to the top level, where the button goes
        for (int level = 3; level <= Craft.MAX_ATTRIBUTE_LEVEL; level++)
        {
            int coins = Save.GetCoins();
            // From level 3 on no materials are stocked, so each click buys the level with coins;
            // the loop checks the level rises by one and the coins fall.
            Click(panel.CraftButton.gameObject);
            Assert.Equal(level, Save.GetAttributeLevel(shield));
            Assert.True(Save.GetCoins() < coins);
        }
        // At the top level the time label shows the localized "MaxedOut" text.
        Assert.Equal(UILoc.Localize("MaxedOut"), panel.ItemTime.text);
    }

    [Fact]
    public void CoinStoreListsThePacksAndAnUnpaidPurchaseGrantsNothing()
    {
        Navigate(UIManager.PanelState.COIN_STORE);
        PanelCoinStore store = Find<PanelCoinStore>();
        // The rows are sorted by their object name so that index order can be compared with the
        // product list.
        CoinStoreItem[] rows = store.Grid.GetComponentsInChildren<CoinStoreItem>().OrderBy(r => r.name).ToArray();
        Assert.Equal(new[] { "coin_1", "coin_2", "coin_3", "coin_4", "coin_5" }, rows.Select(r => r.data.ProductID));
        // Every row's button text must equal its pack's price.
        Assert.Equal(rows.Select(r => r.data.Price), rows.Select(r => r.CTAButton.text));

        int coins = Save.GetCoins();
        // Tapping the fifth pack starts a purchase that is never paid, so the coins must be the
        // same both now and after a restart.
        Click(rows[4].Base.gameObject);
        Wait(0.5f);
        Assert.Equal(coins, Save.GetCoins());
        Restart();
        Assert.Equal(coins, Save.GetCoins());
    }

    [Fact]
    public void LeaderboardsFilledFromTheServersScores()
    {
        // another player's best score, made on the server by a match of two other devices
        string rival = "rival-" + Guid.NewGuid().ToString("N").Substring(0, 8), other = rival + "-b";
        // The rival gets a first and last name so that the leaderboard row reads "Rival " plus its
        // id.
        ServerPost("profile/guest/" + rival + "/new", "attrib:first_name", "Rival", "attrib:last_name", rival);
        ServerPost("profile/guest/" + other + "/new");
        float best = 90000000 + new System.Random().Next(1000000);
        // The score is posted as a challenge session between the rival and the second device,
        // which is how it becomes the rival's server-side score.
        ServerPost("session/challenge/guest/" + rival + "/new", "oppn:mode", "guest", "oppn:id", other, "score", best.ToString());

        Restart();
        Navigate(UIManager.PanelState.LEADERBOARD);
        List<string> texts = Labels("PanelLeaderboard");
        Assert.Contains("Rival " + rival, texts);
        Assert.Contains(string.Format("{0:n0}", best), texts);
    }

    [Fact]
    public void SettingsTogglesKeptAfterARestart()
    {
        Navigate(UIManager.PanelState.SETTINGS);
        PanelSettings settings = Find<PanelSettings>();
        // Both toggles are switched once, from on to off, which stores 1 under the "musicMuted"
        // and "SFXMuted" keys.
        Click(settings.ToggleMusic.gameObject);
        Click(settings.ToggleSFX.gameObject);
        Assert.Equal(UILoc.Localize("OFF"), settings.ToggleMusic.text);
        Assert.Equal(1, PlayerPrefs.GetInt("musicMuted", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("SFXMuted", 0));

        Restart();
        // After the restart the volumes are 0, so the mute is read back from the stored prefs.
        Assert.Equal(0f, AudioManager.Instance.VolumeMusic);
        Assert.Equal(0f, AudioManager.Instance.VolumeSFX);
        // a video ad that ends keeps the player's mute
        Find<AdManager>().gameObject.SendMessage("OnAdComplete_AdColonyVideo", SendMessageOptions.RequireReceiver);
        Assert.Equal(0f, AudioManager.Instance.VolumeMusic);
        Navigate(UIManager.PanelState.SETTINGS);
        // The panel is looked up again because the earlier reference belongs to the game before
        // the restart.
        settings = Find<PanelSettings>();
        Assert.Equal(UILoc.Localize("OFF"), settings.ToggleMusic.text);
        Assert.Equal(UILoc.Localize("OFF"), settings.ToggleSFX.text);
    }

    [Fact]
    public void NavMenuListsSettingsAndRedeemCodeAndOpensTheCodePopupOnce()
    {
        // At the main menu an out-of-arrows popup is showing; its second action closes it.
        Click(Find<PanelPopup>().Action2.gameObject);   // the menu's out-of-arrows popup skipped
        Wait(0.5f);
        Assert.False(PanelPopup.active);
        PopupList menu = Find<PanelNavbar>().NavMenu;
        Click(menu.gameObject);
        // The list's own button and its option template are left out, leaving just the options it
        // generated, in their order.
        RGUIButton[] options = menu.GetComponentsInChildren<RGUIButton>().Where(b => b != menu.Button && b != menu.OptionPrefab).ToArray();
        Assert.Equal(new[] { UILoc.Localize("Settings"), UILoc.Localize("RedeemCodeoffer") }, options.Select(o => o.text));

        Click(options[1].gameObject);
        // Assert.Same checks that the popup shows the shared REDEEM_CODE data object itself, not a
        // copy.
        Assert.Same(PopupData.REDEEM_CODE, Find<PanelPopup>().data);
        Click(Find<PanelPopup>().Action2.gameObject);
        Wait(0.5f);
        Assert.False(PanelPopup.active);
    }

    [Fact]
    public void FacebookLoginAndTheFriendsList()
    {
        // A fresh id for each run, so the friend's profile is created new on the server.
        string friend = "fb-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        ServerPost("profile/fb/" + friend + "/new", "attrib:first_name", "Friend", "attrib:last_name", friend);
        // Set before the login, so the game logs in under this id, as the check on USER_LOGIN_ID
        // expects.
        Environment.SetEnvironmentVariable("FACEBOOK_USER", "fb-me-" + Guid.NewGuid().ToString("N").Substring(0, 8));

        // a new match with a friend asks for the login first (the menu's out-of-arrows popup skipped)
        Assert.Equal("OutOfArrows", Find<PanelPopup>().data.title);
        Click(Find<PanelPopup>().Action2.gameObject);
        Navigate(UIManager.PanelState.CREATE_MATCH);
        PanelCreateMatch create = Find<PanelCreateMatch>();
        // As a guest, the Facebook button raises a login popup; its first action accepts it.
        Click(create.FacebookButton.gameObject);
        Wait(0.5f);
        Click(Find<PanelPopup>().Action1.gameObject);
        Wait(1f);
        Assert.Equal(UserLoginStatus.LOGGED_IN_FACEBOOK, GameManager.LoginStatus);
        Assert.Equal("fb", PlayblazerManager.USER_LOGIN_MODE);
        Assert.Equal(Environment.GetEnvironmentVariable("FACEBOOK_USER"), PlayblazerManager.USER_LOGIN_ID);

        // Once logged in, the same button leads to the friends list.
        Click(create.FacebookButton.gameObject);
        Wait(1f);
        Assert.Equal(UIManager.PanelState.FRIENDS_LIST, UIManager.CurrentPanelState);
        Assert.Contains("Friend " + friend, Labels("PanelFriends"));
    }

    [Fact]
    public void LocalAndCloudSave()
    {
        string device = Environment.GetEnvironmentVariable("DEVICE_ID");
        Save.AddCoins(777);
        Save.updateScoreData(100, 500, 0, 0, 0);
        int coins = Save.GetCoins();
        // Saving with true writes both the local "save" file and the profile's save_data on the
        // server, as the next two checks show.
        Save.Save(true);
        Wait(0.5f);
        Assert.True(File.Exists(Path.Combine(DataPath, "save")));
        Assert.Contains("save_data", ServerGet("profile/guest/" + device));

        // the local file read back at the next start
        Restart();
        Assert.Equal(coins, Save.GetCoins());

        // the app reinstalled on the same device: the newer cloud copy replaces the new local save
        Fresh(device);
        StartToMainMenu();
        Assert.Equal(coins, Save.GetCoins());
    }

    [Fact]
    public void MatchWithARandomOpponentCreatedAndPlayed()
    {
        // A spare guest profile on the server, which the random matchmaking then finds as the
        // opponent.
        ServerPost("profile/guest/opponent-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "/new");
        Click(Find<PanelPopup>().Action2.gameObject);   // the menu's out-of-arrows popup skipped
        Navigate(UIManager.PanelState.CREATE_MATCH);
        Click(Find<PanelCreateMatch>().RandomButton.gameObject);
        // Up to 600 frames, until the player controller exists and its intro has ended.
        for (int i = 0; i < 600 && (PlayerController.Instance == null || PlayerController.Instance.playerPhysics.bIntro); i++) EngineHost.Step();
        PB_Profile opponent = PersistentData.Opponent;
        Assert.NotNull(opponent);
        Assert.Equal(MatchmakingStatus.WAITING_FOR_SEND_FIRST_MOVE, GameManager.MatchmakingStatus);

        // the run, past the automatic restart, ends on a lane block; no continue: the decision timer runs out
        PlayerPhysics player = PlayerController.Instance.playerPhysics;
        // Runs on past 150 units, beyond the automatic-restart distance, so a bail offers a
        // continue instead of a retry.
        for (int i = 0; i < 900 && player.UnitDistance < 150; i++) EngineHost.Step();
        ObjectManager.Instance.SpawnObstacle(ObjectManager.ObstacleType.HAZARD_LANE_1, new Vector3(player.position.x, 0f, player.position.z + 20f), Quaternion.identity);
        for (int i = 0; i < 300 && UIManager.CurrentPanelState != UIManager.PanelState.CONTINUE; i++) EngineHost.Step();
        // Waiting one second longer than the decision timer lets it run out with no choice made.
        Wait(LiveTuning.LT_CONTINUE_RUN_DECISION_TIMER + 1f);
        Assert.Equal(UIManager.PanelState.ROUND_SUMMARY, UIManager.CurrentPanelState);

        // the move, as the match summary sends it (nothing in the flow calls that yet)
        int score = ScoreManager.FinalScore;
        // SendMove returns true once the move has been accepted for sending.
        Assert.True(GameManager.Instance.SendMove(score, ScoreManager.Score, player.UnitDistance, ScoreManager.ActiveBonus));
        Wait(0.5f);
        Assert.Equal("MoveSent", Find<PanelPopup>().data.title);
        Assert.Null(PersistentData.Opponent);
        // The opponent's notifications must hold a new challenge naming the sender and carrying
        // this exact score.
        string inbox = ServerPost("notifications/" + opponent.mode + "/" + opponent.userId, "limit", "10");
        Assert.Contains("new_challenge", inbox);
        Assert.Contains(PlayblazerManager.USER_LOGIN_ID, inbox);
        Assert.Contains("\"score\":" + score, inbox);
    }
}
