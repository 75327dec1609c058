// Stand-in for the Unity engine: sound, animation, particles, lights, cameras, renderers,
// materials and textures, written from the callers in src/. They keep the values they are given
// and do nothing else (nothing plays, nothing is drawn), except where the game reads a result
// back: texture pixels (the minimap and its fog), animator floats and the camera's projection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine.Audio;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        public AudioMixerGroup outputAudioMixerGroup;
        bool playing;

        // Nothing sounds, so a clip has no length: a looping clip plays until it is stopped or
        // paused, any other clip is over as soon as it starts.
        public bool isPlaying { get { return playing && loop; } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        public void UnPause() { playing = true; }
    }

    public class AnimationClip : Object
    {
    }

    public class AnimationState
    {
        public float speed = 1f;
        public float time;
        public float length;
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        readonly Dictionary<AnimationClip, AnimationState> states = new Dictionary<AnimationClip, AnimationState>();

        public void Play(string animation) { }

        // One state for the clip, as Unity's Animation lists a state per clip.
        public IEnumerator GetEnumerator()
        {
            List<AnimationState> list = new List<AnimationState>();
            if (clip != null)
            {
                if (!states.ContainsKey(clip)) states[clip] = new AnimationState();
                list.Add(states[clip]);
            }
            return list.GetEnumerator();
        }
    }

    public class AnimationCurve
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetTrigger(string name) { }
    }

    // Nothing is emitted, so a particle system is over as soon as it is played.
    public class ParticleSystem : Component
    {
        public bool isPlaying { get { return false; } }
        public bool isStopped { get { return true; } }

        public void Play() { }
        public void Stop() { }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public LightShadows shadows;
        public LightRenderMode renderMode;
    }

    public class Camera : Behaviour
    {
        // Unity's default view: a perspective camera, 60 degrees from the bottom to the top of
        // the screen, looking along its transform's forward axis.
        const float fieldOfView = 60f;

        public RenderTexture targetTexture;

        public void Render() { }

        // Screen points have y = 0 at the bottom of the screen and z = depth along the view.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        // Viewport points run 0..1 from the bottom left to the top right of the view.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = ToLocal(position - transform.position);
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float depth = local.z == 0f ? 1e-6f : local.z;
            return new Vector3(0.5f + local.x / (depth * tan * Aspect) * 0.5f, 0.5f + local.y / (depth * tan) * 0.5f, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (position.x / Screen.width * 2f - 1f) * tan * Aspect;
            float y = (position.y / Screen.height * 2f - 1f) * tan;
            Quaternion q = transform.rotation;
            return new Ray(q * new Vector3(x, y, 1f));
        }

        float Aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        // The vector v in the camera's own axes (right, up, forward).
        Vector3 ToLocal(Vector3 v)
        {
            Quaternion q = transform.rotation;
            return new Vector3(Vector3.Dot(v, q * new Vector3(1f, 0f, 0f)), Vector3.Dot(v, q * Vector3.up), Vector3.Dot(v, q * Vector3.forward));
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public ShadowCastingMode shadowCastingMode;
        public Material[] materials = new Material[] { new Material() };

        public Material material
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { if (materials.Length > 0) materials[0] = value; else materials = new Material[] { value }; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Mesh : Object
    {
        public Vector2[] uv = new Vector2[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        // Every material has a shader (Enemy_Control reads material.shader.name).
        public Shader shader = new Shader();
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset = Vector2.zero;
        public Vector2 mainTextureScale = Vector2.one;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { values[name + "_Offset"] = value; }
        public void SetTextureScale(string name, Vector2 value) { values[name + "_Scale"] = value; }
    }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode;

        // The pixels, row by row from the bottom row up.
        internal Color[] pixels;
        internal int w, h;

        public int width { get { return w; } }
        public int height { get { return h; } }

        internal void Resize(int width, int height)
        {
            w = width;
            h = height;
            pixels = new Color[width * height];
        }

        // The pixel at column x, row y (from the bottom); outside the texture the edge pixel.
        internal Color Pixel(int x, int y)
        {
            if (w == 0 || h == 0) return new Color(0f, 0f, 0f, 0f);
            x = Mathf.Clamp(x, 0, w - 1);
            y = Mathf.Clamp(y, 0, h - 1);
            return pixels[y * w + x];
        }
    }

    public class Texture2D : Texture
    {
        static Texture2D black;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        public static Texture2D blackTexture
        {
            get
            {
                if (black == null)
                {
                    black = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                    for (int i = 0; i < black.pixels.Length; i++) black.pixels[i] = Color.black;
                    black.name = "blackTexture";
                }
                return black;
            }
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < colors.Length && i < pixels.Length; i++) pixels[i] = colors[i].ToColor();
        }

        // The pixels are kept as they are set, so there is nothing to upload.
        public void Apply() { }

        // Copies the rect of the active render texture to this texture at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            if (rt == null) return;
            int sx = (int)source.x, sy = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int tx = destX + x, ty = destY + y;
                    if (tx < 0 || ty < 0 || tx >= w || ty >= h) continue;
                    pixels[ty * w + tx] = rt.Pixel(sx + x, sy + y);
                }
            }
        }

        // Takes the size and pixels of a PNG file (8-bit grey, RGB or RGBA, as EncodeToPNG writes
        // them); false, and the texture unchanged, for anything else.
        public bool LoadImage(byte[] data)
        {
            try
            {
                if (data.Length < 8 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71) return false;
                int width = 0, height = 0, channels = 0;
                MemoryStream idat = new MemoryStream();
                for (int at = 8; at + 8 <= data.Length; )
                {
                    int len = (int)ReadBigEndian(data, at);
                    string type = System.Text.Encoding.ASCII.GetString(data, at + 4, 4);
                    if (type == "IHDR")
                    {
                        width = (int)ReadBigEndian(data, at + 8);
                        height = (int)ReadBigEndian(data, at + 12);
                        int depth = data[at + 16], colorType = data[at + 17], interlace = data[at + 20];
                        channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 6 ? 4 : 0;
                        if (depth != 8 || interlace != 0 || channels == 0) return false;
                    }
                    else if (type == "IDAT") idat.Write(data, at + 8, len);
                    else if (type == "IEND") break;
                    at += 12 + len;
                }
                if (width <= 0 || height <= 0) return false;
                idat.Position = 0;
                MemoryStream raw = new MemoryStream();
                using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
                byte[] r = raw.ToArray();
                int stride = width * channels;
                byte[] prev = new byte[stride], line = new byte[stride];
                Color[] result = new Color[width * height];
                for (int row = 0; row < height; row++)
                {
                    int start = row * (stride + 1);
                    int filter = r[start];
                    for (int i = 0; i < stride; i++)
                    {
                        int a = i >= channels ? line[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                        int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                        int pred = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2
                            : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
                        line[i] = (byte)(r[start + 1 + i] + pred);
                    }
                    // PNG rows run from the top; the texture's rows from the bottom.
                    int y = height - 1 - row;
                    for (int x = 0; x < width; x++)
                    {
                        int o = x * channels;
                        Color32 c32 = channels == 1 ? new Color32(line[o], line[o], line[o], 255)
                            : new Color32(line[o], line[o + 1], line[o + 2], channels == 4 ? line[o + 3] : (byte)255);
                        result[y * width + x] = c32.ToColor();
                    }
                    byte[] swap = prev; prev = line; line = swap;
                }
                Resize(width, height);
                pixels = result;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static uint ReadBigEndian(byte[] b, int at)
        {
            return (uint)(b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]);
        }

        // The pixels as a PNG file (8-bit RGBA).
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[y * w + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            BigEndian(header, 0, (uint)w);
            BigEndian(header, 4, (uint)h);
            header[8] = 8;  // bits per channel
            header[9] = 6;  // RGBA
            PngChunk(png, "IHDR", header);
            PngChunk(png, "IDAT", z.ToArray());
            PngChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PngChunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            BigEndian(len, 0, (uint)data.Length);
            s.Write(len, 0, 4);
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            byte[] c = new byte[4];
            BigEndian(c, 0, ~crc);
            s.Write(c, 0, 4);
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }
    }

    public class RenderTexture : Texture
    {
        // The render texture that Graphics.DrawTexture draws into and ReadPixels reads from.
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            Resize(width, height);
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            Resize(width, height);
        }
    }

    // Drawing into render textures: only the copies and stamps that the minimap's fog makes.
    public static class Graphics
    {
        // Copies source over the whole of dest, scaled to fit.
        public static void Blit(Texture source, RenderTexture dest)
        {
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.pixels[y * dest.width + x] = source.Pixel(x * source.width / dest.width, y * source.height / dest.height);
        }

        // Stamps texture into screenRect of the active render texture, in the coordinates that
        // GL.LoadPixelMatrix set. Each channel keeps the brighter of the two colours, so a reveal
        // stamped over the fog keeps the earlier reveals (MinimapControl.UpdateFoW).
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat)
        {
            RenderTexture rt = RenderTexture.active;
            if (rt == null || texture == null || rt.width == 0 || rt.height == 0) return;
            float[] m = GL.matrix;
            float left = m[0], right = m[1], bottom = m[2], top = m[3];
            for (int y = 0; y < rt.height; y++)
            {
                // The centre of pixel row y (from the bottom) in the matrix's coordinates.
                float py = bottom + (top - bottom) * (y + 0.5f) / rt.height;
                float fy = (py - screenRect.y) / screenRect.height;
                if (fy < 0f || fy >= 1f) continue;
                for (int x = 0; x < rt.width; x++)
                {
                    float px = left + (right - left) * (x + 0.5f) / rt.width;
                    float fx = (px - screenRect.x) / screenRect.width;
                    if (fx < 0f || fx >= 1f) continue;
                    // The rect's top edge shows the texture's top row.
                    Color c = texture.Pixel((int)(fx * texture.width), texture.height - 1 - (int)(fy * texture.height));
                    Color o = rt.pixels[y * rt.width + x];
                    rt.pixels[y * rt.width + x] = new Color(Math.Max(o.r, c.r), Math.Max(o.g, c.g), Math.Max(o.b, c.b), Math.Max(o.a, c.a));
                }
            }
        }
    }

    public static class GL
    {
        // left, right, bottom, top of the drawing coordinates; the default is 0..1 both ways.
        internal static float[] matrix = { 0f, 1f, 0f, 1f };
        static readonly Stack<float[]> saved = new Stack<float[]>();

        public static void PushMatrix() { saved.Push(matrix); }

        public static void PopMatrix() { if (saved.Count > 0) matrix = saved.Pop(); }

        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
            matrix = new float[] { left, right, bottom, top };
        }
    }
}
