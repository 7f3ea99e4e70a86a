/*
 * Stand-in for Unity's renderer, audio, animation, camera and platform types (Sprite, renderers,
 * Animator, AudioSource, ParticleSystem, Camera, Screen, Cursor, Application, Shader, Material,
 * Debug, Gizmos, PlayerPrefs, TextAsset). Not rebuilt: plain state that the scripts set and the
 * host reads (what was played, triggered, shown, asked for).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Renderer : Component
    {
        Material m_Material;
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material material { get { return m_Material ?? (m_Material = new Material(null)); } set { m_Material = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public bool flipX;
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
        public void Clear() { }
    }

    public class RuntimeAnimatorController : Object { }

    public class AnimatorOverrideController : RuntimeAnimatorController { }

    // A method sent to the animated object's behaviours once its time in the clip has passed.
    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    // Keeps the triggers set, in order, and the float values; plays its clip's events.
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public AnimationEvent[] events = new AnimationEvent[0];
        public readonly List<string> triggers = new List<string>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        float m_Time;

        internal void Step(float deltaTime)
        {
            float before = m_Time;
            m_Time += deltaTime;
            foreach (AnimationEvent e in events)
            {
                if (e.time < before || e.time >= m_Time) continue;
                foreach (MonoBehaviour b in gameObject.m_Components.OfType<MonoBehaviour>().ToList()) Engine.Send(b, e.functionName);
            }
        }

        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float v) ? v : 0f; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    // Keeps what was played: each clip of Play, PlayOneShot and PlayScheduled, in order.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f, volume = 1f;
        public readonly List<AudioClip> played = new List<AudioClip>();
        public double scheduledTime = -1;

        public void Play() { played.Add(clip); }
        public void PlayOneShot(AudioClip clip) { played.Add(clip); }
        /// <summary>
        /// The volume scale is ignored here; Unity plays the one-shot at the source's volume times
        /// volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { played.Add(clip); }
        /// <summary>
        /// The clip is recorded as played at once and the time only stored; Unity starts it when
        /// the audio clock reaches that time.
        /// </summary>
        public void PlayScheduled(double time) { played.Add(clip); scheduledTime = time; }
    }

    public static class AudioSettings
    {
        /// <summary>
        /// Game time since start, unaffected by timeScale; Unity's dspTime is the audio system's
        /// own clock in seconds.
        /// </summary>
        public static double dspTime { get { return Time.unscaledTime; } }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public void Play() { isPlaying = true; isPaused = false; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPaused = true; isPlaying = false; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }

        // For an orthographic camera: the viewport's centre is the camera's position.
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float aspect = (float)Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - 0.5f) * 2f * orthographicSize * aspect, c.y + (p.y - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1920 by 1080 unless the host changes it; in Unity these are read-only properties
        /// giving the current window size.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    // Quit and OpenURL are recorded for the host.
    public static class Application
    {
        public static bool quitRequested;
        public static string openedURL;
        public static void Quit() { quitRequested = true; }
        public static void OpenURL(string url) { openedURL = url; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Known = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        // The host makes a shader known; Find gives null for any other name.
        public static Shader Add(string name) { return s_Known[name] = new Shader { name = name }; }
        public static Shader Find(string name) { return s_Known.TryGetValue(name, out Shader s) ? s : null; }

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }
    }

    // Floats by name or by id are one value.
    public class Material : Object
    {
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        public Shader shader { get; }

        public Material(Shader shader) { this.shader = shader; }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { m_Floats[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return m_Floats.TryGetValue(nameID, out float v) ? v : 0f; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    // Kept in memory for the process.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Prefs = new Dictionary<string, object>();

        public static bool HasKey(string key) { return s_Prefs.ContainsKey(key); }
        public static void DeleteAll() { s_Prefs.Clear(); }
        public static void SetString(string key, string value) { s_Prefs[key] = value; }
        public static void SetInt(string key, int value) { s_Prefs[key] = value; }
        public static string GetString(string key) { return s_Prefs.TryGetValue(key, out object v) && v is string s ? s : ""; }
        public static int GetInt(string key) { return s_Prefs.TryGetValue(key, out object v) && v is int i ? i : 0; }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1f;
        public Sprite sprite;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is accepted and true always returned; Unity returns false for a parameter the
        /// mixer does not expose, and its GetFloat reads any exposed value, where this one is false
        /// for a name never set.
        /// </summary>
        public bool SetFloat(string name, float value) { m_Values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return m_Values.TryGetValue(name, out value); }
    }
}

namespace UnityEngine.PostProcessing
{
    // Stand-in for the post-processing package's GraphicsUtils.
    public static class GraphicsUtils
    {
        public static void Destroy(Object obj) { Object.Destroy(obj); }
    }
}
