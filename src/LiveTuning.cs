using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

/// <summary>
/// Game tuning values that the server can change without a new build. SetDefaultValues gives the
/// built-in values, LoadCachedData applies the last download kept on the device, and
/// DownloadAndUpdateFromServer fetches fresh values from the URL in Resources/Settings/LiveTuning.
/// Tuning text is one "LT_NAME=value" a line; table values are separated by commas, for example
/// "LT_COST_CONTINUE_RUN=500,1000,2000". Lines starting with // and blank lines are skipped.
/// </summary>
public static class LiveTuning
{
    /// ===============================
    /// Constants
    ///
    private const string SETTINGS_PATH      = "Settings/LiveTuning";
    private const string CACHE_FILE_NAME    = "livetuning.txt";
    private const string COMMENT_DELIMITER  = "//";

    /// ===============================
    /// Events
    ///
    /// <summary>
    /// Raised after downloaded values have been applied and cached.
    /// </summary>
    public static event Action LiveTuneUpdated;

    /// ===============================
    /// Tuning Values
    ///
    #region Achievements
    // Thresholds per tier; the achievement id suffix is the 1-based index ("singleScore1").
    // Single-run tiers have 3 entries, lifetime tiers 3, match tiers 5 (PlayerSaveData keeps as
    // many flags).
    public static int[]   LT_ACH_SINGLE_SCORE;
    public static int[]   LT_ACH_SINGLE_DISTANCE;
    public static int[]   LT_ACH_SINGLE_SPARK;
    public static int[]   LT_ACH_TOTAL_SCORE;
    public static int[]   LT_ACH_TOTAL_DISTANCE;
    public static int[]   LT_ACH_TOTAL_SPARK;
    public static int[]   LT_ACH_TOTAL_TARGET;
    public static int[]   LT_ACH_TOTAL_MATERIALS;
    public static int[]   LT_ACH_TOTAL_CRAFT_ATTRIBUTE;
    public static int[]   LT_ACH_TOTAL_CRAFT_ARROWS;
    public static int[]   LT_ACH_TOTAL_MATCH;
    public static int[]   LT_ACH_TOTAL_MATCH_WIN;
    #endregion

    #region Speed
    // Units per second along the track, rising from start to mid over the first MID_DIST units
    // and from mid to max by MAX_DIST units.
    public static float   LT_SPEED_START;
    public static float   LT_SPEED_MID;
    public static float   LT_SPEED_MAX;
    public static float   LT_SPEED_MID_DIST;
    public static float   LT_SPEED_MAX_DIST;
    // Speed is multiplied by these on entering a branching or a shooting segment.
    public static float   LT_SPEED_BRANCHING_FACTOR;
    public static float   LT_SPEED_SHOOTING_FACTOR;
    // Position along a shooting segment's spline (0..1) where shooting ends.
    public static float   LT_EXIT_SHOOTING_DISTANCE;
    // Runs that end within this many units offer a plain retry.
    public static float   LT_AUTOMATIC_RESTART_DISTANCE;
    #endregion

    #region Bonuses
    // Durations in seconds, plus the increase per attribute level.
    public static float   LT_BONUS_SHIELD_TIME;
    public static float   LT_BONUS_SHIELD_TIME_INCREASE;
    public static float   LT_BONUS_MAGNET_TIME;
    public static float   LT_BONUS_MAGNET_TIME_INCREASE;
    public static float   LT_BONUS_MULTIPLIER_TIME;
    public static float   LT_BONUS_MULTIPLIER_TIME_INCREASE;
    public static float   LT_BONUS_SPEED_TIME;
    public static float   LT_BONUS_SPEED_TIME_INCREASE;
    // Track speed during a speed burst; spark multiplier during a multiplier bonus.
    public static float   LT_BONUS_SPEED_VALUE;
    public static float   LT_BONUS_MULTIPLIER_VALUE;
    #endregion

