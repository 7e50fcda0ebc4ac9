/*
 * A four-cornered cell of a sector map. Edge i runs from points[i] to points[(i+1)%4], and
 * edgeSectors[i] is the neighbor across it, or null for a wall. Inside means strictly on the
 * positive side of every normal Cross(up, edge), so corners must wind clockwise seen from above.
 * Every test reads point positions in the map's local space, and ignores height because the
 * normals have no Y component.
 */
using UnityEngine;
using Diag = System.Diagnostics;

[ExecuteInEditMode]
public class rcSectorMapSector : MonoBehaviour
{	
	/// <summary>
	/// routeAtEdgeN lists destination sectors reached by leaving through edge N;
	/// rcSectorMap.GetShortestRoute searches these lists.
	/// </summary>
	public rcSectorMapSector[] routeAtEdge0;
	public rcSectorMapSector[] routeAtEdge1;
	public rcSectorMapSector[] routeAtEdge2;
	public rcSectorMapSector[] routeAtEdge3;
  
  public float localYOffset; // for moving a sector to a different Y elevation easily

  public rcSectorMapPoint[] points = new rcSectorMapPoint[4]; // array of points that make up the sector's edges

  public rcSectorMapSector[] edgeSectors = new rcSectorMapSector[4]; // sectors directly neighboring our 4 edges, or null if not

  public float routeID { get;set; }

  public bool isDORTEDEXRing;
  public bool isDORTEDEXRopes;
  public bool isDORTEDEXTurnbuckle;
  /// <summary>
  /// Simply the negation of isDORTEDEXRing.
  /// </summary>
  public bool isDORTEDEXOutside {
    get {
      return !isDORTEDEXRing;
    }
  }

  public bool top;
  public bool bottom;
  public bool left;
  public bool right;

  public bool dynamicCollision;

  /// <summary>
  /// Bit field; rcSectorMap.ClearSectorUserDataOf clears the chosen bits in every sector.
  /// </summary>
  public int userData;


  public rcSectorMap parentSectorMap
  {
    get {
      return transform.parent.GetComponent<rcSectorMap>();
    }
  }

  /// <summary>
  /// Packs eight flags into bits 0 to 7 in declaration order. For example, isDORTEDEXRing plus left
  /// gives 1 + 32 = 33.
  /// </summary>
  public int viewBits
	{
		get {
			int ret = 0;

			ret |= (isDORTEDEXRing ? (1 << 0) : 0);

			ret |= (isDORTEDEXRopes ? (1 << 1) : 0);
			ret |= (isDORTEDEXTurnbuckle ? (1 << 2) : 0);

			ret |= (top ? (1 << 3) : 0);
			ret |= (bottom ? (1 << 4) : 0);
			ret |= (left ? (1 << 5) : 0);
			ret |= (right ? (1 << 6) : 0);

			ret |= (dynamicCollision ? (1 << 7) : 0);

			return ret;
		}
  }

  public struct sPointEdge
  {
    public rcSectorMapPoint point0;
    public rcSectorMapPoint point1;

    /// <summary>
    /// Direction-insensitive, so A→B matches B→A.
    /// </summary>
    public bool Match(sPointEdge zPointEdge)
    {
      if ((point0 == zPointEdge.point0 && point1 == zPointEdge.point1) || 
          (point0 == zPointEdge.point1 && point1 == zPointEdge.point0))
        return true;
      return false;
    }

    public bool Match(rcSectorMapPoint zPoint)
    {
      if (point0 == zPoint || point1 == zPoint)
        return true;
      return false;
    }
  }
  
  /// <summary>
  /// Corner objects of edge zEdge; for example, edge 3 gives points[3] and points[0].
  /// </summary>
  public sPointEdge pointEdge(int zEdge)
  {
    var zEdge2 = edge(zEdge);
    sPointEdge pe;
    pe.point0 = points[zEdge2.localPoint0];
    pe.point1 = points[zEdge2.localPoint1];
    return pe;
  }

