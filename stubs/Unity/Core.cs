// Stand-in for the Unity engine: Object, GameObject, Component, Transform, RectTransform, Behaviour,
// MonoBehaviour and the coroutine yield types. The runtime behind them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string m_Name = "";
        internal bool destroyed;
        internal readonly long id = Engine.NextId();

        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }

        // A destroyed Object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => id.GetHashCode();
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object
            => Engine.Instantiate(original, null, false, default, Quaternion.identity);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => Engine.Instantiate(original, parent, false, default, Quaternion.identity);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Engine.Instantiate(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Engine.Instantiate(original, parent, true, position, rotation);

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => Engine.Keep(target);
        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object
            => Engine.FindObjectOfType<T>(includeInactive);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal Engine.SceneRecord rootScene; // meaningful while this object is a root
        bool m_Active = true;
        string m_Tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            rootScene = Engine.SceneForNew();
            Engine.objects.Add(this);
            Type transformType = typeof(Transform);
            if (components != null)
                foreach (var t in components)
                    if (t != null && typeof(Transform).IsAssignableFrom(t)) transformType = t;
            Engine.Attach(this, (Component)Activator.CreateInstance(transformType, true));
            if (components != null)
                foreach (var t in components)
                    if (t != null && !typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        // Bare object for Instantiate: no transform yet, no scene, not woken.
        internal GameObject(string name, bool active, string tag)
        {
            this.name = name;
            m_Active = active;
            m_Tag = tag;
            Engine.objects.Add(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (m_Transform.m_Parent is null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);
        /// <summary>
        /// Any string is stored here; Unity throws when the tag is not defined in the project.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value; }
        public SceneManagement.Scene scene => new SceneManagement.Scene(Engine.SceneOf(this));

        public void SetActive(bool value)
        {
            if (destroyed || m_Active == value) return;
            m_Active = value;
            Engine.SyncTree(this);
        }

        /// <summary>
        /// Internal here, so scripts reach it only through Component.CompareTag; Unity's
        /// GameObject.CompareTag is public.
        /// </summary>
        internal bool CompareTag(string tag) => m_Tag == tag;

        public T GetComponent<T>()
        {
            foreach (var c in m_Components)
                if (!c.destroyed && c is T found) return found;
            return default;
        }

        /// <summary>
        /// Internal here, unlike Unity, where GameObject.GetComponentInChildren is public.
        /// </summary>
        internal T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Engine.CollectComponents(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Engine.CollectComponents(this, includeInactive, list, false);
            return list.ToArray();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            if (destroyed) return null;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(m_Transform))
                    Engine.ReplaceTransform(this, (Transform)Activator.CreateInstance(type, true));
                return m_Transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.Attach(this, c);
            Engine.FillNulls(c, 0);
            if (c is MonoBehaviour mb) Engine.SyncComponent(mb);
            return c;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public override string name
        {
            get => m_GameObject is null ? base.name : m_GameObject.name;
            set { if (m_GameObject is null) base.name = value; else m_GameObject.name = value; }
        }

        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; !(t is null); t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                var found = t.m_GameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }
    }

    // Rotation is kept but not applied (identity is all the scripts use); position and scale follow the parents.
    public class Transform : Component
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent => m_Parent;
        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list, where Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var child in current.children)
                    if (child.name == part) { next = child; break; }
                if (next is null) return null;
                current = next;
            }
            return current;
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        /// <summary>
        /// Reads and writes the local rotation with no parent applied, unlike Unity, where rotation
        /// is the world rotation.
        /// </summary>
        public Quaternion rotation { get => m_LocalRotation; set => m_LocalRotation = value; }

        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Mul(m_Parent.lossyScale, m_LocalScale);

        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.position + Vector3.Mul(m_Parent.lossyScale, m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : Vector3.Div(value - m_Parent.position, m_Parent.lossyScale);
        }

        public void Translate(Vector3 translation) => position += translation;

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays) => Engine.SetParent(this, parent, worldPositionStays);
    }

    // Plain 2D layout: anchoredPosition is the local x/y; anchors, offsets and size are kept as set.
    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_OffsetMin;
        [SerializeField] Vector2 m_OffsetMax;
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 offsetMin { get => m_OffsetMin; set => m_OffsetMin = value; }
        public Vector2 offsetMax { get => m_OffsetMax; set => m_OffsetMax = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) Engine.SyncComponent(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, notified;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Only the IEnumerator form exists here; Unity also starts a coroutine by method name, and
        /// stops one by name or by IEnumerator.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (!(routine is null) && routine.owner == this) Engine.StopCoroutine(routine);
        }

        public void StopAllCoroutines() => Engine.StopAll(this);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int readyFrame;
        internal double waitUntil = double.MinValue;
        internal Coroutine waitingFor;
        internal List<Coroutine> waiters;

        internal Coroutine() { }
    }

    // Scaled time, like Unity's.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Checked at once when yielded, then once a frame after the Updates.
    public sealed class WaitUntil : IEnumerator
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !predicate();
        void IEnumerator.Reset() { }
    }
}