    #region Chaser
    // Distances in units behind the runner, rates in units per second, time in seconds.
    public static float   LT_CHASER_START_DISTANCE;
    public static float   LT_CHASER_DISTANCE;
    public static float   LT_CHASER_INCREMENT;
    public static float   LT_CHASER_DECREMENT;
    public static float   LT_CHASER_INCREMENT_DEATH;
    public static float   LT_CHASER_TIME;
    #endregion

    #region Continue
    // Seconds to decide, seconds before the run restarts, seconds of shield after a revive (over
    // 3, the warning time), and the share of speed kept.
    public static float   LT_CONTINUE_RUN_DECISION_TIMER;
    public static float   LT_CONTINUE_RUN_RESTART_DELAY;
    public static float   LT_CONTINUE_RUN_SHIELD_TIMER;
    public static float   LT_CONTINUE_RUN_SPEED_KEEP_PERCENT;
    // Coin cost of each continue in a run; the table length is the number of continues.
    public static int[]   LT_COST_CONTINUE_RUN;
    public static int[]   LT_COST_CONTINUE_RUN_MP;
    #endregion

    #region Score
    public static int     LT_SCORE_JUMP;
    public static int     LT_SCORE_SLIDE;
    public static int     LT_SCORE_BREAK;
    public static int     LT_SCORE_HIT_TARGET;
    public static int     LT_SCORE_HIT_BONUS_DECENT;
    public static int     LT_SCORE_HIT_BONUS_GOOD;
    public static int     LT_SCORE_HIT_BONUS_GREAT;
    public static int     LT_SCORE_HIT_BONUS_PERFECT;
    // Added to the hit multiplier for each consecutive hit after the first.
    public static float   LT_SCORE_HIT_STREAK_MULTIPLIER;
    public static int     LT_SCORE_SPARK_BRONZE;
    public static int     LT_SCORE_SPARK_SILVER;
    public static int     LT_SCORE_SPARK_GOLD;
    // Target score multiplier of each crafted arrow.
    public static float   LT_ARROW_RUE_MULTI;
    public static float   LT_ARROW_PRIMROSE_MULTI;
    public static float   LT_ARROW_KATNISS_MULTI;
    // Ranked score bonuses, indexed by rank 0..5 (ranks 1..5 are drawn by the weights below).
    public static float[] LT_RANKED_ACTION_ADDER;
    public static float[] LT_RANKED_HIT_TARGET_ADDER;
    public static float[] LT_RANKED_MULTIPLIER;
    public static int     LT_RANK_1_WEIGHT;
    public static int     LT_RANK_2_WEIGHT;
    public static int     LT_RANK_3_WEIGHT;
    public static int     LT_RANK_4_WEIGHT;
    public static int     LT_RANK_5_WEIGHT;
    #endregion

    #region Spawning
    // Material rarity shares; they add up to 1.
    public static float   LT_SPAWN_COMMON_PERCENT;
    public static float   LT_SPAWN_UNCOMMON_PERCENT;
    public static float   LT_SPAWN_RARE_PERCENT;
    // Every Nth collectible is a material.
    public static int     LT_SPAWN_MATERIAL;
    // Distance added to spark rolls per SparkValueUp level.
    public static int     LT_SPAWN_SPARK_ATTRIBUTE_ADJUST;
    // Gold and silver spark chances (0..1) rise from START to END weight between the distances.
    public static float   LT_SPAWN_GOLD_DISTANCE_START;
    public static float   LT_SPAWN_GOLD_DISTANCE_END;
    public static float   LT_SPAWN_GOLD_WEIGHT_START;
    public static float   LT_SPAWN_GOLD_WEIGHT_END;
    public static float   LT_SPAWN_SILVER_DISTANCE_START;
    public static float   LT_SPAWN_SILVER_DISTANCE_END;
    public static float   LT_SPAWN_SILVER_WEIGHT_START;
    public static float   LT_SPAWN_SILVER_WEIGHT_END;
    #endregion

