/*
 * Snapshots every loaded Unity object by category and turns snapshots into readable lists and
 * memory estimates. The component owns two LeakTracker instances created in Awake: the first
 * TakeSnapshot call fills the initial one, and each later call overwrites the current one.
 * SnapshotLoadedResources instead snapshots into a fresh tracker and hands it to Results, which
 * converts each category into sorted, numbered lines built by LeakTracker's static helpers. Those
 * helpers estimate memory from vertex layouts, index counts and mip chains, alongside Profiler's
 * runtime sizes, and GetLeakedObjects lists objects in one array that are absent from another.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Object = UnityEngine.Object;

public class rcLeakChecker : MonoBehaviour
{
	void Awake()
	{
		// background texture for gui
		blankTexture = new Texture2D( 1, 1 );
		// A single 75%-opaque black pixel; Apply uploads the change so the texture can be drawn.
		blankTexture.SetPixel( 0, 0, new Color( 0f, 0f, 0f, 0.75f ) );
		blankTexture.Apply();
		
		// Both trackers start empty, with Valid false, until TakeSnapshot fills them.
		initialResources = new LeakTracker();
		currentResources = new LeakTracker();
	}
	
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	// mono imports
	[ DllImport( "mono" ) ] 
	public static extern long mono_gc_get_heap_size(); 
	
	[ DllImport( "mono" ) ] 
	public static extern long mono_gc_get_used_size();  	
	
	/// <summary>
	/// Orders Unity objects by name, ignoring case; if either side is null or not a Unity object,
	/// the pair compares equal.
	/// </summary>
	public class SortByName : IComparer
	{
        public int Compare( System.Object x, System.Object y )
		{
			UnityEngine.Object xobj = x as UnityEngine.Object;
			UnityEngine.Object yobj = y as UnityEngine.Object;
			
			// Unity's overloaded == also reports destroyed objects as null, so they are treated
			// the same way.
			if ( xobj == null || yobj == null )
			{
				return 0;
			}
			
			return new CaseInsensitiveComparer().Compare( xobj.name, yobj.name );
		}
	}

	/// <summary>
	/// One snapshot: an array of every loaded object per category, including assets and hidden
	/// objects. Categories overlap, since objects holds everything and components includes
	/// animations.
	/// </summary>
	private class LeakTracker
	{
		public Object[] objects;
		public Object[] textures;
		public Object[] audioClips;
		public Object[] meshes;
		public Object[] materials;
		public Object[] gameObjects;
		public Object[] components;
		public Object[] animations;
		
		/// <summary>
		/// Only objects is checked because TakeSnapshot fills all eight arrays together.
		/// </summary>
		public bool Valid
		{
			get { return objects != null; }
		}
		
		/// <summary>
		/// Replaces all eight arrays with new query results; earlier arrays are dropped, not
		/// merged.
		/// </summary>
		public void TakeSnapshot()
		{
			objects     = Resources.FindObjectsOfTypeAll( typeof( Object      ) );
			textures    = Resources.FindObjectsOfTypeAll( typeof( Texture     ) );
			audioClips  = Resources.FindObjectsOfTypeAll( typeof( AudioClip   ) );
			meshes      = Resources.FindObjectsOfTypeAll( typeof( Mesh        ) );
			materials   = Resources.FindObjectsOfTypeAll( typeof( Material    ) );
			gameObjects = Resources.FindObjectsOfTypeAll( typeof( GameObject  ) );
			components  = Resources.FindObjectsOfTypeAll( typeof( Component   ) );
			animations  = Resources.FindObjectsOfTypeAll( typeof( Animation   ) );
		}
		
		/// <summary>
		/// Divides by 1024 twice, so b ends up in kilobytes and kb in megabytes. Example: 1,572,864
		/// bytes gives 1536, then 1.5.
		/// </summary>
		public static float GetMb(long numBytes)
		{
			float b = numBytes / 1024.0f;
			float kb = b / 1024.0f;
			return kb;
		}
		
		/// <summary>
		/// Produces two totals. inCsBytes comes from the layout estimates and covers meshes and 2D
		/// textures only. nativeBytes comes from Profiler.GetRuntimeMemorySize and also covers
		/// animations and materials. Both are returned as megabyte text.
		/// </summary>
		public static string ApproxLoadedObjectsBytes(Object[] current)
		{
			int inCsBytes = 0;
			int nativeBytes = 0;
			
			// this wont handle shared stuff, ugh
			foreach ( Object loadedObj in current )
			{
				// Also skips destroyed objects, because Unity's == reports them as null.
				if ( loadedObj != null )
				{
					if ( loadedObj is Mesh )
					{
						Mesh asMesh = loadedObj as Mesh;
						inCsBytes += ApproxMeshBytes(asMesh);
						nativeBytes += Profiler.GetRuntimeMemorySize(asMesh);
					}
					else if ( loadedObj is Texture2D )
					{
						Texture2D asTexture = loadedObj as Texture2D;
						inCsBytes += ApproxTextureBytes(asTexture);
						nativeBytes += Profiler.GetRuntimeMemorySize(asTexture);
					}
					else if ( loadedObj is Animation )
					{
						Animation asAnimation = loadedObj as Animation;
						nativeBytes += Profiler.GetRuntimeMemorySize(asAnimation);
					}
					else if ( loadedObj is Material )
					{
						Material asMaterial = loadedObj as Material;
						nativeBytes += Profiler.GetRuntimeMemorySize(asMaterial);
					}
				}
			}
			
			// N2 formats with two decimals and culture-specific group separators.
			string csMemory = " (" + GetMb(inCsBytes).ToString("N2") + " Mb)";
			
			// rendertextures are factored into the full profiler hit even
			// though they aren't in use...
			csMemory += " Native (" + GetMb(nativeBytes).ToString("N2") + " Mb)";
			
			return csMemory;
			
		}
		
		/// <summary>
		/// Sorts the caller's array in place by name, then emits one line per entry: a running
		/// index, the name or "-" when it is empty, and type-specific details. Null entries produce
		/// "null" and take no index, so the numbers count only live objects.
		/// </summary>
		public static List<string> GetLoadedObjects( Object[] current )
		{
			List<string> n = new List<string>();
			
			SortByName sorter = new SortByName();
			Array.Sort(current, sorter);
			int i = 0;
			foreach ( Object o in current )
			{
				string objInfo = "";
				if (o != null)
				{
					objInfo += i + ": ";
					++i;
					if (o.name.Length > 0)
					{
						objInfo += o.name;
					}
					else
					{
						objInfo += "-";
					}
					
					// Animation is tested before Component because Animation derives from
					// Component; Mesh and Texture2D are not Components.
					if (o is Mesh )
					{
						Mesh m = o as Mesh;
						objInfo += " " + AppendMeshInfo(m);
					}
					else if ( o is Texture2D )
					{
						Texture2D t = o as Texture2D;
						objInfo += " " + AppendTextureInfo(t);
					}
					else if (o is Animation )
					{
						Animation a = o as Animation;
						objInfo += " " + AppendAnimationInfo(a);
					}
					else if (o is Component )
					{
						var comp = o as Component;
						objInfo += " " + AppendComponentInfo(comp);
					}
				}
				else
				{
					objInfo += "null";
				}				
				
				n.Add(objInfo);
			}
			
			
			return n;
		}
		
		/// <summary>
		/// Lists vertex count and triangle count (index count / 3, so 36 indices give 12), then
		/// attribute letters: p positions, n normals, uv, uv2, t tangents, c colors, bp bind poses,
		/// s bone weights.
		/// </summary>
		public static string AppendMeshInfo(Mesh mesh)
		{
			string meshInfo = "[vert: " + mesh.vertexCount + " tri: " + (mesh.triangles.Length / 3);
			
			string vertInfo = string.Empty;
			
            if ( mesh.vertices    != null && mesh.vertices.Length    > 0 ) vertInfo += "p";
            if ( mesh.normals     != null && mesh.normals.Length     > 0 ) vertInfo += " n";
            if ( mesh.uv          != null && mesh.uv.Length          > 0 ) vertInfo += " uv";
            if ( mesh.uv2         != null && mesh.uv2.Length         > 0 ) vertInfo += " uv2";
            if ( mesh.tangents    != null && mesh.tangents.Length    > 0 ) vertInfo += " t";
            if ( mesh.colors      != null && mesh.colors.Length      > 0 ) vertInfo += " c";
            if ( mesh.bindposes   != null && mesh.bindposes.Length   > 0 ) vertInfo += " bp";
            if ( mesh.boneWeights != null && mesh.boneWeights.Length > 0 ) vertInfo += " s";
			
			meshInfo += " (" + vertInfo + ")";
			
			// The first figure is the layout estimate; the second is the Profiler's runtime size.
			int memSize = ApproxMeshBytes(mesh);
			meshInfo += " (" + GetMb(memSize).ToString("N2") + " Mb)]";
			
			memSize = Profiler.GetRuntimeMemorySize(mesh);
			meshInfo += " Native (" + GetMb(memSize).ToString("N2") + " Mb)]";
			
			return meshInfo;
		}
		
		/// <summary>
		/// Estimate is per-vertex stride × vertexCount, plus 4 bytes per index, plus 64 bytes per
		/// bind pose. Example: positions, normals and uv give 12+12+8 = 32 bytes per vertex, so 100
		/// vertices and 300 indices give 3200 + 1200 = 4400 bytes.
		/// </summary>
		public static int ApproxMeshBytes(Mesh mesh)
		{
			int vertexSizeBytes = 0;
			int bindPoseBytes = 0;
            if ( mesh.vertices    != null && mesh.vertices.Length    > 0 ) vertexSizeBytes += 3 * sizeof( float ); //vert
            if ( mesh.normals     != null && mesh.normals.Length     > 0 ) vertexSizeBytes += 3 * sizeof( float ); //normal
            if ( mesh.uv          != null && mesh.uv.Length          > 0 ) vertexSizeBytes += 2 * sizeof( float ); // uv
            if ( mesh.uv2         != null && mesh.uv2.Length         > 0 ) vertexSizeBytes += 2 * sizeof( float ); // uv2
            if ( mesh.tangents    != null && mesh.tangents.Length    > 0 ) vertexSizeBytes += 4 * sizeof( float ); // tangents
            // Colors count one byte per channel here, not four floats.
            if ( mesh.colors      != null && mesh.colors.Length      > 0 ) vertexSizeBytes += 4; // rgba
            // Bind poses scale with bone count, not vertex count, so they go into a separate total
            // of one 4x4 float matrix (64 bytes) each.
            if ( mesh.bindposes   != null && mesh.bindposes.Length   > 0 ) bindPoseBytes = mesh.bindposes.Length * 16*sizeof( float ); // local bind pose per bone
			if ( mesh.boneWeights != null && mesh.boneWeights.Length > 0 ) vertexSizeBytes += 4 * sizeof( float ); // skin weights
			
			int memSize = vertexSizeBytes * mesh.vertexCount + mesh.triangles.Length * sizeof(int) + bindPoseBytes;
			
			return memSize;
		}
		
		/// <summary>
		/// Shows dimensions rounded up to powers of two, so 300x200 appears as (512, 256), followed
		/// by format, mip count and both size figures.
		/// </summary>
		public static string AppendTextureInfo(Texture2D texture)
		{
			
			int wPow2 = RoundUpToNextPowerOfTwo(texture.width);
			int hPow2 = RoundUpToNextPowerOfTwo(texture.height);
			string texInfo = "[(" + wPow2 + ", " + hPow2 + ") " + texture.format + " numMips:" + texture.mipmapCount;
		
			int memSize = ApproxTextureBytes(texture);
			texInfo += " (" + GetMb(memSize).ToString("N2") + " Mb)]";			
			
			memSize = Profiler.GetRuntimeMemorySize(texture);
			texInfo += " Native (" + GetMb(memSize).ToString("N2") + " Mb)]";
			
			return texInfo;
		}
		
		/// <summary>
		/// Sums pixel counts over every mip level, starting from power-of-two dimensions and
		/// halving each level, then multiplies by bits per pixel and divides by 8. Example: 4x4
		/// RGBA32 with 3 mips gives 16 + 4 + 1 = 21 pixels, × 32 / 8 = 84 bytes.
		/// </summary>
		public static int ApproxTextureBytes(Texture2D texture)
		{
			int bitsPerPixel = GetBitsPerPixel(texture.format);
			// dirty fix for lightmaps since unity mangles readable/compressed lighmaps during
			// splitting into near/far maps
			for ( int lightMap = 0; lightMap < LightmapSettings.lightmaps.Length; ++lightMap )
			{
				// Any texture used as a near or far lightmap is costed at 4 bits per pixel,
				// whatever its format reports.
				if ( texture == LightmapSettings.lightmaps[lightMap].lightmapNear ||
				     texture == LightmapSettings.lightmaps[lightMap].lightmapFar )
				{
					bitsPerPixel = 4;
				}
			}
			
			int unityMinTexSize = 1;
			
			int wPow2 = RoundUpToNextPowerOfTwo(texture.width);
			int hPow2 = RoundUpToNextPowerOfTwo(texture.height);
			
			int sum = 0;
			for ( int i = 0; i < texture.mipmapCount; ++i )
			{
				// NOTE: This isn't handling 3d textures
				sum += wPow2 * hPow2;
				// The clamp keeps a non-square texture's short side at 1 while the long side keeps
				// halving, e.g. 8x2 -> 4x1 -> 2x1.
				wPow2 = Mathf.Max( unityMinTexSize, wPow2 >> 1 );
				hPow2 = Mathf.Max( unityMinTexSize, hPow2 >> 1 );
			}
			
			int memSize = (sum * bitsPerPixel) / 8;
			return memSize;
		}
		
		/// <summary>
		/// Reports only the animation's clip count, in parentheses.
		/// </summary>
		public static string AppendAnimationInfo(Animation animation)
		{
			string animationInfo = "(" + animation.GetClipCount().ToString() + ")";
			return animationInfo;
		}
		
		public static string AppendComponentInfo(Component component)
		{
			// Concatenating with an empty string uses the component's ToString.
			string animationInfo = "" +
			    component;
			return animationInfo;
		}
		
		/// <summary>
		/// Subtracting 1 first keeps exact powers unchanged. The shifts copy the highest set bit
		/// into every lower bit, and adding 1 carries up to the next power. Example: 300 -&gt; 299
		/// -&gt; 511 -&gt; 512, while 256 -&gt; 255 -&gt; 256. An input of 0 yields 0.
		/// </summary>
		static int RoundUpToNextPowerOfTwo(int x)
		{
		    x--;
		    x |= x >> 1;
		    x |= x >> 2;
		    x |= x >> 4;
		    x |= x >> 8;
		    x |= x >> 16;
		    x++;
			
		    return x;
		}
		
		/// <summary>
		/// Returns the names of current's entries absent from initial, one per line, using "-" for
		/// unnamed objects and "null" for null entries. current is sorted in place first, so the
		/// output is in name order.
		/// </summary>
		public static string GetLeakedObjects(Object[] current, Object[] initial)
		{
			string delta = string.Empty;
						
			SortByName sorter = new SortByName();
			Array.Sort(current, sorter);
			// Copying into a list gives a Contains check and leaves initial untouched. Each lookup
			// scans the whole list, so cost grows with the product of both lengths.
			List<Object> temp = new List<Object>( initial );
			
			foreach ( Object o in current )
			{
				if ( !temp.Contains(o) )
				{
					if (o != null)
					{
						if (o.name.Length > 0)
						{
							delta += o.name + "\n";
						}
						else
						{
							delta += "-\n";
						}
					}
					else
					{
						delta += "null\n";
					}
				}
			}
			
			return delta;
		}
		
		/// <summary>
		/// Maps a format to bits per pixel. The three ATF formats give 0, which makes
		/// ApproxTextureBytes report 0 bytes for them.
		/// </summary>
		public static int GetBitsPerPixel(TextureFormat format)
		{
			switch (format)
			{
			case TextureFormat.Alpha8: //	 Alpha-only texture format, 8 bit integer.
				return 8;
			case TextureFormat.ARGB4444: //	 A 16 bits/pixel texture format. Texture stores color with an alpha channel.
				return 16;
			case TextureFormat.RGB24:	// A color texture format, 8 bits per channel.
				return 24;
			case TextureFormat.RGBA32: //	 Color with alpha texture format, 8 bits per channel.
				return 32;
			case TextureFormat.ARGB32: //	 Color with alpha texture format, 8 bits per channel.
				return 32;
			case TextureFormat.RGB565: //	 A 16 bit color texture format.
				return 16;
			case TextureFormat.DXT1: //	Compressed color texture format.
				return 4;
			case TextureFormat.DXT5: //	Compressed color with alpha channel texture format.
				return 8;
			case TextureFormat.PVRTC_RGB2: // PowerVR (iOS) 2 bits/pixel compressed color texture format.
				return 2;
			case TextureFormat.PVRTC_RGBA2: // PowerVR (iOS) 2 bits/pixel compressed with alpha channel texture format.
				return 2;
			case TextureFormat.PVRTC_RGB4:// PowerVR (iOS) 4 bits/pixel compressed color texture format.
				return 4;
			case TextureFormat.PVRTC_RGBA4: //	PowerVR (iOS) 4 bits/pixel compressed with alpha channel texture format.
				return 4;
			case TextureFormat.ETC_RGB4: //	Compressed color texture format.
				return 4;
			case TextureFormat.ATC_RGB4: //	Compressed color texture format.
				return 4;
			case TextureFormat.ATC_RGBA8: //	Compressed color with alpha channel texture format.
				return 8;
			case TextureFormat.BGRA32: //	Color with alpha texture format, 8 bits per channel.
				return 32;
			case TextureFormat.ATF_RGB_DXT1:
			case TextureFormat.ATF_RGBA_JPG:
			case TextureFormat.ATF_RGB_JPG:
				return 0;
			}
			
			// Any format not listed is costed as 32 bits per pixel.
			return 32;
		}
	}
	
	
	/// <summary>
	/// Per-category text lines from GetLoadedObjects. Setters are private, so only Set replaces
	/// them, and every list is null until Set first runs.
	/// </summary>
	private class Results
	{
		public List<string> objects {get; private set;}
        public List<string> textures {get; private set;}
        public List<string> audioClips {get; private set;}
        public List<string> meshes {get; private set;}
        public List<string> materials {get; private set;}
        public List<string> gameObjects {get; private set;}
        public List<string> components {get; private set;}
        public List<string> animations {get; private set;}
		
		/// <summary>
		/// The tracker must already hold a snapshot, since Array.Sort throws on a null array. Set
		/// also reorders the tracker's arrays by name.
		/// </summary>
		public void Set( LeakTracker leakTracker )
		{
			objects     = LeakTracker.GetLoadedObjects ( leakTracker.objects     );
			textures    = LeakTracker.GetLoadedObjects ( leakTracker.textures    );
			audioClips  = LeakTracker.GetLoadedObjects ( leakTracker.audioClips  );
			meshes      = LeakTracker.GetLoadedObjects ( leakTracker.meshes      );
			materials   = LeakTracker.GetLoadedObjects ( leakTracker.materials   );
			gameObjects = LeakTracker.GetLoadedObjects ( leakTracker.gameObjects );
			components  = LeakTracker.GetLoadedObjects ( leakTracker.components  );
			animations  = LeakTracker.GetLoadedObjects ( leakTracker.animations  );
		}
	}
	
	/// <summary>
	/// initialResources takes the first TakeSnapshot call; currentResources takes every later one.
	/// </summary>
	private LeakTracker            initialResources;
	private LeakTracker            currentResources;

	private Results                loadedResults = new Results();

	
	private Vector2                scrollPosition;
	
	private Texture2D              blankTexture;
	
	/// <summary>
	/// Counts TakeSnapshot calls; only whether it is 0 matters, which selects the initial snapshot.
	/// </summary>
	private int                    snapshotCount = 0;
	
	private bool                   showLoadedResources = false;

	private GUIStyle               buttonStyle;
	private GUIStyle               scrollViewStyle;
	
	private string                 textureMemory;
	private string                 meshMemory;
	private string                 animationMemory;
	private string                 materialMemory;
	
	/// <summary>
	/// Every call after the first overwrites the current snapshot, so the baseline is always the
	/// very first one. Awake must have run first to create both trackers.
	/// </summary>
	public void TakeSnapshot ()
	{
		if ( snapshotCount == 0 )
		{
			rcLogger.Log("LeakChecker: Taking initial snapshot", rcLogger.LogFilters.all);
			initialResources.TakeSnapshot();
		}
		else
		{
			rcLogger.Log("LeakChecker: Taking current snapshot", rcLogger.LogFilters.all);			
			currentResources.TakeSnapshot();
		}
		
		snapshotCount += 1;
	}
	
	public void SnapshotLoadedResources()
	{
		// A throwaway tracker, so the initial and current snapshots stay untouched.
		LeakTracker snapshot = new LeakTracker();
		snapshot.TakeSnapshot();
		
		loadedResults.Set( snapshot );		
	}
}
