// Part of the engine stand-in (UnityEngine): the engine's shared pseudo-random generator.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Random, this class has no state, rotation, rotationUniform or ColorHSV
    /// members.
    /// </summary>
    public static class Random
    {
        private const int UnitSteps = 1 << 24;

        private static readonly object s_Lock = new object();
        private static System.Random s_Generator = new System.Random();

        /// <summary>
        /// Reseeds a System.Random, so a given seed yields a different sequence here than the same
        /// seed gives in Unity.
        /// </summary>
        public static void InitState(int seed)
        {
            lock (s_Lock)
            {
                s_Generator = new System.Random(seed);
            }
        }

        public static float value
        {
            get
            {
                lock (s_Lock)
                {
                    return s_Generator.Next(UnitSteps + 1) / (float)UnitSteps;
                }
            }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            lock (s_Lock)
            {
                if (minInclusive < maxExclusive)
                {
                    return (int)(minInclusive + s_Generator.NextInt64((long)maxExclusive - minInclusive));
                }
                return (int)(minInclusive - s_Generator.NextInt64((long)minInclusive - maxExclusive));
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * Mathf.PI;
                float radius = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = value * 2f * Mathf.PI;
                float ring = Mathf.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(Mathf.Cos(angle) * ring, Mathf.Sin(angle) * ring, z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                float radius = (float)Math.Pow(value, 1.0 / 3.0);
                return onUnitSphere * radius;
            }
        }
    }
}
