// Stand-in for Unity's built-in components and assets: Animator, AudioSource, Camera, renderers, particles, sprites, materials.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public bool IsName(string n) { return n == name || n == "Base Layer." + name; }
    }

    // States are given by the scene/prefab builder (AddState, MapState, defaultState); time runs unscaled.
    public class Animator : Behaviour
    {
        internal class State { public string name; public float length; public bool loop; public GameObject shows; }
        List<State> states = new List<State>();
        Dictionary<int, string> stateMap = new Dictionary<int, string>();
        Dictionary<string, string> boolMap = new Dictionary<string, string>();
        [NonSerialized] Dictionary<string, float> parameters = new Dictionary<string, float>();
        public string defaultState;
        public float speed = 1f;
        [NonSerialized] string current;
        [NonSerialized] float normalized;
        [NonSerialized] string next;

        // shows: an object the clip turns on when it starts and, unless it loops, off when it ends (scene objects only).
        public void AddState(string name, float length, bool loop = false, GameObject shows = null) { states.Add(new State { name = name, length = length, loop = loop, shows = shows }); }
        public void MapState(int value, string stateName) { stateMap[value] = stateName; }
        // A bool parameter whose setting takes the animator to that state at its next update, as a transition does.
        public void MapBool(string parameter, string stateName) { boolMap[parameter] = stateName; }
        /// <summary>
        /// A state name that was never added gets a one-second state made on the spot, whereas
        /// Unity does not play a state its controller lacks.
        /// </summary>
        State Find(string n) { return states.FirstOrDefault(s => s.name == n) ?? new State { name = n, length = 1f }; }
        string Current { get { return current ?? (current = defaultState ?? states.Select(s => s.name).FirstOrDefault() ?? ""); } }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (!float.IsNegativeInfinity(normalizedTime)) normalized = normalizedTime;
            else if (stateName != Current) normalized = 0;
            current = stateName;
            State s = Find(stateName);
            if (s.shows != null) s.shows.SetActive(true);
        }
        public void Update(float deltaTime)
        {
            if (next != null) { Play(next); next = null; }
            State s = Find(Current);
            if (s.length <= 0) return;
            bool running = normalized < 1;
            normalized += deltaTime * speed / s.length;
            if (running && normalized >= 1 && !s.loop && s.shows != null) s.shows.SetActive(false);
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { name = Current, normalizedTime = normalized };
        }

        public void SetInteger(string name, int value)
        {
            parameters[name] = value;
            string s;
            if (name == "state" && stateMap.TryGetValue(value, out s)) Play(s);
        }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { float v; return parameters.TryGetValue(name, out v) ? v : 0f; }
        public void SetBool(string name, bool value)
        {
            parameters[name] = value ? 1 : 0;
            string s;
            if (value && boolMap.TryGetValue(name, out s)) next = s;
        }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second unless its length is set internally, whereas in Unity the
        /// length comes from the clip's audio data.
        /// </summary>
        public float length { get; internal set; } = 1f;
    }

    // Plays in unscaled time; a non-looping clip stops by itself once its length has passed.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        [NonSerialized] bool playing, paused;
        [NonSerialized] float start, pausedAt;

        public void Play() { PlayDelayed(0); }
        public void PlayDelayed(float delay) { playing = true; paused = false; start = Time.unscaledTime + delay; }
        public void Stop() { playing = paused = false; }
        public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.unscaledTime; } }
        public void UnPause() { if (paused) { paused = false; start += Time.unscaledTime - pausedAt; } }
        public bool isPlaying
        {
            get { return playing && !paused && isActiveAndEnabled && clip != null && (loop || Time.unscaledTime - start < clip.length); }
        }
    }

    public class AudioListener : Behaviour { }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f, fieldOfView = 60f;

        // The first enabled camera tagged MainCamera on an active object.
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.objects)
                    if (g.tag == "MainCamera" && g.activeInHierarchy)
                        foreach (Component c in g.comps) if (c is Camera cam && cam.enabled && !cam.destroyed) return cam;
                return null;
            }
        }
        /// <summary>
        /// Always the screen's ratio here, whereas Unity lets a script set a camera's aspect.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // Half the view's height at distance z in front of the camera.
        float HalfHeight(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
        Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z);
            Vector3 local = new Vector3((v.x * 2 - 1) * h * aspect, (v.y * 2 - 1) * h, v.z);
            return transform.position + transform.rotation * local;
        }
        Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z)); }
        public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material() { }
        public Material(Material source) { colors = new Dictionary<string, Color>(source.colors); name = source.name; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string propertyName, Color c) { colors[propertyName] = c; }
        public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
    }

    public class Texture : Object
    {
        public int width = 64, height = 64;
    }
    public class Texture2D : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture = new Texture2D();
        public float pixelsPerUnit = 100f;
        public Rect rect { get { return new Rect(0, 0, texture.width, texture.height); } }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
    }

    public class Renderer : Component
    {
        Material sharedMaterial = new Material();
        [NonSerialized] Material own;
        // Like Unity, .material gives the renderer its own copy of the shared material on first use.
        public Material material { get { return own ?? (own = sharedMaterial = new Material(sharedMaterial)); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class ParticleSystem : Component
    {
        bool playing, paused;
        /// <summary>
        /// Stays true until Stop is called, whereas in Unity a non-looping particle system stops
        /// playing by itself once its duration has passed and its particles have died.
        /// </summary>
        public bool isPlaying { get { return playing && !paused; } }
        IEnumerable<ParticleSystem> Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
        public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) { p.playing = true; p.paused = false; } }
        public void Pause(bool withChildren = true) { foreach (var p in Systems(withChildren)) if (p.playing) p.paused = true; }
        public void Stop(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.playing = p.paused = false; }
    }
}
