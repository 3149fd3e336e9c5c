// Stand-in for UnityEngine's Application, Time, Input, Screen, Debug, SystemInfo, Resources,
// AsyncOperation, WWW (offline) and the Android Java bridge. Debug writes to the standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Chinese, Unknown }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application
    {
        static LogCallback s_logCallback;

        /// <summary>Saves go to GAME_DATA_PATH, else Saves/ under the project folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Engine.rootPath, "Saves");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath { get { return Engine.rootPath; } }

        /// <summary>
        /// The platform is fixed to Android in this stub, while Unity reports the platform the
        /// player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>The device language: UNITY_SYSTEM_LANGUAGE, else English.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                SystemLanguage language;
                string name = Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE");
                return Enum.TryParse(name, true, out language) ? language : SystemLanguage.English;
            }
        }

        public static int targetFrameRate { get; set; }

        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Engine.LoadSceneAsync(levelName); }

        public static void Quit() { Engine.Quit(); }

        /// <summary>
        /// Only logs the address here, while Unity opens it in the device's browser or the app that
        /// handles it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }

        /// <summary>
        /// Only logs the file name here; Unity writes a PNG of the screen to that file.
        /// </summary>
        public static void CaptureScreenshot(string filename) { Debug.Log("[Application] CaptureScreenshot " + filename); }

        public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }

        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            LogCallback callback = s_logCallback;
            if (callback == null)
                return;
            s_logCallback = null; // a log written by the callback itself does not come back to it
            try
            {
                callback(condition, stackTrace, type);
            }
            finally
            {
                s_logCallback = callback;
            }
        }
    }

    /// <summary>Frame time of the host: time and deltaTime follow timeScale, realtimeSinceStartup does not.</summary>
    public static class Time
    {
        static float s_timeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = Math.Max(0f, value); }
        }

        internal static void Advance(float realSeconds)
        {
            frameCount++;
            unscaledDeltaTime = realSeconds;
            realtimeSinceStartup += realSeconds;
            deltaTime = realSeconds * s_timeScale;
            time += deltaTime;
        }
    }

    public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, BackQuote, Alpha0, Alpha1, Alpha2, Alpha3, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow, DownArrow, LeftArrow, RightArrow }

    /// <summary>Keys come from the host; a key is down for the frame after it was pressed.</summary>
    public static class Input
    {
        static HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_next = new HashSet<KeyCode>();

        public static void PressKey(KeyCode key) { s_next.Add(key); }

        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }

        /// <summary>
        /// Always false in this stub, while Unity reports whether the given mouse button is held.
        /// </summary>
        public static bool GetMouseButton(int button) { return false; }

        internal static void EndFrame()
        {
            s_down.Clear();
            s_down.UnionWith(s_next);
            s_next.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1366 by 768 here, while Unity reports the current resolution
        /// of the display or window.
        /// </summary>
        public static int width { get { return 1366; } }
        public static int height { get { return 768; } }
    }

    public static class SystemInfo
    {
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }

        /// <summary>A stable id for this data folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device.id");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public static class Debug
    {
        /// <summary>A development build: UNITY_DEVELOPMENT_BUILD=1 when the host starts.</summary>
        public static bool isDebugBuild { get { return Environment.GetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD") == "1"; } }

        static void Write(string text, string stackTrace, LogType type)
        {
            Console.Out.WriteLine(text);
            Console.Out.Flush();
            Application.CallLogCallback(text, stackTrace, type);
        }

        public static void Log(object message) { Write(message == null ? "Null" : message.ToString(), "", LogType.Log); }
        /// <summary>
        /// The "Warning: " and "Error: " prefixes become part of the text handed to the log
        /// callback here, while Unity gives the callback the message alone.
        /// </summary>
        public static void LogWarning(object message) { Write("Warning: " + message, "", LogType.Warning); }
        public static void LogError(object message) { Write("Error: " + message, Environment.StackTrace, LogType.Error); }

        /// <summary>The stack stops where the engine called into the game, as Unity's does.</summary>
        public static void LogException(Exception exception)
        {
            StringBuilder stack = new StringBuilder();
            foreach (string line in (exception.StackTrace ?? "").Split('\n'))
            {
                if (line.TrimStart().StartsWith("at System.Reflection.") || line.TrimStart().StartsWith("at InvokeStub_"))
                    break;
                stack.Append(line.TrimEnd()).Append('\n');
            }
            Write(exception.GetType().Name + ": " + exception.Message + "\n" + stack.ToString().TrimEnd(), stack.ToString(), LogType.Exception);
        }
    }

    public class AsyncOperation
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(text); } }
    }

    /// <summary>Assets under Resources/: .prefab (plain scene format), .xml/.txt (TextAsset), .png (Texture2D), .wav (AudioClip).</summary>
    public static class Resources
    {
        static Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            if (s_assets.TryGetValue(path, out asset))
                return asset;
            string file = Path.Combine(Engine.rootPath, "Resources", path);
            if (File.Exists(file + ".prefab"))
                asset = SceneLoader.LoadPrefab(file + ".prefab");
            else if (File.Exists(file + ".xml") || File.Exists(file + ".txt"))
                asset = new TextAsset { text = File.ReadAllText(File.Exists(file + ".xml") ? file + ".xml" : file + ".txt") };
            else if (File.Exists(file + ".png"))
                asset = Texture2D.FromPng(File.ReadAllBytes(file + ".png"));
            else if (File.Exists(file + ".wav"))
                asset = AudioClip.FromWav(File.ReadAllBytes(file + ".wav"));
            if (asset != null)
                asset.name = Path.GetFileName(path);
            s_assets[path] = asset;
            return asset;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Load(path);
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>
        /// Unloads nothing, so every asset stays cached in s_assets. It returns an operation that
        /// is already finished, while Unity frees unreferenced assets and reports progress over
        /// later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation done = new AsyncOperation();
            done.progress = 1f;
            done.isDone = true;
            return done;
        }
    }

    /// <summary>Offline: every request ends at once with an error and no data.</summary>
    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            this.url = url;
            Debug.Log("[WWW] " + url + " (offline)");
        }

        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public string error { get { return "offline: no network in this build"; } }
        public string text { get { return ""; } }
        public byte[] bytes { get { return new byte[0]; } }
        public void LoadImageIntoTexture(Texture2D tex) { }
        public void Dispose() { }
    }

    public struct LayerMask
    {
        static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "ClickableArea", "Enemies", "NGUI", "Bounds" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(s_layers, layerName); }
    }

    /// <summary>No Java VM here: the class has no static objects.</summary>
    public class AndroidJavaObject
    {
        /// <summary>
        /// Only logs the method name here; no Java method runs, unlike Unity, which calls it
        /// through the Java VM.
        /// </summary>
        public void Call(string methodName, params object[] args) { Debug.Log("[AndroidJavaObject] Call " + methodName); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string m_className;

        public AndroidJavaClass(string className) { m_className = className; }

        public T GetStatic<T>(string fieldName)
        {
            Debug.Log("[AndroidJavaClass] " + m_className + "." + fieldName + " (no Java VM)");
            return default(T);
        }
    }
}
