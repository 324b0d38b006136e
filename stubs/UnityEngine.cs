// Stand-in for the Unity engine (UnityEngine): NOT the real engine. A plain object model and frame
// loop, just enough for the game's scripts to run in a console or a test: no rendering, physics,
// input or sound. The static class Engine at the end is the host's part, not engine API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// There is no == overload here, so a destroyed object still compares unequal to null, while in
    /// Unity a destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        public string name;

        // Copies a GameObject with its components (their field values) and children into the scene;
        // references inside the copied hierarchy point at the copies, as in the engine.
        public static Object Instantiate(Object original)
        {
            var map = new Dictionary<object, object>();
            GameObject copy = Clone(original as GameObject ?? ((Component)original).gameObject, null, map);
            // Every non-readonly field of each copied script is copied, private ones included;
            // Unity's Instantiate copies only serialized fields, so other private state starts at
            // its default in a Unity copy.
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                for (Type type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsInitOnly))
                    {
                        object value = field.GetValue(pair.Key);
                        field.SetValue(pair.Value, value != null && map.ContainsKey(value) ? map[value] : value);
                    }
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag };
            copy.activeSelf = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.rotation = source.transform.rotation;
            copy.transform.localScale = source.transform.localScale;
            if (parent != null)
                copy.transform.parent = parent;
            foreach (Component c in source.components.Where(c => !(c is Transform)).ToList())
                map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in source.transform.children.ToList())
                Clone(child.gameObject, copy.transform, map);
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Destroys at once and handles only GameObjects, ignoring a component passed in; Unity
            // defers destruction to the end of the frame and can also destroy a single component.
            GameObject go = obj as GameObject;
            if (go == null || go.destroyed)
                return;
            go.destroyed = true;
            foreach (Transform child in go.transform.children.ToList())
                Destroy(child.gameObject);
            foreach (MonoBehaviour script in go.components.OfType<MonoBehaviour>())
                script.Sync(false);
            go.transform.parent = null;
            Engine.roots.Remove(go);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            (obj as GameObject ?? ((Component)obj).gameObject).transform.root.gameObject.kept = true;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed, kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.roots.Add(this);
        }

        internal bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Sync(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            // No Awake or OnEnable runs here; the script comes alive at the next Engine.Frame,
            // whereas Unity calls both inside AddComponent on an active object.
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T GetComponentInChildren<T>()
        {
            return Engine.Hierarchy(this).SelectMany(go => go.components.OfType<T>()).FirstOrDefault();
        }

        // Calls the method of that name, public or not, on each script of the object.
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToList())
                received |= script.Call(methodName, value);
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name + "!");
        }

        /// <summary>
        /// Matches the whole name only; Unity's Find also accepts a path such as Parent/Child.
        /// </summary>
        public static GameObject Find(string name) { return Engine.ActiveObjects().FirstOrDefault(go => go.name == name); }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that no object carries gives an empty array; Unity throws for a tag missing
            // from its tag list.
            return Engine.ActiveObjects().Where(go => go.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled calls nothing: turning it on brings OnEnable at the next Engine.Frame,
        /// and turning it off stops Update but calls OnDisable only on a later SetActive or
        /// Destroy, whereas Unity calls each as the value changes.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool live, started;

        public void StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(gameObject, routine); }

        public void Invoke(string methodName, float time)
        {
            Engine.StartCoroutine(gameObject, Later(methodName, time));
        }

        IEnumerator Later(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Call(methodName, null);
        }

        public static void print(object message) { Debug.Log(message); }

        // OnEnable when the script comes alive in the scene, OnDisable when it leaves.
        internal void Sync(bool alive)
        {
            if (alive == live)
                return;
            live = alive;
            Call(alive ? "OnEnable" : "OnDisable", null);
        }

        internal bool Call(string methodName, object value)
        {
            MethodInfo method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
            if (method == null)
                return false;
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = parameters.Length == 0 ? null
                : new[] { value == null ? null : Convert.ChangeType(value, parameters[0].ParameterType) };
            object result = method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            if (result is IEnumerator routine)
                StartCoroutine(routine);
            return true;
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        // No rotation or scale through the hierarchy: a child's position is its parent's plus its own.
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            // Keeps localPosition, so the world position moves with the new parent; Unity's parent
            // setter keeps the world position and changes localPosition instead.
            set
            {
                if (parentTransform != null)
                    parentTransform.children.Remove(this);
                Engine.roots.Remove(gameObject);
                parentTransform = value;
                if (value != null)
                    value.children.Add(this);
                else if (!gameObject.destroyed)
                    Engine.roots.Add(gameObject);
            }
        }

        public Transform root
        {
            get { return parent == null ? this : parent.root; }
        }

        public void Rotate(Vector3 axis, float angle) { rotation.eulerAngles = rotation.eulerAngles + axis * angle; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    // Kept as Euler angles.
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color Lerp(Color from, Color to, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Min(float a, float b) { return Math.Min(a, b); }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, since no clip ever ends here.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) ? (float)v : 0; }
    }

    public class NavMeshAgent : Behaviour
    {
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime;
        public static float time;
    }

    // Scaled time, as in the engine.
    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForFixedUpdate
    {
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    // A real HTTP POST; `yield return www` waits until it is done.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<string> request;

        public WWW(string url, WWWForm form) { request = Post(url, form); }

        static async Task<string> Post(string url, WWWForm form)
        {
            HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        public bool isDone { get { return request.IsCompleted; } }
        public string text { get { return request.IsCompletedSuccessfully ? request.Result : ""; } }
        public string error { get { return request.IsFaulted ? request.Exception.InnerException.Message : null; } }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true }); }
    }

    // Reads Resources/<path>.json beside the program into a prefab holding a component of that type.
    public static class Resources
    {
        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
                return null;
            Component component = Engine.Prefab(Path.GetFileName(path)).AddComponent(type);
            Fill(component, JsonDocument.Parse(File.ReadAllText(file)).RootElement);
            return component;
        }

        static void Fill(Component target, JsonElement json)
        {
            foreach (JsonProperty property in json.EnumerateObject())
            {
                if (property.Name == "position")
                    target.transform.localPosition = ReadVector(property.Value);
                else if (property.Name == "rotation")
                    target.transform.rotation = new Quaternion { eulerAngles = ReadVector(property.Value) };
                else
                {
                    FieldInfo field = target.GetType().GetField(property.Name);
                    field.SetValue(target, Read(field.FieldType, property.Value, target.transform));
                }
            }
        }

        static object Read(Type type, JsonElement value, Transform parent)
        {
            if (type.IsArray)
            {
                JsonElement[] items = value.EnumerateArray().ToArray();
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++)
                    array.SetValue(Read(type.GetElementType(), items[i], parent), i);
                return array;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var child = new GameObject(type.Name);
                child.transform.parent = parent;
                Component component = type == typeof(Transform) ? child.transform : child.AddComponent(type);
                Fill(component, value);
                return component;
            }
            if (type.IsEnum)
                return Enum.Parse(type, value.GetString());
            if (type == typeof(string))
                return value.GetString();
            return Convert.ChangeType(value.GetDouble(), type);
        }

        static Vector3 ReadVector(JsonElement value)
        {
            float[] v = value.EnumerateArray().Select(e => e.GetSingle()).ToArray();
            return new Vector3(v[0], v[1], v[2]);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Only a name registered in Engine.Scenes loads; an unknown name throws
        /// KeyNotFoundException at the end of the next Engine.Frame, whereas Unity logs an error
        /// and loads nothing.
        /// </summary>
        public static void LoadLevel(string name) { Engine.pendingLevel = name; }
        public static void Quit() { Engine.HasQuit = true; }
        public static void OpenURL(string url) { Debug.Log("OpenURL (no browser here): " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
    }

    // In memory, for the life of the process.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        /// <summary>
        /// A key holding a string makes GetInt throw InvalidCastException here, and GetString
        /// throws likewise for an int key; Unity returns the default.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) ? (int)v : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) ? (string)v : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }
    }

    // The host's part: frames, coroutines, scene loading. Not engine API.
    public static class Engine
    {
        public const float FrameTime = 1f / 30;
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static bool HasQuit;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static string pendingLevel;
        static readonly List<Routine> routines = new List<Routine>();
        static int frameCount;

        class Routine
        {
            public GameObject owner;
            public IEnumerator body;
            public Func<bool> waiting;
            public int frame;
        }

        // A GameObject outside the scene: Find doesn't see it, its scripts don't run.
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            roots.Remove(go);
            return go;
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            return new[] { go }.Concat(go.transform.children.ToList().SelectMany(t => Hierarchy(t.gameObject)));
        }

        public static IEnumerable<GameObject> ActiveObjects()
        {
            return roots.ToList().SelectMany(Hierarchy).Where(go => go.activeInHierarchy);
        }

        internal static void Sync(GameObject go)
        {
            bool inScene = roots.Contains(go.transform.root.gameObject);
            foreach (GameObject each in Hierarchy(go))
                foreach (MonoBehaviour script in each.components.OfType<MonoBehaviour>())
                    script.Sync(inScene && each.activeInHierarchy && script.enabled);
        }

        // An owner of null keeps the routine across level loads.
        internal static void StartCoroutine(GameObject owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            if (Step(routine))
                routines.Add(routine);
        }

        static bool Step(Routine routine)
        {
            routine.frame = frameCount;
            if (!routine.body.MoveNext())
                return false;
            // Any other yielded value, WaitForFixedUpdate and IEnumerator included, simply resumes
            // the next frame; Unity waits for the next fixed step, or runs a yielded IEnumerator
            // as a nested coroutine and resumes after it ends.
            object current = routine.body.Current;
            if (current is WaitForSeconds wait)
            {
                float until = Time.time + wait.seconds - 0.0001f;
                routine.waiting = () => Time.time < until;
            }
            else if (current is WWW www)
                routine.waiting = () => !www.isDone;
            else
                routine.waiting = () => false;
            return true;
        }

        public static void Frame()
        {
            frameCount++;
            // deltaTime is always a thirtieth of a second times timeScale, while Unity measures
            // the real length of each frame.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            List<MonoBehaviour> scripts = ActiveObjects().SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(s => s.enabled).ToList();
            foreach (MonoBehaviour script in scripts)
                script.Sync(true);
            foreach (MonoBehaviour script in scripts.Where(s => s.live && !s.started))
            {
                script.started = true;
                script.Call("Start", null);
            }
            foreach (MonoBehaviour script in scripts.Where(s => s.live))
                script.Call("Update", null);
            foreach (Routine routine in routines.ToList())
            {
                if (routine.owner != null && routine.owner.destroyed)
                    routines.Remove(routine);
                else if (routine.frame < frameCount && !routine.waiting() && !Step(routine))
                    routines.Remove(routine);
            }
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                foreach (GameObject root in roots.Where(r => !r.kept).ToList())
                    Object.Destroy(root);
                Scenes[level]();
            }
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime) && !HasQuit; i++)
                Frame();
        }

        public static void Reset()
        {
            foreach (GameObject root in roots.ToList())
                Object.Destroy(root);
            routines.Clear();
            pendingLevel = null;
            HasQuit = false;
            Time.timeScale = 1;
            Time.time = 0;
            PlayerPrefs.DeleteAll();
        }
    }
}
