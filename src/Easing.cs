/*
 * Maps progress with an EasingType curve: EaseIn holds each curve, EaseOut mirrors it as 1 -
 * EaseIn(1 - t), and EaseInOut runs EaseIn at double speed on each half, scaled by 0.5.
 */
using System;
using UnityEngine;

/// <summary>
/// Maps linear progress 0..1 to eased progress 0..1.
/// </summary>
public static class Easing
{
	public static float EaseOut(float t, EasingType type)
	{
		return 1f - EaseIn(1f - t, type);
	}

	public static float EaseInOut(float t, EasingType type)
	{
		// With Quadratic at t = 0.25, the result is 0.5 * EaseIn(0.5) = 0.125; both halves give
		// 0.5 at t = 0.5.
		return t < 0.5f ? 0.5f * EaseIn(2f * t, type) : 1f - 0.5f * EaseIn(2f - 2f * t, type);
	}

	private static float EaseIn(float t, EasingType type)
	{
		switch (type)
		{
			case EasingType.Step:
				return t < 0.5f ? 0f : 1f;
			case EasingType.Linear:
				return t;
			case EasingType.Sine:
				return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
			default:
				// Quadratic to Quintic: powers 2 to 5.
				return Mathf.Pow(t, 2 + (int)type - (int)EasingType.Quadratic);
		}
	}
}
