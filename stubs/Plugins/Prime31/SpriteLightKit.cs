// Stand-in for the Prime31 Sprite Light Kit: the wave-function names and the light colour cycler component (it computes its wave, draws nothing).
using System;
using UnityEngine;

namespace Prime31
{
	/// <summary>Shapes a light's brightness can follow over time. Map data names them (read ignoring case).</summary>
	public enum SLKWaveFunctions
	{
		Sin,
		Triangle,
		Square,
		SawTooth,
		InvertedSawTooth,
		Random,
		PerlinNoise
	}

	/// <summary>
	/// Makes a sprite light flicker or pulse. The stand-in works out the wave value each frame,
	/// offset + amplitude * wave(phase + time * frequency), and keeps it in Value; the sprite's colour
	/// is left as the scripts set it, since nothing is drawn.
	/// </summary>
	public class SpriteLightColorCycler : MonoBehaviour
	{
		public SLKWaveFunctions waveFunction = SLKWaveFunctions.Sin;
		public float offset;
		public float amplitude = 1f;
		public float phase;
		public float frequency = 0.5f;

		static readonly System.Random sRandom = new System.Random(31);

		/// <summary>The wave value of the last frame.</summary>
		public float Value { get; private set; }

		void Update()
		{
			Value = offset + amplitude * Wave(waveFunction, phase + Time.time * frequency);
		}

		/// <summary>The wave at t (in cycles), between -1 and 1 (0 and 1 for the noises).</summary>
		public static float Wave(SLKWaveFunctions function, float t)
		{
			float cycle = t - (float)Math.Floor(t);
			switch (function)
			{
				case SLKWaveFunctions.Sin:
					return (float)Math.Sin(cycle * 2.0 * Math.PI);
				case SLKWaveFunctions.Triangle:
					return cycle < 0.5f ? 4f * cycle - 1f : 3f - 4f * cycle;
				case SLKWaveFunctions.Square:
					return cycle < 0.5f ? 1f : -1f;
				case SLKWaveFunctions.SawTooth:
					return 2f * cycle - 1f;
				case SLKWaveFunctions.InvertedSawTooth:
					return 1f - 2f * cycle;
				case SLKWaveFunctions.Random:
					lock (sRandom) return (float)sRandom.NextDouble();
				default:
					return SmoothNoise(t);
			}
		}

		/// <summary>A smooth value noise between 0 and 1: fixed values at whole numbers, eased in between.</summary>
		static float SmoothNoise(float t)
		{
			int i = (int)Math.Floor(t);
			float f = t - i;
			float ease = f * f * (3f - 2f * f);
			return Lattice(i) + (Lattice(i + 1) - Lattice(i)) * ease;
		}

		static float Lattice(int i)
		{
			unchecked
			{
				uint h = (uint)i * 2654435761u;
				h ^= h >> 15;
				h *= 2246822519u;
				h ^= h >> 13;
				return (h & 0xFFFFFF) / (float)0xFFFFFF;
			}
		}
	}
}
