// Stand-in for the Prime31 Facebook (Android) plugin: offline, logs what it is asked and plays a local user.
// Log-in succeeds on the next frame; the graph answers "me" with the local user and "/<app>/scores" with the local
// user plus the friends listed in FacebookFriends.txt (beside this file); profile images are blank textures.
// Like the SDK on a device, it keeps the session across launches (a file in the data folder) until logout.
// Nothing dials out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Prime31;

namespace Prime31
{
    public enum FacebookSessionDefaultAudience
    {
        FacebookSessionDefaultAudienceFriends
    }
}

public static class FacebookAndroid
{
    // The local user the stand-in logs in as.
    internal const string USER_ID = "1000000100";
    internal const string USER_FIRST_NAME = "Local";
    internal const string USER_LAST_NAME = "Player";
    internal const string USER_EMAIL = "local.player@example.com";

    private const string FRIENDS_FILE = "FacebookFriends.txt";
    private const string SESSION_FILE = "facebook-session.txt";

    private static bool m_sessionValid;
    private static string m_accessToken = string.Empty;
    private static int m_sessionCount;
    private static int m_dialogCount;
    private static readonly List<object> m_permissions = new List<object>();

    // The local user's friends as (id, name), read from FRIENDS_FILE at log-in.
    internal static readonly List<KeyValuePair<string, string>> m_friends = new List<KeyValuePair<string, string>>();

    internal static bool sessionValid
    {
        get { return m_sessionValid; }
    }

    public static void init(bool printKeyHash)
    {
        Log("init " + printKeyHash);
        if (File.Exists(SessionPath()))
        {
            Log("restoring the session of the last launch");
            string[] session = File.ReadAllLines(SessionPath());
            OpenSession(session[0], session[1..]);
        }
    }

    public static void loginWithReadPermissions(string[] permissions)
    {
        Log("loginWithReadPermissions " + string.Join(",", permissions));

        UnityEngine.Engine.Post(() =>
        {
            m_sessionCount++;
            // The token is made up from a local counter rather than issued by Facebook, and log-in
            // goes through without any prompt to the user, unlike the real SDK.
            OpenSession("local-facebook-token-" + m_sessionCount, permissions);
            SaveSession();
            FacebookManager.RaiseSessionOpened();
        });
    }

    public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
    {
        Log("reauthorizeWithPublishPermissions " + string.Join(",", permissions) + " " + defaultAudience);

        UnityEngine.Engine.Post(() =>
        {
            // Publish permissions are granted without asking the user whenever a session is open,
            // and defaultAudience is only logged and changes nothing.
            if (m_sessionValid)
            {
                AddPermissions(permissions);
                SaveSession();
                FacebookManager.RaiseReauthorizationSucceeded();
            }
            else
            {
                FacebookManager.RaiseReauthorizationFailed(new P31Error("no open session"));
            }
        });
    }

    public static void logout()
    {
        Log("logout");
        m_sessionValid = false;
        m_accessToken = string.Empty;
        m_permissions.Clear();
        m_friends.Clear();
        File.Delete(SessionPath());
    }

    public static bool isSessionValid()
    {
        Log("isSessionValid -> " + m_sessionValid);
        return m_sessionValid;
    }

    public static string getAccessToken()
    {
        Log("getAccessToken -> " + m_accessToken);
        return m_accessToken;
    }

    public static List<object> getSessionPermissions()
    {
        Log("getSessionPermissions -> " + PermissionsText());
        return PermissionsCopy();
    }

