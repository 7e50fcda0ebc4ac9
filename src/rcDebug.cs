/*
 * Collects debug primitives during a frame and renders them later through rcGL. Each Add method
 * builds a small struct and appends it to one of two lists per shape, chosen by the depth-test
 * flag; lines and cubes also get the shared offset added. Draw walks the lists in two
 * immediate-mode passes, depth-tested first and untested second, then draws the 2D lines in a pass
 * of their own. Wire spheres reuse one unit-sphere vertex table built in the constructor, scaled
 * and moved for each sphere.
 */
using UnityEngine;
using System.Collections.Generic;

public class rcDebug
{
	public  	Vector3						offset;				// debug offset value
	
	public		static 	bool 				False;				// Use these to flip debug flags in code
	public		static 	bool 				True = true;

	// Data structures to store debug draw info
	public struct sDbgLine
	{
		public Vector3	p1;
		public Vector3	p2;
		public Color	color;
	};
	
	public struct sDbgCube
	{
		public Vector3	p;
		public Vector3	size;
		public Quaternion rot;
		public bool		center;
		public Color	color;
	};

	public struct sDbgCircle
	{
		public Vector3	p;
		public float	radius;				
		public Color color;
	}
	
	public struct sDbgSphere
	{
		public Vector3	p;
		public float	radius;						
		public Color 	color;
	};
	
	public struct sDbgLine2D
	{
		public Vector2	p1;
		public Vector2	p2;
		public Color	color;
	};

	/// <summary>
	/// Unit sphere vertices: index 0 is the south pole, then numVSegments-1 rings of numHSegments
	/// vertices each from bottom to top, and the last index is the north pole; Draw relies on this
	/// layout to walk meridians and rings by index arithmetic.
	/// </summary>
	private class EllipsoidVerts
	{
		int 		numHSegments;
		int 		numVSegments;
		int			vertCount;
		Vector3[] 	verts;
		
		public EllipsoidVerts( int zNumSegments )
		{
			numHSegments 	= Mathf.Max( zNumSegments, 3 );
			// The Max calls keep at least a triangle per ring and one ring; with 30 this gives 30
			// horizontal and 15 vertical segments, so 14 rings and 14*30+2 = 422 vertices.
			numVSegments 	= Mathf.Max((zNumSegments+1)/2, 2 );
			vertCount		= (numVSegments-1) * numHSegments + 2;
			
			verts = new Vector3[vertCount];

			int n = 0;
			
			verts[n++] = new Vector3(0.0f, -1.0f, 0f);
			
			for (int i = 1; i < numVSegments; ++i)
			{
				// Latitude runs from just above -pi/2 upward, so ring 1 sits next to the south
				// pole; cos gives the ring radius and sin its height.
				float inc = Mathf.PI * (i / (float )numVSegments) - Mathf.PI / 2.0f;
				float y  = Mathf.Cos(inc);
				float ry = Mathf.Sin(inc);
				
				for (int j = 0; j < numHSegments; ++j)
				{
					float inc2 = Mathf.PI * 2.0f * (j / (float )numHSegments);
					float x = Mathf.Cos(inc2);
					float z = Mathf.Sin(inc2);
					
					verts[n] = new Vector3(z * y, ry, x * y);
					n++;
				}
			}
			
			verts[n] = new Vector3(0.0f, +1.0f, 0f);
		}

		public int 			NumHSegments	{ get { return numHSegments; } }
		public int 			NumVSegments 	{ get { return numVSegments; } }
		public int 			NumVerts 		{ get { return vertCount; } }
		public Vector3[]	Verts 			{ get { return verts; } }
	};

