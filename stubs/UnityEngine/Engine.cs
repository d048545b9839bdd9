// Stand-in for the Unity engine: the player loop that Unity runs and the host drives here. Not
// Unity's code; it runs the game's scripts the way Unity calls them: Awake when an object becomes
// active, Start before the first Update, physics messages, Update, coroutines, then destruction and
// scene loading at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public sealed class Coroutine {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal string name;
        internal double resumeAt;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Engine {
        /// <summary>The host builds the named scene's objects; they wake once all are built.</summary>
        public static Action<string> SceneBuilder;
        /// <summary>Exceptions the scripts threw; each is logged and the frame goes on, as in Unity.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static string activeScene = "";
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<GameObject, double>> doomed = new List<KeyValuePair<GameObject, double>>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static bool loading;
        static string sceneToLoad;

        internal static IEnumerable<GameObject> Live() { return objects.Where(go => go.activeInHierarchy); }
        static IEnumerable<T> LiveComponents<T>() { return Live().ToArray().SelectMany(go => go.components.ToArray()).OfType<T>(); }

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Frame(float deltaTime) {
            Time.deltaTime = deltaTime;
            Time.now += deltaTime;
            Time.frameCount++;

            foreach (MonoBehaviour b in LiveComponents<MonoBehaviour>())
                if (b.awoken && !b.started && b.enabled && b.gameObject.activeInHierarchy) {
                    b.started = true;
                    Send(b, "Start");
                }

            Physics();

            if (Input.GetMouseButtonDown(0) && Camera.main) {
                Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Collider2D hit = LiveComponents<Collider2D>().LastOrDefault(c => c.enabled && c.Contains(point));
                if (hit != null) SendAll(hit.gameObject, "OnMouseDown");
            }

            foreach (MonoBehaviour b in LiveComponents<MonoBehaviour>())
                if (b.started && b.enabled && b.gameObject.activeInHierarchy) Send(b, "Update");

            foreach (Coroutine c in coroutines.ToArray()) {
                if (c.done || c.frame == Time.frameCount || Time.now + 1e-6 < c.resumeAt) continue;
                if (!c.owner.gameObject.activeInHierarchy) c.done = true;
                else Step(c);
            }
            coroutines.RemoveAll(c => c.done);

            foreach (Animator a in LiveComponents<Animator>()) a.Show();

            if (sceneToLoad != null) LoadNow();
            foreach (var d in doomed.ToArray())
                if (d.Value <= Time.now + 1e-6) {
                    doomed.Remove(d);
                    DestroyNow(d.Key);
                }
            Input.EndFrame();
        }

        /// <summary>Removes every object, kept ones too, so that a new game starts from nothing.</summary>
        public static void Reset() {
            foreach (GameObject go in objects.ToArray()) DestroyNow(go);
            coroutines.Clear();
            doomed.Clear();
            touching.Clear();
            Errors.Clear();
            sceneToLoad = null;
            activeScene = "";
        }

        internal static void RequestLoad(string sceneName) { sceneToLoad = sceneName; }

        static void LoadNow() {
            string sceneName = sceneToLoad;
            sceneToLoad = null;
            foreach (GameObject go in objects.ToArray())
                if (ReferenceEquals(go.transform.parent, null) && !go.kept) DestroyNow(go);
            activeScene = sceneName;
            int first = objects.Count;
            loading = true;
            SceneBuilder?.Invoke(sceneName);
            loading = false;
            foreach (GameObject go in objects.Skip(first).ToArray()) Wake(go, false);
        }

        /// <summary>Awake for each behaviour not yet awake in an active hierarchy.</summary>
        internal static void Wake(GameObject root, bool children = true) {
            if (loading) return;
            IEnumerable<Transform> ts = children ? root.transform.Hierarchy() : new[] { root.transform };
            foreach (MonoBehaviour b in ts.SelectMany(t => t.gameObject.components).OfType<MonoBehaviour>().ToArray())
                if (!b.awoken && b.gameObject.activeInHierarchy) {
                    // Only Awake is sent here, while Unity sends OnEnable to each behaviour right
                    // after its Awake.
                    b.awoken = true;
                    Send(b, "Awake");
                }
        }

        internal static void Destroy(GameObject go, float delay) { doomed.Add(new KeyValuePair<GameObject, double>(go, Time.now + delay)); }

        static void DestroyNow(GameObject go) {
            if (go.destroyed) return;
            // No OnDisable or OnDestroy message is sent here, unlike Unity, which sends OnDestroy
            // to the awoken behaviours of a destroyed object.
            foreach (Transform t in go.transform.Hierarchy().ToArray()) {
                t.gameObject.destroyed = true;
                objects.Remove(t.gameObject);
            }
            go.transform.parent = null;
        }

        // Messages are methods found by name, on the most derived class that declares them.
        internal static MethodInfo Message(Type type, string name, int argCount) {
            string key = type.FullName + "." + name + "/" + argCount;
            if (messages.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            return messages[key] = found;
        }

        internal static void Send(MonoBehaviour b, string name, params object[] args) {
            MethodInfo m = Message(b.GetType(), name, args.Length);
            if (m == null) return;
            try { m.Invoke(b, args); }
            catch (TargetInvocationException e) { Fail(e.InnerException); }
        }

        static void SendAll(GameObject go, string name, params object[] args) {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                if (b.enabled && go.activeInHierarchy) Send(b, name, args);
        }

        static void Fail(Exception e) {
            Errors.Add(e);
            Debug.LogError(e);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name) {
            Coroutine c = new Coroutine { owner = owner, routine = routine, name = name };
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        static void Step(Coroutine c) {
            c.frame = Time.frameCount;
            try {
                // A coroutine that yields another IEnumerator or a Coroutine resumes the next
                // frame here, as with any value but WaitForSeconds. Unity waits until the yielded
                // coroutine has finished.
                if (!c.routine.MoveNext()) c.done = true;
                else if (c.routine.Current is WaitForSeconds w) c.resumeAt = Time.now + w.seconds;
            }
            catch (Exception e) {
                c.done = true;
                Fail(e);
            }
        }

        internal static void StopCoroutines(Predicate<Coroutine> which) {
            foreach (Coroutine c in coroutines) if (which(c)) c.done = true;
        }

        // A deactivated or destroyed object's coroutines stop.
        internal static void StopInactiveCoroutines() { StopCoroutines(c => !c.owner.gameObject.activeInHierarchy); }

        // Each frame, a trigger gets OnTriggerStay2D for each collider that overlaps it, and
        // OnTriggerExit2D once when they part.
        static void Physics() {
            Collider2D[] live = LiveComponents<Collider2D>().Where(c => c.enabled).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            // Any two enabled colliders on different objects can pair here, unlike Unity, where a
            // trigger message needs a Rigidbody2D on at least one of the two.
            foreach (Collider2D trigger in live.Where(c => c.isTrigger))
                foreach (Collider2D other in live)
                    if (other.gameObject != trigger.gameObject && trigger.Overlaps(other)) now.Add((trigger, other));
            foreach (var pair in touching.Except(now))
                if (pair.Item1.enabled && pair.Item1.gameObject.activeInHierarchy) SendAll(pair.Item1.gameObject, "OnTriggerExit2D", pair.Item2);
            touching = now;
            // A new overlap gets OnTriggerStay2D at once and no OnTriggerEnter2D, unlike Unity,
            // which sends OnTriggerEnter2D on the first frame of an overlap.
            foreach (var pair in now)
                if (pair.Item1.enabled && pair.Item1.gameObject.activeInHierarchy && pair.Item2.enabled && pair.Item2.gameObject.activeInHierarchy)
                    SendAll(pair.Item1.gameObject, "OnTriggerStay2D", pair.Item2);
        }

        internal static IEnumerable<Collider2D> CollidersAt(Vector2 point, float radius, int layerMask) {
            return LiveComponents<Collider2D>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Overlaps(point, radius));
        }

        // Instantiate copies a whole hierarchy. Each component's serialized fields are copied, and a
        // reference to anything inside the copied hierarchy points to its copy.
        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object {
            GameObject source = (original as Component)?.gameObject ?? (GameObject)(Object)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Copy(source, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            if (parent != null) {
                copy.transform.parent = parent;
                copy.transform.localPosition = source.transform.localPosition;
            }
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            Wake(copy);
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<object, object> map) {
            GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.position;
            go.transform.rotation = source.transform.rotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Skip(1)) {
                Component n = (Component)System.Activator.CreateInstance(c.GetType());
                go.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children.ToArray())
                Copy(child.gameObject, map).transform.parent = go.transform;
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map) {
            // Readonly fields that pass this test are copied too, unlike Unity, which does not
            // serialize readonly fields.
            for (Type t = from.GetType(); t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic && !f.IsNotSerialized || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
                        f.SetValue(to, CloneValue(f.GetValue(from), map));
        }

        static bool Serializable(Type t) {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            // Fields typed object count as serialized here, unlike Unity, which does not serialize
            // them.
            return t.IsValueType || t == typeof(string) || t == typeof(object) || typeof(Object).IsAssignableFrom(t)
                || t.IsSerializable && !(t.Namespace ?? "").StartsWith("System");
        }

        static object CloneValue(object value, Dictionary<object, object> map) {
            // A null field stays null in the copy, while Unity gives a null array, list or plain
            // serializable class field a new empty value.
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out object inside) ? inside : o;
            if (value is Array a) {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map), i);
                return copy;
            }
            object result = System.Activator.CreateInstance(value.GetType(), true);
            if (value is IList list) foreach (object item in list) ((IList)result).Add(CloneValue(item, map));
            else CopyFields(value, result, map);
            return result;
        }
    }
}
