/*
 * Computes, once per parameter t, the four cubic weights of a Hermite, Bezier or uniform B-spline
 * segment, either for position or for its derivative. Interpolate then forms the weighted sum of
 * four vectors, normalising it in tangent mode, so one instance serves any number of point sets at
 * the same t.
 */
using UnityEngine;

public struct rcSplineInterpolator
{
	/// <summary>
	/// Hermite expects start point, end point, start tangent and end tangent; Bezier and BSpline
	/// take four control points in order.
	/// </summary>
	public enum Type
	{
		Hermite,
		Bezier,
        BSpline
	};

	public enum Mode
	{
		Pos,
		Tangent,
	};

	/// <summary>
	/// t is expected in 0–1. Bezier at t = 0.5 gives 0.125, 0.375, 0.375, 0.125; BSpline at t = 0
	/// gives 1/6, 4/6, 1/6, 0, so that curve does not in general pass through its control points.
	/// </summary>
	public rcSplineInterpolator(Type zType, Mode zMode, float t)
	{
		float t2 = t * t;
		float t3 = t * t * t;

		blend1 = blend2 = blend3 = blend4 = 0.0f;
		tangent = false;

		if (zMode == Mode.Pos)
		{
			switch (zType)
			{
			default:
			case Type.Hermite:
				blend1 = 2 * t3 - 3 * t2 + 0 * t + 1;
				blend2 = -2 * t3 + 3 * t2 + 0 * t;
				blend3 = 1 * t3 - 2 * t2 + 1 * t;
				blend4 = 1 * t3 - 1 * t2 + 0 * t;
				break;
			case Type.Bezier:
				blend1 = -1 * t3 + 3 * t2 - 3 * t + 1;
				blend2 = 3 * t3 - 6 * t2 + 3 * t;
				blend3 = -3 * t3 + 3 * t2 + 0 * t;
				blend4 = 1 * t3 - 0 * t2 + 0 * t;
				break;
            case Type.BSpline:
                blend1 = (-1.0f / 6.0f) * t3 + (3.0f / 6.0f) * t2 - (3.0f / 6.0f) * t + (1.0f / 6.0f);
                blend2 = (3.0f / 6.0f) * t3 - (6.0f / 6.0f) * t2 + (0.0f / 6.0f) * t + (4.0f / 6.0f);
                blend3 = (-3.0f / 6.0f) * t3 + (3.0f / 6.0f) * t2 + (3.0f / 6.0f) * t + (1.0f / 6.0f);
                blend4 = (1.0f / 6.0f) * t3 + (0.0f / 6.0f) * t2 + (0.0f / 6.0f) * t + (0.0f / 6.0f);

                break;
			}
		}
		else if (zMode == Mode.Tangent)
		{
			// Tangent weights are the derivatives with respect to t of the position weights.
			tangent = true;

			switch (zType)
			{
			default:
			case Type.Hermite:
				blend1 = 6 * t2 - 6 * t;
				blend2 = -6 * t2 + 6 * t;
				blend3 = 3 * t2 - 4 * t + 1;
				blend4 = 3 * t2 - 2 * t;
				break;
			case Type.Bezier:
				blend1 = -3 * t2 + 6 * t - 3;
				blend2 = 9 * t2 - 12 * t + 3;
				blend3 = -9 * t2 + 6 * t + 0;
				blend4 = 3 * t2 - 0 * t + 0;
				break;
            case Type.BSpline:
                blend1 = (-3.0f / 6.0f) * t2 + (6.0f / 6.0f) * t - 3.0f / 6.0f;
                blend2 = (9.0f / 6.0f) * t2 - (12.0f / 6.0f) * t + 0.0f / 6.0f;
                blend3 = (-9.0f / 6.0f) * t2 + (6.0f / 6.0f) * t + 3.0f / 6.0f;
                blend4 = (3.0f / 6.0f) * t2 - (0.0f / 6.0f) * t + 0.0f / 6.0f;

                break;
			}
		}
	}

	public Vector3 Interpolate(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		Vector3 rVal = new Vector3(
			blend1 * p0.x + blend2 * p1.x + blend3 * p2.x + blend4 * p3.x,
			blend1 * p0.y + blend2 * p1.y + blend3 * p2.y + blend4 * p3.y,
			blend1 * p0.z + blend2 * p1.z + blend3 * p2.z + blend4 * p3.z
			);

		// Only the direction is kept for tangents; a zero sum stays zero.
		if (tangent)
		{
			rVal.Normalize();
		}

		return rVal;
	}

	/// <summary>
	/// All zero when the struct is built by its default constructor, so Interpolate then returns a
	/// zero vector.
	/// </summary>
	float blend1, blend2, blend3, blend4;
	bool tangent;
}
