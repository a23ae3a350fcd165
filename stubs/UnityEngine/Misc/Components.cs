// Stand-in for UnityEngine's rendering, physics and camera components: they keep the state the code reads back and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        bool instanced;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// True whenever the renderer is enabled and its object is active in the hierarchy, while
        /// in Unity this is true only when some camera actually renders it.
        /// </summary>
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        /// <summary>
        /// A box of zero size at the transform's position, where Unity's bounds enclose the
        /// rendered mesh or sprite.
        /// </summary>
        public Bounds bounds => new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
        public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set { shared = new[] { value }; instanced = false; } }
        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = value != null ? (Material[])value.Clone() : new Material[0]; instanced = false; } }
        // As the engine does, the first read of material/materials gives this renderer its own copies.
        public Material material
        {
            get { Instance(); return shared.Length > 0 ? shared[0] : null; }
            set { shared = new[] { value }; instanced = true; }
        }
        public Material[] materials
        {
            get { Instance(); return (Material[])shared.Clone(); }
            set { shared = value != null ? (Material[])value.Clone() : new Material[0]; instanced = true; }
        }
        void Instance()
        {
            if (instanced) return;
            instanced = true;
            if (shared.Length == 0) shared = new[] { new Material((Shader)null) };
            for (int i = 0; i < shared.Length; i++)
                if (shared[i] != null) shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
        }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// Zero-size box at the transform's position, unlike Unity, where a collider's bounds
        /// enclose its shape in world space.
        /// </summary>
        public Bounds bounds => new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
    }
    public class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; }

    public struct LayerMask
    {
        int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };
        static readonly string[] builtin = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        static readonly Dictionary<string, int> named = new Dictionary<string, int>();
        // Unknown names get the next free user layer (8..31), so that each name keeps one number.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int b = Array.IndexOf(builtin, layerName); if (b >= 0) return b;
            lock (named)
            {
                if (named.TryGetValue(layerName, out int l)) return l;
                // Unity returns -1 for any name that is not set up in the project's layer
                // settings; here only a new name that arrives after 24 others have claimed layers
                // gets -1.
                if (named.Count >= 24) return -1;
                return named[layerName] = 8 + named.Count;
            }
        }
        public static string LayerToName(int layer)
        {
            if (layer >= 0 && layer < builtin.Length && builtin[layer] != null) return builtin[layer];
            lock (named) foreach (var kv in named) if (kv.Value == layer) return kv.Key;
            return "";
        }
        public static int GetMask(params string[] layerNames) { int m = 0; foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }

    public struct Ray
    {
        Vector3 o, d;
        public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
        public Vector3 origin { get => o; set => o = value; }
        public Vector3 direction { get => d; set => d = value.normalized; }
        public Vector3 GetPoint(float distance) => o + d * distance;
    }
    public struct RaycastHit
    {
        /// <summary>
        /// Always null here and cannot be set, whereas in Unity a hit from a physics query gives
        /// the collider it struck and that collider's transform.
        /// </summary>
        public Collider collider => null;
        public Transform transform => null;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    // No screen is drawn: the screen maps onto the camera's view rectangle as an orthographic camera of this size would.
    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();
        public Camera() { lock (all) all.Add(this); }
        public static Camera main { get { lock (all) { all.RemoveAll(c => c == null); foreach (var c in all) if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c; } return null; } }
        public static Camera current => main;
        public static Camera[] allCameras { get { lock (all) { all.RemoveAll(c => c == null); return all.FindAll(c => c.isActiveAndEnabled).ToArray(); } } }
        public static int allCamerasCount => allCameras.Length;
        /// <summary>
        /// These defaults differ from a new Unity camera, which is perspective with
        /// orthographicSize 5 and clip planes at 0.3 and 1000.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 1f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = -10f;
        public float farClipPlane { get; set; } = 10f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Depth;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect { get => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); set => rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        /// <summary>
        /// The setter ignores its value, so the aspect always follows pixelRect; in Unity, setting
        /// aspect overrides it until ResetAspect.
        /// </summary>
        public float aspect { get => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; set { } }
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; }
        Vector3 Pos => transform != null ? transform.position : Vector3.zero;
        public Vector3 ViewportToWorldPoint(Vector3 v) { float hh = orthographicSize, hw = hh * aspect; var p = Pos; return new Vector3(p.x + (v.x * 2f - 1f) * hw, p.y + (v.y * 2f - 1f) * hh, p.z + v.z); }
        public Vector3 WorldToViewportPoint(Vector3 w) { float hh = orthographicSize, hw = hh * aspect; var p = Pos; return new Vector3(hw == 0 ? 0 : ((w.x - p.x) / hw + 1f) / 2f, hh == 0 ? 0 : ((w.y - p.y) / hh + 1f) / 2f, w.z - p.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { var r = pixelRect; return new Vector3(r.width == 0 ? 0 : (s.x - r.x) / r.width, r.height == 0 ? 0 : (s.y - r.y) / r.height, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(s), transform != null ? transform.forward : Vector3.forward);
        public Ray ViewportPointToRay(Vector3 v) => new Ray(ViewportToWorldPoint(v), transform != null ? transform.forward : Vector3.forward);
        /// <summary>
        /// Does nothing, where Unity renders this camera once.
        /// </summary>
        public void Render() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { w = width; h = height; }
        public static RenderTexture active { get; set; }
        public bool Create() => true;
        public void Release() { }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2 }
    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }

    // Particles are never simulated: the system only tracks play state and time, and stops after its duration unless looping.
    // With playOnAwake it counts as started when first asked, unless the code played or stopped it before.
    public class ParticleSystem : Component
    {
        bool playing, paused, touched; float started;
        void Wake() { if (touched) return; touched = true; if (onAwake) { playing = true; started = Time.time; } }
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem p) { ps = p; }
            public float duration { get => ps.dur; set => ps.dur = value; }
            public bool loop { get => ps.looping; set => ps.looping = value; }
            public bool playOnAwake { get => ps.onAwake; set => ps.onAwake = value; }
            public float simulationSpeed { get => ps.simSpeed; set => ps.simSpeed = value; }
            public ParticleSystemStopAction stopAction { get => ps.stopAct; set => ps.stopAct = value; }
        }
        internal float dur = 5f, simSpeed = 1f; internal bool looping = true, onAwake = true; internal ParticleSystemStopAction stopAct;
        public MainModule main => new MainModule(this);
        public float duration => dur;
        public bool loop { get => looping; set => looping = value; }
        public bool playOnAwake { get => onAwake; set => onAwake = value; }
        public float time => Woke().playing ? Time.time - started : 0f;
        /// <summary>
        /// Always 0, while Unity counts the live particles.
        /// </summary>
        public int particleCount => 0;
        public bool isPlaying { get { Wake(); if (playing && !looping && !paused && Time.time - started >= dur) playing = false; return playing && !paused; } }
        public bool isPaused => Woke().paused;
        ParticleSystem Woke() { Wake(); return this; }
        public bool isStopped => !isPlaying && !paused;
        public bool isEmitting => isPlaying;
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren) => isPlaying || (withChildren && Kids(ps => ps.isPlaying));
        bool Kids(Func<ParticleSystem, bool> f) { foreach (var c in GetComponentsInChildren<ParticleSystem>(true)) if (c != this && f(c)) return true; return false; }
        void Each(bool withChildren, Action<ParticleSystem> a) { if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>(true)) a(c); else a(this); }
        public void Play() => Play(true);
        public void Play(bool withChildren) => Each(withChildren, p => { p.touched = true; if (!p.paused) p.started = Time.time; p.playing = true; p.paused = false; });
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Each(withChildren, p => { p.touched = true; p.playing = false; p.paused = false; });
        /// <summary>
        /// The stop behavior is ignored, so StopEmitting also ends play at once; in Unity it stops
        /// emitting but leaves live particles to finish.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior b) => Stop(withChildren);
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) => Each(withChildren, p => { p.Wake(); p.paused = p.playing; });
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren) { }
        public void Simulate(float t, bool withChildren, bool restart) { }
        public void Emit(int count) { }
    }
    public class ParticleSystemRenderer : Renderer { }
}