  public struct sEdge
  {
    public int localPoint0;
    public int localPoint1;
    public rcSectorMapSector edgeSector;
  }
  
  public sEdge edge(int zEdge)
  {
    sEdge edge;
    edge.localPoint0 = zEdge;
    // Wraps so that edge 3 ends at point 0; zEdge is expected to be 0 to 3.
    edge.localPoint1 = ((zEdge+1) % 4);
    edge.edgeSector = edgeSectors[zEdge];
    
    return edge;
  }

	/// <summary>
	/// Recomputed on each access, in world space, unlike the local-space methods.
	/// </summary>
	public Vector3 center {
		get {
			return CalcCenter();
		}
	}

	/*
	 * Keep the sector at its parent's origin
	 */
	void Update()
	{
		// Runs in the editor as well, keeping the sector's local origin at its parent's origin.
		transform.localPosition = new Vector3();
	}
 
	public void GetEdgeLS(int zEdgeIndex, out Vector3 zStart, out Vector3 zEnd)
	{
		zStart = points[zEdgeIndex].transform.localPosition;
		zEnd = points[((zEdgeIndex + 1) % 4)].transform.localPosition;
	}

  /// <summary>
  /// Strictly inside; a position on any edge line counts as outside.
  /// </summary>
  public bool InLS(Vector3 zPosLS)
  {
    Vector3[] edges = {
     points[1].transform.localPosition - points[0].transform.localPosition, 
     points[2].transform.localPosition - points[1].transform.localPosition,
     points[3].transform.localPosition - points[2].transform.localPosition,
     points[0].transform.localPosition - points[3].transform.localPosition
   };
     
   int totalTrue = 0;
     
   for (int i = 0; i < 4; ++i) {
     Vector3 point = zPosLS - points[i].transform.localPosition;
     Vector3 n = Vector3.Cross(Vector3.up, edges[i]);
     n.Normalize();
     
     float edgeDot = Vector3.Dot(point, n);
     if (edgeDot > 0) {
       totalTrue++;
     }
   }
   
   return totalTrue == 4;
  }

	/// <summary>
	/// Returns a mask with bit e set when the position is on or beyond edge e, and fills
	/// zOutNormals[0..3] with the unit edge normals. zFatness pulls only solid edges inward; for
	/// example, with zFatness 0.5, a point 0.3 inside a wall gives -0.2 and sets the bit.
	/// </summary>
	public int CheckLS(Vector3 zPosLS, ref Vector3[] zOutNormals, float zFatness = 0.0f)
	{
		Vector3[] edges = {
			points[1].transform.localPosition - points[0].transform.localPosition, 
			points[2].transform.localPosition - points[1].transform.localPosition,
			points[3].transform.localPosition - points[2].transform.localPosition,
			points[0].transform.localPosition - points[3].transform.localPosition
		};

		int badTotal = 0;

		for (int e = 0; e < 4; ++e) {
			Vector3 point = zPosLS - points[e].transform.localPosition;
			Vector3 n = Vector3.Cross(Vector3.up, edges[e]);
			n.Normalize();

			if (edgeSectors[e] == null)
				point -= (n * zFatness);

			zOutNormals[e] = n;
			
			float edgeDot = Vector3.Dot(point, n);
			if (edgeDot <= 0) {
				badTotal |= (1 << (e & 0x1F));
			}
		}

		return badTotal;
	}

	public Vector3 CalcCenter()
	{
		Vector3 center;
        center = new Vector3();

        foreach(rcSectorMapPoint p in points)
          center += p.transform.position;

        // Average of the four corners' world positions.
        center *= 0.25f;

		return center;
	}

	/// <summary>
	/// Edge vectors in X/Z, where entry i goes from point i to the next point.
	/// </summary>
	public Vector2[] GetEdges2D()
	{
		Vector2 p0 = points[0].position2D;
		Vector2 p1 = points[1].position2D;
		Vector2 p2 = points[2].position2D;
		Vector2 p3 = points[3].position2D;

		return new Vector2[] { p1 - p0, p2 - p1, p3 - p2, p0 - p3 };
	}
}
