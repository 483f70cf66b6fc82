// Stand-in for Unity's player loop: object lifecycle, messages, coroutines, cloning, scenes and prefabs, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        static Engine()
        {
            // The process culture is forced to invariant here, so number formatting and parsing
            // ignore the host locale. Unity leaves the culture as the system sets it.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
        }

        public static Action<string> Log = Console.WriteLine;
        public static bool QuitRequested { get; internal set; }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        internal static int building, defer;
        static readonly Dictionary<string, KeyValuePair<int, Action>> scenes = new Dictionary<string, KeyValuePair<int, Action>>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static string sceneName = "", pendingScene;
        internal static int sceneIndex = -1;
        static float fixedAcc;

        public static GameObject[] Roots { get { return objects.Where(g => g.transform.parent == null).ToArray(); } }
        public static IDictionary<string, object> Prefs { get { return PlayerPrefs.Data; } }

        public static void Reset()
        {
            foreach (GameObject g in objects) Forget(g);
            foreach (Object o in assets.Values) if (o is GameObject g) Forget(g); else if (o != null) o.destroyed = true;
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); doomed.Clear(); loads.Clear();
            scenes.Clear(); prefabBuilders.Clear(); assets.Clear();
            sceneName = ""; sceneIndex = -1; pendingScene = null; building = defer = 0; fixedAcc = 0; QuitRequested = false; Random.InitState(0);
            Time.Reset(); Input.Reset(); PlayerPrefs.Forget(); Physics2D.Reset();
        }
        static void Forget(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.comps) c.destroyed = true;
            foreach (Transform t in g.transform.children) Forget(t.go);
        }

        public static void RegisterScene(string name, int buildIndex, Action build) { scenes[name] = new KeyValuePair<int, Action>(buildIndex, build); }
        public static void LoadFirstScene() { LoadScene(SceneName(0)); }
        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build) { prefabBuilders[resourcesPath] = build; assets.Remove(resourcesPath); }

        internal static string SceneName(int index) { return scenes.Where(s => s.Value.Key == index).Select(s => s.Key).FirstOrDefault(); }
        internal static bool HasScene(string name)
        {
            if (name != null && scenes.ContainsKey(name)) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return false;
        }
        internal static void LoadScene(string name)
        {
            if (!HasScene(name)) return;
            foreach (GameObject g in Roots) if (!g.dontDestroy) DestroyNow(g);
            sceneName = name;
            sceneIndex = scenes[name].Key;
            defer++;
            try { scenes[name].Value(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { defer--; }
            foreach (GameObject g in Roots) if (g.Live) Activate(g);
            Log("scene loaded: " + name);
        }

        internal static GameObject Prefab(string path)
        {
            Object o;
            if (assets.TryGetValue(path, out o)) return o as GameObject;
            Func<GameObject> b;
            if (!prefabBuilders.TryGetValue(path, out b)) return null;
            building++;
            try { o = b(); }
            finally { building--; }
            assets[path] = o;
            return (GameObject)o;
        }

        public static void Frame(float dt)
        {
            Time.Advance(dt);
            Input.BeginFrame();
            behaviours.RemoveAll(b => b.destroyed);
            // Behaviours made by a Start start in this pass too, before the physics steps.
            while (behaviours.Any(b => !b.started && b.live && !b.destroyed))
                foreach (MonoBehaviour b in behaviours.ToArray()) StartIfDue(b);

            fixedAcc += Math.Min(Time.deltaTime, 1f / 3f);
            float frameDelta = Time.deltaTime;
            while (Time.fixedDeltaTime > 0 && fixedAcc >= Time.fixedDeltaTime)
            {
                fixedAcc -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && b.live && !b.destroyed) Send(b, "FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;

            foreach (MonoBehaviour b in behaviours.ToArray()) { StartIfDue(b); if (b.live && !b.destroyed) Send(b, "Update"); }
            foreach (Coroutine c in coroutines.ToArray()) if (Ready(c, false)) Step(c);
            // Animators advance by unscaled time here, so Time.timeScale does not slow them. In
            // Unity, an Animator in its default Normal update mode uses the scaled delta time.
            foreach (GameObject g in objects.ToArray())
                if (g.activeInHierarchy) foreach (Component c in g.comps.ToArray()) if (c is Animator a && a.enabled) a.Update(Time.unscaledDeltaTime);
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && b.live && !b.destroyed) Send(b, "LateUpdate");
            foreach (Coroutine c in coroutines.ToArray()) if (Ready(c, true)) Step(c);

            var due = doomed.Where(d => d.Value <= Time.time).ToArray();
            doomed.RemoveAll(d => d.Value <= Time.time);
            foreach (var d in due) DestroyNow(d.Key);
            foreach (AsyncOperation op in loads.ToArray())
            {
                if (op.progress < 0.9f) op.progress = 0.9f;
                else if (op.allowSceneActivation) { loads.Remove(op); LoadScene(op.scene); op.progress = 1f; op.isDone = true; }
            }
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadScene(s); }
            PlayerPrefs.Flush();
        }

        static void StartIfDue(MonoBehaviour b)
        {
            if (b.started || !b.live || b.destroyed) return;
            b.started = true;
            Send(b, "Start");
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour b in behaviours.ToArray()) if (!b.destroyed) Send(b, "OnApplicationPause", new object[] { paused });
            PlayerPrefs.Flush();
        }

        // ---- input, as the host feeds it ----
        public static void SetMouse(bool down) { Input.SetButton(down); }
        public static void SetMousePosition(Vector2 screenPosition) { Input.mousePosition = screenPosition; }
        public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }

        // ---- UI pointer events on an object (bubbling up to the first object that handles them) ----
        public static void PointerDown(GameObject g) { Pointer<IPointerDownHandler>(g, (h, e) => h.OnPointerDown(e)); }
        public static void PointerUp(GameObject g) { Pointer<IPointerUpHandler>(g, (h, e) => h.OnPointerUp(e)); }
        public static void Click(GameObject g)
        {
            PointerDown(g);
            PointerUp(g);
            Pointer<IPointerClickHandler>(g, (h, e) => h.OnPointerClick(e));
        }
        static void Pointer<T>(GameObject g, Action<T, PointerEventData> act) where T : class
        {
            if (g == null || !g.activeInHierarchy) { Log("pointer: " + (g == null ? "no object" : g.name + " is inactive")); return; }
            var e = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pointerPress = g };
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                var hs = t.gameObject.comps.Where(c => c is T && (!(c is Behaviour b) || b.enabled)).ToArray();
                if (hs.Length == 0) continue;
                foreach (Component c in hs)
                {
                    try { act((T)(object)c, e); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
                return;
            }
        }

        // ---- lifecycle ----
        internal static void ActiveChanged(GameObject g, bool was)
        {
            bool now = g.Live;
            if (!was && now) Activate(g);
            else if (was && !now) Deactivate(g);
        }
        internal static void Activate(GameObject g)
        {
            foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed && g.Live) mb.Wake();
            foreach (Transform t in g.transform.children.ToArray()) if (t.go.active && g.Live) Activate(t.go);
        }
        static void Deactivate(GameObject g)
        {
            foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); mb.Sleep(); }
            foreach (Transform t in g.transform.children.ToArray()) if (t.go.active) Deactivate(t.go);
        }

        internal static void DestroyLater(Object o, float t)
        {
            if ((object)o != null && !o.destroyed) doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t));
        }
        /// <summary>
        /// Destroying a Transform is silently ignored here. Unity refuses it with an error saying
        /// to destroy the GameObject instead.
        /// </summary>
        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.Live) Deactivate(g);
                Kill(g);
                if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
            }
            else if (o is Component c && !(o is Transform))
            {
                if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); mb.Sleep(); if (mb.woken) Send(mb, "OnDestroy"); }
                c.destroyed = true;
                if (c.go != null) c.go.comps.Remove(c);
            }
            else if (!(o is Component)) o.destroyed = true;
        }
        static void Kill(GameObject g)
        {
            foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour mb && mb.woken && !mb.destroyed) Send(mb, "OnDestroy");
            foreach (Transform t in g.transform.children.ToArray()) Kill(t.go);
            g.destroyed = true;
            foreach (Component c in g.comps) c.destroyed = true;
            objects.Remove(g);
        }

        // ---- messages: found by name on the runtime type, most-derived first, private ones included ----
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.Name == name && !x.IsGenericMethodDefinition).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[key] = m;
        }
        internal static void Send(MonoBehaviour b, string name, object[] args = null)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m != null) Call(b, m, args);
        }
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] a = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                    a[i] = args != null && i < args.Length ? ConvertArg(args[i], ps[i].ParameterType)
                        : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
                return m.Invoke(target, a);
            }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException ? e.InnerException : e); return null; }
        }
        static object ConvertArg(object v, Type t)
        {
            return v == null || t.IsInstanceOfType(v) || !(v is IConvertible) || !typeof(IConvertible).IsAssignableFrom(t) ? v : Convert.ChangeType(v, t);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (owner.go == null || owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = name };
            coroutines.Add(co);
            Step(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.owner == (object)owner && which(c)) { c.done = true; coroutines.Remove(c); }
        }
        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.done || c.owner.destroyed) return false;
            object w = c.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || c.stepFrame == Time.frameCount) return false;
            if (w is WaitForSeconds) return Time.time >= c.resumeAt;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }
        static void Step(Coroutine c)
        {
            c.stepFrame = Time.frameCount;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (c.done) return;
            if (!more)
            {
                c.done = true;
                coroutines.Remove(c);
                if (c.waiter != null && !c.waiter.done) Step(c.waiter);
                return;
            }
            object y = c.routine.Current;
            if (y is IEnumerator) y = StartCoroutine(c.owner, (IEnumerator)y, null);
            c.wait = y;
            if (y is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
            if (y is Coroutine && !((Coroutine)y).done) ((Coroutine)y).waiter = c;
        }

        // ---- Instantiate: clone a hierarchy, remapping references that point inside it ----
        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                // A non-GameObject object is copied member by member, so its lists and other
                // referenced objects stay shared with the original. Unity's Instantiate copies the
                // object's serialized data instead.
                var copy = (Object)Shallow(original);
                copy.id = Object.NextId();
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            defer++;
            GameObject root;
            try
            {
                root = CloneTree(src, parent, map);
                root.objName = src.objName + "(Clone)";
                foreach (var kv in map.ToArray()) if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
                if (placed) { root.transform.position = position; root.transform.rotation = rotation; }
            }
            finally { defer--; }
            if (root.Live) Activate(root);
            return (Object)map[original];
        }
        static GameObject CloneTree(GameObject s, Transform parent, Dictionary<object, object> map)
        {
            var d = new GameObject(s.objName) { tag = s.tag };
            d.active = s.active;
            Transform st = s.transform, dt = st is RectTransform ? d.SwapTransform(new RectTransform()) : d.transform;
            map[s] = d; map[st] = dt;
            dt.pos = st.pos; dt.rot = st.rot; dt.scale = st.scale;
            if (parent != null) { dt.parentT = parent; parent.children.Add(dt); }
            if (st is RectTransform) CopyFields(st, dt, map);
            foreach (Component c in s.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = d;
                d.comps.Add(n);
                map[c] = n;
            }
            foreach (Transform ch in st.children) CloneTree(ch.go, dt, map);
            return d;
        }
        // Engine bookkeeping lives in these types, or in [NonSerialized] fields; those are not copied.
        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            // Every instance field without [NonSerialized] is copied here, private ones included.
            // Unity's Instantiate copies only serialized fields, so a private field without
            // [SerializeField] keeps its initializer value in the clone.
            for (Type t = src.GetType(); t != null && t != typeof(object) && !engineBases.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(dst, Remap(f.GetValue(src), f.GetValue(dst), map, depth));
        }
        // Unity objects inside the clone map to their clones; lists, arrays and dictionaries are copied
        // element-wise; the game's [Serializable] classes are copied deep; delegates and other
        // references keep the clone's own (constructor-made) value when it has one.
        static object Remap(object v, object fresh, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            object m;
            if (v is Object) return map.TryGetValue(v, out m) ? m : v;
            Type t = v.GetType();
            if (t.IsValueType) return v;
            if (v is Delegate || depth > 8) return fresh;
            if (v is Array a)
            {
                Array n = (Array)a.Clone();
                if (a.Rank == 1 && !t.GetElementType().IsValueType) for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), null, map, depth + 1), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) n.Add(Remap(e, null, map, depth + 1));
                return n;
            }
            // Dictionaries are copied into the clone here. Unity does not serialize dictionaries,
            // so a clone made by Unity gets the value from the field initializer or constructor.
            if (v is IDictionary d && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var n = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d) n[Remap(e.Key, null, map, depth + 1)] = Remap(e.Value, null, map, depth + 1);
                return n;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                object n = Shallow(v);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            // When the clone has no value of its own, it shares the original's reference. A field
            // that Unity cannot serialize is never copied from the original in Unity.
            return fresh ?? v;
        }
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object Shallow(object o) { return memberwise.Invoke(o, null); }
    }
}
