// Stand-in for the Prime31 Play Game Services (Android) plugin: offline, logs what it is asked and plays a local
// player. Sign-in succeeds on the next frame; while signed in, achievement unlocks and increments succeed on the next
// frame (they fail when signed out); the achievements UI and leaderboard scores are only logged. Like Google Play
// services on a device, it remembers a signed-in player across launches (a marker file in the data folder): init then
// signs that player in again on the next frame, until signOut.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Achievement metadata. The game only keeps the list, which the stand-in leaves empty.
/// </summary>
public class GPGAchievementMetadata
{
}

public static class PlayGameServices
{
    // The name of the local player the stand-in signs in as.
    private const string PLAYER_NAME = "Local Player";

    private const string SIGNED_IN_FILE = "playgames-signed-in.txt";

    private static bool m_signedIn;
    private static readonly List<string> m_unlocked = new List<string>();

    public static void enableDebugLog(bool shouldEnable)
    {
        Log("enableDebugLog " + shouldEnable);
    }

    public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews)
    {
        Log("init " + clientId + " " + requestAppStateScope + " " + fetchMetadataAfterAuthentication + " " + pauseUnityWhileShowingFullScreenViews);
        if (File.Exists(SignedInPath()))
        {
            Log("signing in again the player of the last launch");
            UnityEngine.Engine.Post(SignIn);
        }
    }

    public static bool isSignedIn()
    {
        Log("isSignedIn -> " + m_signedIn);
        return m_signedIn;
    }

    public static void authenticate()
    {
        Log("authenticate");
        UnityEngine.Engine.Post(SignIn);
    }

    private static void SignIn()
    {
        m_signedIn = true;
        File.WriteAllText(SignedInPath(), PLAYER_NAME);
        GPGManager.RaiseAuthenticationSucceeded(PLAYER_NAME);
    }

    private static string SignedInPath()
    {
        return Path.Combine(UnityEngine.Application.persistentDataPath, SIGNED_IN_FILE);
    }

    public static void signOut()
    {
        Log("signOut");
        m_signedIn = false;
        File.Delete(SignedInPath());
        UnityEngine.Engine.Post(GPGManager.RaiseUserSignedOut);
    }

    public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
    {
        Log("unlockAchievement " + achievementId + " " + showsCompletionNotification);
        bool signedIn = m_signedIn;
        UnityEngine.Engine.Post(() =>
        {
            if (!signedIn)
            {
                GPGManager.RaiseUnlockAchievementFailed(achievementId, "not signed in");
                return;
            }

            bool newlyUnlocked = !m_unlocked.Contains(achievementId);
            if (newlyUnlocked)
                m_unlocked.Add(achievementId);
            GPGManager.RaiseUnlockAchievementSucceeded(achievementId, newlyUnlocked);
        });
    }

    public static void incrementAchievement(string achievementId, int numSteps)
    {
        Log("incrementAchievement " + achievementId + " " + numSteps);
        bool signedIn = m_signedIn;
        UnityEngine.Engine.Post(() =>
        {
            if (signedIn)
                GPGManager.RaiseIncrementAchievementSucceeded(achievementId, false);
            else
                GPGManager.RaiseIncrementAchievementFailed(achievementId, "not signed in");
        });
    }

    /// <summary>
    /// submitScore only logs, and notes the score as dropped when signed out; the plugin sends the
    /// score to the Play Games leaderboard.
    /// </summary>
    public static void submitScore(string leaderboardId, long score)
    {
        Log("submitScore " + leaderboardId + " " + score + (m_signedIn ? "" : " (not signed in: dropped)"));
    }

    /// <summary>
    /// Only logs here; the plugin opens the Play Games achievements screen.
    /// </summary>
    public static void showAchievements()
    {
        Log("showAchievements");
    }

    /// <summary>
    /// Always an empty list here, whereas the plugin returns the metadata of the game's
    /// achievements once it has fetched them.
    /// </summary>
    public static List<GPGAchievementMetadata> getAllAchievementMetadata()
    {
        Log("getAllAchievementMetadata -> 0 achievements");
        return new List<GPGAchievementMetadata>();
    }

    internal static void Log(string message)
    {
        UnityEngine.Debug.Log("[PlayGameServices] " + message);
    }
}

public static class GPGManager
{
    public static event Action<string> authenticationSucceededEvent;
#pragma warning disable 0067 // the local sign-in never fails, but the game subscribes to it
    public static event Action<string> authenticationFailedEvent;
#pragma warning restore 0067
    public static event Action<string, string> incrementAchievementFailedEvent;
    public static event Action<string, bool> incrementAchievementSucceededEvent;
    public static event Action<string, string> unlockAchievementFailedEvent;
    public static event Action<string, bool> unlockAchievementSucceededEvent;
    public static event Action userSignedOutEvent;

    internal static void RaiseAuthenticationSucceeded(string player)
    {
        PlayGameServices.Log("-> authenticationSucceededEvent " + player);
        if (authenticationSucceededEvent != null)
            authenticationSucceededEvent(player);
    }

    internal static void RaiseUserSignedOut()
    {
        PlayGameServices.Log("-> userSignedOutEvent");
        if (userSignedOutEvent != null)
            userSignedOutEvent();
    }

    internal static void RaiseUnlockAchievementSucceeded(string achievementId, bool newlyUnlocked)
    {
        PlayGameServices.Log("-> unlockAchievementSucceededEvent " + achievementId + " " + newlyUnlocked);
        if (unlockAchievementSucceededEvent != null)
            unlockAchievementSucceededEvent(achievementId, newlyUnlocked);
    }

    internal static void RaiseUnlockAchievementFailed(string achievementId, string error)
    {
        PlayGameServices.Log("-> unlockAchievementFailedEvent " + achievementId + " " + error);
        if (unlockAchievementFailedEvent != null)
            unlockAchievementFailedEvent(achievementId, error);
    }

    internal static void RaiseIncrementAchievementSucceeded(string achievementId, bool newlyUnlocked)
    {
        PlayGameServices.Log("-> incrementAchievementSucceededEvent " + achievementId + " " + newlyUnlocked);
        if (incrementAchievementSucceededEvent != null)
            incrementAchievementSucceededEvent(achievementId, newlyUnlocked);
    }

    internal static void RaiseIncrementAchievementFailed(string achievementId, string error)
    {
        PlayGameServices.Log("-> incrementAchievementFailedEvent " + achievementId + " " + error);
        if (incrementAchievementFailedEvent != null)
            incrementAchievementFailedEvent(achievementId, error);
    }
}