	// Lists for 3D Debug Object 
	protected List<sDbgLine>[] 	dbgLines 	 	 = { new List<sDbgLine>(), new List<sDbgLine>() };			// 0 = depth on, 1 = depth off
	protected List<sDbgCube>[] 	dbgCubes 	 	 = { new List<sDbgCube>(), new List<sDbgCube>() };
	protected List<sDbgCube>[] 	dbgWireCubes 	 = { new List<sDbgCube>(), new List<sDbgCube>() };
	protected List<sDbgCircle>[] 	dbgWireCircles 	 = { new List<sDbgCircle>(), new List<sDbgCircle>() };
	protected List<sDbgSphere>[] dbgWireSpheres  = { new List<sDbgSphere>(), new List<sDbgSphere>() };

	// Lists for 2D Debug Objects
	protected List<sDbgLine2D> 	dbgLines2D		= new List<sDbgLine2D>();

	// Debug Text
	protected GUIText 			dbgText;
	protected string 				dbgString;
	
	private	EllipsoidVerts ellipsoidVerts;
	
	// ********************************************************
	// Constructor

	public rcDebug()
	{
		ellipsoidVerts = new EllipsoidVerts(30);
	}
	
	// ********************************************************
	// External calls

	public void Clear()
	{
		// Entries pile up until this runs; Draw leaves the lists intact, so without Clear every
		// Draw repeats all items added earlier.
		dbgString = string.Empty;
		
		for( int i = 0; i < 2; i++ )
		{
			dbgLines[i].Clear();
			dbgCubes[i].Clear();
			dbgWireCubes[i].Clear();
			dbgWireCircles[i].Clear();
			dbgWireSpheres[i].Clear();
		}
		dbgLines2D.Clear();
	}
	
	public void AddStr( string zString )
	{
		// Strings are joined with no separator; before the first Clear dbgString is null, which C#
		// concatenation treats as empty.
		dbgString+=zString;	
	}
	
	public void AddLine( Vector3 zP1, Vector3 zP2, Color zColor, bool zTestOn = true )
	{
		sDbgLine kLine;
		kLine.p1 = zP1 + offset;
		kLine.p2 = zP2 + offset;
		kLine.color = zColor;
		dbgLines[ zTestOn ? 0 : 1].Add( kLine );
	}

	public void AddLine2D( Vector2 zP1, Vector2 zP2, Color zColor )
	{
		sDbgLine2D kLine;
		kLine.p1 = zP1;
		kLine.p2 = zP2;
		kLine.color = zColor;
		dbgLines2D.Add( kLine );
	}
	
	public void AddCube( Vector3 zP, Vector3 zSize, bool zCenter, Color zColor, bool zTestOn = true)
	{
		sDbgCube kLine;
		kLine.p = zP + offset;
		kLine.rot = Quaternion.identity;
		kLine.size = zSize;
		kLine.center = zCenter;
		kLine.color = zColor;
		dbgCubes[ zTestOn ? 0 : 1].Add( kLine );
	}

	public void AddWireCube( Vector3 zP, Vector3 zSize, Quaternion zRot, bool zCenter, Color zColor, bool zTestOn = true )
	{
		sDbgCube kLine;
		kLine.p = zP + offset;
		kLine.size = zSize;
		kLine.rot  = zRot;
		kLine.center = zCenter;
		kLine.color = zColor;
		dbgWireCubes[ zTestOn ? 0 : 1].Add( kLine );
	}

	public void AddWireCircle( Vector3 zCenter, float zRadius, Color zColor, bool zTestOn = true )
	{
		sDbgCircle circle;
		circle.p = zCenter;
		circle.radius = zRadius;
		circle.color = zColor;
		dbgWireCircles[zTestOn ? 0 : 1].Add (circle);
	}

	public void AddWireSphere( Vector3 zCenter, float zRadius, Color zColor, bool zTestOn = true )
	{
		sDbgSphere kLine;
		kLine.p = zCenter;
		kLine.radius = zRadius;
		kLine.color = zColor;
		dbgWireSpheres[ zTestOn ? 0 : 1].Add( kLine );
	}
	
	// ********************************************************
	// Render debug draw items to screen

