// Stand-in for Unity's example FractalNoise script: Musgrave's hybrid multifractal over Perlin noise.
using System;

public class FractalNoise
{
	readonly Perlin noise = new Perlin();
	readonly float lacunarity;
	readonly float octaves;
	// weight of each octave: frequency ^ -H
	readonly float[] exponents;

	public FractalNoise(float inH, float inLacunarity, float inOctaves)
	{
		lacunarity = inLacunarity;
		octaves = inOctaves;
		exponents = new float[(int)inOctaves + 1];
		float frequency = 1.0f;
		for (int i = 0; i < exponents.Length; i++)
		{
			exponents[i] = (float)Math.Pow(frequency, -inH);
			frequency *= lacunarity;
		}
	}

	public float HybridMultifractal(float x, float y, float offset)
	{
		float result = (noise.Noise(x, y, 0) + offset) * exponents[0];
		float weight = result;
		x *= lacunarity;
		y *= lacunarity;
		int i;
		for (i = 1; i < (int)octaves; i++)
		{
			if (weight > 1.0f)
				weight = 1.0f;
			float signal = (noise.Noise(x, y, 0) + offset) * exponents[i];
			result += weight * signal;
			weight *= signal;
			x *= lacunarity;
			y *= lacunarity;
		}
		// the fractional part of the octave count adds a part of one more octave
		result += (octaves - (int)octaves) * noise.Noise(x, y, 0) * exponents[i];
		return result;
	}
}
