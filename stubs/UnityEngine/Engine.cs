// Stand-in for the Unity player loop: scenes, prefabs, Instantiate, serialized-field filling,
// messages (Awake ... OnDestroy), coroutines and the frame clock. No renderer, no editor.
// Engine.Step is the one entry that advances the game, by frames of 1/60 s; the host and the
// tests both drive the game through it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameSeconds = 1f / 60f;

        internal class SceneData
        {
            public string Name;
            public bool IsAsset;
            public bool Building;
            public bool Loaded;
            public int Handle;
        }

        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<SceneData> _scenes = new List<SceneData>();
        static readonly List<(Object obj, float at)> _timedDestroys = new List<(Object, float)>();
        static readonly List<Object> _destroys = new List<Object>();
        static readonly Queue<Action> _sceneOps = new Queue<Action>();
        static readonly ConcurrentQueue<Action> _mainThread = new ConcurrentQueue<Action>();
        static readonly List<(float at, Action action)> _later = new List<(float, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static SceneData _active, _building, _forced, _assets, _ddol;
        static int _handles, _copying, _inFlight;

        /// <summary>Builds the named scene's objects; set by the host (its scene table).</summary>
        public static Action<string> SceneTable { get; set; }
        public static int FrameCount { get; private set; }

        /// <summary>Counts the worlds Reset has started; what belongs to an earlier one is dropped.</summary>
        public static int World { get; private set; }
        public static bool QuitRequested { get; internal set; }

        internal static event Action AfterUpdate, Resetting;

        /// <summary>The player has the code page encodings (Shift_JIS, ...) that the .NET runtime keeps apart.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterEncodings() => System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

        /// <summary>The player's engine assembly is "UnityEngine"; this stand-in answers to that name.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void AnswerForUnityEngine() => AppDomain.CurrentDomain.AssemblyResolve +=
            (_, e) => new AssemblyName(e.Name).Name == "UnityEngine" ? typeof(Engine).Assembly : null;

        internal static SceneData TargetScene => _forced ?? _building ?? _active ?? (_active = NewScene("Untitled"));
        internal static IReadOnlyList<SceneData> Scenes => _scenes;

        static SceneData NewScene(string name)
        {
            var s = new SceneData { Name = name, Handle = ++_handles, Loaded = true };
            _scenes.Add(s);
            return s;
        }

        /// <summary>Starts a fresh world: no objects, no scenes, the clock at zero, saves in dataFolder.</summary>
        public static void Reset(string dataFolder)
        {
            foreach (var root in _objects.Where(g => !g._destroyed && g.transform.parent == null).ToList()) DestroyNow(root);
            foreach (var go in _objects) go._destroyed = true;
            _objects.Clear();
            _scenes.Clear();
            _timedDestroys.Clear();
            _destroys.Clear();
            _sceneOps.Clear();
            while (_mainThread.TryDequeue(out _)) { }
            _later.Clear();
            _active = _building = _forced = null;
            _assets = new SceneData { Name = "Assets", IsAsset = true, Handle = ++_handles };
            _ddol = new SceneData { Name = "DontDestroyOnLoad", Handle = ++_handles, Loaded = true };
            _inFlight = 0;
            World++;
            FrameCount = 0;
            QuitRequested = false;
            SceneTable = null;
            Time.ResetClock();
            Application.persistentDataPath = dataFolder;
            PlayerPrefs.Reload();
            Resetting?.Invoke();
        }

        /// <summary>A prefab: an object outside every scene that does not run until Instantiate clones it.</summary>
        public static GameObject NewPrefab(string name)
        {
            var prev = _forced;
            _forced = _assets;
            try { return new GameObject(name); }
            finally { _forced = prev; }
        }

        /// <summary>Runs an action on the main thread at the start of the next frame.</summary>
        public static void Post(Action action) => _mainThread.Enqueue(action);

        /// <summary>Runs an action on the main thread once the given real seconds of frames have passed.</summary>
        public static void Post(Action action, float seconds) => _later.Add((Time.realtimeSinceStartup + seconds, action));

        /// <summary>While real work (a network request) is in flight, each frame lasts its real 1/60 s.</summary>
        public static void BeginRealWork() => System.Threading.Interlocked.Increment(ref _inFlight);
        public static void EndRealWork()
        {
            if (System.Threading.Interlocked.Decrement(ref _inFlight) < 0) System.Threading.Interlocked.Exchange(ref _inFlight, 0);
        }

        public static void Run(float seconds) => Step(Mathf.CeilToInt(seconds / FrameSeconds));

        /// <summary>Advances the game by the given number of frames.</summary>
        public static void Step(int frames = 1)
        {
            for (var i = 0; i < frames && !QuitRequested; i++)
            {
                if (_inFlight > 0) System.Threading.Thread.Sleep(16);
                FrameCount++;
                Time.Advance();
                Input.BeginFrame();
                while (_mainThread.TryDequeue(out var action)) Guard(action);
                var due = _later.Where(x => x.at <= Time.realtimeSinceStartup).ToList();
                _later.RemoveAll(x => x.at <= Time.realtimeSinceStartup);
                due.ForEach(x => Guard(x.action));
                var ops = _sceneOps.ToList();
                _sceneOps.Clear();
                ops.ForEach(Guard);

                RunStarts();
                // FixedUpdate and the physics step run exactly once per frame here; Unity runs
                // them zero or more times per frame so that they keep their own fixed timestep.
                Broadcast("FixedUpdate");
                Guard(Physics2D.Step);
                RunStarts();
                Broadcast("Update");
                RunCoroutines();
                Guard(() => AfterUpdate?.Invoke());
                Broadcast("LateUpdate");
                // OnGUI is sent once per frame here; Unity calls it at least twice a frame (a
                // layout event and a repaint event), plus once per input event.
                Broadcast("OnGUI");
                EndOfFrame();
            }
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static bool Running(GameObject go) => go._scene != null && !go._scene.IsAsset && !go._scene.Building && !go._destroyed;

        internal static IEnumerable<GameObject> LiveObjects()
            => _objects.Where(g => !g._destroyed && g._scene != null && !g._scene.IsAsset && !g._scene.Building).ToList();

        /// <summary>The live objects of the loaded scenes, then those kept across loads, depth first.</summary>
        internal static IEnumerable<GameObject> InHierarchyOrder()
            => _scenes.Where(s => !s.Building).Append(_ddol).SelectMany(Roots).SelectMany(Tree).ToList();

        internal static IEnumerable<T> FindObjectsOfType<T>() where T : Object
        {
            foreach (var go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T t) yield return t;
                foreach (var c in go._components.ToList())
                {
                    if (c is T tc && !c._destroyed && (!(c is Behaviour b) || b.enabled)) yield return tc;
                }
            }
        }

        static IEnumerable<Behaviour> Behaviours()
            => _objects.Where(g => Running(g) && g.activeInHierarchy)
                .SelectMany(g => g._components.OfType<Behaviour>())
                .Where(b => !b._destroyed && b.enabled && b._awoken)
                .ToList();

        static void RunStarts()
        {
            foreach (var b in Behaviours().Where(b => !b._started))
            {
                // A component whose Destroy is pending never starts.
                if (b._destroyed || _destroys.Contains(b) || !b.isActiveAndEnabled || b._started) continue;
                b._started = true;
                Invoke(b, "Start", null);
            }
        }

        static void Broadcast(string message)
        {
            foreach (var b in Behaviours().Where(b => b._started && Method(b.GetType(), message) != null))
            {
                if (!b._destroyed && b.isActiveAndEnabled) Invoke(b, message, null);
            }
        }

        internal static void Register(GameObject go) => _objects.Add(go);

        // ---- messages ----

        static MethodInfo Method(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && !x.IsAbstract)
                    .OrderBy(x => x.GetParameters().Length)
                    .FirstOrDefault();
                if (m != null) break;
            }
            return _methods[(type, name)] = m;
        }

        /// <summary>Calls a message method if the component has one; an exception is logged, as Unity does.</summary>
        internal static object Invoke(Component c, string name, object[] args)
        {
            if (!(c is MonoBehaviour)) return null;
            var m = Method(c.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            var callArgs = ps.Length == 0 ? null : ps.Select((p, i) => args != null && i < args.Length ? args[i] : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
            try { return m.Invoke(c, callArgs); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void ComponentAdded(Component c)
        {
            if (_copying > 0 || !Running(c.gameObject) || !c.gameObject.activeInHierarchy) return;
            Wake(c);
        }

        static void Wake(Component c)
        {
            if (c._destroyed) return;
            if (!c._awoken)
            {
                c._awoken = true;
                Invoke(c, "Awake", null);
            }
            if (c is Behaviour b && b.enabled && !b._enabledSent && !c._destroyed && c.gameObject.activeInHierarchy)
            {
                b._enabledSent = true;
                Invoke(c, "OnEnable", null);
            }
        }

        static void Sleep(Component c)
        {
            if (c is Behaviour b && b._enabledSent)
            {
                b._enabledSent = false;
                Invoke(c, "OnDisable", null);
            }
        }

        static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform._children.ToList())
            {
                foreach (var g in Tree(child.gameObject)) yield return g;
            }
        }

        static void Activate(GameObject root)
        {
            foreach (var go in Tree(root).ToList())
            {
                if (!go.activeInHierarchy || !Running(go)) continue;
                go._activated = true;
                foreach (var c in go._components.ToList()) Wake(c);
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (!Running(go) || _copying > 0) return;
            var now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            if (!now && wasActive)
            {
                foreach (var g in Tree(go).ToList())
                {
                    foreach (var c in g._components.ToList())
                    {
                        Sleep(c);
                        if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !Running(b.gameObject) || !b.gameObject.activeInHierarchy || _copying > 0) return;
            if (b.enabled) Wake(b);
            else Sleep(b);
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || obj._destroyed) return;
            // Destroying a Transform is silently ignored here; Unity refuses it too, but logs an
            // error.
            if (obj.GetType() == typeof(Transform) || obj is RectTransform) return;
            if (t > 0) _timedDestroys.Add((obj, Time.time + t));
            else if (!_destroys.Contains(obj)) _destroys.Add(obj);
        }

        static void EndOfFrame()
        {
            foreach (var due in _timedDestroys.Where(x => x.at <= Time.time).ToList())
            {
                _timedDestroys.Remove(due);
                _destroys.Add(due.obj);
            }
            while (_destroys.Count > 0)
            {
                var list = _destroys.ToList();
                _destroys.Clear();
                list.ForEach(DestroyNow);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj._destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var g in Tree(go).Reverse().ToList())
                {
                    foreach (var c in g._components.ToList()) RemoveComponent(c);
                    g._destroyed = true;
                    _objects.Remove(g);
                }
                go.transform.parent?._children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                RemoveComponent(c);
                c.gameObject?._components.Remove(c);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        static void RemoveComponent(Component c)
        {
            if (c._destroyed) return;
            Sleep(c);
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            if (c._awoken) Invoke(c, "OnDestroy", null);
            c._destroyed = true;
            try { c.OnRemoved(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object is silently skipped here; Unity also keeps only root objects across
            // loads, but logs a warning for a child.
            if (go == null || go.transform.parent != null) return;
            MoveToScene(go, _ddol);
        }

        internal static void MoveToScene(GameObject go, SceneData scene)
        {
            foreach (var g in Tree(go)) g._scene = scene;
        }

        // ---- scenes ----

        internal static AsyncOperation LoadScene(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            _sceneOps.Enqueue(() => DoLoad(name, mode, op));
            return op;
        }

        static void DoLoad(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in _scenes.ToList()) DoUnload(s, null);
            }
            var scene = NewScene(name);
            scene.Building = true;
            var prev = _building;
            _building = scene;
            try
            {
                if (SceneTable == null) throw new InvalidOperationException($"Scene '{name}' couldn't be loaded: no scene table");
                SceneTable(name);
            }
            catch (Exception e) { Debug.LogException(e); }
            finally { _building = prev; scene.Building = false; }
            if (mode == LoadSceneMode.Single || _active == null || !_scenes.Contains(_active)) _active = scene;
            foreach (var root in _objects.Where(g => g._scene == scene && g.transform.parent == null).ToList()) Activate(root);
            SceneManager.RaiseLoaded(new Scene(scene), mode);
            op.Complete();
        }

        internal static AsyncOperation UnloadScene(string name)
        {
            var op = new AsyncOperation();
            _sceneOps.Enqueue(() =>
            {
                // Unloading the last loaded scene goes ahead here; Unity refuses to unload the
                // last loaded scene.
                var scene = _scenes.FirstOrDefault(s => s.Name == name);
                if (scene == null) Debug.LogError($"Scene '{name}' is not loaded");
                else DoUnload(scene, op);
            });
            return op;
        }

        static void DoUnload(SceneData scene, AsyncOperation op)
        {
            foreach (var root in _objects.Where(g => g._scene == scene && g.transform.parent == null && !g._destroyed).ToList()) DestroyNow(root);
            scene.Loaded = false;
            _scenes.Remove(scene);
            if (_active == scene) _active = _scenes.FirstOrDefault();
            SceneManager.RaiseUnloaded(new Scene(scene));
            op?.Complete();
        }

        internal static IEnumerable<GameObject> Roots(SceneData scene)
            => _objects.Where(g => g._scene == scene && !g._destroyed && g.transform.parent == null).ToList();

        // ---- Instantiate ----

        internal static T Instantiate<T>(T original, Transform parent, bool worldSpace, Vector3? position = null, Quaternion? rotation = null) where T : Object
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                // A ScriptableObject clone gets every instance field here, private and
                // non-serialized ones included; Unity's Instantiate copies only serialized fields
                // and leaves the rest at their initial values.
                CopyFields(so, copy, new Dictionary<object, object>(), true);
                copy.name = so.name + "(Clone)";
                return (T)(Object)copy;
            }
            var source = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<object, object>();
            GameObject clone;
            _copying++;
            try
            {
                var prev = _forced;
                _forced = parent != null ? parent.gameObject._scene : (TargetScene.IsAsset ? _active : TargetScene);
                try { clone = CloneTree(source, map); }
                finally { _forced = prev; }
                foreach (var pair in map.ToList())
                {
                    // A stream trigger's subscribers stay with the original, as Unity copies only serialized fields.
                    if (pair.Key is Component oc && !(oc is Transform)) CopyFields(oc, pair.Value, map, IsStub(oc.GetType()) && !(oc is UniRx.Triggers.ObservableTriggerBase));
                }
                clone.name = source.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, worldSpace);
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            }
            finally { _copying--; }
            if (clone.activeInHierarchy && Running(clone)) Activate(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go._activeSelf = source._activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform sr && go.transform is RectTransform dr)
            {
                dr.sizeDelta = sr.sizeDelta;
                dr.anchorMin = sr.anchorMin;
                dr.anchorMax = sr.anchorMax;
                dr.pivot = sr.pivot;
            }
            foreach (var c in source._components.Where(c => !(c is Transform) && !c._destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = go;
                go._components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform._children.ToList())
            {
                var childClone = CloneTree(child.gameObject, map);
                childClone.transform.AttachTo(go.transform);
            }
            return go;
        }

        static readonly Assembly StubAssembly = typeof(Engine).Assembly;
        static bool IsStub(Type t) => t.Assembly == StubAssembly;

        static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (all || (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)))
                        yield return f;
                }
            }
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, bool all)
        {
            foreach (var f in Fields(from.GetType(), all)) f.SetValue(to, CopyValue(f.GetValue(from), map, all));
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool all)
        {
            switch (v)
            {
                case null: return null;
                case Object uo: return map.TryGetValue(uo, out var m) ? m : uo;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (var i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, all), i);
                    return arr;
            }
            var type = v.GetType();
            if (type.IsValueType) return v;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) list.Add(CopyValue(item, map, all));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                // A [Serializable] object reached twice in one clone maps to one shared copy here;
                // Unity's serializer stores such objects inline, so two fields that shared one
                // object end up with two separate copies.
                if (map.TryGetValue(v, out var done)) return done;
                var copy = Activator.CreateInstance(type, true);
                map[v] = copy;
                CopyFields(v, copy, map, false);
                return copy;
            }
            // Any other reference value, such as a Dictionary, is shared between the original and
            // the clone here; Unity does not serialize such types, so the clone's field keeps
            // whatever its initializer gives.
            return v;
        }

        // ---- serialized fields ----

        static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>
        {
            { typeof(UI.Graphic), typeof(UI.Image) },
            { typeof(UI.MaskableGraphic), typeof(UI.Image) },
            { typeof(UI.Selectable), typeof(UI.Button) },
            { typeof(Renderer), typeof(SpriteRenderer) },
            { typeof(Collider2D), typeof(BoxCollider2D) },
        };

        /// <summary>
        /// Fills the still-null serialized fields of a game component as Unity's serializer would:
        /// strings empty, lists and arrays empty, [Serializable] classes new, and engine objects a
        /// blank placeholder child named after the field. The game's own components, prefabs and
        /// data assets stay null: the scene table or a test sets them.
        /// </summary>
        internal static void FillSerializedFields(Component c)
        {
            if (IsStub(c.GetType()) || _copying > 0) return;
            foreach (var f in Fields(c.GetType(), false))
            {
                if (f.GetValue(c) != null) continue;
                var v = Blank(f.FieldType, f.Name, c.gameObject, 0);
                if (v != null) f.SetValue(c, v);
            }
        }

        static object Blank(Type type, string name, GameObject owner, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (!IsStub(type) || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
                if (Concrete.TryGetValue(type, out var concrete)) type = concrete;
                if (type.IsAbstract) return null;
                if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type))
                {
                    var prev = _forced;
                    _forced = owner._scene;
                    GameObject child;
                    try { child = new GameObject(name); }
                    finally { _forced = prev; }
                    // In Unity, an engine-object field left unassigned in the inspector stays
                    // null; here it gets this new child of the owner, which then appears in the
                    // owner's hierarchy and in object searches.
                    child.transform.SetParent(owner.transform, false);
                    if (type == typeof(GameObject)) return child;
                    if (typeof(UI.Selectable).IsAssignableFrom(type))
                    {
                        // As Unity makes a UI button: an Image to draw and click, and a Text child.
                        child.AddComponent<UI.Image>();
                        var label = new GameObject("Text", typeof(UI.Text));
                        label.transform.SetParent(child.transform, false);
                    }
                    return child.AddComponent(type);
                }
                return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
            }
            // Nested [Serializable] classes are filled only three levels deep here; Unity's
            // serializer goes down to a depth limit of 10.
            if (depth < 3 && type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var o = Activator.CreateInstance(type, true);
                foreach (var f in Fields(type, false))
                {
                    if (f.GetValue(o) != null || f.FieldType.IsValueType) continue;
                    var v = Blank(f.FieldType, f.Name, owner, depth + 1);
                    if (v != null) f.SetValue(o, v);
                }
                return o;
            }
            return null;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { _owner = owner };
            if (routine == null) { co._done = true; return co; }
            co._stack.Push(routine);
            owner._coroutines.Add(co);
            Advance(co);
            return co;
        }

        static bool Waiting(Coroutine co)
        {
            switch (co._current)
            {
                case WaitForSeconds _: return Time.time < co._waitUntil;
                case Coroutine other: return !other._done;
                case AsyncOperation op: return !op.isDone;
                // A null yield resumes in the next frame's coroutine pass after Update, as in
                // Unity; other yields not matched here resume the same way, whereas Unity gives
                // WaitForEndOfFrame and WaitForFixedUpdate their own points in the frame.
                default: return false;
            }
        }

        static void Advance(Coroutine co)
        {
            try
            {
                while (!co._done && co._stack.Count > 0)
                {
                    var top = co._stack.Peek();
                    if (!top.MoveNext())
                    {
                        co._stack.Pop();
                        continue;
                    }
                    var y = top.Current;
                    co._current = y;
                    if (y is WaitForSeconds w) co._waitUntil = Time.time + w._seconds;
                    if (y is IEnumerator nested)
                    {
                        co._stack.Push(nested);
                        continue;
                    }
                    return;
                }
            }
            catch (Exception e) { Debug.LogException(e); }
            co._done = true;
        }

        static void RunCoroutines()
        {
            foreach (var go in _objects.Where(g => Running(g) && g.activeInHierarchy).ToList())
            {
                foreach (var mb in go._components.OfType<MonoBehaviour>().ToList())
                {
                    mb._coroutines.RemoveAll(c => c._done);
                    foreach (var co in mb._coroutines.ToList())
                    {
                        if (!co._done && !mb._destroyed && !Waiting(co)) Advance(co);
                    }
                }
            }
        }
    }
}
