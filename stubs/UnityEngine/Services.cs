// Stand-in for the Unity engine (not Unity's code): Time, Application, Screen, Input, PlayerPrefs (a JSON file
// under Application.persistentDataPath), Resources (text files and the host's prefabs), Debug, Camera,
// scene loading and the WWW request, written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// This stub has no time scale, so unscaled time and delta always equal the scaled ones and
        /// advance only when the host calls Advance.
        /// </summary>
        public static float unscaledTime { get { return time; } }
        public static float unscaledDeltaTime { get { return deltaTime; } }
        public static float timeSinceLevelLoad { get { return time - levelLoad; } }
        public static int frameCount { get; private set; }
        static float levelLoad;
        internal static void Advance(float dt) { deltaTime = dt; time += dt; frameCount++; }
        internal static void LevelLoaded() { levelLoad = time; }
        internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; levelLoad = 0; }
    }

    public enum SystemLanguage { English = 10, Spanish = 34 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-data");
        public static bool isPlaying = true;
        public static int targetFrameRate = -1;
        public static string version = "1.0";
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Set by Quit; the host ends its loop.</summary>
        public static bool quitting;
        /// <summary>Every URL the game asked the device to open, in order.</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static void Quit() { quitting = true; PlayerPrefs.Save(); }
        public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("[device] open " + url); }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        public static Vector3 acceleration = new Vector3(0, -1, 0);
        public static bool multiTouchEnabled = true;
        static bool down, held, up;
        static readonly HashSet<string> keysUp = new HashSet<string>();

        /// <summary>
        /// Only button 0 (the single finger) is modelled, so buttons 1 and 2 always read false,
        /// where Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyUp(string name) { return keysUp.Contains(name); }

        /// <summary>Host: the finger touches the screen at a point this frame.</summary>
        public static void Press(Vector3 position) { mousePosition = position; down = true; held = true; }
        /// <summary>Host: the finger leaves the screen this frame.</summary>
        public static void Release() { up = true; held = false; }
        /// <summary>Host: a key is released this frame ("escape" is Android back).</summary>
        public static void KeyUp(string name) { keysUp.Add(name); }
        internal static void EndFrame() { down = false; up = false; keysUp.Clear(); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string loadedFrom;
        static bool dirty;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                // Switching persistentDataPath makes the next access reload from the new file, and
                // any unsaved changes held in memory are dropped.
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }
        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); dirty = true; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) dirty = true; }
        public static void DeleteAll() { Values.Clear(); dirty = true; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            JsonElement e; return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0)
        {
            JsonElement e; return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            JsonElement e; return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
            dirty = false;
        }
        internal static void Flush() { if (dirty) Save(); }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        /// <summary>Folder holding the game's Resources text files (src/Resources, copied beside the build).</summary>
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>Prefabs the host provides, by Resources path.</summary>
        public static Func<string, GameObject> prefabs;

        public static Object Load(string path)
        {
            // Only a .txt file is looked up as a TextAsset, where Unity also loads .json, .bytes
            // and other text extensions. A path that matches no file falls through to the host's
            // prefabs, and gives null when there are none.
            var file = Path.Combine(root, path + ".txt");
            if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            return prefabs == null ? null : prefabs(path);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard error instead of the Unity console, and warnings and errors are
        /// marked only by a text prefix.
        /// </summary>
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        /// <summary>As in Unity, an exception in a MonoBehaviour's message is logged and the frame goes on; counted here.</summary>
        public static int exceptions;
        public static void LogException(Exception exception) { exceptions++; Console.Error.WriteLine(exception); }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public static Camera main
        {
            get
            {
                var tagged = GameObject.FindGameObjectWithTag("MainCamera");
                // Unity gives null when no camera is tagged MainCamera, but this stub then falls
                // back to any Camera it can find.
                return tagged != null ? tagged.GetComponent<Camera>() : FindObjectOfType<Camera>();
            }
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            // The camera is treated as orthographic and unrotated, and v.z is simply added to the
            // camera's z rather than taken as a distance along its forward axis. For example, with
            // size 5 on a 1080 by 1920 screen, w is 2.8125, so viewport (1, 1) maps to the camera
            // position plus (2.8125, 5).
            float h = orthographicSize, w = h * Screen.width / Screen.height;
            var p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2 * w, p.y + (v.y - 0.5f) * 2 * h, v.z + p.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            float h = orthographicSize, ww = h * Screen.width / Screen.height;
            var p = transform.position;
            return new Vector3(((w.x - p.x) / (2 * ww) + 0.5f) * Screen.width, ((w.y - p.y) / (2 * h) + 0.5f) * Screen.height, w.z - p.z);
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress;
        public bool isDone;
        public event Action<AsyncOperation> completed;
        internal void Complete() { progress = 1; isDone = true; completed?.Invoke(this); }
    }

    /// <summary>A web request. This machine has no outside network: only a file:// or http://localhost address answers.</summary>
    public class WWW : IDisposable
    {
        readonly System.Threading.Tasks.Task<string> request;
        public string error { get; private set; }
        public WWW(string url)
        {
            request = System.Threading.Tasks.Task.Run(async () =>
            {
                var uri = new Uri(url);
                if (uri.IsFile) return File.ReadAllText(uri.LocalPath);
                if (!uri.IsLoopback) throw new IOException("Cannot resolve destination host");
                using (var http = new System.Net.Http.HttpClient()) return await http.GetStringAsync(uri);
            });
        }
        /// <summary>
        /// The error stays null until isDone is read after the task has faulted, so callers have to
        /// poll isDone before they check error.
        /// </summary>
        public bool isDone { get { if (request.IsFaulted && error == null) error = request.Exception.GetBaseException().Message; return request.IsCompleted; } }
        public string text { get { return request.IsCompletedSuccessfully ? request.Result : ""; } }
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>Host: the builders of the scenes, by name.</summary>
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<string, AsyncOperation>> pending = new List<KeyValuePair<string, AsyncOperation>>();

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        /// <summary>Builds a scene now: its objects are made, then all Awake and OnEnable run.</summary>
        public static void LoadScene(string sceneName)
        {
            EngineLoop.BeginLoad();
            // Unity only logs an error for a scene that is not in the build, but here a name with
            // no registered builder throws KeyNotFoundException.
            try { builders[sceneName](); }
            finally { EngineLoop.EndLoad(); }
            Time.LevelLoaded();
        }

        internal static void Process()
        {
            foreach (var p in pending.ToArray())
            {
                // Each Process call adds 0.3 to progress, capped at 0.9, so a load finishes on its
                // third call (0.3, 0.6, 0.9), when progress jumps to 1. The mode argument of
                // LoadSceneAsync is ignored.
                p.Value.progress = Math.Min(0.9f, p.Value.progress + 0.3f);
                if (p.Value.progress >= 0.9f)
                {
                    pending.Remove(p);
                    LoadScene(p.Key);
                    p.Value.Complete();
                }
            }
        }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Imported by the game, no member called.</summary>
    public static class Assert { }
}

namespace UnityEngine
{
    /// <summary>The platform's game service (Game Center / Google Play Games). There is none on this machine: signing in
    /// fails unless <c>deviceAccount</c> names an account (a test may set it). Achievement progress is recorded.</summary>
    public static class Social
    {
        public static string deviceAccount;
        public static readonly SocialPlatforms.Impl.LocalUser localUser = new SocialPlatforms.Impl.LocalUser();
        /// <summary>Progress (0-100) reported per achievement id.</summary>
        public static readonly Dictionary<string, double> reportedProgress = new Dictionary<string, double>();
        public static int leaderboardsShown;

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (localUser.authenticated) reportedProgress[achievementID] = progress;
            if (callback != null) callback(localUser.authenticated);
        }
        public static void ShowLeaderboardUI() { leaderboardsShown++; }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser
    {
        public bool authenticated { get; private set; }
        public string id { get; private set; } = "";
        public void Authenticate(Action<bool> callback)
        {
            authenticated = Social.deviceAccount != null;
            id = authenticated ? Social.deviceAccount : "";
            callback(authenticated);
        }
    }
}