	public void Draw()
	{
		
		// Draw all 3D elements
		for( int i = 0; i < 2; i++ )
		{		
			rcGL.Begin();
			
			// Pass 0 draws the depth-tested lists; pass 1 turns depth testing off so its items
			// show over the scene regardless of what is in front.
			if( i == 0 )
			{
				rcGL.SetMaterialSolidColor();		
			}
			else
			{
				rcGL.SetMaterialSolidColorZTestOff();
			}

			foreach( sDbgLine l in dbgLines[i] )
			{
				rcGL.Color( l.color );			
				rcGL.Line( l.p1, l.p2 );
			}


			foreach( sDbgCube c in dbgCubes[i] )
			{
				rcGL.Color( c.color );
				rcGL.Cube( c.p, c.size, true );				
			}
			
			
			foreach( sDbgCube c in dbgWireCubes[i] )
			{
				rcGL.Color( c.color );
				rcGL.CubeWire( c.p, c.size, c.rot, true );				
			}
	
			foreach( sDbgCircle ci in dbgWireCircles[i] )
			{
				Vector3 dbgCenter = ci.p;
				float dbgRadius = ci.radius;
				int dbgNum = 32;
				float inc = 2f * Mathf.PI / dbgNum;
				
				rcGL.Color ( ci.color );
				
				// 32 segments in the XZ plane around the centre, starting at +Z; after the last
				// step the angle reaches 2*pi, so the final segment closes back onto the start
				// point.
				Vector3 lastPos = dbgCenter + new Vector3( 0f, 0f, dbgRadius );
				float ang = inc;
				for( int i2 = 0; i2 < dbgNum; i2++ )
				{
					Vector3 pos = dbgCenter + new Vector3( Mathf.Sin( ang ) * dbgRadius, 0f, Mathf.Cos( ang ) * dbgRadius );
					rcGL.Line(lastPos, pos);
					lastPos = pos;
					ang += inc;
				}
			}

			// Render Spheres
			int sphNumHSegments = ellipsoidVerts.NumHSegments;
			int sphNumVSegments = ellipsoidVerts.NumVSegments;
			int sphNumVerts		= ellipsoidVerts.NumVerts;
			Vector3[] verts 	= ellipsoidVerts.Verts;
			 
			foreach( sDbgSphere s in dbgWireSpheres[i] )
			{
				Vector3 pos = s.p;
				float radius = s.radius;

				rcGL.Color ( s.color );
				
				// Meridians: each starts at the south pole, steps up one ring at a time by adding
				// numHSegments, and once the index passes the table end it is clamped to the north
				// pole, giving numVSegments segments per meridian.
				for (int j = 0; j < sphNumHSegments; ++j)
				{
					int i1 = 0;
					int i2 = j + 1;
					
					for (int k = 0; k < sphNumVSegments; ++k)
					{
						rcGL.Line( verts[i1] * radius + pos, verts[i2] * radius + pos );
						i1 = i2;
						i2 += sphNumHSegments;
						
						if (i2 >= sphNumVerts)
							i2 = sphNumVerts - 1;
					}
				}
				

				// Rings: the first segment joins a ring's first vertex to its last, then walks
				// back down the ring one vertex at a time, so numHSegments segments close the
				// loop.
				for (int j = 0; j < sphNumVSegments-1; ++j)
				{
					int i1 = 1 + j * sphNumHSegments;
					int i2 = i1 + sphNumHSegments - 1;
					
					for (int k = 0; k < sphNumHSegments; ++k)
					{
						rcGL.Line( verts[i1] * radius + pos, verts[i2] * radius + pos );
						i1 = i2;
						i2--;
					}
				}
			}
	
			rcGL.End();
		}

		// Draw all the 2D elements
		rcGL.Begin( true );
		
		// 2D lines go in their own Begin/End after both 3D passes, with depth testing off and no
		// offset applied.
		rcGL.SetMaterialSolidColorZTestOff();

		foreach( sDbgLine2D l in dbgLines2D )
		{
			rcGL.Color( l.color );			
			rcGL.Line( l.p1, l.p2 );
		}

		rcGL.End();
	}
}
