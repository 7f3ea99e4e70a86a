/*
 * Stand-in for Unity's player loop, Time, Input and SceneManager, and the host's side of the
 * stand-in (Engine): run frames, register scenes, make prefabs, set input and serialized fields.
 * Unity is not rebuilt; this is the plain part of it that the game's scripts need to run headless.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        // An asynchronous load's progress rises by this each frame to 0.9, then the scene loads.
        const float LoadStep = 0.3f;

        internal static List<GameObject> s_Objects = new List<GameObject>();
        internal static List<Component> s_Components = new List<Component>();
        internal static List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<(string name, Action build)> s_Scenes = new List<(string, Action)>();
        static int s_PendingScene = -1;
        static AsyncOperation s_PendingOperation;
        internal static int s_ActiveScene = -1;
        static int s_Loading;
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        // Exceptions thrown by the scripts' messages: logged, as Unity does, and kept for the host.
        public static readonly List<Exception> Errors = new List<Exception>();

        // ---- the host's side ----

        public static void AddScene(string name, Action build) { s_Scenes.Add((name, build)); }

        // A GameObject that is an asset: outside every scene; Instantiate makes live copies of it.
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.m_Asset = true;
            Track(go, false);
            return go;
        }

        public static void Hold(string name)
        {
            if (!Input.s_Held.ContainsKey(name)) Input.s_Held[name] = Time.frameCount + 1;
        }

        public static void Release(string name) { Input.s_Held.Remove(name); }

        public static void SetAxis(string name, float value) { Input.s_Axes[name] = value; }

        public static void SetMouse(float x, float y) { Input.mousePosition = new Vector3(x, y, 0f); }

        // Sets serialized fields by name, as Unity's inspector does: pairs of name and value.
        public static T Set<T>(T target, params object[] fieldsAndValues) where T : Object
        {
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
            {
                FieldInfo f = Object.SerializedFields(target.GetType()).FirstOrDefault(x => x.Name == (string)fieldsAndValues[i]);
                if (f == null) throw new ArgumentException(target.GetType().Name + " has no serialized field " + fieldsAndValues[i]);
                f.SetValue(target, Convert(fieldsAndValues[i + 1], f.FieldType));
            }
            return target;
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsArray && value is IList items)
            {
                Array arr = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(Convert(items[i], type.GetElementType()), i);
                return arr;
            }
            if (typeof(IList).IsAssignableFrom(type) && value is IList values)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in values) list.Add(Convert(item, type.GetGenericArguments()[0]));
                return list;
            }
            MethodInfo implicitOp = type.GetMethod("op_Implicit", new[] { value.GetType() });
            if (implicitOp != null && implicitOp.ReturnType == type) return implicitOp.Invoke(null, new[] { value });
            if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
            return System.Convert.ChangeType(value, type);
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / FrameTime);
            for (int i = 0; i < frames; i++) RunFrame();
        }

        // One frame: Start for the new ones, FixedUpdate and the physics step, Update, the animators'
        // events, LateUpdate, pending destroys, then a pending scene load (an asynchronous one once
        // its progress has risen).
        public static void RunFrame()
        {
            Time.frameCount++;
            // Every frame advances exactly FrameTime (1/60 s) of unscaled time, however long it
            // really took; in Unity, deltaTime is measured from the actual frame.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += FrameTime;

            bool started = true;
            while (started)
            {
                started = false;
                foreach (MonoBehaviour b in Behaviours())
                {
                    if (b.m_Awoken && !b.m_Started && Runs(b))
                    {
                        b.m_Started = true;
                        started = true;
                        Send(b, "Start");
                    }
                }
            }
            // FixedUpdate and the physics step run once per frame with the frame's scaled time.
            // Unity runs them on its own fixed timestep, so zero, one or several times a frame.
            if (Time.timeScale != 0f)
            {
                SendAll("FixedUpdate");
                Physics2D.Step(Time.deltaTime);
            }
            SendAll("Update");
            foreach (Animator a in s_Components.OfType<Animator>().ToList())
            {
                if (a.enabled && a.gameObject.IsLive && a.gameObject.activeInHierarchy) a.Step(Time.deltaTime);
            }
            SendAll("LateUpdate");
            DestroyPending();
            if (s_PendingOperation != null && s_PendingOperation.progress < 0.9f) s_PendingOperation.progress = Math.Min(0.9f, s_PendingOperation.progress + LoadStep);
            else if (s_PendingScene >= 0) LoadPendingScene();
        }

        // A new start: every object, scene, prefab, input and preference is gone.
        public static void Reset()
        {
            foreach (GameObject go in s_Objects) go.m_Destroyed = true;
            foreach (Component c in s_Components) c.m_Destroyed = true;
            s_Objects.Clear();
            s_Components.Clear();
            s_PendingDestroy.Clear();
            s_Scenes.Clear();
            s_PendingScene = -1;
            s_PendingOperation = null;
            s_ActiveScene = -1;
            s_Loading = 0;
            Errors.Clear();
            Physics2D.s_Overlapping.Clear();
            Physics2D.s_IgnoredLayers.Clear();
            Time.time = Time.unscaledTime = Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Input.s_Held.Clear();
            Input.s_Axes.Clear();
            Input.mousePosition = Vector3.zero;
            PlayerPrefs.DeleteAll();
            Application.quitRequested = false;
            Application.openedURL = null;
        }

        // ---- the player loop ----

        // The frame and the queries go over live objects only: an asset's parts are kept out of the lists.
        internal static void Track(GameObject go, bool live)
        {
            if (live) s_Objects.Add(go);
            else s_Objects.Remove(go);
            foreach (Component c in go.m_Components)
            {
                if (live) s_Components.Add(c);
                else s_Components.Remove(c);
            }
            foreach (Transform child in go.transform.m_Children) Track(child.gameObject, live);
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return s_Components.OfType<MonoBehaviour>().ToList();
        }

        static bool Runs(MonoBehaviour b)
        {
            return !b.m_Destroyed && b.enabled && b.gameObject.IsLive && b.gameObject.activeInHierarchy && !s_PendingDestroy.Contains(b.gameObject);
        }

        static void SendAll(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.m_Started && Runs(b)) Send(b, message);
            }
        }

        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            Type type = b.GetType();
            if (!s_Messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                s_Messages[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                // A message written as an IEnumerator method only has its enumerator created and
                // dropped here, so its body never runs. Unity runs such a Start as a coroutine.
                method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Debug.LogError(e.InnerException);
            }
        }

        // Awake for the behaviours of an active live object and its children that have not had it;
        // while a scene loads, after the whole scene is built.
        internal static void AwakeTree(GameObject root)
        {
            if (s_Loading > 0 || !root.IsLive || !root.activeInHierarchy) return;
            foreach (Component c in root.m_Components.ToList())
            {
                if (c is MonoBehaviour b && !b.m_Awoken && !b.m_Destroyed)
                {
                    b.m_Awoken = true;
                    Send(b, "Awake");
                }
            }
            foreach (Transform child in root.transform.m_Children.ToList())
            {
                if (child.gameObject.m_ActiveSelf) AwakeTree(child.gameObject);
            }
        }

        static void DestroyPending()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object obj = s_PendingDestroy[0];
                s_PendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_Children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.m_Components.ToList()) DestroyNow(c);
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                s_Objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    c.m_Destroyed = true;
                    s_Components.Remove(c);
                    return;
                }
                if (c is MonoBehaviour b && b.m_Awoken) Send(b, "OnDestroy");
                c.gameObject.m_Components.Remove(c);
                s_Components.Remove(c);
            }
            obj.m_Destroyed = true;
        }

        internal static void RequestScene(int index, AsyncOperation operation)
        {
            // An unknown scene name arrives here as -1 and throws; Unity instead logs an error and
            // loads nothing.
            if (index < 0 || index >= s_Scenes.Count) throw new ArgumentException("Scene " + index + " is not in the build");
            s_PendingScene = index;
            s_PendingOperation = operation;
        }

        internal static int SceneIndex(string name) { return s_Scenes.FindIndex(s => s.name == name); }
        internal static string SceneName(int index) { return index < 0 ? "" : s_Scenes[index].name; }

        // All objects not kept by DontDestroyOnLoad go, then the scene's builder runs.
        static void LoadPendingScene()
        {
            int index = s_PendingScene;
            AsyncOperation operation = s_PendingOperation;
            s_PendingScene = -1;
            s_PendingOperation = null;
            foreach (GameObject go in s_Objects.ToList())
            {
                if (go.transform.m_Parent == null && !go.m_Asset && !go.m_DontDestroyOnLoad) DestroyNow(go);
            }
            Physics2D.s_Overlapping.Clear();
            s_ActiveScene = index;
            s_Loading++;
            try
            {
                s_Scenes[index].build();
            }
            finally
            {
                s_Loading--;
            }
            foreach (GameObject go in s_Objects.ToList())
            {
                if (go.transform.m_Parent == null) AwakeTree(go);
            }
            DestroyPending();
            if (operation != null) operation.progress = 1f;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
        static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
    }

    /// <summary>
    /// Values follow declaration order here, so A is 11. Unity's KeyCode values follow character
    /// codes (A is 97, Space is 32), so casting to or from int gives different keys.
    /// </summary>
    public enum KeyCode
    {
        None, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, LeftArrow, RightArrow, Space, Return, Escape, Mouse0, Mouse1, Mouse2
    }

    // Held buttons and keys by name (a key by its KeyCode name), down on their first frame only.
    public static class Input
    {
        internal static Dictionary<string, int> s_Held = new Dictionary<string, int>();
        internal static Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>
        /// A name that was never held gives false, and GetAxis gives 0 for an unknown axis. Unity
        /// throws an ArgumentException for a button or axis not set up in its input manager.
        /// </summary>
        public static bool GetButton(string name) { return s_Held.ContainsKey(name); }
        public static bool GetButtonDown(string name) { return s_Held.TryGetValue(name, out int frame) && frame == Time.frameCount; }
        public static bool GetKey(KeyCode key) { return GetButton(key.ToString()); }
        public static bool GetKeyDown(KeyCode key) { return GetButtonDown(key.ToString()); }
        public static bool GetMouseButtonDown(int button) { return GetButtonDown("Mouse" + button); }
        public static float GetAxis(string name) { return s_Axes.TryGetValue(name, out float v) ? v : 0f; }
        /// <summary>
        /// This returns the same value as GetAxis; in Unity, GetAxis smooths keyboard input over
        /// time while GetAxisRaw does not.
        /// </summary>
        public static float GetAxisRaw(string name) { return GetAxis(name); }
    }

    public class AsyncOperation
    {
        /// <summary>
        /// Only progress exists, with no isDone or allowSceneActivation, so an asynchronous load
        /// always activates once its progress has reached 0.9.
        /// </summary>
        public float progress { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get { return Engine.SceneName(buildIndex); } }
        public int buildIndex { get; internal set; }
    }

    // Loads happen at the end of the frame, in the order the host registered the scenes.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { LoadScene(Engine.SceneIndex(sceneName)); }
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex, null); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            Engine.RequestScene(Engine.SceneIndex(sceneName), operation);
            return operation;
        }

        public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.s_ActiveScene }; }
    }
}
