// Stand-in for the engine's player loop and services (UnityEngine): scene loading, frames,
// coroutines, body motion, time, screen, input, resources, prefs and the log.
//
// The hooks a host program uses to play the engine's part, all on EngineHost:
//   RegisterScene(name, builder)  a builder that creates a scene's objects, as its scene file would
//   RegisterPrefab(name, object)  an object that Resources.Load<GameObject>(name) hands out
//   LoadScene(name)               loads the first scene now
//   RunFrame([deltaTime])         runs one frame (1/60 s by default)
//   SetScreen(w, h), SetSystem(os, deviceId)   what Screen and SystemInfo report
//   SetInput(...)                 the touches, mouse and back key of the next frame
//   Drawn                         what OnGUI drew in the last frame
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Plays the engine's frame loop for a host program. LoadScene destroys the current objects,
    /// runs the registered builder while creation is tracked, then sends Awake down each active
    /// root's tree. RunFrame advances the clock and sends Start once per script, then sends Update,
    /// resumes coroutines and moves bodies. It then sends LateUpdate and OnGUI, carries out due
    /// delayed destroys, clears the input and loads any scene asked for during the frame. Engine
    /// messages are found by reflection and cached per type and name.
    /// </summary>
    public static class EngineHost
    {
        static List<GameObject> scene = new List<GameObject>();
        static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static List<Routine> routines = new List<Routine>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static bool building, inGUI;
        internal static string pendingScene;
        static int frameCount;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float resumeAt;
            public int frame;
        }

        public static void RegisterScene(string name, Action builder) { builders[name] = builder; }

        public static void RegisterPrefab(string name, GameObject prefab)
        {
            prefabs[name] = prefab;
            Forget(prefab);
        }

        static void Forget(GameObject go)
        {
            scene.Remove(go);
            foreach (Transform child in go.transform.children)
                Forget(child.gameObject);
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void SetSystem(string operatingSystem, string deviceUniqueIdentifier)
        {
            SystemInfo.operatingSystem = operatingSystem;
            SystemInfo.deviceUniqueIdentifier = deviceUniqueIdentifier;
        }

        /// <summary>The input that the next frame reads; it is cleared after that frame.</summary>
        public static void SetInput(Touch[] touches, Vector3 mousePosition, bool mouseDown, bool mouseHeld, bool mouseUp, bool escapeUp)
        {
            Input.touchList = touches ?? new Touch[0];
            Input.mouse = mousePosition;
            Input.down = mouseDown;
            Input.held = mouseHeld;
            Input.up = mouseUp;
            Input.escapeUp = escapeUp;
        }

        public static IList<GUI.Drawn> Drawn { get { return GUI.drawn; } }

        /// <summary>Destroys the old scene, builds the new one, then wakes it in creation order.</summary>
        public static void LoadScene(string name)
        {
            pendingScene = null;
            foreach (GameObject go in scene.ToArray())
                if (!go.destroyed)
                    DestroyNow(go);
            scene.Clear();
            routines.Clear();
            destroys.Clear();
            building = true;
            try {
                builders[name]();
            } finally {
                building = false;
            }
            Application.loadedLevelName = name;
            Debug.Log("scene " + name);
            foreach (GameObject go in scene.ToArray())
                if (go.transform.parent == null)
                    AwakeAll(go);
        }

        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> live = Behaviours();
            foreach (MonoBehaviour b in live)
                if (!b.started && Alive(b)) {
                    b.started = true;
                    Call(b, "Start", null);
                }
            Each(live, "Update");
            foreach (Routine r in routines.ToArray())
                Resume(r);
            // Bodies move once per frame by Time.deltaTime, not on the engine's fixed physics
            // step, and no FixedUpdate message is sent here.
            MoveBodies();
            Each(Behaviours(), "LateUpdate");
            GUI.drawn.Clear();
            inGUI = true;
            try {
                Each(Behaviours(), "OnGUI");
            } finally {
                inGUI = false;
            }
            foreach (KeyValuePair<Object, float> d in destroys.ToArray())
                if (d.Value <= Time.time) {
                    destroys.Remove(d);
                    if (!d.Key.destroyed)
                        DestroyNow(d.Key);
                }
            SetInput(null, Input.mouse, false, false, false, false);
            if (pendingScene != null)
                LoadScene(pendingScene);
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in scene.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour && ((MonoBehaviour)c).awoken)
                        list.Add((MonoBehaviour)c);
            return list;
        }

        static bool Alive(MonoBehaviour b) { return !b.destroyed && !b.gameObject.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        static void Each(List<MonoBehaviour> list, string method)
        {
            foreach (MonoBehaviour b in list)
                if (Alive(b) && b.started)
                    Call(b, method, null);
        }

        internal static void AwakeAll(GameObject go)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToArray()) {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && !b.awoken) {
                    b.awoken = true;
                    // Unlike the engine, no OnEnable message follows Awake here.
                    Call(b, "Awake", null);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                AwakeAll(child.gameObject);
        }

        internal static void Disable(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && ((MonoBehaviour)c).awoken)
                    Call((MonoBehaviour)c, "OnDisable", null);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    Disable(child.gameObject);
        }

        internal static void Add(GameObject go) { scene.Add(go); }
        internal static GameObject[] Scene() { return scene.ToArray(); }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null))
                destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            Component part = obj as Component;
            if (go != null) {
                if (go.activeInHierarchy)
                    Disable(go);
                // The destroyed scripts get OnDisable but no OnDestroy message, unlike the engine.
                MarkDestroyed(go);
                go.transform.parent = null;
            } else if (part != null) {
                if (part is MonoBehaviour && part.gameObject.activeInHierarchy)
                    Call((MonoBehaviour)part, "OnDisable", null);
                part.destroyed = true;
                part.gameObject.components.Remove(part);
            } else {
                obj.destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                MarkDestroyed(child.gameObject);
            foreach (Component c in go.components)
                c.destroyed = true;
            go.destroyed = true;
            scene.Remove(go);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            if (Step(r))
                routines.Add(r);
        }

        // Runs the routine to its next yield; false once it has ended.
        static bool Step(Routine r)
        {
            if (!r.body.MoveNext())
                return false;
            r.frame = frameCount;
            WaitForSeconds wait = r.body.Current as WaitForSeconds;
            if (wait != null)
                r.resumeAt = Time.time + wait.seconds;
            return true;
        }

        static void Resume(Routine r)
        {
            if (r.owner.destroyed || r.owner.gameObject.destroyed || !r.owner.gameObject.activeInHierarchy) {
                routines.Remove(r);
                return;
            }
            if (r.frame == frameCount)
                return;
            WWW www = r.body.Current as WWW;
            bool ready = r.body.Current is WaitForSeconds ? Time.time >= r.resumeAt - 1e-4f : www == null || www.isDone;
            if (ready && !Step(r))
                routines.Remove(r);
        }

        /// <summary>Gravity, drag and velocity move each free body. Collisions are left to the
        /// host, but a solid body falling onto a box without a body (the ground) comes to rest on
        /// it.</summary>
        static void MoveBodies()
        {
            float dt = Time.deltaTime;
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) {
                if (rb.isKinematic)
                    continue;
                if (rb.useGravity)
                    rb.velocity += Physics.gravity * dt;
                rb.velocity *= Math.Max(0f, 1f - rb.drag * dt);
                rb.angularVelocity *= Math.Max(0f, 1f - rb.angularDrag * dt);
                Vector3 from = rb.transform.position, to = from + rb.velocity * dt;
                Collider c = rb.collider;
                RaycastHit hit;
                if (c != null && c.enabled && !c.isTrigger && to.y < from.y
                    && Physics.Cast(from + Vector3.up * 0.01f, -Vector3.up, out hit, from.y - to.y + 0.01f, box => box.rigidbody == null)) {
                    to.y = hit.point.y;
                    rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                }
                rb.transform.position = to;
            }
        }

        internal static Type FindType(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
                Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
                if (t != null)
                    return t;
            }
            throw new ArgumentException("no component type " + name);
        }

        /// <summary>Calls a script's method by name, as the engine does; null when it has none.</summary>
        internal static object Call(MonoBehaviour b, string name, object arg)
        {
            Type type = b.GetType();
            string key = type.FullName + "." + name;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m)) {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (candidate.Name == name && candidate.GetParameters().Length <= 1)
                            m = candidate;
                methods[key] = m;
            }
            if (m == null)
                return null;
            try {
                return m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[] { arg });
            } catch (TargetInvocationException e) {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output rather than to the engine's log.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        /// <summary>
        /// Set by the host through RunFrame rather than measured from real time as in the engine.
        /// </summary>
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes until SetScreen, where the engine reports the device's screen.
        /// </summary>
        public static int width { get; internal set; } = 1136;
        public static int height { get; internal set; } = 640;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed values until SetSystem, where the engine reads them from the device.
        /// </summary>
        public static string operatingSystem { get; internal set; } = "Android OS 4.4.2 / API-19 (KOT49H/1234)";
        public static string deviceUniqueIdentifier { get; internal set; } = "0000";
    }

    public enum SystemLanguage { English }

    public static class Application
    {
        /// <summary>
        /// Stored but not read by RunFrame, where the engine caps its frame rate with it.
        /// </summary>
        public static int targetFrameRate;
        public static string loadedLevelName { get; internal set; }
        /// <summary>
        /// Always English, where the engine reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        /// <summary>The scene loads at the end of the current frame.</summary>
        public static void LoadLevelAsync(string name) { EngineHost.pendingScene = name; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static Touch[] touchList = new Touch[0];
        internal static Vector3 mouse;
        internal static bool down, held, up, escapeUp;

        public static Touch[] touches { get { return touchList; } }
        public static int touchCount { get { return touchList.Length; } }
        public static Vector3 mousePosition { get { return mouse; } }
        /// <summary>
        /// Only button 0 is tracked here; other buttons always read false, where the engine reports
        /// them too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        /// <summary>
        /// Only Escape is tracked; any other key reads false.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return key == KeyCode.Escape && escapeUp; }
    }

    public static class Resources
    {
        static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string folder;

        /// <summary>The game's Resources folder: the nearest one above the working folder or the program.</summary>
        public static string Folder
        {
            get {
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (DirectoryInfo d = new DirectoryInfo(start); folder == null && d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Resources", "png")))
                            folder = Path.Combine(d.FullName, "Resources");
                return folder;
            }
        }

        /// <summary>Textures from PNG files, sounds from WAV files, fonts from TTF files and the
        /// host's prefabs; null when missing.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject)) {
                GameObject prefab;
                return EngineHost.prefabs.TryGetValue(path, out prefab) ? prefab as T : null;
            }
            string key = typeof(T).Name + ":" + path;
            Object asset;
            if (!loaded.TryGetValue(key, out asset)) {
                string file = Path.Combine(Folder ?? ".", path);
                if (typeof(Texture).IsAssignableFrom(typeof(T)) && File.Exists(file + ".png")) {
                    byte[] png = File.ReadAllBytes(file + ".png");
                    // The PNG header holds the width and height as big-endian numbers at 16 and 20.
                    asset = new Texture { width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19], height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23] };
                } else if (typeof(T) == typeof(AudioClip) && File.Exists(file + ".wav")) {
                    // Sounds and fonts are empty objects; only the file's presence is checked.
                    asset = new AudioClip();
                } else if (typeof(T) == typeof(Font) && File.Exists(file + ".ttf")) {
                    asset = new Font();
                }
                if (asset != null)
                    asset.name = Path.GetFileName(path);
                loaded[key] = asset;
            }
            return asset as T;
        }
    }

    /// <summary>Kept in a file (GAME_PREFS_FILE, by default playerprefs.txt in the working folder),
    /// so that a second start is not a first launch.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live in a tab-separated text file, where the engine uses each platform's own
        /// store.
        /// </summary>
        static Dictionary<string, string> values;

        /// <summary>The prefs file; the host prints it.</summary>
        public static string FilePath { get { return Environment.GetEnvironmentVariable("GAME_PREFS_FILE") ?? "playerprefs.txt"; } }

        static Dictionary<string, string> Values
        {
            get {
                if (values == null) {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath)) {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                                values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                }
                return values;
            }
        }

        static string Get(string key) { string v; return Values.TryGetValue(key, out v) ? v : null; }

        static void Set(string key, string value)
        {
            Values[key] = value;
            // Each change rewrites the whole file at once, where the engine writes on Save or on
            // quitting.
            Save();
        }

        public static int GetInt(string key) { int v; return int.TryParse(Get(key), out v) ? v : 0; }
        public static float GetFloat(string key) { float v; return float.TryParse(Get(key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : 0f; }
        public static string GetString(string key) { return Get(key) ?? ""; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values)
                lines.Add(kv.Key + "\t" + kv.Value);
            File.WriteAllLines(FilePath, lines);
        }
    }
}
