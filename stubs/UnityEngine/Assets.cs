// Stand-in for the Unity engine (not Unity itself): time, application, screen, log, the inspector
// attributes, assets loaded from the game's Resources folder, sound and animation components, and
// scene loading. Written from the calls the game's scripts make.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    /// <summary>The pointer: the host presses and releases it; Down and Up hold for one frame.</summary>
    public static class Input
    {
        static bool s_down, s_up;

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is ever reported, where Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }

        public static void press(Vector2 position)
        {
            mousePosition = position;
            s_down = true;
        }

        public static void release(Vector2 position)
        {
            mousePosition = position;
            s_up = true;
        }

        internal static void endFrame() { s_down = s_up = false; }
    }

    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, Android }

    public static class Application
    {
        static string s_persistentDataPath;

        /// <summary>The data folder: the host sets it, else a folder under the temp directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null) persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");
                return s_persistentDataPath;
            }
            // Unity's persistentDataPath is read-only; here the host may set it, and the folder is
            // created.
            set
            {
                s_persistentDataPath = value;
                Directory.CreateDirectory(value);
            }
        }

        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static readonly List<string> openedURLs = new List<string>();

        /// <summary>No browser here: the URL is printed and remembered.</summary>
        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Console.WriteLine("[OpenURL] " + url);
        }
    }

    public static class Screen
    {
        public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080 };
        /// <summary>
        /// Fixed at 1000 by 1600 until SetResolution, where Unity reports the real window size.
        /// </summary>
        public static int width { get; private set; } = 1000;
        public static int height { get; private set; } = 1600;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            Console.WriteLine("[Screen] " + width + "x" + height + (fullscreen ? " fullscreen" : " windowed"));
        }
    }

    public static class Debug
    {
        /// <summary>Prints logs when set (the host turns it on with a flag); errors always print.</summary>
        public static bool verbose;
        public static readonly List<string> errors = new List<string>();

        public static void Log(object message)
        {
            if (verbose) Console.WriteLine("[Log] " + message);
        }

        /// <summary>
        /// Warnings print only when verbose and as plain logs, where Unity always logs them as
        /// warnings.
        /// </summary>
        public static void LogWarning(object message) { Log(message); }

        public static void LogError(object message)
        {
            errors.Add(message.ToString());
            Console.Error.WriteLine("[Error] " + message);
        }

        public static void LogException(Exception e)
        {
            errors.Add(e.ToString());
            Console.Error.WriteLine("[Exception] " + e);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : PropertyAttribute
    {
        /// <summary>
        /// The limits are dropped, while Unity's RangeAttribute keeps them as min and max.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture2D : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        /// <summary>
        /// Always the whole texture, where a Unity sprite cut from an atlas has its own rectangle
        /// within it.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, texture.width, texture.height); } }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class Material : Object { }

    /// <summary>Loads the game's Resources folder (copied beside the program) and the prefabs the host registered.</summary>
    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        /// <summary>A prefab asset: a hierarchy kept out of the scene (never awake) until instantiated.</summary>
        public static GameObject newPrefab(string path)
        {
            GameObject prefab = new GameObject(Path.GetFileName(path));
            prefab.m_isAsset = true;
            prefab.m_keepOnLoad = true;
            s_prefabs[path] = prefab;
            return prefab;
        }

        public static Object Load(string path)
        {
            GameObject prefab;
            if (s_prefabs.TryGetValue(path, out prefab)) return prefab;
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
            return file == null ? null : loadFile(file);
        }

        public static T Load<T>(string path) where T : Object
        {
            // The first file by name is cast, so an asset of another type with the same name gives
            // null, where Unity looks for one of type T.
            return Load(path) as T;
        }

        /// <summary>A folder path gives every asset of the type inside it.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(root, path);
            if (!Directory.Exists(dir))
            {
                // A file path gives at most one asset here, where Unity gives every sub-asset of
                // it, such as each sprite of a sliced texture.
                T one = Load<T>(path);
                return one == null ? new T[0] : new[] { one };
            }
            return Directory.GetFiles(dir).OrderBy(f => f).Select(loadFile).OfType<T>().ToArray();
        }

        static Object loadFile(string file)
        {
            Object asset;
            if (s_cache.TryGetValue(file, out asset)) return asset;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            if (ext == ".png")
            {
                byte[] b = File.ReadAllBytes(file);
                int w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                int h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                asset = new Sprite { name = name, texture = new Texture2D { name = name, width = w, height = h } };
            }
            else if (ext == ".wav" || ext == ".ogg" || ext == ".mp3")
            {
                // Ogg and mp3 clips get length 0, where Unity gives their real duration.
                asset = new AudioClip { name = name, length = ext == ".wav" ? wavLength(file) : 0f };
            }
            else
            {
                asset = new TextAsset { name = name, text = File.ReadAllText(file) };
            }
            s_cache[file] = asset;
            return asset;
        }

        static float wavLength(string file)
        {
            byte[] b = File.ReadAllBytes(file);
            int byteRate = BitConverter.ToInt32(b, 28);
            return byteRate == 0 ? 0f : (b.Length - 44) / (float)byteRate;
        }
    }

    public class AudioSource : Behaviour
    {
        public static readonly List<string> played = new List<string>();
        public float volume = 1f;
        public AudioClip clip;
        public bool loop;

        /// <summary>No sound device: the clip's name is printed and remembered.</summary>
        public void Play() { PlayOneShot(clip, volume); }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, volume); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            played.Add(clip.name);
            Console.WriteLine("[Sound] " + clip.name);
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    /// <summary>
    /// Plays one state of a set length: normalizedTime advances while enabled, and the
    /// animation's events send their methods when their time is passed.
    /// </summary>
    public class Animator : Behaviour
    {
        public float length = 1f;
        public List<AnimationEvent> events = new List<AnimationEvent>();
        float m_time;
        int m_nextEvent;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { normalizedTime = m_time / length };
        }

        void Update()
        {
            m_time += Time.deltaTime;
            while (m_nextEvent < events.Count && events[m_nextEvent].time <= m_time)
            {
                gameObject.SendMessage(events[m_nextEvent++].functionName, null, SendMessageOptions.DontRequireReceiver);
                if (!enabled) break;
            }
        }
    }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        static string s_active = string.Empty;

        /// <summary>The host says how each scene is built.</summary>
        public static void registerScene(string name, Action builder) { s_builders[name] = builder; }

        /// <summary>Loaded at the end of the frame: objects not kept by DontDestroyOnLoad go, then the scene is built.</summary>
        public static void LoadScene(string name) { Engine.s_sceneToLoad = name; }

        internal static void loadNow()
        {
            string name = Engine.s_sceneToLoad;
            Engine.s_sceneToLoad = null;
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (go.transform.parent == null && !go.m_keepOnLoad) Object.DestroyImmediate(go);
            }
            s_active = name;
            Console.WriteLine("[Scene] " + name);
            // A scene never registered throws here, where Unity logs an error instead.
            s_builders[name]();
        }

        public static string activeSceneName { get { return s_active; } }
    }
}
