// Stand-in for UnityEngine.Mathf and UnityEngine.Random: float maths and a seeded xorshift generator.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Float maths wrapping System.Math with float casts, plus a static random generator. The angle
    /// helpers reduce differences with Repeat into the range -180 to 180 before stepping, and the
    /// short SmoothDamp overloads read Time.deltaTime. Random holds one xorshift128 state shared by
    /// all its members and guarded by a lock. That state is seeded from the tick count until
    /// InitState or the state setter replaces it, and each draw advances it. value keeps 23 bits
    /// scaled so that both 0 and 1 can come out. Range, the circle and sphere samplers, rotation
    /// and ColorHSV all take their draws from that one stream.
    /// </summary>
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float NegativeInfinity = float.NegativeInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static readonly float Epsilon = float.Epsilon;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Tan(float f) => (float)Math.Tan(f);
        public static float Asin(float f) => (float)Math.Asin(f);
        public static float Acos(float f) => (float)Math.Acos(f);
        public static float Atan(float f) => (float)Math.Atan(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int v) => Math.Abs(v);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Min(params float[] v) { if (v.Length == 0) return 0; float m = v[0]; foreach (var f in v) if (f < m) m = f; return m; }
        public static int Min(params int[] v) { if (v.Length == 0) return 0; int m = v[0]; foreach (var f in v) if (f < m) m = f; return m; }
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Max(params float[] v) { if (v.Length == 0) return 0; float m = v[0]; foreach (var f in v) if (f > m) m = f; return m; }
        public static int Max(params int[] v) { if (v.Length == 0) return 0; int m = v[0]; foreach (var f in v) if (f > m) m = f; return m; }
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Exp(float p) => (float)Math.Exp(p);
        public static float Log(float f, float p) => (float)Math.Log(f, p);
        public static float Log(float f) => (float)Math.Log(f);
        public static float Log10(float f) => (float)Math.Log10(f);
        public static float Ceil(float f) => (float)Math.Ceiling(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Round(float f) => (float)Math.Round(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
        public static float LerpAngle(float a, float b, float t) { float d = Repeat(b - a, 360f); if (d > 180f) d -= 360f; return a + d * Clamp01(t); }
        public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
        public static float MoveTowards(float cur, float target, float maxDelta) => Math.Abs(target - cur) <= maxDelta ? target : cur + Sign(target - cur) * maxDelta;
        public static float MoveTowardsAngle(float cur, float target, float maxDelta) { float d = DeltaAngle(cur, target); if (-maxDelta < d && d < maxDelta) return target; return MoveTowards(cur, cur + d, maxDelta); }
        public static float DeltaAngle(float cur, float target) { float d = Repeat(target - cur, 360f); if (d > 180f) d -= 360f; return d; }
        public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); t = -2f * t * t * t + 3f * t * t; return to * t + from * (1f - t); }
        public static float SmoothDamp(float cur, float target, ref float vel, float smoothTime) => SmoothDamp(cur, target, ref vel, smoothTime, Infinity, Time.deltaTime);
        public static float SmoothDamp(float cur, float target, ref float vel, float smoothTime, float maxSpeed) => SmoothDamp(cur, target, ref vel, smoothTime, maxSpeed, Time.deltaTime);
        public static float SmoothDamp(float cur, float target, ref float vel, float smoothTime, float maxSpeed, float dt)
        {
            smoothTime = Max(0.0001f, smoothTime); float om = 2f / smoothTime, x = om * dt, e = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float ch = cur - target, orig = target, maxCh = maxSpeed * smoothTime; ch = Clamp(ch, -maxCh, maxCh); target = cur - ch;
            float tmp = (vel + om * ch) * dt; vel = (vel - om * tmp) * e; float r = target + (ch + tmp) * e;
            if (orig - cur > 0f == r > orig) { r = orig; vel = (r - orig) / dt; }
            return r;
        }
        public static float Repeat(float t, float len) => Clamp(t - Floor(t / len) * len, 0f, len);
        public static float PingPong(float t, float len) { t = Repeat(t, len * 2f); return len - Math.Abs(t - len); }
        public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
        public static bool IsPowerOfTwo(int v) => v > 0 && (v & (v - 1)) == 0;
        public static int NextPowerOfTwo(int v) { int p = 1; while (p < v) p <<= 1; return p; }
        public static int ClosestPowerOfTwo(int v) { int n = NextPowerOfTwo(v), p = n >> 1; return v - p < n - v ? Math.Max(p, 1) : n; }
    }

    public static class Random
    {
        public struct State { internal uint s0, s1, s2, s3; }
        static State st = Seeded(Environment.TickCount);
        static State Seeded(int seed)
        {
            var s = new State { s0 = (uint)seed };
            s.s1 = 1812433253u * s.s0 + 1; s.s2 = 1812433253u * s.s1 + 1; s.s3 = 1812433253u * s.s2 + 1;
            return s;
        }
        static readonly object gate = new object();
        static uint Next()
        {
            lock (gate)
            {
                uint t = st.s0 ^ (st.s0 << 11); st.s0 = st.s1; st.s1 = st.s2; st.s2 = st.s3;
                st.s3 = st.s3 ^ (st.s3 >> 19) ^ t ^ (t >> 8);
                return st.s3;
            }
        }
        public static void InitState(int seed) { lock (gate) st = Seeded(seed); }
        [Obsolete] public static int seed { get => (int)st.s0; set => InitState(value); }
        public static State state { get { lock (gate) return st; } set { lock (gate) st = value; } }
        public static float value => (Next() & 0x7FFFFFu) / 8388607f;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max < min) { long span = (long)min - max; return (int)(min - (long)(Next() % (ulong)span)); }
            return (int)(min + (long)(Next() % (ulong)((long)max - min)));
        }
        public static Vector2 insideUnitCircle { get { float a = value * 2f * Mathf.PI, r = Mathf.Sqrt(value); return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a)); } }
        public static Vector3 insideUnitSphere { get { var v = onUnitSphere; return v * (float)Math.Cbrt(value); } }
        public static Vector3 onUnitSphere { get { float z = Range(-1f, 1f), a = value * 2f * Mathf.PI, r = Mathf.Sqrt(1f - z * z); return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z); } }
        public static Quaternion rotation => Quaternion.Euler(value * 360f, value * 360f, value * 360f);
        public static Color ColorHSV() => Color.HSVToRGB(value, value, value);
    }
}
