// Stands in for Prime31's Google Play Game Services: signs in as env GOOGLE_PLAY_USER (fails when unset) and keeps achievement progress.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PlayGameServices
{
    private static string _playerId;
    private static HashSet<string> _unlocked = new HashSet<string>();
    private static Dictionary<string, int> _steps = new Dictionary<string, int>();

    public static void authenticate()
    {
        string user = Environment.GetEnvironmentVariable("GOOGLE_PLAY_USER");
        if (string.IsNullOrEmpty(user))
        {
            _playerId = null;
            Debug.Log("Google Play Games: sign-in failed, no user");
            GPGManager.authenticationFailed("No Google Play user (GOOGLE_PLAY_USER is not set)");
            return;
        }
        _playerId = user;
        Debug.Log("Google Play Games: signed in as " + user);
        GPGManager.authenticationSucceeded(user);
    }

    public static bool isSignedIn()
    {
        return _playerId != null;
    }

    public static void showAchievements()
    {
        // Logs instead of opening the Play Games achievements screen.
        Debug.Log("Google Play Games: achievements unlocked: " + string.Join(", ", _unlocked));
    }

    public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
    {
        _unlocked.Add(achievementId);
        Debug.Log("Google Play Games: unlocked " + achievementId);
    }

    public static void incrementAchievement(string achievementId, int numSteps)
    {
        int steps;
        _steps.TryGetValue(achievementId, out steps);
        // Steps only add up. Unlike Play Games, reaching an achievement's total never unlocks it,
        // and the count changes even when no one is signed in.
        _steps[achievementId] = steps + numSteps;
        Debug.Log("Google Play Games: " + achievementId + " at " + _steps[achievementId] + " steps");
    }
}
