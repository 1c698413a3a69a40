using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Welderix.Util;
using Xunit;

// The game as the start builds it, on fresh data and with no server answering (the client goes
// offline), moved to a scene the way the game moves: UIManager.LoadLevel.
public static class RulesGame
{
    /// <summary>A new, empty data folder (save, PlayerPrefs, caches) for the game; its path.</summary>
    public static string NewDataPath()
    {
        string dir = Path.Combine(Path.GetTempPath(), "gametests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        return dir;
    }

    public static void Start(string scene)
    {
        NewDataPath();
        EngineHost.Reset();
        TcpListener unused = new TcpListener(IPAddress.Loopback, 0);
        unused.Start();
        PlayblazerManager.BASE_URL = "http://127.0.0.1:" + ((IPEndPoint)unused.LocalEndpoint).Port + "/";
        unused.Stop();
        // what a new process has, whatever an earlier test's run or match left
        PersistentData.Opponent = null;
        GameManager.MatchmakingStatus = MatchmakingStatus.OFFLINE;
        ScoreManager.SparkMultiplier = 1f;
        Scenes.Register();
        Application.LoadLevel(0);
        EngineHost.Run(0.5f);
        // a player past the tutorial, so a run is a free run
        GameManager.SaveData.TutorialWelcome = false;
        GameManager.SaveData.TutorialRunning = false;
        UIManager.Instance.LoadLevel(scene);
        EngineHost.Run(1f);
    }

    public static void Stop()
    {
        EngineHost.Reset();
        PlayblazerManager.BASE_URL = null;
        PersistentData.Opponent = null;
        GameManager.MatchmakingStatus = MatchmakingStatus.OFFLINE;
    }

    public static void Nav(UIManager.PanelState state)
    {
        MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Message.Header(), state));
        EngineHost.Step();
    }
}

// The popup queue and the panel histories of UIManager.
public class UIManagerTests : IDisposable
{
    public void Dispose() { RulesGame.Stop(); }

    static PopupData Popup(string title, PopupData.Priority priority)
    {
        return new PopupData(title, title, false, null, new PopupData.Button[] { PopupData.Button.OK }, priority);
    }

    [Fact]
    public void HigherPriorityShelvesTheOpenPopupEqualOnesWait()
    {
        RulesGame.Start("Main");
        PanelPopup panel = (PanelPopup)UnityEngine.Object.FindObjectOfType(typeof(PanelPopup));
        PopupData first = Popup("first", PopupData.Priority.UI);
        PopupData second = Popup("second", PopupData.Priority.UI);
        PopupData urgent = Popup("urgent", PopupData.Priority.HIGHEST);

        UIManager.Instance.RequestPopup(first);
        UIManager.Instance.RequestPopup(second);
        Assert.Same(first, panel.data);
        UIManager.Instance.RequestPopup(urgent);
        Assert.Same(urgent, panel.data);

        // closing one brings back the shelved popup before a queued one of the same priority
        foreach (PopupData next in new[] { first, second })
        {
            UICamera.Click(panel.Action1.gameObject);
            EngineHost.Step();
            Assert.True(PanelPopup.active);
            Assert.Same(next, panel.data);
        }
        UICamera.Click(panel.Action1.gameObject);
        EngineHost.Step();
        Assert.False(PanelPopup.active);

        // a popup with no buttons is laid out, shown, and closed by the back key
        PopupData bare = new PopupData("bare", "bare", false, null, null, PopupData.Priority.UI);
        UIManager.Instance.RequestPopup(bare);
        Assert.Same(bare, panel.data);
        Assert.True(PanelPopup.active);
        EngineHost.KeyDown(KeyCode.Escape);
        EngineHost.Step();
        Assert.False(PanelPopup.active);
    }

    [Fact]
    public void BackCollapsesToTheMenuInTheFrontEndAndPopsOneInTheGame()
    {
        RulesGame.Start("Main");
        Assert.Equal(UIManager.PanelState.MAIN_MENU, UIManager.CurrentPanelState);
        RulesGame.Nav(UIManager.PanelState.SETTINGS);
        RulesGame.Nav(UIManager.PanelState.LEADERBOARD);
        RulesGame.Nav(UIManager.PanelState.BACK);
        Assert.Equal(UIManager.PanelState.MAIN_MENU, UIManager.CurrentPanelState);

        RulesGame.Nav(UIManager.PanelState.FREE_RUN);
        EngineHost.Run(1f);
        Assert.Equal(UIManager.UIState.HUD, UIManager.State);
        Assert.Equal(UIManager.PanelState.HUD_DEFAULT, UIManager.CurrentPanelState);
        RulesGame.Nav(UIManager.PanelState.PAUSE_MENU);
        RulesGame.Nav(UIManager.PanelState.COIN_STORE);
        RulesGame.Nav(UIManager.PanelState.BACK);
        Assert.Equal(UIManager.PanelState.PAUSE_MENU, UIManager.CurrentPanelState);
        RulesGame.Nav(UIManager.PanelState.BACK);
        Assert.Equal(UIManager.PanelState.HUD_DEFAULT, UIManager.CurrentPanelState);
        // the last panel stays
        RulesGame.Nav(UIManager.PanelState.BACK);
        Assert.Equal(UIManager.PanelState.HUD_DEFAULT, UIManager.CurrentPanelState);
    }
}
