// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Textures here hold only their sizes and settings in memory. RenderTexture.Create allocates
	/// nothing and still returns true, whereas Unity creates the texture on the GPU.
	/// Texture3D.Apply uploads nothing either.
	/// </summary>
	public class Texture : Object
	{
		public virtual int width { get; internal set; }
		public virtual int height { get; internal set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
		public int anisoLevel = 1;
	}
	// Keeps its pixels (cleared to zero); Apply uploads nothing.
	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;
		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height; this.format = format;
			mipmapCount = mipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(Math.Max(width, height), 1), 2)) : 1;
			m_Pixels = new Color[width * height];
			name = "";
		}
		internal override void AfterClone() { m_Pixels = (Color[])m_Pixels.Clone(); }
		int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Clamp) { x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1); }
			else { x = ((x % width) + width) % width; y = ((y % height) + height) % height; }
			return y * width + x;
		}
		public void SetPixel(int x, int y, Color c) { if (width > 0 && height > 0) m_Pixels[Index(x, y)] = c; }
		public Color GetPixel(int x, int y) { return width > 0 && height > 0 ? m_Pixels[Index(x, y)] : new Color(); }
		public void Apply() { }
	}
	public sealed class Texture3D : Texture
	{
		Color[] m_Pixels;
		public Texture3D(int width, int height, int depth, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height;
			m_Pixels = new Color[width * height * depth];
		}
		internal override void AfterClone() { m_Pixels = (Color[])m_Pixels.Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height*depth");
			colors.CopyTo(m_Pixels, 0);
		}
		public void Apply() { }
	}
	public sealed class RenderTexture : Texture
	{
		public RenderTextureFormat format;
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width; this.height = height; this.format = format;
		}
		public bool Create() { return true; }
	}
	public sealed class Cubemap : Texture { }
	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14,
		PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ATC_RGB4 = 35, ATC_RGBA8 = 36,
		ATF_RGB_DXT1 = 38, ATF_RGBA_JPG = 39, ATF_RGB_JPG = 40
	}
	public enum TextureWrapMode { Repeat, Clamp }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
}