    #region Coins
    public static int     LT_COINS_EARNED_MIN_VALUE;
    // Coins per unit of distance and per point of score.
    public static float   LT_COINS_EARNED_DISTANCE_PERCENT;
    public static float   LT_COINS_EARNED_SCORE_PERCENT;
    public static int     LT_COINS_EARNED_WIN;
    public static int     LT_COINS_EARNED_LOSS;
    public static int     LT_COINS_EARNED_FBLOGIN;
    public static int     LT_COST_SPIN_RESPIN;
    public static int     LT_COST_SPIN_RESPIN_MP;
    public static int     LT_GAMES_UNTIL_FREE_ARROWS;
    public static int     LT_FREE_ARROWS_AMOUNT;
    #endregion

    #region Crafting
    // Seconds between checks for finished crafts; seconds of the tutorial craft.
    public static float   LT_CRAFT_UPDATE_DELAY;
    public static float   LT_FTUE_CRAFT_TIME;
    // Arrows made per craft, plus the increase per ArrowCraftUp level.
    public static int     LT_CRAFT_RUE_ARROW_AMOUNT;
    public static int     LT_CRAFT_PRIMROSE_ARROW_AMOUNT;
    public static int     LT_CRAFT_KATNISS_ARROW_AMOUNT;
    public static int     LT_CRAFT_ARROW_AMOUNT_INCREASE;
    // Seconds an arrow craft takes.
    public static float   LT_CRAFT_RUE_ARROW_TIME;
    public static float   LT_CRAFT_PRIMROSE_ARROW_TIME;
    public static float   LT_CRAFT_KATNISS_ARROW_TIME;
    // Recipes: the amount of each material, in Craft.MaterialType order (Bread, Coal, Katniss,
    // Metal, Net, Primrose, Rue, Solenoid, Wood).
    public static int[]   LT_CRAFT_RUE_ARROW_MATERIALS;
    public static int[]   LT_CRAFT_PRIMROSE_ARROW_MATERIALS;
    public static int[]   LT_CRAFT_KATNISS_ARROW_MATERIALS;
    public static int[]   LT_CRAFT_MULTIPLIER_DURATION_MATERIALS;
    public static int[]   LT_CRAFT_MAGNET_DURATION_MATERIALS;
    public static int[]   LT_CRAFT_SPEED_BURST_DURATION_MATERIALS;
    public static int[]   LT_CRAFT_SHIELD_DURATION_MATERIALS;
    public static int[]   LT_CRAFT_SPARK_VALUE_UP_MATERIALS;
    public static int[]   LT_CRAFT_ARROW_CRAFT_UP_MATERIALS;
    // Per attribute level 1..5: the multiple of the recipe's amounts, and the seconds it takes.
    public static int[]   LT_CRAFT_ATTRIBUTE_LEVEL_MATERIAL_MULTI;
    public static float[] LT_CRAFT_ATTRIBUTE_LEVEL_TIME;
    // Coins to finish a craft now: per arrow, and per attribute level 1..5.
    public static int     LT_COST_CRAFT_RUE_ARROW_GET_NOW;
    public static int     LT_COST_CRAFT_PRIMROSE_ARROW_GET_NOW;
    public static int     LT_COST_CRAFT_KATNISS_ARROW_GET_NOW;
    public static int[]   LT_COST_CRAFT_ATTRIBUTE_POWERUP_LEVEL_GET_NOW;
    // Coins per missing material for an instant craft, by rarity.
    public static int     LT_COST_MATERIAL_COMMON;
    public static int     LT_COST_MATERIAL_UNCOMMON;
    public static int     LT_COST_MATERIAL_RARE;
    #endregion

