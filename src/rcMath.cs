using System;
using UnityEngine;

public static class rcMath
{
	public struct Line
	{
		public Vector2 start;
		public Vector2 end;

		public Line(Vector2 start, Vector2 end)
		{
			this.start = start;
			this.end = end;
		}
	}

	private const float MilesPerMetre = 0.000621371f;

	public static float mToMiles(float metres)
	{
		return metres * MilesPerMetre;
	}

	/// <summary>
	/// Wraps v into [min, max): Wrap(2 - 5, 0, 180) == 177.
	/// </summary>
	public static int Wrap(int v, int min, int max)
	{
		int range = max - min;
		int r = (v - min) % range;
		return (r < 0 ? r + range : r) + min;
	}

	/// <summary>
	/// The closest point of the segment to point. True when the projection falls on the segment.
	/// </summary>
	public static bool ClosestPointOnLine2D(Line line, Vector2 point, out Vector2 closest)
	{
		float t = ProjectOnLine(line, point);
		closest = line.start + (line.end - line.start) * Mathf.Clamp01(t);
		return t >= 0f && t <= 1f;
	}

	/// <summary>
	/// The projection of point on the infinite line through the segment.
	/// </summary>
	public static void ClosestPointOnLine2D_NoLimit(Line line, Vector2 point, out Vector2 closest)
	{
		closest = line.start + (line.end - line.start) * ProjectOnLine(line, point);
	}

	private static float ProjectOnLine(Line line, Vector2 point)
	{
		Vector2 dir = line.end - line.start;
		return Vector2.Dot(point - line.start, dir) / dir.sqrMagnitude;
	}

	/// <summary>
	/// Direct3D clips z to 0..1 where OpenGL uses -1..1, so the z row is remapped there.
	/// </summary>
	public static Matrix4x4 FixProjectionMatrixForD3D(Matrix4x4 proj, bool isD3D)
	{
		if (isD3D)
		{
			for (int i = 0; i < 4; i++)
				proj[2, i] = 0.5f * (proj[2, i] + proj[3, i]);
		}
		return proj;
	}

	/// <summary>
	/// Flattens points onto the plane along lightDir (w 0 for a direction), keeping w at 1.
	/// </summary>
	public static void MatrixProjectOnPlane(Plane plane, Vector4 lightDir, out Matrix4x4 mat)
	{
		Vector4 p = new Vector4(plane.normal.x, plane.normal.y, plane.normal.z, plane.distance);
		float d = Vector4.Dot(p, lightDir);
		mat = Matrix4x4.identity;
		for (int row = 0; row < 4; row++)
		{
			for (int col = 0; col < 4; col++)
				mat[row, col] -= lightDir[row] * p[col] / d;
		}
	}
}
