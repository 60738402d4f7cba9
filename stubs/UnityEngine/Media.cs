// Stand-in for the Unity engine: WWW downloads, textures decoded with StbImageSharp, sprites,
// materials, renderers and the other scene components src/ reads, and the phone's camera.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine
{
    /// <summary>Starts at once in the background: http(s) through HttpClient, file:// from disk,
    /// jar:file://ARCHIVE!/ENTRY from inside a zip.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        byte[] data = new byte[0];
        string failure;
        Texture2D tex;

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        public string error { get { return done ? failure : null; } }
        public byte[] bytes { get { return data; } }
        public string text
        {
            get
            {
                string s = System.Text.Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
        public Texture2D texture { get { return tex ?? (tex = Texture2D.Decode(data)); } }

        public WWW(string url)
        {
            this.url = url;
            Task.Run(() => Load(url));
        }

        async Task Load(string u)
        {
            try
            {
                if (u.StartsWith("jar:file://"))
                {
                    string[] parts = u.Substring("jar:file://".Length).Split(new[] { '!' }, 2);
                    using (ZipArchive zip = ZipFile.OpenRead(parts[0]))
                    {
                        ZipArchiveEntry e = zip.GetEntry(parts[1].TrimStart('/'));
                        if (e == null) throw new FileNotFoundException("no entry " + parts[1]);
                        using (var ms = new MemoryStream()) { e.Open().CopyTo(ms); data = ms.ToArray(); }
                    }
                }
                else if (u.StartsWith("file://"))
                {
                    data = File.ReadAllBytes(u.Substring("file://".Length));
                }
                else
                {
                    using (HttpResponseMessage r = await client.GetAsync(u))
                    {
                        data = await r.Content.ReadAsByteArrayAsync();
                        if ((int)r.StatusCode >= 400) failure = (int)r.StatusCode + " " + r.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            done = true;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>Pixels in Unity's order: row 0 is the bottom row.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        /// <summary>
        /// The body is empty because SetPixels already stores the array that GetPixels reads. Unity
        /// needs Apply to upload pixel changes to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>JPEG or PNG bytes to a texture; bytes that are no image give an 8x8 texture, as Unity does.</summary>
        internal static Texture2D Decode(byte[] data)
        {
            try
            {
                ImageResult img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                var t = new Texture2D(img.Width, img.Height);
                for (int y = 0; y < img.Height; y++)
                    for (int x = 0; x < img.Width; x++)
                    {
                        int i = ((img.Height - 1 - y) * img.Width + x) * 4;
                        t.pixels[y * img.Width + x] = new Color(img.Data[i] / 255f, img.Data[i + 1] / 255f, img.Data[i + 2] / 255f, img.Data[i + 3] / 255f);
                    }
                return t;
            }
            catch (Exception)
            {
                return new Texture2D(8, 8);
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot argument is ignored and not stored, unlike Unity, which keeps it as the
        /// sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Color color = Color.white;

        public Material(string name) { this.name = name; }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float f; return floats.TryGetValue(name, out f) ? f : 0f; }
    }

    public class Renderer : Component
    {
        [NonSerialized] bool instanced;
        public Material sharedMaterial;

        /// <summary>The object's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    sharedMaterial = sharedMaterial == null ? new Material("Default-Material (Instance)") : new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    instanced = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; instanced = true; }
        }
    }

    public class Collider : Component { }
    public class Camera : Behaviour { }
    public class Canvas : Behaviour { public Camera worldCamera; }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Plays nothing and changes no state, unlike Unity's Animator, which switches to the named
        /// state.
        /// </summary>
        public void Play(string stateName) { }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Only logs the component's name, which is its game object's name, where Unity plays the
        /// clip.
        /// </summary>
        public void Play() { Debug.Log("[Sound] " + name); }
    }

    public struct WebCamDevice { }

    /// <summary>The phone's camera: its frames are the image the host names (webcam FILE), or a blank
    /// 640x480 frame when it names none.</summary>
    public class WebCamTexture : Texture
    {
        static Texture2D image;
        bool playing;

        /// <summary>The host's feed: the image file the camera sees, or null for none.</summary>
        public static void SetImage(string path)
        {
            image = path == null ? null : Texture2D.Decode(File.ReadAllBytes(path));
        }

        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public override int width { get { return image == null ? 640 : image.width; } }
        public override int height { get { return image == null ? 480 : image.height; } }
        public Color[] GetPixels()
        {
            if (image != null) return image.GetPixels();
            Color[] blank = new Color[width * height];
            for (int i = 0; i < blank.Length; i++) blank[i] = Color.white;
            return blank;
        }
        /// <summary>
        /// Fixed at 0, and the next property at false, where Unity reports the device's current
        /// rotation and mirroring.
        /// </summary>
        public int videoRotationAngle { get { return 0; } }
        public bool videoVerticallyMirrored { get { return false; } }
    }
}