    #region Social & Server
    public static int     LT_MAX_RETRY_COUNT;
    public static int     LT_MAX_FB_FRIEND_COUNT;
    public static int     LT_MAX_LEADERBOARD_COUNT;
    public static int     LT_NOTIFICATIONS_LIMIT;
    // Seconds between notification and leaderboard polls; seconds between gift requests.
    public static float   LT_NOTIFICATION_POLL_DELAY;
    public static float   LT_GIFT_REQUEST_DELAY;
    public static int     LT_GIFT_MATERIAL_AMOUNT;
    public static int     LT_ASK_REVIEW_HOURS_BETWEEN_PROMPTS;
    #endregion

    /// ===============================
    /// Methods
    ///
    /// <summary>
    /// The defaults are in place from first use, so nothing reads an empty table.
    /// </summary>
    static LiveTuning() {
        SetDefaultValues();
    }

    public static void SetDefaultValues() {
        // Achievements
        LT_ACH_SINGLE_SCORE                     = new int[] { 10000, 50000, 150000 };
        LT_ACH_SINGLE_DISTANCE                  = new int[] { 1000, 2500, 5000 };
        LT_ACH_SINGLE_SPARK                     = new int[] { 100, 250, 500 };
        LT_ACH_TOTAL_SCORE                      = new int[] { 100000, 1000000, 5000000 };
        LT_ACH_TOTAL_DISTANCE                   = new int[] { 10000, 50000, 250000 };
        LT_ACH_TOTAL_SPARK                      = new int[] { 1000, 10000, 50000 };
        LT_ACH_TOTAL_TARGET                     = new int[] { 100, 1000, 5000 };
        LT_ACH_TOTAL_MATERIALS                  = new int[] { 100, 500, 2500 };
        LT_ACH_TOTAL_CRAFT_ATTRIBUTE            = new int[] { 5, 15, 30 };
        LT_ACH_TOTAL_CRAFT_ARROWS               = new int[] { 50, 250, 1000 };
        LT_ACH_TOTAL_MATCH                      = new int[] { 1, 10, 25, 50, 100 };
        LT_ACH_TOTAL_MATCH_WIN                  = new int[] { 1, 5, 10, 25, 50 };

        // Speed
        LT_SPEED_START                          = 10f;
        LT_SPEED_MID                            = 15f;
        LT_SPEED_MAX                            = 20f;
        LT_SPEED_MID_DIST                       = 500f;
        LT_SPEED_MAX_DIST                       = 2000f;
        LT_SPEED_BRANCHING_FACTOR               = 0.8f;
        LT_SPEED_SHOOTING_FACTOR                = 0.6f;
        LT_EXIT_SHOOTING_DISTANCE               = 0.9f;
        LT_AUTOMATIC_RESTART_DISTANCE           = 100f;

        // Bonuses
        LT_BONUS_SHIELD_TIME                    = 10f;
        LT_BONUS_SHIELD_TIME_INCREASE           = 2f;
        LT_BONUS_MAGNET_TIME                    = 10f;
        LT_BONUS_MAGNET_TIME_INCREASE           = 2f;
        LT_BONUS_MULTIPLIER_TIME                = 10f;
        LT_BONUS_MULTIPLIER_TIME_INCREASE       = 2f;
        LT_BONUS_SPEED_TIME                     = 6f;
        LT_BONUS_SPEED_TIME_INCREASE            = 1f;
        LT_BONUS_SPEED_VALUE                    = 30f;
        LT_BONUS_MULTIPLIER_VALUE               = 2f;

        // Chaser
        LT_CHASER_START_DISTANCE                = 10f;
        LT_CHASER_DISTANCE                      = 2f;
        LT_CHASER_INCREMENT                     = 2f;
        LT_CHASER_DECREMENT                     = 4f;
        LT_CHASER_INCREMENT_DEATH               = 5f;
        LT_CHASER_TIME                          = 8f;

        // Continue
        LT_CONTINUE_RUN_DECISION_TIMER          = 5f;
        LT_CONTINUE_RUN_RESTART_DELAY           = 1.5f;
        LT_CONTINUE_RUN_SHIELD_TIMER            = 5f;
        LT_CONTINUE_RUN_SPEED_KEEP_PERCENT      = 0.8f;
        LT_COST_CONTINUE_RUN                    = new int[] { 500, 1000, 2000 };
        LT_COST_CONTINUE_RUN_MP                 = new int[] { 750, 1500, 3000 };

        // Score
        LT_SCORE_JUMP                           = 10;
        LT_SCORE_SLIDE                          = 10;
        LT_SCORE_BREAK                          = 25;
        LT_SCORE_HIT_TARGET                     = 100;
        LT_SCORE_HIT_BONUS_DECENT               = 10;
        LT_SCORE_HIT_BONUS_GOOD                 = 25;
        LT_SCORE_HIT_BONUS_GREAT                = 50;
        LT_SCORE_HIT_BONUS_PERFECT              = 100;
        LT_SCORE_HIT_STREAK_MULTIPLIER          = 0.1f;
        LT_SCORE_SPARK_BRONZE                   = 10;
        LT_SCORE_SPARK_SILVER                   = 25;
        LT_SCORE_SPARK_GOLD                     = 50;
        LT_ARROW_RUE_MULTI                      = 1.5f;
        LT_ARROW_PRIMROSE_MULTI                 = 2f;
        LT_ARROW_KATNISS_MULTI                  = 3f;
        LT_RANKED_ACTION_ADDER                  = new float[] { 0f, 5f, 10f, 15f, 20f, 25f };
        LT_RANKED_HIT_TARGET_ADDER              = new float[] { 0f, 25f, 50f, 75f, 100f, 150f };
        LT_RANKED_MULTIPLIER                    = new float[] { 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f };
        LT_RANK_1_WEIGHT                        = 40;
        LT_RANK_2_WEIGHT                        = 25;
        LT_RANK_3_WEIGHT                        = 18;
        LT_RANK_4_WEIGHT                        = 12;
        LT_RANK_5_WEIGHT                        = 5;

        // Spawning
        LT_SPAWN_COMMON_PERCENT                 = 0.6f;
        LT_SPAWN_UNCOMMON_PERCENT               = 0.3f;
        LT_SPAWN_RARE_PERCENT                   = 0.1f;
        LT_SPAWN_MATERIAL                       = 20;
        LT_SPAWN_SPARK_ATTRIBUTE_ADJUST         = 200;
        LT_SPAWN_GOLD_DISTANCE_START            = 1000f;
        LT_SPAWN_GOLD_DISTANCE_END              = 3000f;
        LT_SPAWN_GOLD_WEIGHT_START              = 0.02f;
        LT_SPAWN_GOLD_WEIGHT_END                = 0.1f;
        LT_SPAWN_SILVER_DISTANCE_START          = 250f;
        LT_SPAWN_SILVER_DISTANCE_END            = 2000f;
        LT_SPAWN_SILVER_WEIGHT_START            = 0.1f;
        LT_SPAWN_SILVER_WEIGHT_END              = 0.3f;

        // Coins
        LT_COINS_EARNED_MIN_VALUE               = 10;
        LT_COINS_EARNED_DISTANCE_PERCENT        = 0.05f;
        LT_COINS_EARNED_SCORE_PERCENT           = 0.005f;
        LT_COINS_EARNED_WIN                     = 100;
        LT_COINS_EARNED_LOSS                    = 25;
        LT_COINS_EARNED_FBLOGIN                 = 500;
        LT_COST_SPIN_RESPIN                     = 250;
        LT_COST_SPIN_RESPIN_MP                  = 250;
        LT_GAMES_UNTIL_FREE_ARROWS              = 5;
        LT_FREE_ARROWS_AMOUNT                   = 3;

        // Crafting
        LT_CRAFT_UPDATE_DELAY                   = 1f;
        LT_FTUE_CRAFT_TIME                      = 30f;
        LT_CRAFT_RUE_ARROW_AMOUNT               = 10;
        LT_CRAFT_PRIMROSE_ARROW_AMOUNT          = 5;
        LT_CRAFT_KATNISS_ARROW_AMOUNT           = 3;
        LT_CRAFT_ARROW_AMOUNT_INCREASE          = 1;
        LT_CRAFT_RUE_ARROW_TIME                 = 300f;
        LT_CRAFT_PRIMROSE_ARROW_TIME            = 900f;
        LT_CRAFT_KATNISS_ARROW_TIME             = 1800f;
        //                                                  Bread Coal Katniss Metal Net Primrose Rue Solenoid Wood
        LT_CRAFT_RUE_ARROW_MATERIALS            = new int[] { 0,    0,   0,      2,    0,  0,       2,  0,       3 };
        LT_CRAFT_PRIMROSE_ARROW_MATERIALS       = new int[] { 0,    0,   0,      0,    2,  2,       0,  1,       3 };
        LT_CRAFT_KATNISS_ARROW_MATERIALS        = new int[] { 0,    2,   2,      3,    0,  0,       0,  2,       0 };
        LT_CRAFT_MULTIPLIER_DURATION_MATERIALS  = new int[] { 2,    0,   0,      0,    1,  0,       0,  0,       0 };
        LT_CRAFT_MAGNET_DURATION_MATERIALS      = new int[] { 0,    0,   0,      2,    0,  0,       0,  1,       0 };
        LT_CRAFT_SPEED_BURST_DURATION_MATERIALS = new int[] { 1,    1,   0,      0,    0,  0,       0,  0,       1 };
        LT_CRAFT_SHIELD_DURATION_MATERIALS      = new int[] { 0,    0,   0,      0,    1,  0,       0,  0,       2 };
        LT_CRAFT_SPARK_VALUE_UP_MATERIALS       = new int[] { 0,    1,   0,      1,    0,  1,       0,  0,       0 };
        LT_CRAFT_ARROW_CRAFT_UP_MATERIALS       = new int[] { 0,    0,   1,      0,    0,  0,       0,  1,       1 };
        LT_CRAFT_ATTRIBUTE_LEVEL_MATERIAL_MULTI = new int[] { 1, 2, 3, 4, 5 };
        LT_CRAFT_ATTRIBUTE_LEVEL_TIME           = new float[] { 60f, 300f, 900f, 1800f, 3600f };
        LT_COST_CRAFT_RUE_ARROW_GET_NOW         = 100;
        LT_COST_CRAFT_PRIMROSE_ARROW_GET_NOW    = 200;
        LT_COST_CRAFT_KATNISS_ARROW_GET_NOW     = 400;
        LT_COST_CRAFT_ATTRIBUTE_POWERUP_LEVEL_GET_NOW = new int[] { 100, 250, 500, 1000, 2000 };
        LT_COST_MATERIAL_COMMON                 = 10;
        LT_COST_MATERIAL_UNCOMMON               = 25;
        LT_COST_MATERIAL_RARE                   = 50;

        // Social & Server
        LT_MAX_RETRY_COUNT                      = 3;
        LT_MAX_FB_FRIEND_COUNT                  = 100;
        LT_MAX_LEADERBOARD_COUNT                = 50;
        LT_NOTIFICATIONS_LIMIT                  = 20;
        LT_NOTIFICATION_POLL_DELAY              = 30f;
        LT_GIFT_REQUEST_DELAY                   = 600f;
        LT_GIFT_MATERIAL_AMOUNT                 = 3;
        LT_ASK_REVIEW_HOURS_BETWEEN_PROMPTS     = 72;
    }

