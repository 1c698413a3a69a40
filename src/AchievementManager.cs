using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

/// <summary>
/// Keeps achievement progress and reports it to Google Play Games. Progress is a percentage per
/// achievement id ("totalScore1"); partial progress is sent as steps (one per percent), completion
/// as an unlock. Progress and the steps already sent are kept in a file under persistentDataPath,
/// so progress made while signed out is sent after the next sign-in and nothing is sent twice.
/// Lives on the GameManager object, which calls Initialize.
/// </summary>
public class AchievementManager : MonoBehaviour
{
    /// ===============================
    /// Constants
    ///
    private const string FILE_NAME = "achievements.txt";
    private const int COMPLETE_STEPS = 100;

    /// ===============================
    /// Private Vars
    ///
    private static AchievementManager _instance = null;

    // id -> progress in percent, and id -> steps already reported.
    private static Dictionary<string, float> _progress = null;
    private static Dictionary<string, int> _reported = null;

    /// ===============================
    /// Public Vars
    ///
    public static AchievementManager Instance {
        get { return _instance; }
    }

    /// ===============================
    /// Methods
    ///
    public void Initialize() {
        _instance = this;
        // Read again, since the data folder may have changed since the last start.
        _progress = null;
        LoadProgress();
        GPGManager.authenticationSucceededEvent -= OnAuthenticationSucceeded;
        GPGManager.authenticationSucceededEvent += OnAuthenticationSucceeded;
    }

    void OnDestroy() {
        if (_instance == this) {
            GPGManager.authenticationSucceededEvent -= OnAuthenticationSucceeded;
            _instance = null;
        }
    }

    public void AuthenticateUser() {
        PlayGameServices.authenticate();
    }

    public static bool IsUserAuthenticated() {
        return PlayGameServices.isSignedIn();
    }

    /// <summary>
    /// False when the achievements cannot be shown because nobody is signed in.
    /// </summary>
    public static bool ShowAchievementUI() {
        if (!IsUserAuthenticated()) {
            return false;
        }
        PlayGameServices.showAchievements();
        return true;
    }

    /// <summary>
    /// percent is 0 to 100. With set the progress becomes percent, otherwise percent is added to it.
    /// </summary>
    public static void UpdateAchievementProgress(string id, float percent, bool set) {
        LoadProgress();

        float current;
        _progress.TryGetValue(id, out current);
        float progress = Mathf.Clamp(set ? percent : current + percent, 0f, 100f);

        if (!_progress.ContainsKey(id) || progress != current) {
            _progress[id] = progress;
            Report(id);
            SaveProgress();
        }
    }

    /// <summary>
    /// Sends the whole percents not yet sent; nothing is sent while signed out.
    /// </summary>
    private static void Report(string id) {
        if (!IsUserAuthenticated()) {
            return;
        }

        int reported;
        _reported.TryGetValue(id, out reported);
        int steps = Mathf.FloorToInt(_progress[id]);
        if (steps <= reported) {
            return;
        }

        if (steps >= COMPLETE_STEPS) {
            PlayGameServices.unlockAchievement(id, true);
        } else {
            PlayGameServices.incrementAchievement(id, steps - reported);
        }
        _reported[id] = steps;
    }

    private void OnAuthenticationSucceeded(string playerId) {
        foreach (string id in new List<string>(_progress.Keys)) {
            Report(id);
        }
        SaveProgress();
    }

    private static string FilePath {
        get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
    }

    /// <summary>
    /// Reads the kept progress once; lines are "id=progress,reported".
    /// </summary>
    private static void LoadProgress() {
        if (_progress != null) {
            return;
        }
        _progress = new Dictionary<string, float>();
        _reported = new Dictionary<string, int>();

        try {
            if (!File.Exists(FilePath)) {
                return;
            }
            foreach (string line in File.ReadAllLines(FilePath)) {
                int split = line.IndexOf('=');
                if (split <= 0) {
                    continue;
                }
                string[] values = line.Substring(split + 1).Split(',');
                if (values.Length != 2) {
                    continue;
                }
                string id = line.Substring(0, split);
                _progress[id] = float.Parse(values[0], CultureInfo.InvariantCulture);
                _reported[id] = int.Parse(values[1], CultureInfo.InvariantCulture);
            }
        } catch (Exception e) {
            Debug.Log("AchievementManager: could not read progress: " + e.Message);
        }
    }

    private static void SaveProgress() {
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, float> entry in _progress) {
            int reported;
            _reported.TryGetValue(entry.Key, out reported);
            lines.Add(entry.Key + "=" + entry.Value.ToString("R", CultureInfo.InvariantCulture) + "," + reported.ToString(CultureInfo.InvariantCulture));
        }
        try {
            File.WriteAllLines(FilePath, lines.ToArray());
        } catch (Exception e) {
            Debug.Log("AchievementManager: could not save progress: " + e.Message);
        }
    }
}
