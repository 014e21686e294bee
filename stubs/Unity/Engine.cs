// Stand-in for the Unity engine: the runtime behind the object model. It keeps every GameObject in creation order,
// calls the lifecycle messages (found by name on the runtime type), runs coroutines, copies objects for Instantiate,
// destroys at the end of the frame, loads scenes through the host's builders and sends 2D trigger messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal sealed class SceneRecord
        {
            internal readonly string name;
            internal readonly bool prefab;
            internal SceneRecord(string name, bool prefab = false) { this.name = name; this.prefab = prefab; }
        }

        /// <summary>
        /// CopyValue and FillNulls stop at this nesting depth and leave deeper Serializable class
        /// fields null or unfilled, while Unity's serializer allows up to 10 levels of nesting.
        /// </summary>
        const int MaxDepth = 7;
        const double TimeEpsilon = 1e-6;

        static long lastId;
        internal static long NextId() => ++lastId;

        internal static readonly SceneRecord Kept = new SceneRecord("DontDestroyOnLoad");
        internal static readonly SceneRecord Prefabs = new SceneRecord(null, true);
        internal static SceneRecord active = new SceneRecord("Untitled");

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<KeyValuePair<double, Object>> delayed = new List<KeyValuePair<double, Object>>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<(long, long), (Collider2D a, Collider2D b)> contacts = new Dictionary<(long, long), (Collider2D a, Collider2D b)>();

        internal static bool building, makingPrefab;
        internal static int frame;
        internal static double time;
        internal static string pendingScene;

        // ---------- hierarchy and scenes of objects ----------

        internal static GameObject Root(GameObject go)
        {
            var t = go.m_Transform;
            while (!(t.m_Parent is null)) t = t.m_Parent;
            return t.m_GameObject;
        }

        internal static SceneRecord SceneOf(GameObject go) => Root(go).rootScene;
        internal static SceneRecord SceneForNew() => makingPrefab ? Prefabs : active;

        internal static bool IsLive(GameObject go)
        {
            if (go is null || go.destroyed) return false;
            var s = SceneOf(go);
            return !(s is null) && !s.prefab;
        }

        static bool Running(GameObject go) => IsLive(go) && go.activeInHierarchy;

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            if (c is Transform t)
            {
                go.m_Transform = t;
                go.m_Components.Insert(0, t);
            }
            else go.m_Components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
        }

        internal static void ReplaceTransform(GameObject go, Transform nt)
        {
            var old = go.m_Transform;
            nt.m_GameObject = go;
            nt.localPosition = old.localPosition;
            nt.localRotation = old.localRotation;
            nt.localScale = old.localScale;
            nt.m_Parent = old.m_Parent;
            if (!(old.m_Parent is null)) old.m_Parent.children[IndexOfRef(old.m_Parent.children, old)] = nt;
            foreach (var child in old.children) { child.m_Parent = nt; nt.children.Add(child); }
            go.m_Components[0] = nt;
            go.m_Transform = nt;
            old.destroyed = true;
        }

        internal static void SetParent(Transform t, Transform parent, bool worldPositionStays)
        {
            if (parent is null || parent.destroyed) parent = null;
            for (var p = parent; !(p is null); p = p.m_Parent)
                if (ReferenceEquals(p, t)) { Debug.LogError("Cannot make a Transform a child of itself or of its own children."); return; }
            var go = t.m_GameObject;
            Vector3 worldPosition = t.position, worldScale = t.lossyScale;
            var oldScene = SceneOf(go);
            if (!(t.m_Parent is null)) t.m_Parent.children.RemoveAt(IndexOfRef(t.m_Parent.children, t));
            t.m_Parent = parent;
            if (parent is null) go.rootScene = oldScene;
            else parent.children.Add(t);
            if (worldPositionStays)
            {
                t.position = worldPosition;
                t.localScale = parent is null ? worldScale : Vector3.Div(worldScale, parent.lossyScale);
            }
            SyncTree(go);
        }

        static int IndexOfRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++) if (ReferenceEquals(list[i], item)) return i;
            return -1;
        }

        internal static void CollectComponents<T>(GameObject go, bool includeInactive, List<T> into, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.m_Components)
                if (!c.destroyed && c is T found) { into.Add(found); if (firstOnly) return; }
            foreach (var child in go.m_Transform.children)
            {
                CollectComponents(child.m_GameObject, includeInactive, into, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }

        static void CollectTree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go.m_Transform.children) CollectTree(child.m_GameObject, into);
        }

        internal static void Keep(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go is null || go.destroyed) return;
            if (!(go.m_Transform.m_Parent is null))
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (!ReferenceEquals(go.rootScene, Prefabs)) go.rootScene = Kept;
        }

        internal static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            foreach (var go in objects)
            {
                if (!IsLive(go) || (!includeInactive && !go.activeInHierarchy)) continue;
                if (go is T g) return g;
                foreach (var c in go.m_Components)
                    if (!c.destroyed && c is T found) return found;
            }
            return null;
        }

        internal static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in objects)
            {
                if (go.destroyed) continue;
                if (go is T g) list.Add(g);
                foreach (var c in go.m_Components)
                    if (!c.destroyed && c is T found) list.Add(found);
            }
            return list.ToArray();
        }

        // ---------- lifecycle messages ----------

        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();

        // The most derived method of that name, private ones included.
        static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (messages.TryGetValue(key, out var found)) return found;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Length == argCount) { found = m; break; }
            messages[key] = found;
            return found;
        }

        internal static object Send(MonoBehaviour mb, string message) => Invoke(mb, FindMessage(mb.GetType(), message, 0), null);

        static void SendWithArg(MonoBehaviour mb, string message, object arg)
        {
            var m = FindMessage(mb.GetType(), message, 1);
            if (m != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) Invoke(mb, m, new[] { arg });
            else Invoke(mb, FindMessage(mb.GetType(), message, 0), null);
        }

        static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        // Brings one script in line with its object's state: Awake once it first runs, OnEnable / OnDisable on changes.
        internal static void SyncComponent(MonoBehaviour mb)
        {
            if (building || mb.destroyed) return;
            var go = mb.m_GameObject;
            if (!mb.awoken && Running(go))
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.destroyed) return;
            bool running = Running(go);
            bool want = mb.awoken && running && mb.enabled;
            if (want && !mb.notified)
            {
                mb.notified = true;
                Send(mb, "OnEnable");
            }
            else if (!want && mb.notified)
            {
                mb.notified = false;
                Send(mb, "OnDisable");
            }
            if (!running) StopAll(mb);
        }

        internal static void SyncObject(GameObject go)
        {
            if (building || go.destroyed) return;
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) SyncComponent(mb);
        }

        internal static void SyncTree(GameObject go)
        {
            if (building || go.destroyed) return;
            SyncObject(go);
            foreach (var child in go.m_Transform.children.ToArray()) SyncTree(child.m_GameObject);
        }

        // ---------- coroutines ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (owner.destroyed || !Running(owner.m_GameObject))
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            owner.coroutines.Add(c);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { Finish(c); return; }
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); StopCoroutine(c); return; }
                if (c.done) return; // stopped during this step: the step has finished, nothing more runs
                if (!moved) { c.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case null:
                        c.readyFrame = frame + 1;
                        return;
                    case WaitForSeconds wait:
                        c.readyFrame = frame + 1;
                        c.waitUntil = time + wait.seconds;
                        return;
                    case Coroutine other:
                        if (other.done) continue;
                        (other.waiters ??= new List<Coroutine>()).Add(c);
                        c.waitingFor = other;
                        return;
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    // Any other yield value (WaitForEndOfFrame, WaitForFixedUpdate, an
                    // AsyncOperation) resumes on the next frame here; Unity resumes
                    // WaitForEndOfFrame at the end of the same frame, WaitForFixedUpdate after the
                    // next physics step and an AsyncOperation only once it has completed.
                    default:
                        c.readyFrame = frame + 1;
                        return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            c.owner.coroutines.Remove(c);
            var waiters = c.waiters;
            c.waiters = null;
            if (waiters == null) return;
            foreach (var w in waiters)
                if (!w.done) { w.waitingFor = null; Advance(w); }
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c.done) return;
            c.done = true;
            c.owner.coroutines.Remove(c);
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            foreach (var c in mb.coroutines.ToArray()) StopCoroutine(c);
        }

        static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.waitingFor != null || c.readyFrame > frame || time + TimeEpsilon < c.waitUntil) continue;
                c.waitUntil = double.MinValue;
                Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---------- frames ----------

        internal static void StepFrame()
        {
            frame++;
            float dt = Host.FrameStep * Time.timeScale;
            Time.deltaTime = dt;
            time += dt;
            Time.time = (float)time;
            Input.BeginFrame(frame);

            var snapshot = behaviours.ToArray();
            foreach (var mb in snapshot)
                if (!mb.started && mb.awoken && CanUpdate(mb))
                {
                    mb.started = true;
                    if (Send(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
                }
            foreach (var mb in snapshot)
                if (mb.started && CanUpdate(mb)) Send(mb, "Update");

            // Only Start and Update are sent each frame; this stub never sends FixedUpdate or
            // LateUpdate, which Unity sends on each fixed step and after all Updates.
            RunCoroutines();
            // Physics runs once per frame with the frame's scaled delta time, while Unity steps it
            // in fixed steps of Time.fixedDeltaTime, so a slow frame here is one large step.
            PhysicsStep(dt);

            for (int i = 0; i < delayed.Count; i++)
                if (delayed[i].Key <= time + TimeEpsilon) { destroyQueue.Add(delayed[i].Value); delayed.RemoveAt(i--); }
            FlushDestroys();

            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        static bool CanUpdate(MonoBehaviour mb) => !mb.destroyed && mb.enabled && Running(mb.m_GameObject);

        // ---------- destroying ----------

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            if (t > 0f) delayed.Add(new KeyValuePair<double, Object>(time + t, obj));
            else destroyQueue.Add(obj);
        }

        internal static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            Compact();
        }

        static void Compact()
        {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            switch (o)
            {
                case GameObject go:
                    DestroyObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        if (mb.notified) { mb.notified = false; Send(mb, "OnDisable"); }
                        StopAll(mb);
                        if (mb.awoken) Send(mb, "OnDestroy");
                    }
                    c.destroyed = true;
                    var list = c.m_GameObject.m_Components;
                    int i = IndexOfRef(list, c);
                    if (i >= 0) list.RemoveAt(i);
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        static void DestroyObject(GameObject go)
        {
            if (go.destroyed) return;
            var all = new List<GameObject>();
            CollectTree(go, all);
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed)
                    {
                        if (mb.notified) { mb.notified = false; Send(mb, "OnDisable"); }
                        StopAll(mb);
                    }
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
            foreach (var g in all)
            {
                foreach (var c in g.m_Components) c.destroyed = true;
                g.destroyed = true;
            }
            var parent = go.m_Transform.m_Parent;
            if (!(parent is null))
            {
                int i = IndexOfRef(parent.children, go.m_Transform);
                if (i >= 0) parent.children.RemoveAt(i);
            }
        }

        // ---------- Instantiate and the serializer ----------

        internal static T Instantiate<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.m_GameObject;
            // Only GameObjects and components can be cloned here; any other Object, such as a
            // ScriptableObject or a material, throws, while Unity's Instantiate copies those too.
            if (source is null) throw new ArgumentException($"Instantiate of {original.GetType().Name} is not supported by the stand-in.");
            if (parent is null || parent.destroyed) parent = null;

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = Clone(source, null, map);
            foreach (var pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);

            copy.name = source.name + "(Clone)";
            copy.rootScene = SceneForNew();
            var t = copy.m_Transform;
            if (!(parent is null))
            {
                t.m_Parent = parent;
                parent.children.Add(t);
            }
            else if (!placed)
            {
                t.localPosition = source.m_Transform.position;
                t.localScale = source.m_Transform.lossyScale;
            }
            if (placed)
            {
                t.position = position;
                t.rotation = rotation;
            }
            SyncTree(copy);
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.activeSelf, source.tag);
            map[source] = go;
            foreach (var c in source.m_Components)
            {
                if (c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, copy);
                map[c] = copy;
            }
            if (!(parent is null))
            {
                go.m_Transform.m_Parent = parent;
                parent.children.Add(go.m_Transform);
            }
            foreach (var child in source.m_Transform.children) Clone(child.m_GameObject, go.m_Transform, map);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Fields Unity's serializer keeps: public or [SerializeField], not [NonSerialized], of a type it can write.
        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && CanSerialize(f.FieldType, true))
                        list.Add(f);
            found = list.ToArray();
            fieldCache[type] = found;
            return found;
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool CanSerialize(Type t, bool collections)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return collections && t.GetArrayRank() == 1 && CanSerialize(t.GetElementType(), false);
            if (IsList(t)) return collections && CanSerialize(t.GetGenericArguments()[0], false);
            if (t.IsPointer || t.IsByRef || t.ContainsGenericParameters || (t.Namespace ?? "").StartsWith("System")) return false;
            if (t.Assembly == typeof(Object).Assembly) return t.IsValueType || IsMarkedSerializable(t);
            if (t.IsValueType) return IsMarkedSerializable(t);
            return t.IsClass && !t.IsAbstract && IsMarkedSerializable(t) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static bool IsMarkedSerializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false);

        static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, depth));
        }

        // Lists and arrays are new; Serializable class values are copied deeply; references into the copied hierarchy
        // point to the copies. Null strings, lists, arrays and Serializable classes come back empty, as the serializer does.
        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (type == typeof(string)) return value ?? "";
            if (type.IsPrimitive || type.IsEnum) return value;
            if (typeof(Object).IsAssignableFrom(type))
                return value is Object o && map.TryGetValue(o, out var mapped) ? mapped : value;
            if (type.IsArray)
            {
                var element = type.GetElementType();
                var source = value as Array;
                var array = Array.CreateInstance(element, source?.Length ?? 0);
                for (int i = 0; i < array.Length; i++) array.SetValue(CopyValue(source.GetValue(i), element, map, depth + 1), i);
                return array;
            }
            if (IsList(type))
            {
                var element = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                if (value is IList source)
                    foreach (var item in source) list.Add(CopyValue(item, element, map, depth + 1));
                return list;
            }
            if (type.IsValueType)
            {
                if (type.Assembly == typeof(Object).Assembly) return value;
                var box = Activator.CreateInstance(type);
                CopyFields(value, box, map, depth + 1);
                return box;
            }
            if (value is UnityEvent unityEvent) return unityEvent.CopyFor(map);
            if (depth >= MaxDepth) return null;
            var copy = New(type);
            if (value != null) CopyFields(value, copy, map, depth + 1);
            else FillNulls(copy, depth + 1);
            return copy;
        }

        // What a new component looks like after Unity's serializer: no null strings, lists, arrays or Serializable classes.
        internal static void FillNulls(object target, int depth)
        {
            if (depth >= MaxDepth) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                var ft = f.FieldType;
                if (ft.IsValueType || typeof(Object).IsAssignableFrom(ft)) continue;
                var value = f.GetValue(target);
                if (value == null)
                {
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (IsList(ft)) value = Activator.CreateInstance(ft);
                    else
                    {
                        if (depth + 1 >= MaxDepth) continue;
                        value = New(ft);
                        FillNulls(value, depth + 1);
                    }
                    f.SetValue(target, value);
                }
                else if (ft != typeof(string) && !ft.IsArray && !IsList(ft)) FillNulls(value, depth + 1);
            }
        }

        // ---------- scenes ----------

        internal static void RequestLoad(string name)
        {
            if (name == null || !builders.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            pendingScene = name;
        }

        // Unloads the active scene (kept objects stay), builds the new one, wakes it in creation order, raises sceneLoaded.
        internal static void LoadScene(string name)
        {
            if (name == null || !builders.TryGetValue(name, out var build))
                throw new ArgumentException($"No scene builder is registered for '{name}'.");
            var old = active;
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.m_Transform.m_Parent is null && ReferenceEquals(go.rootScene, old)) DestroyObject(go);
            Compact();

            active = new SceneRecord(name);
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (var go in objects.ToArray()) SyncObject(go);
            SceneManager.RaiseLoaded(new Scene(active));
            FlushDestroys();
        }

        // ---------- 2D physics ----------

        static void PhysicsStep(float dt)
        {
            var colliders = new List<Collider2D>();
            foreach (var go in objects.ToArray())
            {
                if (!Running(go)) continue;
                foreach (var c in go.m_Components.ToArray())
                {
                    // A body only moves by its velocity times the step; gravity, drag and
                    // collision response, which Unity's Rigidbody2D applies, do not happen here.
                    if (c is Rigidbody2D body && !body.destroyed) go.m_Transform.position += (Vector3)(body.velocity * dt);
                    else if (c is Collider2D collider && !collider.destroyed && collider.enabled) colliders.Add(collider);
                }
            }

            var now = new Dictionary<(long, long), (Collider2D a, Collider2D b)>();
            var entered = new List<(Collider2D a, Collider2D b)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Only an isTrigger flag on one side is needed here; Unity also needs a
                    // Rigidbody2D on at least one of the two objects before it sends any trigger
                    // message.
                    if (ReferenceEquals(a.m_GameObject, b.m_GameObject) || !(a.isTrigger || b.isTrigger)) continue;
                    // Overlap is judged on the axis-aligned world bounds of each collider, so a
                    // circle or a rotated box counts as touching whenever its box does, while
                    // Unity tests the real shapes.
                    if (!Overlap(a.WorldBounds(), b.WorldBounds())) continue;
                    var key = (a.id, b.id);
                    now[key] = (a, b);
                    if (!contacts.ContainsKey(key)) entered.Add((a, b));
                }
            var exited = new List<(Collider2D a, Collider2D b)>();
            foreach (var pair in contacts)
            {
                if (now.ContainsKey(pair.Key)) continue;
                // a deactivated (not destroyed) side keeps its overlap: no callbacks on disable
                if (Asleep(pair.Value.a) || Asleep(pair.Value.b)) now[pair.Key] = pair.Value;
                else exited.Add(pair.Value);
            }
            contacts.Clear();
            foreach (var pair in now) contacts[pair.Key] = pair.Value;

            foreach (var (a, b) in exited) { Trigger(a, "OnTriggerExit2D", b); Trigger(b, "OnTriggerExit2D", a); }
            foreach (var (a, b) in entered) { Trigger(a, "OnTriggerEnter2D", b); Trigger(b, "OnTriggerEnter2D", a); }
        }

        static bool Asleep(Collider2D c) => !c.destroyed && !c.m_GameObject.destroyed && !Running(c.m_GameObject);

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y;

        static void Trigger(Collider2D self, string message, Collider2D other)
        {
            var go = self.m_GameObject;
            if (!Running(go)) return;
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) SendWithArg(mb, message, other);
        }

        // ---------- reset (for tests) ----------

        internal static void Reset()
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.m_Transform.m_Parent is null) DestroyObject(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            delayed.Clear();
            contacts.Clear();
            builders.Clear();
            pendingScene = null;
            building = false;
            makingPrefab = false;
            active = new SceneRecord("Untitled");
            frame = 0;
            time = 0;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Input.Reset();
            SceneManager.ClearHandlers();
        }
    }
}
