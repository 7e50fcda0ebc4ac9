/*
 * Enumerates seven easing curve kinds, from an abrupt Step through Linear up to Quintic.
 */
using UnityEngine;

public enum EasingType
{
	Step,
	Linear,
	Sine,
	Quadratic,
	Cubic,
	Quartic,
	Quintic,
}
