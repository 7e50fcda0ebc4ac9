/*
 * Holds a bitmap font's metrics, glyph records and kerning records, and turns strings into quad
 * meshes. CreateTablesAndFinalize must run once after the records are filled: it builds
 * id-to-glyph and kerning lookup tables, converts glyph rectangles to flipped texture UVs, and
 * divides metrics by the shared scale factor. CalculateSize and CreateMesh walk the text with the
 * same advance rules, so the anchor offset computed by one matches the layout of the other. Index
 * buffers are cached per character count in a static dictionary shared by every font.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class rcUIChar
{
	public int m_Id;
	public Vector2 m_UV1;
	public Vector2 m_UV2;
	public Vector2 m_Offset;
	public Vector2 m_Size;
	public float m_XAdvance;
	public int m_Page;
	public int m_Channel;
}

[System.Serializable]
public class rcUICharKerning
{
	public int m_FirstChar;
	public int m_SecondChar;
	public float m_Amount;
}

[System.Serializable]
public class rcUIKerningLookup
{
	public int m_Index;
	public int m_Count;
}

public class rcUIFont : MonoBehaviour
{
	/// <summary>
	/// Metrics are divided by this when finalized; the UI manager multiplies text scale by it again
	/// when drawing.
	/// </summary>
	public static float		m_ScaleFactor = 10.0f;

	// Fields from 'Info'
	public string			m_TypeFace;
	public float			m_Size;
	public bool				m_Bold;
	public bool				m_Italic;
	public string			m_CharsetName;
	public bool				m_Unicode;
	public int				m_HorizontalStretch;
	public bool				m_Smooth;
	public int				m_AntiAliasingLevel;
	public int[]			m_Padding;
	public int[]			m_Spacing;
	public int				m_OutlineThickness;
	/// <summary>
	/// Extra advance added to every glyph so outlined letters don't overlap.
	/// </summary>
	private float			m_OutlineOffset;

	// Fields from 'Common'
	public float			m_LineHeight;
	public float			m_Base;
	public float			m_ScaleW;
	public float			m_ScaleH;
	public int				m_NumPages;
	public bool				m_Packed;
	public int				m_AlphaChannel;
	public int				m_RedChannel;
	public int				m_GreenChannel;
	public int				m_BlueChannel;

	// 'Page' Fields
	public string[]			m_Filenames;
	public Texture2D[]		m_Textures;

	// 'Char data'
	public rcUIChar[]		m_Chars;
	/// <summary>
	/// The lowest glyph id. Both lookup tables are indexed by character code minus this value.
	/// </summary>
	public int				m_FirstChar;
	/// <summary>
	/// Maps character code minus m_FirstChar to an index in m_Chars; -1 marks a code with no glyph.
	/// </summary>
	public int[]			m_CharLookupTable;

	// 'Kerning' data
	public rcUICharKerning[]		m_Kernings;
	/// <summary>
	/// For each first character, the start and length of its run of records in m_Kernings.
	/// </summary>
	public rcUIKerningLookup[]		m_KerningLookupTable;

    /// <summary>
    /// Keyed by index count, six per drawable character. Entries are only added, never replaced.
    /// </summary>
    static private Dictionary<int, int[]> m_TriDictionary = new Dictionary<int, int[]>();

	/// <summary>
	/// Newline, carriage return, space and codes without a glyph don't count; "A B\n" with A and B
	/// mapped gives 2.
	/// </summary>
	public int GetRenderableCharCount(string zText)
	{
		int numChars = 0;
		for (int i = 0; i < zText.Length; ++i)
		{
			int c = GetCharIndex(zText[i]);
			if (c != -1) 
				numChars++;
		}

		return numChars;
	}

	public void CreateTablesAndFinalize()
	{
		// Get the first char
		int minChar = int.MaxValue;
		int maxChar = int.MinValue;
		for (int i = 0; i < m_Chars.Length; ++i)
		{
			int c = m_Chars[i].m_Id;
			if (c < minChar)
				minChar = c;
			if (c > maxChar)
				maxChar = c;
		}

		// For example, ids 32 through 126 give a table of 95 entries.
		int range = (maxChar - minChar) + 1;
		if (range != 0)
		{
			m_FirstChar = minChar;
			m_CharLookupTable = new int[range];

			for (int i = 0; i < range; ++i)
				m_CharLookupTable[i] = -1;

			for (int i = 0; i < m_Chars.Length; ++i)
			{
				int c = m_Chars[i].m_Id;
				// If two records share an id, the later one wins.
				m_CharLookupTable[c-minChar] = i;
			}
		}

		if (m_Kernings != null)
		{
			m_KerningLookupTable = new rcUIKerningLookup[range];

			for (int i = 0; i < range; ++i)
			{
				m_KerningLookupTable[i] = new rcUIKerningLookup();
				m_KerningLookupTable[i].m_Index = -1;
				m_KerningLookupTable[i].m_Count = 0;
			}

			// The runs assume records are grouped by first character. With first characters A, A,
			// V, entry A gets index 0 and count 2, and entry V gets index 2 and count 1.
			int previousFirstChar = -1;
			for (int i = 0; i < m_Kernings.Length; ++i)
			{
				int firstChar = m_Kernings[i].m_FirstChar - m_FirstChar;
				if (firstChar != previousFirstChar)
				{
					previousFirstChar = firstChar;
					m_KerningLookupTable[previousFirstChar].m_Index = i;
				}

				m_KerningLookupTable[previousFirstChar].m_Count++;
			}
		}

		// Metrics are divided in place, so calling this a second time would shrink them again.
		m_LineHeight /= m_ScaleFactor;
		m_OutlineOffset = 0.0f;
		if (m_OutlineThickness > 0) {
			m_OutlineOffset = ((float)m_OutlineThickness) / m_ScaleFactor;
		}

		Vector2 v1 = new Vector2(1.0f/m_ScaleW,1.0f/m_ScaleH);
		
		for (int i = 0; i < m_Chars.Length; ++i)
		{
			rcUIChar c = m_Chars[i];
			// UV2 is the far pixel corner, computed before the size is scaled. Both corners are
			// then divided by the texture size, and y is flipped. For example, pixel (0,0) with
			// size 32x32 on a 256 texture gives UV1 (0,1) and UV2 (0.125,0.875).
			c.m_UV2 = c.m_UV1 + c.m_Size;
			c.m_UV1.Scale(v1);
			c.m_UV2.Scale(v1);
			c.m_UV1.y = 1.0f - c.m_UV1.y;
			c.m_UV2.y = 1.0f - c.m_UV2.y;
			
			c.m_Offset = c.m_Offset / m_ScaleFactor;
			c.m_Size = c.m_Size / m_ScaleFactor;
			c.m_XAdvance = c.m_XAdvance / m_ScaleFactor;
			c.m_XAdvance += m_OutlineOffset;
		}

		if (m_Kernings != null)
		{
			for (int i = 0; i < m_Kernings.Length; ++i)
			{
				rcUICharKerning c = m_Kernings[i];
				// Kerning amounts are divided by the font size, not by the scale factor.
				c.m_Amount /= m_Size;
			}
		}
	}

	/// <summary>
	/// The outline shader is chosen when the outline thickness is positive. Only the first page's
	/// texture is used.
	/// </summary>
	public Material CreateMaterial()
	{
		Shader s;
		if (m_OutlineThickness > 0) {
			s = Shader.Find("rcUI/OutlineFont");
		} else {
			s = Shader.Find("rcUI/Font");
		}

		Material mat = new Material(s);
		mat.mainTexture = m_Textures[0];
		return mat;
	}

	/// <summary>
	/// Returns a glyph index, or -1 for newline, carriage return, space, codes outside the table,
	/// and gaps in the table.
	/// </summary>
	private int GetCharIndex(int zChar)
	{
		switch(zChar)
		{
		case '\n':
		case '\r':
		case ' ':
			return -1;
		}
		
		int index = zChar - m_FirstChar;
		if ((index < 0) || (index >= m_CharLookupTable.Length))
			return -1;

		return m_CharLookupTable[index];
	}

	/// <summary>
	/// Scans linearly through the first character's run. Returns 0 when no table exists, the first
	/// character is out of range, or no pair matches.
	/// </summary>
	private float GetKerningOffset(int zFirst, int zSecond)
	{
		if (m_KerningLookupTable == null)
			return 0.0f;
		if (m_KerningLookupTable.Length == 0)
			return 0.0f;
		int idx1 = zFirst - m_FirstChar;
		if ((idx1 < 0) || (idx1 >= m_KerningLookupTable.Length))
			return 0.0f;

		int i = m_KerningLookupTable[idx1].m_Index;
		for (int j = 0; j < m_KerningLookupTable[idx1].m_Count; ++j)
		{
			if (m_Kernings[i].m_SecondChar == zSecond)
				return m_Kernings[i].m_Amount;
			++i;
		}

		return 0.0f;
	}

	/// <summary>
	/// Width is that of the widest line, while height grows by one
	/// line per newline. Unmapped characters, including spaces, advance a third of a unit.
	/// </summary>
	public Vector2 CalculateSize(string zText, bool zEnableKerning)
	{
		// Starts one line tall. A "\r\n" pair counts as two line breaks and adds two lines.
		Vector2 v = new Vector2(0.0f,m_LineHeight);
		float maxX = 0.0f;
		for (int i = 0; i < zText.Length; ++i)
		{
			int ch = GetCharIndex(zText[i]);
			if (ch == -1)
			{
				ch = zText[i];
				switch(ch)
				{
					case '\n':
					case '\r':
						maxX = Mathf.Max(maxX, v.x);
						v.x = 0.0f;
						v.y += m_LineHeight;
						break;
						
					default:
						v.x += 1.0f / 3.0f;
						break;
				}
			}
			else
			{
				rcUIChar c = m_Chars[ch];
				v.x += c.m_XAdvance;
				if (( i + 1 < zText.Length) && zEnableKerning)
				{
					v.x += GetKerningOffset(zText[i],zText[i+1]);
				}
			}
		}
		
		v.x = Mathf.Max(maxX, v.x);
		return v;
	}

	/// <summary>
	/// Returns where the text's upper-left corner sits relative to the anchor point. Lines run
	/// toward negative y, so lower anchors move the start up. A size of (4,2) with MiddleCenter
	/// gives (-2,1).
	/// </summary>
	private Vector2 CalculateAnchorPosition(string zText, TextAnchor zAnchorPoint, bool zEnableKerning)
	{
		Vector2 objSize = CalculateSize(zText,zEnableKerning);

		Vector2 middle = objSize * 0.5f;
		Vector2 anchorPos = new Vector2();

		switch(zAnchorPoint)
		{
			case TextAnchor.UpperLeft:
			case TextAnchor.MiddleLeft:
			case TextAnchor.LowerLeft:
				break;
			case TextAnchor.UpperRight:
			case TextAnchor.MiddleRight:
			case TextAnchor.LowerRight:
				anchorPos.x -= objSize.x;
				break;
			case TextAnchor.UpperCenter:
			case TextAnchor.MiddleCenter:
			case TextAnchor.LowerCenter:
				anchorPos.x -= middle.x;
				break;
		}

		switch(zAnchorPoint)
		{
			case TextAnchor.UpperLeft:
			case TextAnchor.UpperCenter:
			case TextAnchor.UpperRight:
				break;
			case TextAnchor.MiddleLeft:
			case TextAnchor.MiddleCenter:
			case TextAnchor.MiddleRight:
				anchorPos.y += middle.y;
				break;
			case TextAnchor.LowerLeft:
			case TextAnchor.LowerCenter:
			case TextAnchor.LowerRight:
				anchorPos.y += objSize.y;
				break;
		}

		return anchorPos;
	}
	
	/// <summary>
	/// Returns false and leaves the mesh untouched when it is null or the text has no drawable
	/// characters. Buffers are reallocated only when too short, so they can be longer than needed;
	/// the triangles reference only the first four vertices per drawn character.
	/// </summary>
	public bool CreateMesh(string zText, TextAnchor zAnchor, bool zEnableKerning, ref Mesh zMesh, ref Vector3[] zVerts, ref Vector2[] zUVs, ref Vector4[] zChannels)
	{
		if (zMesh == null)
			return false;

		int drawableChars = GetRenderableCharCount(zText);

		if (drawableChars == 0)
			return false;

		Vector2 anchorPos = CalculateAnchorPosition(zText, zAnchor, zEnableKerning);

		int vertCount =  drawableChars * 4;

		if ((zVerts == null) || (zVerts.Length < vertCount))
		{
			zVerts = new Vector3[vertCount];
			zUVs = new Vector2[vertCount];
			zChannels = new Vector4[vertCount];
		}

		int triCount = drawableChars * 6;
		int[] faces;

		if (!m_TriDictionary.ContainsKey(triCount))
		{
			// Vertices go top-left, top-right, bottom-right, bottom-left, and each quad becomes
			// triangles 0-1-2 and 0-2-3.
			m_TriDictionary.Add(triCount, new int[triCount]);
			faces = m_TriDictionary[triCount];

			int vertStart = 0;
			int currCount = 0;
			for (int i = 0; i < drawableChars; ++i)
			{
				faces[currCount++] = vertStart;
				faces[currCount++] = vertStart+1;
				faces[currCount++] = vertStart+2;
				faces[currCount++] = vertStart;
				faces[currCount++] = vertStart+2;
				faces[currCount++] = vertStart+3;
				vertStart += 4;
			}
		}

		faces = m_TriDictionary[triCount];

		Vector2 currPos = anchorPos;

		int vertCounter = 0;
		for (int i = 0; i < zText.Length; ++i)
		{
			int ch = GetCharIndex(zText[i]);
			if (ch == -1)
			{
				ch = zText[i];
				switch(ch)
				{
				case '\n':
				case '\r':
					// A line break returns to the anchor's x and steps down one line height.
					currPos.x = anchorPos.x;
					currPos.y -= m_LineHeight;
					break;
					
				default:
					currPos.x += 1.0f / 3.0f;
					break;
				}
			}
			else
			{
				rcUIChar c = m_Chars[ch];
				Vector4 channels;
				channels = new Vector4();

				// A channel value of 15 leaves the mask all zero. Otherwise bits 4, 2, 1 and 8 set
				// x, y, z and w, so 4 gives (1,0,0,0).
				if (c.m_Channel != 15)
				{
					channels.x = ((c.m_Channel & 4) == 4)?1.0f:0.0f;
					channels.y = ((c.m_Channel & 2) == 2)?1.0f:0.0f;
					channels.z = ((c.m_Channel & 1) == 1)?1.0f:0.0f;
					channels.w = ((c.m_Channel & 8) == 8)?1.0f:0.0f;
				}

				Vector2 currChrPos = currPos;
				currChrPos.x += c.m_Offset.x;
				// The y offset is subtracted because positions decrease down the line.
				currChrPos.y -= c.m_Offset.y;

				Vector2 currSize = c.m_Size;

				zVerts[vertCounter] = new Vector3(currChrPos.x,currChrPos.y,0.0f);
				zVerts[vertCounter+1] = new Vector3(currChrPos.x + currSize.x,currChrPos.y,0.0f);
				zVerts[vertCounter+2] = new Vector3(currChrPos.x + currSize.x,currChrPos.y - currSize.y,0.0f);
				zVerts[vertCounter+3] = new Vector3(currChrPos.x, currChrPos.y - currSize.y,0.0f);

				Vector2 uv1 = c.m_UV1;
				Vector2 uv2 = c.m_UV2;

				zUVs[vertCounter] = new Vector2(uv1.x,uv1.y);
				zUVs[vertCounter+1] = new Vector2(uv2.x,uv1.y);
				zUVs[vertCounter+2] = new Vector2(uv2.x,uv2.y);
				zUVs[vertCounter+3] = new Vector2(uv1.x,uv2.y);

				zChannels[vertCounter] = channels;
				zChannels[vertCounter+1] = channels;
				zChannels[vertCounter+2] = channels;
				zChannels[vertCounter+3] = channels;
				
				currPos.x += c.m_XAdvance;
				if (( i + 1 < zText.Length) && zEnableKerning)
				{
					currPos.x += GetKerningOffset(zText[i],zText[i+1]);
				}

				vertCounter += 4;
			}
		}

		zMesh.vertices = zVerts;
		// The per-vertex channel mask is carried to the shader in the tangent slot.
		zMesh.tangents = zChannels;
		zMesh.uv = zUVs;
		zMesh.triangles = faces;
		return true;
	}
}
