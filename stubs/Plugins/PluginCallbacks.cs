// Stands in for the native plugins' calls back into the game (UnitySendMessage): each runs on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginCallbacks : MonoBehaviour
{
    private static PluginCallbacks _instance;
    private static List<Action> _pending = new List<Action>();

    internal static void NextFrame(Action callback)
    {
        if (_instance == null)
        {
            GameObject go = new GameObject("PluginCallbacks");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<PluginCallbacks>();
        }
        _pending.Add(callback);
    }

    void Update()
    {
        List<Action> due = new List<Action>(_pending);
        _pending.Clear();
        foreach (Action callback in due)
        {
            callback();
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
            _pending.Clear();
        }
    }
}
