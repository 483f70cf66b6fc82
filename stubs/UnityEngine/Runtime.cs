// Stand-in for Unity's runtime services: Time, Debug, Application, Screen, Input, PlayerPrefs, Resources, WWW, scenes, yield instructions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        static float scale = 1f;
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * scale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }
        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0;
            frameCount = 0; scale = 1f; fixedDeltaTime = 0.02f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
        /// <summary>
        /// Warnings, errors and exceptions go to the same Engine.Log line with a text prefix; Unity
        /// keeps the message text as it is and marks the entry's log type instead.
        /// </summary>
        public static void LogWarning(object message) { Engine.Log("Warning: " + message); }
        public static void LogError(object message) { Engine.Log("Error: " + message); }
        public static void LogException(Exception e) { Engine.Log("Exception: " + e); }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Settable here, and DataTests sets it to the repository's Assets folder; Unity's dataPath
        /// is read-only.
        /// </summary>
        public static string dataPath { get; set; } = Path.Combine(Environment.CurrentDirectory, "Assets");
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent");
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        /// <summary>
        /// Unlike Unity's Quit, which ends the player, this returns to its caller: it sends
        /// OnApplicationQuit at once to each behaviour not yet destroyed, saves PlayerPrefs and
        /// only sets Engine.QuitRequested.
        /// </summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in Engine.behaviours.ToArray()) if (!b.destroyed) Engine.Send(b, "OnApplicationQuit");
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
            Engine.Log("application quit");
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1334;
        public static int height { get; set; } = 750;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static bool held, upPending, up;

        internal static void SetButton(bool d)
        {
            if (!d && held) upPending = true;
            held = d;
        }
        internal static void BeginFrame() { up = upPending; upPending = false; }
        internal static void Reset() { held = upPending = up = false; axes.Clear(); mousePosition = Vector3.zero; }

        /// <summary>
        /// Only button 0 ever reports a release here; Unity also tracks the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        /// <summary>
        /// An axis the host never set reads 0 here, where Unity throws for an axis name not set up
        /// in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
    }

    // Kept in PlayerPrefs.txt under persistentDataPath: one "key<TAB>kind<TAB>value" line per entry, escaped.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static bool dirty;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        int i; float f;
                        if (p.Length != 3) continue;
                        string k = Uri.UnescapeDataString(p[0]), v = Uri.UnescapeDataString(p[2]);
                        if (p[1] == "i" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) data[k] = i;
                        else if (p[1] == "f" && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) data[k] = f;
                    }
                return data;
            }
        }
        internal static void Forget() { data = null; dirty = false; }
        internal static void Flush() { if (dirty) Save(); }
        static void Set(string key, object v) { Data[key] = v; dirty = true; }
        static T Get<T>(string key, T def) { object v; return Data.TryGetValue(key, out v) && v is T ? (T)v : def; }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Data.Remove(key)) dirty = true; }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Data.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + (kv.Value is int ? "i" : "f") + "\t"
                + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
            dirty = false;
        }
    }

    public class TextAsset : Object
    {
        byte[] data;
        public TextAsset(byte[] bytes) { data = bytes; }
        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static bool IsArt(Type t) { return t == typeof(Sprite) || typeof(Texture).IsAssignableFrom(t) || t == typeof(AudioClip) || t == typeof(Material); }

        public static Object Load(string path) { return (Object)Engine.Prefab(path) ?? LoadText(path); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        /// <summary>
        /// For sprite, texture, audio clip and material types no file is read: each type and path
        /// gets one empty asset, made once and cached, so even a path with nothing behind it
        /// returns an asset, where Unity returns null.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (type == typeof(TextAsset)) return LoadText(path);
            GameObject prefab = Engine.Prefab(path);
            if (prefab != null) return type.IsInstanceOfType(prefab) ? prefab : prefab.GetComponent(type);
            if (!IsArt(type)) return type.IsAssignableFrom(typeof(TextAsset)) ? LoadText(path) : null;
            Object a;
            string key = type.Name + ":" + path;
            if (!Engine.assets.TryGetValue(key, out a))
            {
                a = (Object)Activator.CreateInstance(type, true);
                a.name = path.Substring(path.LastIndexOf('/') + 1);
                Engine.assets[key] = a;
            }
            return a;
        }
        // A TextAsset read from Assets/Resources/<path>.<any extension>.
        static TextAsset LoadText(string path)
        {
            Object a;
            if (Engine.assets.TryGetValue("TextAsset:" + path, out a)) return (TextAsset)a;
            string full = Path.Combine(Application.dataPath, "Resources", path);
            string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
            string found = Directory.Exists(dir) ? Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == file && !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault() : null;
            if (found == null) return null;
            var t = new TextAsset(File.ReadAllBytes(found)) { name = file };
            Engine.assets["TextAsset:" + path] = t;
            return t;
        }
        /// <summary>
        /// Frees nothing and comes back already done; Unity's call unloads unused assets over later
        /// frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { progress = 1f, isDone = true }; }
    }

    // Reads a local file (a path or a file:// URL) at once.
    public class WWW : IDisposable
    {
        public readonly string url;
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        /// <summary>
        /// Any other URL, such as an http one, is treated as a file path and fails with this error,
        /// where Unity's WWW would fetch it.
        /// </summary>
        public WWW(string url)
        {
            this.url = url;
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (File.Exists(path)) bytes = File.ReadAllBytes(path);
            else { bytes = new byte[0]; error = "Couldn't open file " + path; }
        }
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
        public void Dispose() { }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal System.Collections.IEnumerator routine;
        internal string methodName;
        internal object wait;
        internal float resumeAt;
        internal int stepFrame;
        internal bool done;
        internal Coroutine waiter;
    }
    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    // Java classes are stood in for by handlers that the host registers by class name.
    public class AndroidJavaClass : IDisposable
    {
        static readonly Dictionary<string, Action<string, object[]>> handlers = new Dictionary<string, Action<string, object[]>>();
        public static void Register(string className, Action<string, object[]> handler) { handlers[className] = handler; }
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }
        public void CallStatic(string methodName, params object[] args)
        {
            Action<string, object[]> h;
            if (handlers.TryGetValue(className, out h)) h(methodName, args);
            else Engine.Log("java: no class " + className + " for " + methodName);
        }
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { if (Engine.HasScene(sceneName)) Engine.pendingScene = sceneName; }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(Engine.SceneName(sceneBuildIndex)); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { scene = sceneName };
            if (Engine.HasScene(sceneName)) Engine.loads.Add(op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(Engine.SceneName(sceneBuildIndex)); }
        public static Scene GetActiveScene() { return new Scene { name = Engine.sceneName, buildIndex = Engine.sceneIndex }; }
    }
}
