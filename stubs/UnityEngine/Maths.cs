// Stands in for UnityEngine's maths types: Vector2, Vector3, Quaternion, Mathf, Color, Rect,
// Keyframe/AnimationCurve and Random (seeded, so runs repeat).
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public float sqrMagnitude => x * x + y * y;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public float sqrMagnitude => x * x + y * y + z * z;
        public Vector3 normalized { get { var m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public bool Equals(Vector3 o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object o) => o is Vector3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        // Unity's order: around z, then x, then y.
        public static Quaternion Euler(float ex, float ey, float ez)
        {
            float h = Mathf.Deg2Rad * 0.5f;
            var qx = new Quaternion((float)Math.Sin(ex * h), 0, 0, (float)Math.Cos(ex * h));
            var qy = new Quaternion(0, (float)Math.Sin(ey * h), 0, (float)Math.Cos(ey * h));
            var qz = new Quaternion(0, 0, (float)Math.Sin(ez * h), (float)Math.Cos(ez * h));
            return qy * qx * qz;
        }
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

        public Vector3 eulerAngles
        {
            get
            {
                float r12 = 2 * (y * z - x * w), sx = Mathf.Clamp(-r12, -1, 1);
                double ax = Math.Asin(sx), ay, az;
                if (Math.Abs(sx) < 0.99999f)
                {
                    ay = Math.Atan2(2 * (x * z + y * w), 1 - 2 * (x * x + y * y));
                    az = Math.Atan2(2 * (x * y + z * w), 1 - 2 * (x * x + z * z));
                }
                else
                {
                    ay = Math.Atan2(-2 * (x * z - y * w), 1 - 2 * (y * y + z * z));
                    az = 0;
                }
                return new Vector3(Wrap(ax), Wrap(ay), Wrap(az));
            }
            set => this = Euler(value);
        }
        static float Wrap(double rad) { var d = (float)(rad * Mathf.Rad2Deg) % 360f; return d < 0 ? d + 360f : d; }

        public static Quaternion Inverse(Quaternion q) { var n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w; return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n); }
        static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            if (Dot(a, b) < 0) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            var q = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
            var m = (float)Math.Sqrt(Dot(q, q));
            return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float DeltaAngle(float current, float target) { var d = Repeat(target - current, 360f); return d > 180f ? d - 360f : d; }
        static float Repeat(float t, float length) => Clamp(t - (float)Math.Floor(t / length) * length, 0, length);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Vector2 position { get => new Vector2(x, y); set { x = value.x; y = value.y; } }
        public Vector2 size { get => new Vector2(width, height); set { width = value.x; height = value.y; } }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value, float inTangent, float outTangent)
        { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// A public array that callers can change in place here, whereas Unity's keys property
        /// returns a copy that has to be assigned back.
        /// </summary>
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; Array.Sort(this.keys, (p, q) => p.time.CompareTo(q.time)); }
        /// <summary>
        /// Equal times divide by zero here and give infinite or NaN tangents, whereas Unity returns
        /// a curve with a single key.
        /// </summary>
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
        { var s = (v1 - v0) / (t1 - t0); return new AnimationCurve(new Keyframe(t0, v0, 0, s), new Keyframe(t1, v1, s, 0)); }

        // Cubic Hermite between the two keys around t, clamped outside the keys.
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            if (t >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
            int i = 1;
            while (keys[i].time < t) i++;
            Keyframe k0 = keys[i - 1], k1 = keys[i];
            float dt = k1.time - k0.time, s = (t - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * dt * k0.outTangent
                 + (-2 * s3 + 3 * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
        }
    }

    public static class Random
    {
        /// <summary>
        /// Starts from the fixed seed 0 in every run here, whereas Unity seeds its generator
        /// differently at each start unless InitState is called.
        /// </summary>
        static System.Random rng = new System.Random(0);
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        /// <summary>
        /// NextDouble is below 1, so max itself is never returned here, whereas Unity's float Range
        /// can return max.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), a = Range(0f, 2 * Mathf.PI), r = Mathf.Sqrt(1 - z * z);
                return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
            }
        }
    }
}
