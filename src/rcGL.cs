/*
 * Every vertex takes the colour last given to Color. Each of the two materials is built once from
 * inline shader text and reused. Cube and CubeWire share one corner table, where bits of the
 * corner index pick its offsets.
 */
using System;
using UnityEngine;

/// <summary>
/// Immediate-mode debug drawing over GL: Begin, a material, then colours, lines and cubes, then
/// End. Each shape is its own GL.Begin/GL.End, so the material may be set after Begin.
/// </summary>
public static class rcGL
{
	private static Material solidColor;
	private static Material solidColorZTestOff;
	private static Color currentColor = UnityEngine.Color.white;

	// Corner i of a cube has x, y and z from bits 0, 1 and 2.
	private static readonly int[] cubeFaces = { 0, 1, 3, 2, 4, 6, 7, 5, 0, 4, 5, 1, 2, 3, 7, 6, 0, 2, 6, 4, 1, 5, 7, 3 };

	public static void Begin(bool ortho2D = false)
	{
		// End's PopMatrix restores the matrices saved here, so every Begin needs a matching End;
		// LoadOrtho switches to screen coordinates running 0..1 across the screen.
		GL.PushMatrix();
		if (ortho2D)
			GL.LoadOrtho();
	}

	public static void End()
	{
		GL.PopMatrix();
	}

	public static void SetMaterialSolidColor()
	{
		if (solidColor == null)
			solidColor = CreateMaterial("LEqual");
		// SetPass binds the material for the GL calls that follow, so it has to come before the
		// shapes it should colour.
		solidColor.SetPass(0);
	}

	public static void SetMaterialSolidColorZTestOff()
	{
		if (solidColorZTestOff == null)
			solidColorZTestOff = CreateMaterial("Always");
		solidColorZTestOff.SetPass(0);
	}

	public static void Color(Color color)
	{
		currentColor = color;
	}

	public static void Line(Vector3 from, Vector3 to)
	{
		GL.Begin(GL.LINES);
		GL.Color(currentColor);
		GL.Vertex(from);
		GL.Vertex(to);
		GL.End();
	}

	public static void Cube(Vector3 pos, Vector3 size, bool center)
	{
		// Quaternion.identity keeps the solid cube axis-aligned; only CubeWire can be rotated.
		Vector3[] corners = CubeCorners(pos, size, Quaternion.identity, center);
		GL.Begin(GL.QUADS);
		GL.Color(currentColor);
		// The table holds 24 indices, four corners for each of the six quads; the first face, 0,
		// 1, 3, 2, is the side where bit 2 (z) is clear.
		foreach (int i in cubeFaces)
			GL.Vertex(corners[i]);
		GL.End();
	}

	public static void CubeWire(Vector3 pos, Vector3 size, Quaternion rot, bool center)
	{
		Vector3[] corners = CubeCorners(pos, size, rot, center);
		GL.Begin(GL.LINES);
		GL.Color(currentColor);
		for (int i = 0; i < 8; i++)
		{
			// Each edge is drawn once, from the corner whose bit is clear to the corner with that
			// bit set, so 12 edges come out: corner 0 joins 1, 2 and 4, and corner 7 draws none.
			for (int bit = 1; bit < 8; bit <<= 1)
			{
				if ((i & bit) == 0)
				{
					GL.Vertex(corners[i]);
					GL.Vertex(corners[i | bit]);
				}
			}
		}
		GL.End();
	}

	private static Vector3[] CubeCorners(Vector3 pos, Vector3 size, Quaternion rot, bool center)
	{
		// With center, the corners lie at ±size/2 around pos; without it, pos is corner 0. The
		// rotation is applied after this offset, so the cube turns about pos. For size (2,2,2)
		// with center, corner 7 is pos + rot * (1,1,1).
		Vector3 origin = center ? size * -0.5f : Vector3.zero;
		Vector3[] corners = new Vector3[8];
		for (int i = 0; i < 8; i++)
			corners[i] = pos + rot * (origin + Vector3.Scale(size, new Vector3(i & 1, (i >> 1) & 1, (i >> 2) & 1)));
		return corners;
	}

	private static Material CreateMaterial(string zTest)
	{
		// The shader blends by the vertex colour's alpha, writes no depth and culls nothing, so
		// the winding of the quads does not matter; zTest picks the depth test.
		return new Material("Shader \"rcGL/SolidColor\" { SubShader { Pass { Blend SrcAlpha OneMinusSrcAlpha ZWrite Off Cull Off ZTest " + zTest + " Fog { Mode Off } BindChannels { Bind \"vertex\", vertex Bind \"color\", color } } } }");
	}
}
