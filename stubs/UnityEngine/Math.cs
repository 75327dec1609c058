// Stand-in for the Unity engine: the math value types (vectors, rotations, rects, colours, random
// numbers, layers), written from the callers in src/. Real arithmetic; Random starts from a fixed
// seed, so a run repeats exactly.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }

        internal float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

        public Vector2 normalized
        {
            get
            {
                float m = magnitude;
                return m > 1e-5f ? new Vector2(x / m, y / m) : zero;
            }
        }

        public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }

        // Equal when closer than a hair, so positions that went through float arithmetic compare.
        public static bool operator ==(Vector2 a, Vector2 b) { Vector2 d = a - b; return d.x * d.x + d.y * d.y < 1e-10f; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public override bool Equals(object other) { return other is Vector2 && x == ((Vector2)other).x && y == ((Vector2)other).y; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ")"; }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

        internal float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        public Vector3 normalized { get { return Normalize(this); } }

        public static Vector3 Normalize(Vector3 v)
        {
            float m = v.magnitude;
            return m > 1e-5f ? v / m : zero;
        }

        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

        internal static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        // Equal when closer than a hair, so positions that went through float arithmetic compare.
        public static bool operator ==(Vector3 a, Vector3 b) { Vector3 d = a - b; return Dot(d, d) < 1e-10f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object other) { return other is Vector3 && x == ((Vector3)other).x && y == ((Vector3)other).y && z == ((Vector3)other).z; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

        public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")"; }
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;
    }

    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y) { this.x = x; this.y = y; }

        public static float Distance(Vector2Int a, Vector2Int b)
        {
            float dx = a.x - b.x, dy = a.y - b.y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        public static Vector2Int operator +(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x + b.x, a.y + b.y); }
        public static Vector2Int operator -(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x - b.x, a.y - b.y); }
        public static Vector2Int operator /(Vector2Int a, int d) { return new Vector2Int(a.x / d, a.y / d); }
        public static bool operator ==(Vector2Int a, Vector2Int b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(Vector2Int a, Vector2Int b) { return !(a == b); }
        public override bool Equals(object other) { return other is Vector2Int && this == (Vector2Int)other; }
        public override int GetHashCode() { return x * 73856093 ^ y * 19349663; }

        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Quaternion
    {
        internal float x;
        internal float y;
        internal float z;
        internal float w;

        internal Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        // Turns by the given degrees about z, then about x, then about y (world axes).
        public static Quaternion Euler(float x, float y, float z)
        {
            return Multiply(Multiply(AngleAxis(y, Vector3.up), AngleAxis(x, new Vector3(1f, 0f, 0f))), AngleAxis(z, Vector3.forward));
        }

        // The angles in degrees (0..360) that Euler turns back into this rotation.
        public Vector3 eulerAngles
        {
            get
            {
                float sx = 2f * (w * x - y * z);
                float ax, ay, az;
                if (Math.Abs(sx) > 0.99999f)
                {
                    // Looking straight up or down: the z turn is folded into y.
                    ax = (float)Math.Asin(Math.Max(-1f, Math.Min(1f, sx)));
                    ay = (float)Math.Atan2(2f * (w * y - x * z), 1f - 2f * (y * y + z * z));
                    az = 0f;
                }
                else
                {
                    ax = (float)Math.Asin(sx);
                    ay = (float)Math.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y));
                    az = (float)Math.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z));
                }
                return new Vector3(Wrap360(ax * Mathf.Rad2Deg), Wrap360(ay * Mathf.Rad2Deg), Wrap360(az * Mathf.Rad2Deg));
            }
        }

        static float Wrap360(float a)
        {
            a %= 360f;
            return a < 0f ? a + 360f : a;
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            if (n == Vector3.zero) return identity;
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = (float)Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        // The rotation whose forward (z) axis points along forward, with its y axis as near to
        // up as it can be.
        public static Quaternion LookRotation(Vector3 forward, Vector3 up)
        {
            Vector3 f = forward.normalized;
            // A zero or near-zero forward gives identity here without any message, whereas Unity
            // also returns identity but logs a warning that the viewing vector is zero.
            if (f == Vector3.zero) return identity;
            Vector3 r = Vector3.Cross(up, f).normalized;
            if (r == Vector3.zero)
            {
                // up is along forward: any side axis will do.
                r = Vector3.Cross(Math.Abs(f.y) < 0.9f ? Vector3.up : new Vector3(1f, 0f, 0f), f).normalized;
            }
            Vector3 u = Vector3.Cross(f, r);
            // Rotation matrix with the columns r, u, f turned into a quaternion.
            float m00 = r.x, m01 = u.x, m02 = f.x;
            float m10 = r.y, m11 = u.y, m12 = f.y;
            float m20 = r.z, m21 = u.z, m22 = f.z;
            float trace = m00 + m11 + m22;
            Quaternion q;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            else if (m00 > m11 && m00 > m22)
            {
                float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
                q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            else if (m11 > m22)
            {
                float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
                q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            else
            {
                float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
                q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
            }
            return q;
        }

        // Turns from a towards b along the shorter way; t is held to 0..1.
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            float wa, wb;
            if (dot > 0.9995f)
            {
                wa = 1f - t;
                wb = t;
            }
            else
            {
                double theta = Math.Acos(dot);
                double sin = Math.Sin(theta);
                wa = (float)(Math.Sin((1f - t) * theta) / sin);
                wb = (float)(Math.Sin(t * theta) / sin);
            }
            Quaternion q = new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        // The rotation b followed by the rotation a.
        static Quaternion Multiply(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        // The vector v turned by the rotation q.
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }
    }

    public struct Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        internal const float Rad2Deg = (float)(180.0 / Math.PI);

        public static int Abs(int value) { return Math.Abs(value); }

        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }

        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Log(float f, float p) { return (float)Math.Log(f, p); }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public float xMin { get { return x; } }
        public float yMin { get { return y; } }

        public Vector2 size
        {
            get { return new Vector2(width, height); }
            set { width = value.x; height = value.y; }
        }

        // The left and top edges are inside, the right and bottom edges are not.
        public bool Contains(Vector2 point)
        {
            return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
        }

        public bool Contains(Vector3 point) { return Contains(new Vector2(point.x, point.y)); }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color yellow { get { return new Color(1f, 1f, 0f, 1f); } }
        public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color grey { get { return gray; } }

        public static Color operator +(Color p, Color q) { return new Color(p.r + q.r, p.g + q.g, p.b + q.b, p.a + q.a); }
        public static Color operator *(Color p, Color q) { return new Color(p.r * q.r, p.g * q.g, p.b * q.b, p.a * q.a); }
        public static Color operator *(Color p, float f) { return new Color(p.r * f, p.g * f, p.b * f, p.a * f); }
        /// <summary>
        /// Each channel is compared exactly here, unlike Unity, whose Color equality goes through
        /// Vector4 and so also counts two colours a tiny distance apart as equal.
        /// </summary>
        public static bool operator ==(Color p, Color q) { return p.r == q.r && p.g == q.g && p.b == q.b && p.a == q.a; }
        public static bool operator !=(Color p, Color q) { return !(p == q); }
        public override bool Equals(object other) { return other is Color && this == (Color)other; }
        public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
    }

    public struct Color32
    {
        internal byte r;
        internal byte g;
        internal byte b;
        internal byte a;

        internal Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Color32(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        internal Color ToColor()
        {
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        static byte ToByte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }
    }

    // One generator for the whole run, started from a fixed seed, so a run repeats exactly.
    public static class Random
    {
        static System.Random generator = new System.Random(12345);

        // Starts the sequence again, as a new run does.
        internal static void Reset() { generator = new System.Random(12345); }

        // A number from 0 to 1, both ends included.
        public static float value { get { return (float)(generator.Next(0, 16777217) / 16777216.0); } }

        // An int from min up to but not including max (min when max is not above min).
        public static int Range(int min, int max)
        {
            return max > min ? generator.Next(min, max) : min;
        }

        // A float from min to max, both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }
    }

    public struct LayerMask
    {
        int value;

        // The layers named in src/: 8 floor (the tile map and height casts hit 1 << 8), 9 walls
        // (the full colliders that block sight, throws and chain jumps), 14 obstacles, 16 the
        // trigger colliders (CreateTiles casts 1 << 16), 19 the tiles where no enemy spawns
        // (CreateTiles casts 1 << 19 for them).
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "FloorCol", 8 }, { "WallCol", 9 }, { "ObstacleCol", 14 }, { "TriggerCol", 16 }, { "noEnemySpawn", 19 }
        };

        /// <summary>
        /// Only the five names in the table resolve here and any other name gives -1, whereas Unity
        /// looks the name up among all layers defined in the project's settings.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            int layer;
            return layers.TryGetValue(layerName, out layer) ? layer : -1;
        }

        public static implicit operator LayerMask(int mask) { LayerMask m; m.value = mask; return m; }
        public static implicit operator int(LayerMask mask) { return mask.value; }
    }
}