    public static void showDialog(string dialogType, Dictionary<string, string> options)
    {
        List<string> pairs = new List<string>();
        if (options != null)
        {
            foreach (KeyValuePair<string, string> pair in options)
                pairs.Add(pair.Key + "=" + pair.Value);
        }
        Log("showDialog " + dialogType + " " + string.Join(", ", pairs));

        int dialog = ++m_dialogCount;
        UnityEngine.Engine.Post(() =>
        {
            if (!m_sessionValid)
            {
                Log("showDialog " + dialogType + " closed: no open session");
                return;
            }

            string url;
            // The request and post ids in these URLs are counter values made up here, not ids
            // created by Facebook, and the dialog options are only logged, so they shape nothing
            // in the answer.
            if (dialogType == "apprequests")
                url = "fbconnect://success?request=" + (2000000000 + dialog);
            else
                url = "fbconnect://success?post_id=" + USER_ID + "_" + (3000000000L + dialog);
            FacebookManager.RaiseDialogCompletedWithUrl(url);
        });
    }

    internal static List<object> PermissionsCopy()
    {
        return new List<object>(m_permissions);
    }

    internal static string PermissionsText()
    {
        List<string> names = new List<string>();
        foreach (object permission in m_permissions)
            names.Add(permission.ToString());
        return string.Join(",", names);
    }

    private static void OpenSession(string accessToken, string[] permissions)
    {
        m_sessionValid = true;
        m_accessToken = accessToken;
        m_permissions.Clear();
        AddPermissions(permissions);
        LoadFriends();
    }

    // The session file: the access token, then one permission a line.
    private static string SessionPath()
    {
        return Path.Combine(UnityEngine.Application.persistentDataPath, SESSION_FILE);
    }

    private static void SaveSession()
    {
        List<string> lines = new List<string>();
        lines.Add(m_accessToken);
        foreach (object permission in m_permissions)
            lines.Add(permission.ToString());
        File.WriteAllLines(SessionPath(), lines);
    }

    private static void AddPermissions(string[] permissions)
    {
        foreach (string permission in permissions)
        {
            if (!m_permissions.Contains(permission))
                m_permissions.Add(permission);
        }
    }

    // Reads the local friends list: one "id name" a line, lines starting with '#' are comments.
    private static void LoadFriends()
    {
        m_friends.Clear();

        string path = Path.Combine(UnityEngine.Engine.rootPath, "stubs", "Plugins", FRIENDS_FILE);
        if (!File.Exists(path))
        {
            Log(FRIENDS_FILE + " not found: the local user has no friends");
            return;
        }

        foreach (string raw in File.ReadAllLines(path))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;

            int space = line.IndexOf(' ');
            if (space <= 0)
                continue;
            m_friends.Add(new KeyValuePair<string, string>(line.Substring(0, space), line.Substring(space + 1).Trim()));
        }
        Log("read " + m_friends.Count + " friends from " + path);
    }

    internal static void Log(string message)
    {
        UnityEngine.Debug.Log("[Facebook] " + message);
    }
}

public static class FacebookCombo
{
    public static List<object> getSessionPermissions()
    {
        FacebookAndroid.Log("FacebookCombo.getSessionPermissions -> " + FacebookAndroid.PermissionsText());
        return FacebookAndroid.PermissionsCopy();
    }
}

public static class FacebookManager
{
    public static event Action sessionOpenedEvent;
#pragma warning disable 0067 // the local log-in never fails, but the game subscribes to it
    public static event Action<P31Error> loginFailedEvent;
#pragma warning restore 0067
    public static event Action reauthorizationSucceededEvent;
    public static event Action<P31Error> reauthorizationFailedEvent;
    public static event Action<string> dialogCompletedWithUrlEvent;

    internal static void RaiseSessionOpened()
    {
        FacebookAndroid.Log("-> sessionOpenedEvent");
        if (sessionOpenedEvent != null)
            sessionOpenedEvent();
    }

    internal static void RaiseReauthorizationSucceeded()
    {
        FacebookAndroid.Log("-> reauthorizationSucceededEvent");
        if (reauthorizationSucceededEvent != null)
            reauthorizationSucceededEvent();
    }

    internal static void RaiseReauthorizationFailed(P31Error error)
    {
        FacebookAndroid.Log("-> reauthorizationFailedEvent " + error.message);
        if (reauthorizationFailedEvent != null)
            reauthorizationFailedEvent(error);
    }

