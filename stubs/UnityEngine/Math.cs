// Stands in for the Unity engine's math: vectors, colours, Mathf, Random and animation curves.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 right
        {
            get { return new Vector2(1, 0); }
        }

        public float magnitude
        {
            get { return Mathf.Sqrt(x * x + y * y); }
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up
        {
            get { return new Vector3(0, 1, 0); }
        }

        public static Vector3 forward
        {
            get { return new Vector3(0, 0, 1); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        // The angle in degrees from one vector to another, its sign from the side of the axis.
        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
        {
            // This returns 0 only when a vector is exactly zero. Unity already returns 0 once this
            // product of lengths falls below a tiny epsilon.
            float lengths = Mathf.Sqrt((from.x * from.x + from.y * from.y + from.z * from.z) * (to.x * to.x + to.y * to.y + to.z * to.z));
            if (lengths == 0)
                return 0;
            float cos = Math.Clamp((from.x * to.x + from.y * to.y + from.z * to.z) / lengths, -1f, 1f);
            float angle = (float)Math.Acos(cos) * Mathf.Rad2Deg;
            float side = axis.x * (from.y * to.z - from.z * to.y) + axis.y * (from.z * to.x - from.x * to.z) + axis.z * (from.x * to.y - from.y * to.x);
            return side < 0 ? -angle : angle;
        }

        public override string ToString()
        {
            return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0); } }
        public static Color clear { get { return new Color(0, 0, 0, 0); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color cyan { get { return new Color(0, 1, 1); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public override string ToString()
        {
            return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180);
        public const float Rad2Deg = (float)(180 / Math.PI);

        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }

        public static float Max(params float[] values)
        {
            // An empty call throws here, unlike Unity, which returns 0.
            float max = values[0];
            foreach (float value in values)
                max = Max(max, value);
            return max;
        }

        public static float Abs(float f) { return f < 0 ? -f : f; }
        public static float Clamp01(float value) { return value < 0 ? 0 : value > 1 ? 1 : value; }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        // The shortest difference between two angles in degrees, within -180..180.
        public static float DeltaAngle(float current, float target)
        {
            // A difference such as -180 or -540 comes out as -180 here, while Unity gives 180 for
            // it.
            float delta = (target - current) % 360;
            if (delta > 180)
                delta -= 360;
            else if (delta < -180)
                delta += 360;
            return delta;
        }
    }

    // Seeded at each scene start, so that every run repeats exactly.
    public static class Random
    {
        /// <summary>
        /// For a given seed, System.Random gives other numbers than Unity's own generator would
        /// after Random.InitState with that seed.
        /// </summary>
        static System.Random generator = new System.Random(1);

        internal static void seed(int seed)
        {
            generator = new System.Random(seed);
        }

        // Never returns max.
        public static int Range(int min, int max)
        {
            return max > min ? generator.Next(min, max) : min;
        }

        // May return max.
        public static float Range(float min, float max)
        {
            return min + (max - min) * (generator.Next(1 << 24) / (float)((1 << 24) - 1));
        }
    }

    public class AnimationCurve
    {
        float time_start, value_start, time_end, value_end;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { time_start = timeStart, value_start = valueStart, time_end = timeEnd, value_end = valueEnd };
        }

        // Holds the end values outside the curve's time range.
        public float Evaluate(float time)
        {
            // With equal start and end times, Unity keeps a single key and returns valueStart at
            // every time. This stub returns valueEnd from that time on.
            if (time_end <= time_start)
                return time < time_end ? value_start : value_end;
            return Mathf.Lerp(value_start, value_end, (time - time_start) / (time_end - time_start));
        }
    }
}