    /// <summary>
    /// Applies the values of the last successful download, if one was kept. A cache that does not
    /// parse is ignored and the current values stay.
    /// </summary>
    public static void LoadCachedData() {
        string path = CachePath;
        if (!File.Exists(path)) {
            return;
        }
        try {
            if (!Apply(File.ReadAllText(path))) {
                Debug.Log("LiveTuning: cached values rejected, keeping defaults");
            }
        } catch (Exception e) {
            Debug.Log("LiveTuning: could not read the cache: " + e.Message);
        }
    }

    /// <summary>
    /// Fetches the tuning text from the URL set in Resources/Settings/LiveTuning ("URL=..."). On
    /// success the values are applied, cached and LiveTuneUpdated is raised; on any failure the
    /// current values stay.
    /// </summary>
    public static IEnumerator DownloadAndUpdateFromServer() {
        string url = LoadUrl();
        if (string.IsNullOrEmpty(url)) {
            Debug.Log("LiveTuning: no URL in Resources/" + SETTINGS_PATH + ", keeping current values");
            yield break;
        }

        WWW www = new WWW(url);
        yield return www;

        if (!string.IsNullOrEmpty(www.error)) {
            Debug.Log("LiveTuning: download failed (" + www.error + "), keeping current values");
            yield break;
        }

        string text = www.text;
        if (!Apply(text)) {
            Debug.Log("LiveTuning: downloaded values rejected, keeping current values");
            yield break;
        }

        try {
            File.WriteAllText(CachePath, text);
        } catch (Exception e) {
            Debug.Log("LiveTuning: could not write the cache: " + e.Message);
        }

        if (LiveTuneUpdated != null) {
            LiveTuneUpdated();
        }
    }

