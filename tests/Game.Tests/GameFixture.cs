// The shared setup of the job tests: the start's scenes, the server stand-in on a free port, and a fresh start of the game for each test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test class derives from this; xunit makes one instance per test, so each test begins with
/// a fresh data folder and a fresh game run from scene 0 to the main menu (a returning player, so
/// the game logs in as a guest of DEVICE_ID).
/// </summary>
public abstract class GameFixture : IDisposable
{
    public static readonly PlayblazerServer Server;
    public static readonly string ServerUrl;

    // the game's static fields as a fresh process has them
    static readonly List<KeyValuePair<FieldInfo, object>> _statics = new List<KeyValuePair<FieldInfo, object>>();

    protected string DataPath;
    readonly List<string> _folders = new List<string>();

    static GameFixture()
    {
        // the game's Debug lines (standard output) go to this file when set
        string log = Environment.GetEnvironmentVariable("GAME_TESTS_LOG");
        if (!string.IsNullOrEmpty(log)) Console.SetOut(new StreamWriter(log) { AutoFlush = true });
        foreach (Type t in new[] { typeof(GameManager), typeof(GoogleIAB), typeof(UICamera) })
            Snapshot(t.Assembly);
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Server = new PlayblazerServer();
        Server.Start(port);
        ServerUrl = "http://127.0.0.1:" + port + "/";
        Scenes.Register();
    }

    protected GameFixture()
    {
        Fresh();
        StartToMainMenu();
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        GoogleIAB.TestPays = false;
        foreach (string name in new[] { "FACEBOOK_USER", "GOOGLE_PLAY_USER", "DEVICE_ID" })
            Environment.SetEnvironmentVariable(name, null);
        foreach (string folder in _folders)
            try { Directory.Delete(folder, true); } catch (IOException) { }
    }

    /// <summary>A new data folder holding a returning player's save, a new device, and the game's state as at process start.</summary>
    protected void Fresh(string device = null)
    {
        DataPath = RulesGame.NewDataPath();
        _folders.Add(DataPath);
        Environment.SetEnvironmentVariable("DEVICE_ID", device ?? "device-" + Guid.NewGuid().ToString("N").Substring(0, 12));
        Restart(false);
        // a returning player: the first-run flow and the tutorials done, so the game logs in on its own
        PlayerPrefs.SetInt("GenderSelected", 1);
        PlayerPrefs.Save();
        PlayerSaveData save = new PlayerSaveData();
        foreach (PropertyInfo p in typeof(PlayerSaveData).GetProperties())
            if (p.Name.StartsWith("Tutorial") && p.PropertyType == typeof(bool) && p.CanWrite) p.SetValue(save, false);
        save.Save(false);
    }

    /// <summary>The process ends and starts again on the same data folder; with run, on to the main menu.</summary>
    protected void Restart(bool run = true)
    {
        EngineHost.Quit();
        EngineHost.Reset();
        RestoreStatics();
        UnityEngine.Random.seed = 0;
        PlayblazerManager.Init();   // reads the settings file (app id, key)
        PlayblazerManager.BASE_URL = ServerUrl;
        if (run) StartToMainMenu();
    }

    /// <summary>Scene 0, the splash, the main menu; the guest login answered.</summary>
    protected void StartToMainMenu()
    {
        Application.LoadLevel(0);
        for (int i = 0; i < 300 && !MainMenuShown; i++) EngineHost.Step();
        Wait(0.5f);
    }

    protected static bool MainMenuShown
    {
        get
        {
            PanelMainFeed feed = Find<PanelMainFeed>();
            return UIManager.CurrentPanelState == UIManager.PanelState.MAIN_MENU && feed != null
                && feed.transform.localPosition == Vector3.zero;
        }
    }

    // Helpers -------------------------------------------------------------------------------------

    protected static void Wait(float seconds) { EngineHost.Run(seconds); }

    /// <summary>The active object by name or path (GameObject.Find), else any live one of that name.</summary>
    protected static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go != null) return go;
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            if (t.name == name) return t.gameObject;
        return null;
    }

    protected static T Find<T>() where T : Component { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

    /// <summary>NGUI's press and click on the named object, then one frame.</summary>
    protected static void Click(string name)
    {
        GameObject go = Find(name);
        Assert.True(go != null, "no object " + name);
        Click(go);
    }

    protected static void Click(GameObject go)
    {
        UICamera.Click(go);
        EngineHost.Step();
    }

    protected static void Navigate(UIManager.PanelState state)
    {
        Robomodo.Util.MessageRouter.Instance.SendMessage(new UIManager.NavRequest(new Robomodo.Util.Message.Header(), state));
        Wait(0.5f);
    }

    /// <summary>A touch dragged 200 px from the middle of the screen over four frames, as the start does.</summary>
    protected static void Swipe(Vector2 direction)
    {
        Program.Swipe(direction);
        EngineHost.Step();
    }

    /// <summary>The texts of the enabled labels under the named object (all of them if null).</summary>
    protected static List<string> Labels(string under = null)
    {
        var texts = new List<string>();
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
        {
            if (!label.enabled) continue;
            if (under != null && !IsUnder(label.transform, under)) continue;
            texts.Add(label.text ?? "");
        }
        return texts;
    }

    static bool IsUnder(Transform t, string name)
    {
        for (; t != null; t = t.parent) if (t.name == name) return true;
        return false;
    }

    /// <summary>Requests straight to the server stand-in, for what other players' devices do.</summary>
    protected static string ServerGet(string path)
    {
        using (var http = new System.Net.Http.HttpClient())
            return http.GetStringAsync(ServerUrl + PlayblazerManager.APP_ID + "/" + path + "?secret_key=" + PlayblazerManager.SECRET_KEY).Result;
    }

    protected static string ServerPost(string path, params string[] fields)
    {
        var form = new Dictionary<string, string> { { "secret_key", PlayblazerManager.SECRET_KEY } };
        for (int i = 0; i + 1 < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        using (var http = new System.Net.Http.HttpClient())
        {
            string reply = http.PostAsync(ServerUrl + PlayblazerManager.APP_ID + "/" + path, new System.Net.Http.FormUrlEncodedContent(form))
                .Result.Content.ReadAsStringAsync().Result;
            Assert.Contains("\"status\":\"ok\"", reply);
            return reply;
        }
    }

    // Static state --------------------------------------------------------------------------------

    static void Snapshot(Assembly assembly)
    {
        foreach (Type t in assembly.GetTypes())
        {
            if (t.IsGenericTypeDefinition || t.ContainsGenericParameters) continue;
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly) _statics.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
        }
    }

    static void RestoreStatics()
    {
        foreach (var entry in _statics) entry.Key.SetValue(null, Copy(entry.Value));
    }

    // a fresh copy of a first value: collections and arrays copied, other objects cloned shallowly
    static object Copy(object value)
    {
        if (value == null || value is string || value.GetType().IsValueType || value is Delegate || value is UnityEngine.Object) return value;
        if (value is Array) return ((Array)value).Clone();
        Type t = value.GetType();
        if (value is IEnumerable && t.GetConstructor(new[] { t }) == null)
        {
            foreach (ConstructorInfo c in t.GetConstructors())
            {
                ParameterInfo[] p = c.GetParameters();
                if (p.Length == 1 && p[0].ParameterType.IsAssignableFrom(t)
                    && p[0].ParameterType.IsGenericType && p[0].ParameterType.GetGenericTypeDefinition() != typeof(IEqualityComparer<>))
                    return c.Invoke(new[] { value });
            }
        }
        return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
    }
}
