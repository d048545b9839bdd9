// Stand-in for the Unity engine: objects, components and transforms. Not Unity's code; only what
// the game's scripts call, written from their callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Object {
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }
        internal virtual bool IsDestroyed { get { return false; } }

        // A destroyed object equals null and is false as a bool, as in Unity.
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.IsDestroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override string ToString() { return name; }

        /// <summary>The game destroys whole objects only, at the end of the frame or after t seconds.</summary>
        public static void Destroy(Object obj, float t = 0) { Engine.Destroy((GameObject)obj, t); }
        /// <summary>
        /// Unity keeps only root objects (or components on them) and warns for any other; this stub
        /// marks the root of the target's hierarchy as kept instead.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { ((target as Component)?.gameObject ?? (GameObject)target).transform.root.gameObject.kept = true; }
        public static T[] FindObjectsOfType<T>() where T : Object {
            return Engine.Live().SelectMany(go => go.components).OfType<T>().ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return Engine.Clone(original, null, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Engine.Clone(original, null, null, parent); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Engine.Clone(original, position, rotation, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return Engine.Clone(original, position, rotation, parent); }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed, kept, active = true;
        /// <summary>
        /// A plain field: Unity throws when an undefined tag is assigned, while here any string is
        /// kept, and FindGameObjectsWithTag gives an empty array for an unknown tag where Unity
        /// throws.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) {
            this.name = name;
            Attach(new Transform());
            Engine.objects.Add(this);
        }

        internal override bool IsDestroyed { get { return destroyed; } }
        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeInHierarchy {
            get { return active && !destroyed && (ReferenceEquals(transform.parent, null) || transform.parent.gameObject.activeInHierarchy); }
        }

        internal void Attach(Component c) { c.gameObject = this; components.Add(c); }

        public void SetActive(bool value) {
            if (active == value) return;
            active = value;
            if (value) Engine.Wake(this);
            else Engine.StopInactiveCoroutines();
        }

        public bool CompareTag(string t) { return tag == t; }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component {
            T c = (T)System.Activator.CreateInstance(typeof(T));
            Attach(c);
            if (activeInHierarchy) Engine.Wake(this);
            return c;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Live().Where(go => go.tag == tag).ToArray(); }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        internal override bool IsDestroyed { get { return gameObject.destroyed; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public bool CompareTag(string t) { return gameObject.CompareTag(t); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            return transform.Hierarchy().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components).OfType<T>().ToArray();
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) {
            return Engine.StartCoroutine(this, (IEnumerator)Engine.Message(GetType(), methodName, 0).Invoke(this, null), methodName);
        }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(c => c.owner == this && c.name == methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(c => c.owner == this); }
        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>Position, rotation about z and scale. Children follow their parent's position.</summary>
    public class Transform : Component {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        float angle;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public Transform root { get { return ReferenceEquals(parentTransform, null) ? this : parentTransform.root; } }

        /// <summary>
        /// Unlike Unity, a parent's rotation and scale play no part in a child's world position;
        /// only the parent's position is added.
        /// </summary>
        public Vector3 position {
            get { return ReferenceEquals(parentTransform, null) ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = ReferenceEquals(parentTransform, null) ? value : value - parentTransform.position; }
        }
        /// <summary>
        /// Only the z angle is stored, so x and y of an assigned rotation are dropped, where Unity
        /// keeps all three axes.
        /// </summary>
        public Vector3 eulerAngles { get { return new Vector3(0, 0, angle); } set { angle = Quaternion.Euler(0, 0, value.z).eulerAngles.z; } }
        public Quaternion rotation { get { return Quaternion.Euler(0, 0, angle); } set { angle = value.eulerAngles.z; } }
        public Vector3 right { get { return new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)); } }
        public Vector3 up { get { return new Vector3(-Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad)); } }

        public void SetParent(Transform newParent) {
            Vector3 world = position;
            if (!ReferenceEquals(parentTransform, null)) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (!ReferenceEquals(newParent, null)) newParent.children.Add(this);
            position = world;
        }

        /// <summary>A direct child by name, inactive ones too.</summary>
        public Transform Find(string childName) { return children.FirstOrDefault(c => c.name == childName); }

        internal IEnumerable<Transform> Hierarchy() { return new[] { this }.Concat(children.ToArray().SelectMany(c => c.Hierarchy())); }
    }
}
