// Stand-in for Unity's object model: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal int id = NextId();
        internal static int NextId() { return ++lastId; }
        internal bool destroyed;
        internal string objName = "";

        public string name
        {
            get { Component c = this as Component; return c != null ? (c.go != null ? c.go.objName : "") : objName; }
            set { Component c = this as Component; if (c == null) objName = value; else if (c.go != null) c.go.objName = value; }
        }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return id; }
        public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }

        // Unity's fake null: a destroyed object equals null and converts to false.
        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null, bn = (object)b == null;
            if (an && bn) return true;
            if (bn) return a.destroyed;
            if (an) return b.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

        public static Object Instantiate(Object original) { return Engine.Clone(original, null, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static void Destroy(Object obj, float t = 0f) { Engine.DestroyLater(obj, t); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        /// <summary>
        /// A child object here marks its whole root hierarchy to survive scene loads, while Unity
        /// applies DontDestroyOnLoad only to root GameObjects and logs a warning when given a
        /// child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.go;
            if (g != null) g.transform.root.gameObject.dontDestroy = true;
        }
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject g in Engine.objects)
                if (g.activeInHierarchy) foreach (Component c in g.comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool active = true, asset, dontDestroy;
        Transform tr;
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the Tag Manager.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            objName = name;
            asset = Engine.building > 0;
            tr = new Transform();
            tr.go = this;
            comps.Add(tr);
            if (!asset) Engine.objects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !destroyed && (tr.parentT == null || tr.parentT.go.activeInHierarchy); } }
        internal bool Live { get { return !asset && Engine.defer == 0 && activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            bool was = Live;
            active = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { rc.m_Type0, rc.m_Type1 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            if (t == typeof(RectTransform)) return tr is RectTransform ? tr : SwapTransform(new RectTransform());
            if (t == typeof(Transform)) return tr;
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            comps.Add(c);
            if (Live && c is MonoBehaviour mb) mb.Wake();
            return c;
        }

        internal Transform SwapTransform(Transform n)
        {
            Transform o = tr;
            n.go = this; n.pos = o.pos; n.rot = o.rot; n.scale = o.scale; n.parentT = o.parentT; n.children = o.children;
            if (o.parentT != null) o.parentT.children[o.parentT.children.IndexOf(o)] = n;
            foreach (Transform c in n.children) c.parentT = n;
            comps[0] = tr = n;
            o.destroyed = true;
            return n;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type t) { foreach (Component c in comps) if (t.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
        public T[] GetComponents<T>() { return comps.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type t) { return comps.Where(c => t.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type t, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            Component c = GetComponent(t);
            if (c != null) return c;
            foreach (Transform ch in tr.children) if ((c = ch.go.GetComponentInChildren(t, includeInactive)) != null) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false)
        {
            var r = new List<Component>();
            Collect(t, includeInactive, r);
            return r.ToArray();
        }
        void Collect(Type t, bool inactive, List<Component> r)
        {
            if (!inactive && !activeInHierarchy) return;
            r.AddRange(GetComponents(t));
            foreach (Transform ch in tr.children) ch.go.Collect(t, inactive, r);
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type t)
        {
            for (Transform p = tr; p != null; p = p.parentT)
            {
                Component c = p.go.activeInHierarchy ? p.go.GetComponent(t) : null;
                if (c != null) return c;
            }
            return null;
        }
        /// <summary>
        /// Here every behaviour gets the message even when the object is inactive, and nothing is
        /// logged when no behaviour has the method. Unity does not send messages to inactive
        /// objects, and by default it logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in comps.ToArray()) if (c is MonoBehaviour mb) Engine.Send(mb, methodName, value == null ? null : new[] { value });
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go != null ? go.transform : null; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
    }

    public class Transform : Component
    {
        internal Vector3 pos, scale = Vector3.one;
        internal Quaternion rot = Quaternion.identity;
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return pos; } set { pos = value; } }
        public Quaternion localRotation { get { return rot; } set { rot = Quaternion.Normalized(value); } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }
        public Vector3 localEulerAngles { get { return rot.eulerAngles; } set { rot = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return parentT == null ? pos : parentT.TransformPoint(pos); }
            set { pos = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? rot : parentT.rotation * rot; }
            set { rot = Quaternion.Normalized(parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value); }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// Here the scale is a per-axis product of the parent chain's scales that ignores rotation.
        /// Unity derives lossyScale from the world matrix, so the two can differ under a rotated
        /// parent with non-uniform scale.
        /// </summary>
        public Vector3 lossyScale { get { return parentT == null ? scale : Vector3.Scale(parentT.lossyScale, scale); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = pos + rot * Vector3.Scale(scale, p);
            return parentT == null ? v : parentT.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rot) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - pos);
            return new Vector3(Div(v.x, scale.x), Div(v.y, scale.y), Div(v.z, scale.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public void Translate(Vector3 t) { position += rotation * t; }
        public void Rotate(Vector3 eulers) { localRotation = rot * Quaternion.Euler(eulers); }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        /// <summary>
        /// This is internal here, while Unity's Transform.root is public.
        /// </summary>
        internal Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == this || (p != null && p.IsChildOf(this))) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            bool was = go.Live;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                scale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.ActiveChanged(go, was);
        }

        // Path of child names ("a/b"); inactive children are found too.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string n in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == n);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        Vector2 ParentSize { get { RectTransform p = parentT as RectTransform; return p != null ? p.rect.size : new Vector2(Screen.width, Screen.height); } }
        // The pivot's position from the anchor reference point, kept in localPosition as Unity does.
        Vector2 AnchorRef
        {
            get
            {
                RectTransform p = parentT as RectTransform;
                if (p == null) return Vector2.zero;
                Rect r = p.rect;
                return new Vector2(r.x + r.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x), r.y + r.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y));
            }
        }
        /// <summary>
        /// This is private here, while Unity's RectTransform.anchoredPosition is public.
        /// </summary>
        Vector2 anchoredPosition
        {
            get { return (Vector2)pos - AnchorRef; }
            set { Vector2 a = AnchorRef; pos = new Vector3(value.x + a.x, value.y + a.y, pos.z); }
        }
        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                Vector2 s = new Vector2(sizeDelta.x + (anchorMax.x - anchorMin.x) * ps.x, sizeDelta.y + (anchorMax.y - anchorMin.y) * ps.y);
                return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
            }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }
    }

    public class Behaviour : Component
    {
        bool en = true;
        public bool enabled
        {
            get { return en; }
            set
            {
                if (en == value) return;
                en = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb == null || go == null || !go.Live || !mb.woken) return;
                if (value) mb.Wake(); else mb.Sleep();
            }
        }
        public bool isActiveAndEnabled { get { return en && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool woken, started, live;

        internal void Wake()
        {
            if (!woken) { woken = true; Engine.behaviours.Add(this); Engine.Send(this, "Awake"); }
            if (enabled && !live && !destroyed && go.Live) { live = true; Engine.Send(this, "OnEnable"); }
        }
        internal void Sleep() { if (live) { live = false; Engine.Send(this, "OnDisable"); } }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name); return null; }
            object r = Engine.Call(this, m, value == null ? null : new[] { value });
            return r is IEnumerator e ? Engine.StartCoroutine(this, e, methodName) : null;
        }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Only two required types are held here. Unity's attribute also has a third field and a
        /// three-type constructor.
        /// </summary>
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}