    internal static void RaiseDialogCompletedWithUrl(string url)
    {
        FacebookAndroid.Log("-> dialogCompletedWithUrlEvent " + url);
        if (dialogCompletedWithUrlEvent != null)
            dialogCompletedWithUrlEvent(url);
    }
}

// The game writes Facebook.instance.graphRequest(...) while FacebookFriendScore.cs imports a namespace Facebook, so
// "Facebook" names this namespace and "instance" is a class in it (census-outside §3.2, option a).
namespace Facebook
{
    public static class instance
    {
        public static void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
        {
            List<string> pairs = new List<string>();
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> pair in parameters)
                    pairs.Add(pair.Key + "=" + pair.Value);
            }
            FacebookAndroid.Log("graphRequest " + verb + " " + path + " " + string.Join(", ", pairs));
            // The parameters and the verb are only logged and do not change the answer, whereas
            // the real Graph API sends and uses them.
            Answer(path, completionHandler);
        }

        public static void graphRequest(string path, HTTPVerb verb, Action<string, object> completionHandler)
        {
            FacebookAndroid.Log("graphRequest " + verb + " " + path);
            Answer(path, completionHandler);
        }

        public static void fetchProfileImageForUserId(string userId, Action<UnityEngine.Texture2D> completionHandler)
        {
            FacebookAndroid.Log("fetchProfileImageForUserId " + userId);
            UnityEngine.Engine.Post(() =>
            {
                FacebookAndroid.Log("-> profile image of " + userId + " (blank 50x50)");
                completionHandler(new UnityEngine.Texture2D(50, 50));
            });
        }

        // Answers on the next frame, from the session as it is then.
        private static void Answer(string path, Action<string, object> completionHandler)
        {
            UnityEngine.Engine.Post(() =>
            {
                string error = null;
                object result = null;
                // Only "me" and paths ending in "/scores" get an answer here; any other path gets
                // an error, though the real Graph API serves many more.
                if (!FacebookAndroid.sessionValid)
                    error = "no open session";
                else if (path == "me" || path == "/me")
                    result = Me();
                else if (path.EndsWith("/scores"))
                    result = Scores();
                else
                    error = "the offline stand-in has no answer for " + path;

                FacebookAndroid.Log("-> graphRequest " + path + (error != null ? " error: " + error : " answered"));
                completionHandler(error, result);
            });
        }

        private static Dictionary<string, object> Me()
        {
            Dictionary<string, object> me = new Dictionary<string, object>();
            // The same fixed profile comes back whatever permissions the session holds.
            me.Add("id", FacebookAndroid.USER_ID);
            me.Add("first_name", FacebookAndroid.USER_FIRST_NAME);
            me.Add("last_name", FacebookAndroid.USER_LAST_NAME);
            me.Add("email", FacebookAndroid.USER_EMAIL);
            return me;
        }

        // { "data": [ { "user": { "name", "id" }, "score" }, ... ] }: the local user first, then each friend.
        private static IDictionary Scores()
        {
            List<object> data = new List<object>();
            data.Add(ScoreEntry(FacebookAndroid.USER_ID, FacebookAndroid.USER_FIRST_NAME + " " + FacebookAndroid.USER_LAST_NAME));
            foreach (KeyValuePair<string, string> friend in FacebookAndroid.m_friends)
                data.Add(ScoreEntry(friend.Key, friend.Value));

            Dictionary<string, object> scores = new Dictionary<string, object>();
            scores.Add("data", data);
            return scores;
        }

        private static IDictionary ScoreEntry(string id, string name)
        {
            Dictionary<string, object> user = new Dictionary<string, object>();
            user.Add("name", name);
            user.Add("id", id);

            Dictionary<string, object> entry = new Dictionary<string, object>();
            entry.Add("user", user);
            // Every score is 0 in this stub, whereas the real scores endpoint returns the scores
            // the app has posted.
            entry.Add("score", 0);
            return entry;
        }
    }
}
