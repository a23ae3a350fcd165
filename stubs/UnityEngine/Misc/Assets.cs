// Stand-in for UnityEngine's asset types (Texture, Texture2D, Sprite, Material, Shader, Font, AudioClip, AssetBundle): state only, nothing is decoded or drawn.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, ETC_RGB4 = 34, ETC2_RGBA8 = 47, ASTC_4x4 = 48 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public class Texture : Object
    {
        protected int w, h;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public Vector2 texelSize => new Vector2(w == 0 ? 0 : 1f / w, h == 0 ? 0 : 1f / h);
    }

    public sealed class Texture2D : Texture
    {
        byte[] encoded;
        Color32[] pixels;
        public TextureFormat format { get; private set; }
        public bool alphaIsTransparency { get; set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { w = width; h = height; format = textureFormat; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }
        /// <summary>
        /// Each call returns a new blank 4x4 texture whose pixels are neither white nor black,
        /// unlike Unity, which returns one shared texture filled with that colour.
        /// </summary>
        public static Texture2D whiteTexture => new Texture2D(4, 4);
        public static Texture2D blackTexture => new Texture2D(4, 4);

        // Reads the size from a PNG or JPEG header and keeps the bytes; the image itself is never decoded.
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            encoded = (byte[])data.Clone(); pixels = null;
            if (ImageSize(data, out int iw, out int ih)) { w = iw; h = ih; return true; }
            w = 8; h = 8; return false;
        }
        public bool LoadRawTextureData(byte[] data) { encoded = null; pixels = null; return data != null; }
        public void LoadRawTextureData(IntPtr data, int size) { }
        static bool ImageSize(byte[] d, out int iw, out int ih)
        {
            iw = ih = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
            {
                iw = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19]; ih = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return iw > 0 && ih > 0;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte m = d[i + 1]; int len = (d[i + 2] << 8) | d[i + 3];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) { ih = (d[i + 5] << 8) | d[i + 6]; iw = (d[i + 7] << 8) | d[i + 8]; return iw > 0 && ih > 0; }
                    i += 2 + len;
                }
            }
            return false;
        }
        /// <summary>
        /// This stub returns the bytes last given to LoadImage, or an empty array, and ignores any
        /// pixel edits, unlike Unity, which encodes the current pixels.
        /// </summary>
        public byte[] EncodeToPNG() => encoded != null ? (byte[])encoded.Clone() : new byte[0];
        public byte[] EncodeToJPG() => EncodeToPNG();
        public byte[] EncodeToJPG(int quality) => EncodeToPNG();
        /// <summary>
        /// This stub returns the loaded file bytes rather than pixel data in the texture's format.
        /// </summary>
        public byte[] GetRawTextureData() => EncodeToPNG();
        Color32[] Px() => pixels ??= new Color32[Math.Max(0, w * h)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) Px()[y * w + x] = c; }
        public Color GetPixel(int x, int y) => x >= 0 && y >= 0 && x < w && y < h ? (Color)Px()[y * w + x] : Color.clear;
        public void SetPixels(Color[] colors) { var p = Px(); for (int i = 0; i < p.Length && i < colors.Length; i++) p[i] = colors[i]; }
        public void SetPixels32(Color32[] colors) { var p = Px(); Array.Copy(colors, p, Math.Min(p.Length, colors.Length)); }
        public Color[] GetPixels() { var p = Px(); var r = new Color[p.Length]; for (int i = 0; i < p.Length; i++) r[i] = p[i]; return r; }
        public Color32[] GetPixels32() => (Color32[])Px().Clone();
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { w = width; h = height; pixels = null; return true; }
        public void Compress(bool highQuality) { }
    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        /// <summary>
        /// The bounds stay centred on the origin whatever the pivot, unlike Unity, where the pivot
        /// shifts them.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public Sprite() { texture = new Texture2D(2, 2); rect = new Rect(0, 0, 2, 2); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            if (texture == null) return null;
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border, name = texture.name };
        }
    }

    public sealed class Shader : Object
    {
        public Shader() { }
        Shader(string n) { name = n; }
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // Any name gives a shader, created on first use, unlike Unity, which returns null for
            // a shader it cannot find.
            lock (known) { if (!known.TryGetValue(name, out var s) || s == null) known[name] = s = new Shader(name); return s; }
        }
        public static int PropertyToID(string name) => name == null ? 0 : name.GetHashCode();
        /// <summary>
        /// This stub always reports true, whether or not the hardware could run the shader.
        /// </summary>
        public bool isSupported => true;
        public int renderQueue => 2000;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var kv in source.props) props[kv.Key] = kv.Value;
            keywords.UnionWith(source.keywords);
        }
        T Get<T>(string n, T def) => n != null && props.TryGetValue(n, out var v) && v is T t ? t : def;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        /// <summary>
        /// This stub is true only for names set on this material, unlike Unity, which asks the
        /// shader whether it declares the property.
        /// </summary>
        public bool HasProperty(string n) => n != null && props.ContainsKey(n);
        public void SetFloat(string n, float v) => props[n] = v;
        public float GetFloat(string n) => Get(n, 0f);
        public void SetInt(string n, int v) => props[n] = (float)v;
        public int GetInt(string n) => (int)Get(n, 0f);
        public void SetColor(string n, Color v) => props[n] = v;
        public Color GetColor(string n) => Get(n, Color.white);
        public void SetVector(string n, Vector4 v) => props[n] = v;
        public Vector4 GetVector(string n) => Get(n, Vector4.zero);
        public void SetTexture(string n, Texture v) => props[n] = v;
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetTextureOffset(string n, Vector2 v) => props[n + "_ST.offset"] = v;
        public Vector2 GetTextureOffset(string n) => Get(n + "_ST.offset", Vector2.zero);
        public void SetTextureScale(string n, Vector2 v) => props[n + "_ST.scale"] = v;
        public Vector2 GetTextureScale(string n) => Get(n + "_ST.scale", Vector2.one);
        public void EnableKeyword(string k) => keywords.Add(k);
        public void DisableKeyword(string k) => keywords.Remove(k);
        public bool IsKeywordEnabled(string k) => keywords.Contains(k);
        public void CopyPropertiesFromMaterial(Material m) { if (m == null) return; foreach (var kv in m.props) props[kv.Key] = kv.Value; }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
        public bool dynamic => true;
        public int fontSize { get; set; } = 16;
        public string[] fontNames { get; set; } = new string[0];
        public static event Action<Font> textureRebuilt;
        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
        /// <summary>
        /// This stub always reports true, unlike Unity, which checks the font's glyphs.
        /// </summary>
        public bool HasCharacter(char c) => true;
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontSize = size };
    }

    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public sealed class AudioClip : Object
    {
        float[] data;
        public AudioClip() { samples = 44100; }  // a blank clip is one second of silence
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        /// <summary>
        /// This stub always reports Loaded, even for a clip whose data Unity would still be loading
        /// or would fail to load.
        /// </summary>
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public bool preloadAudioData => true;
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = Math.Max(1, channels), frequency = frequency, data = new float[Math.Max(0, lengthSamples * Math.Max(1, channels))] };
        public bool SetData(float[] d, int offsetSamples) { if (data == null || d == null) return false; Array.Copy(d, 0, data, Math.Min(offsetSamples * channels, data.Length), Math.Min(d.Length, data.Length - Math.Min(offsetSamples * channels, data.Length))); return true; }
        public bool GetData(float[] d, int offsetSamples) { if (data == null || d == null) return false; int o = Math.Min(offsetSamples * channels, data.Length); Array.Copy(data, o, d, 0, Math.Min(d.Length, data.Length - o)); return true; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets => asset != null ? new[] { asset } : new Object[0];
    }
    public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }

    // No bundle ships: a file that exists opens as a bundle whose assets are placeholders (as Resources gives); a missing file gives null.
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly Dictionary<(string, Type), Object> assets = new Dictionary<(string, Type), Object>();
        AssetBundle() { }
        static AssetBundle Open(string name) { var b = new AssetBundle { name = name }; lock (loaded) loaded.Add(b); return b; }
        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);
        public static AssetBundle LoadFromFile(string path, uint crc) => LoadFromFile(path, crc, 0);
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset) => path != null && File.Exists(path) ? Open(Path.GetFileName(path)) : null;
        public static AssetBundle LoadFromMemory(byte[] binary) => LoadFromMemory(binary, 0);
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc) => binary != null && binary.Length > 0 ? Open("memory") : null;
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => Done(new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) });
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => Done(new AssetBundleCreateRequest { assetBundle = LoadFromMemory(binary) });
        static T Done<T>(T op) where T : AsyncOperation { op.isDone = true; op.progress = 1f; return op; }
        public static AssetBundle[] GetAllLoadedAssetBundles() { lock (loaded) return loaded.ToArray(); }
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (var b in GetAllLoadedAssetBundles()) b.Unload(unloadAllObjects); }
        public bool isStreamedSceneAssetBundle => false;
        /// <summary>
        /// This stub always gives false and an empty name list, unlike Unity, which reports the
        /// bundle's contents.
        /// </summary>
        public bool Contains(string name) => false;
        public string[] GetAllAssetNames() => new string[0];
        public string[] GetAllScenePaths() => new string[0];
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            if (name == null || type == null) return null;
            if (assets.TryGetValue((name, type), out var o) && o) return o;
            // This stub loads from Resources, with the name's extension removed, unlike Unity,
            // which loads from the bundle's own contents.
            o = Resources.Load(Path.ChangeExtension(name, null), type);
            if (o != null) assets[(name, type)] = o;
            return o;
        }
        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetAsync<T>(string name) => LoadAssetAsync(name, typeof(T));
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => Done(new AssetBundleRequest { asset = LoadAsset(name, type) });
        /// <summary>
        /// This stub always gives an empty array, unlike Unity, which returns every asset in the
        /// bundle.
        /// </summary>
        public Object[] LoadAllAssets() => new Object[0];
        public T[] LoadAllAssets<T>() where T : Object => new T[0];
        public Object[] LoadAllAssets(Type type) => (Object[])Array.CreateInstance(type, 0);
        public void Unload(bool unloadAllLoadedObjects) { lock (loaded) loaded.Remove(this); assets.Clear(); }
    }
}