    private static string CachePath {
        get { return Path.Combine(Application.persistentDataPath, CACHE_FILE_NAME); }
    }

    private static string LoadUrl() {
        TextAsset settings = Resources.Load(SETTINGS_PATH, typeof(TextAsset)) as TextAsset;
        if (settings == null) {
            return null;
        }
        foreach (string line in settings.text.Split('\n')) {
            int split = line.IndexOf('=');
            if (split > 0 && line.Substring(0, split).Trim() == "URL") {
                return line.Substring(split + 1).Trim();
            }
        }
        return null;
    }

    /// <summary>
    /// Parses every line first and applies only when all of them parse, so a broken text never
    /// leaves half the values changed. Names this build does not know are skipped. Returns false
    /// when nothing applies.
    /// </summary>
    private static bool Apply(string text) {
        Dictionary<FieldInfo, object> values = new Dictionary<FieldInfo, object>();
        StringReader reader = new StringReader(text);
        string line;
        while ((line = reader.ReadLine()) != null) {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith(COMMENT_DELIMITER)) {
                continue;
            }
            int split = line.IndexOf('=');
            if (split <= 0) {
                return false;
            }
            string name = line.Substring(0, split).Trim();
            FieldInfo field = typeof(LiveTuning).GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field == null || !name.StartsWith("LT_")) {
                // A value this build does not know is left out.
                continue;
            }
            object value;
            if (!TryParse(field.FieldType, line.Substring(split + 1).Trim(), out value)) {
                return false;
            }
            values[field] = value;
        }

        if (values.Count == 0) {
            return false;
        }
        foreach (KeyValuePair<FieldInfo, object> entry in values) {
            entry.Key.SetValue(null, entry.Value);
        }
        return true;
    }

    private static bool TryParse(Type type, string text, out object value) {
        value = null;
        if (type == typeof(int)) {
            int i;
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return false;
            value = i;
        } else if (type == typeof(float)) {
            float f;
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return false;
            value = f;
        } else if (type.IsArray) {
            string[] parts = text.Split(',');
            Array array = Array.CreateInstance(type.GetElementType(), parts.Length);
            for (int i = 0; i < parts.Length; i++) {
                object element;
                if (!TryParse(type.GetElementType(), parts[i].Trim(), out element)) return false;
                array.SetValue(element, i);
            }
            value = array;
        } else {
            return false;
        }
        return true;
    }
}
