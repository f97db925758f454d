// Stand-in for the Unity engine's runtime services: Debug, Time, Input, Screen, Application,
// PlayerPrefs, WaitForSeconds, Sprite, Texture2D, AudioClip, AudioSource and SceneManagement.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Where the log goes; the host prints it.</summary>
        public static Action<string> sink = Console.WriteLine;
        public static void Log(object message) => sink("[Log] " + message);
        public static void LogWarning(object message) => sink("[Warning] " + message);
        public static void LogError(object message) => sink("[Error] " + message);
        public static void LogException(Exception e) => sink("[Exception] " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step of one thirtieth of a second, unlike Unity, where deltaTime is the measured
        /// frame time.
        /// </summary>
        public static float deltaTime => 1f / 30;
        public static float time { get; internal set; }
    }

    public static class Input
    {
        internal static bool mouseUp;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// A plain field with no effect here; in Unity it controls whether the device screen dims.
        /// </summary>
        public static int sleepTimeout;
    }

    public static class Application
    {
        public static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent");
    }

    /// <summary>Keeps its values in a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values()
        {
            if (loadedFrom != FilePath)
            {
                loadedFrom = FilePath;
                values = File.Exists(FilePath)
                    ? File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
                    : new Dictionary<string, string>();
            }
            return values;
        }

        public static string GetString(string key, string defaultValue = "") => Values().TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Values()[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Values().TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => Values()[key] = value.ToString();

        /// <summary>
        /// Nothing reaches the file until Save, unlike Unity, which also writes the values when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values().Select(p => p.Key + "=" + p.Value));
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public enum TextureFormat { ARGB32 }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }

        /// <summary>Reads a PNG's size from its header; false for other bytes.</summary>
        public bool LoadImage(byte[] data)
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature)) return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The pivot is ignored here, unlike Unity, where the sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect, texture = texture };
    }

    public class AudioClip : Object { }

    /// <summary>Plays nothing aloud: it logs what it starts and stops.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log("AudioSource: music " + clip.name);
        }

        public void Stop()
        {
            if (isPlaying) Debug.Log("AudioSource: music stops");
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip) => Debug.Log("AudioSource: plays " + clip.name);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() => calls.ToList().ForEach(c => c());
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) => calls.ToList().ForEach(c => c(arg0));
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}
