// Stand-in for the Unity engine: objects, components, the hierarchy and Instantiate / Destroy.
// It is not the engine; it holds values and runs the scripts' messages, nothing more.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && !this;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Destroys a GameObject with its children and components, or one component.</summary>
        public static void Destroy(Object obj)
        {
            // Destruction is immediate here and sends no OnDisable or OnDestroy; Unity delays it
            // to the end of the frame and sends those messages.
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var c in go.transform.children.ToArray()) Destroy(c.gameObject);
                go.transform.parent = null;
                foreach (var c in go.comps) c.destroyed = true;
                EngineHost.objects.Remove(go);
            }
            else if (obj is Component c) c.gameObject.comps.Remove(c);
            obj.destroyed = true;
        }

        /// <summary>
        /// Marks the root of any object here; Unity keeps only root GameObjects and warns for
        /// others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => (target as GameObject ?? (target as Component).gameObject).Root.keep = true;

        /// <summary>
        /// A component original fails here, as it gives Clone no GameObject, while Unity returns
        /// the copy's component. The copy also keeps the original name, without Unity's (Clone)
        /// suffix.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Clone(original as GameObject);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var go = Clone(original as GameObject);
            go.transform.position = position;
            go.transform.rotation = rotation;
            return (T)(Object)go;
        }

        /// <summary>Copies a hierarchy; references that point inside the original point at the copy.</summary>
        static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(original, null, map);
            // Copies every field not marked NonSerialized, private ones too, unlike Unity, which
            // copies only serialized fields; lists and non-Object arrays stay shared with the
            // original.
            foreach (var (from, to) in map.ToArray())
                if (from is Component)
                    for (var t = from.GetType(); t != typeof(Object); t = t.BaseType)
                        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if ((f.Attributes & FieldAttributes.NotSerialized) == 0) f.SetValue(to, Remap(f.GetValue(from), map));
            return copy;
        }

        static GameObject CloneTree(GameObject from, Transform parent, Dictionary<Object, Object> map)
        {
            var to = new GameObject(from.name, from.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            to.tag = from.tag;
            to.active = from.active;
            to.transform.parent = parent;
            map[from] = to;
            map[from.transform] = to.transform;
            foreach (var c in from.comps.Where(c => c is not Transform)) map[c] = to.AddComponent(c.GetType());
            foreach (var child in from.transform.children) CloneTree(child.gameObject, to.transform, map);
            return to;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }

    public class Component : Object
    {
        [NonSerialized] public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: changing it sends no OnEnable or OnDisable, unlike Unity's property.
        /// </summary>
        public bool enabled = true;
    }

    /// <summary>Base of the scripts; the player loop calls their messages by name.</summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = this };
            if (c.Step()) EngineHost.routines.Add(c);
            return c;
        }

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal float wake;

        /// <summary>Runs to the next yield; false once the routine ends or throws.</summary>
        internal bool Step()
        {
            try
            {
                if (!routine.MoveNext()) return false;
                // Any yield but WaitForSeconds, a nested routine included, just resumes next
                // frame; Unity waits for a nested routine to finish.
                wake = Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f);
                return true;
            }
            catch (Exception e) { Debug.LogException(e); return false; }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> comps = new List<Component>();
        internal bool active = true, prefab, keep;

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (var t in components.Where(t => t != typeof(RectTransform))) AddComponent(t);
            EngineHost.objects.Add(this);
        }

        internal GameObject Root => transform.parent ? transform.parent.gameObject.Root : this;
        /// <summary>Alive and in the scene: not destroyed and not part of a prefab template.</summary>
        internal bool InScene => this && !Root.prefab;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only sets the flag; Unity sends OnEnable or OnDisable during the call.
        /// </summary>
        public void SetActive(bool value) => active = value;

        Component Attach(Component c)
        {
            c.gameObject = this;
            comps.Add(c);
            return c;
        }

        /// <summary>
        /// Awake waits for the player loop's next pass here; Unity calls it during AddComponent.
        /// </summary>
        public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type));
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>This object's components and its children's, inactive objects only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return new T[0];
            return comps.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            var c = GetComponent<T>();
            return c != null || !transform.parent ? c : transform.parent.gameObject.GetComponentInParent<T>();
        }

        static GameObject First(Func<GameObject, bool> match) => EngineHost.objects.FirstOrDefault(g => g.InScene && g.activeInHierarchy && match(g));
        /// <summary>
        /// Matches whole names only; Unity's Find also takes a slash-separated path.
        /// </summary>
        public static GameObject Find(string name) => First(g => g.name == name);
        public static GameObject FindWithTag(string tag) => First(g => g.tag == tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
    }

    /// <summary>Position, rotation and scale in a hierarchy, with the engine's conventions.</summary>
    public class Transform : Component
    {
        [NonSerialized] Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>Setting the parent keeps the local values.</summary>
        public Transform parent
        {
            get => parentT;
            // Unity's setter keeps world position, rotation and scale instead.
            set
            {
                parentT?.children.Remove(this);
                parentT = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => parent ? parent.TransformPoint(localPosition) : localPosition;
            set => localPosition = parent ? parent.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parent ? Vector3.Scale(parent.lossyScale, localScale) : localScale;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parent ? parent.TransformPoint(v) : v;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(localRotation) * ((parent ? parent.InverseTransformPoint(p) : p) - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Vector3 target)
        {
            if (target != position) rotation = Quaternion.LookRotation(target - position, Vector3.up);
        }
    }

    /// <summary>A UI object's transform: position in screen pixels and its rect.</summary>
    public class RectTransform : Transform
    {
        public Rect rect;
    }

    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { }
}
