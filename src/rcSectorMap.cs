/*
 * Holds a map of four-sided sectors built from shared corner points in the object's local space.
 * It answers which sector a position lies in, how a moving position crosses or is stopped by
 * sector edges, and which neighbor leads toward a target sector. Sectors test a position against
 * their four edges and return a 4-bit mask, with bit i set when the position is on or beyond edge
 * i. The tracking methods use the lowest set bit to step into edgeSectors at that index. Lookups
 * take local-space Vector3 positions, while collision clipping works on X and Z as Vector2.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Type = System.Type;
using Diag = System.Diagnostics;

public class rcSectorMap : MonoBehaviour {
  public bool lockToLocalZeroYPlane;

  public bool routeNavigation = false;

	public List<rcSectorMapPoint> points = new List<rcSectorMapPoint>();
	public List<rcSectorMapSector> sectors = new List<rcSectorMapSector>();

	public void ClearSectorUserDataOf(int zData)
	{
		// Inverting the mask and ANDing clears only the given bits in each sector's userData. For
		// example, zData 0b0100 turns 0b0111 into 0b0011.
		zData = ~zData;
		
		foreach (rcSectorMapSector s in sectors) {
			s.userData &= zData;
		}
	}

	/// <summary>
	/// Linear scan returning the first sector whose InLS holds, or null. A position lying exactly
	/// on an edge fails InLS's strict test.
	/// </summary>
	public rcSectorMapSector FindSectorLS(Vector3 zPosLS)
	{
		foreach (rcSectorMapSector s in sectors) {
			if (s.InLS(zPosLS))
				return s;
		}

		return null;
	}

	/// <summary>
	/// Matches by GameObject name. With duplicate names the first in list order wins, and no match
	/// gives null.
	/// </summary>
	public rcSectorMapSector FindSector(string zGameObjectName)
	{
		foreach (rcSectorMapSector s in sectors) {
			if (s.name == zGameObjectName)
				return s;
		}
		
		return null;
	}

	public rcSectorMapPoint FindPoint(string zGameObjectName)
	{
		foreach (rcSectorMapPoint s in points) {
			if (s.name == zGameObjectName)
				return s;
		}
		
		return null;
	}

	/// <summary>
	/// A 2D clipping line in X/Z, with a unit normal pointing into the sector it was built from.
	/// linksTo is the neighbor reached across it, or null for a wall.
	/// </summary>
	struct sEdge
	{
		public Vector2 start, end;
		public Vector2 normal;
		public rcSectorMapSector linksTo;

		public sEdge(Vector2 zStart, Vector2 zEnd, Vector2 zNormal, rcSectorMapSector zLinksTo)
		{
			start = zStart;
			end = zEnd;
			normal = zNormal;
			linksTo = zLinksTo;
		}
	}

	/// <summary>
	/// Index of the lowest set bit among the four edge bits, or -1 if none is set. For example,
	/// 0b1010 gives 1.
	/// </summary>
	public static int GetFirstEdgeIndex(int zEdgeResult)
	{
		if ((zEdgeResult & 1) == 1)
			return 0;
		if ((zEdgeResult & 2) == 2)
			return 1;
		if ((zEdgeResult & 4) == 4)
			return 2;
		if ((zEdgeResult & 8) == 8)
			return 3;
		return -1;
	}

	/// <summary>
	/// Number of set bits among the low four. For example, 0b1011 gives 3.
	/// </summary>
	public static int CountEdges(int zEdgeResult)
	{
		int ret = 0;
		if ((zEdgeResult & 1) == 1)
			ret++;
		if ((zEdgeResult & 2) == 2)
			ret++;
		if ((zEdgeResult & 4) == 4)
			ret++;
		if ((zEdgeResult & 8) == 8)
			ret++;
		return ret;
	}


	/*
	 * Find new sector if part of zPosLS passes through it
	 */
	public rcSectorMapSector TrackSectorFastLS(rcSectorMapSector zCurrentSector, Vector3 zPosLS, out int zEdgeFlags)
	{
		Vector3[] normals = new Vector3[4];

		// The lowest crossed edge picks the neighbor, which is null when that edge is solid.
		int edgeResult = zCurrentSector.CheckLS(zPosLS, ref normals);
		zEdgeFlags = edgeResult;

		if (edgeResult != 0) {
			int first = GetFirstEdgeIndex(zEdgeFlags);

			if (first != -1)
			{
				// Returned without checking that the position lies inside it; TrackSectorLS does
				// that check.
				return zCurrentSector.edgeSectors[first];
			}
		}

		return zCurrentSector;
	}

	public rcSectorMapSector TrackSectorLS(rcSectorMapSector zCurrentSector, Vector3 zPosLS)
	{
		int dummy;
		return TrackSectorLS(zCurrentSector, zPosLS, out dummy);
	}

	public rcSectorMapSector TrackSectorLS(rcSectorMapSector zCurrentSector, Vector3 zPosLS, out int zEdgeFlags)
	{
		rcSectorMapSector fast_result = TrackSectorFastLS(zCurrentSector, zPosLS, out zEdgeFlags);

		// A changed result is trusted only if the position is strictly inside it. Otherwise, such
		// as with a null neighbor or a jump across more than one sector, every sector is scanned,
		// and that scan can also return null.
		if (fast_result != zCurrentSector)
		{
			if (fast_result && fast_result.InLS(zPosLS))
			{
				return fast_result;
			}

			return FindSectorLS(zPosLS);
		}

		return fast_result;
	}

	/// <summary>
	/// Returns true with the first neighbor, in edge order, that exists and passes zTest, reporting
	/// only that edge's bit. If none passes, it returns false with the lowest crossed edge's
	/// neighbor, which may be null, and that edge's bit. When no edge is crossed, the current
	/// sector is kept and the method returns true with the raw mask.
	/// </summary>
	public bool TrackSectorWithTestLS(rcSectorMapSector zCurrentSector, Vector3 zPosLS, 
	                                  Predicate<rcSectorMapSector> zTest, 
	                                 out rcSectorMapSector outNewSector, out int outEdgeFlags, 
	                                 float zFatness = 0)
	{
		Vector3[] normals = new Vector3[4];
		// zFatness pulls solid edges inward, so a position within zFatness of a wall already
		// counts as crossing it.
		int on_cur_edge = zCurrentSector.CheckLS(zPosLS, ref normals, zFatness);

		if (on_cur_edge != 0)
		{
			for (int i = 0; i < 4; ++i)
			{
				int b = 1 << i;

				if ((on_cur_edge & b) == b)
				{
					rcSectorMapSector edge_sector = zCurrentSector.edgeSectors[i];
					if (edge_sector && zTest(edge_sector))
					{
						outNewSector = edge_sector;
						outEdgeFlags = b;
						return true;
					}
				}
			}

			// Couldn't find any unblocked sectors

			int first = GetFirstEdgeIndex(on_cur_edge);

			if (first != -1)
			{
				outNewSector = zCurrentSector.edgeSectors[first];
				outEdgeFlags = 1 << first;
				return false;
			}
			// else something went wrong we are outside
		}

		outNewSector = zCurrentSector;
		outEdgeFlags = on_cur_edge;

		return true;
	}

	/// <summary>
	/// Tests only the destination, against the current sector's edges. If the lowest crossed edge
	/// is solid, a point on that edge from rcMath.ClosestPointOnLine2D becomes zResultPos and the
	/// result is true. If that edge has a neighbor, the neighbor is reported and the result is
	/// false. zResultNormal stays zero.
	/// </summary>
	public bool TrackSectorCollision2DSimple(rcSectorMapSector zCurrentSector, Vector2 zCurPos, Vector2 zNewPos, 
	                                         out Vector2 zResultPos, out Vector2 zResultNormal, 
	                                         out rcSectorMapSector zResultSector)
	{
		zResultPos = zCurPos;
		zResultNormal = Vector2.zero;
		zResultSector = zCurrentSector;

		// === Sweep zCurPos -> zNewPos testing against edges

		rcSectorMapSector curSector = zCurrentSector;
		Vector2 curPosEx = zNewPos;

		rcSectorMapPoint[] edgePoints = curSector.points;
		Vector2[] edges = curSector.GetEdges2D();
		int sectorEdgeResult = 0;
		for (int i = 0; i < 4; ++i)
		{
			Vector2 point = curPosEx - edgePoints[i].position2D;
			Vector2 n = new Vector2(edges[i].y, -edges[i].x).normalized;
			
			float edgeDot = Vector3.Dot(point, n);
			// On or beyond edge i, matching CheckLS with no fatness.
			if (edgeDot <= 0)
			{
				sectorEdgeResult |= (1 << (i & 0x1f));
			}
		}
		
		if (sectorEdgeResult != 0)
		{
			int firstEdge = GetFirstEdgeIndex(sectorEdgeResult);

			if (zCurrentSector.edgeSectors[firstEdge] == null)
			{
				Vector2 edgeS = edgePoints[firstEdge].position2D;
				Vector2 edgeE = edges[firstEdge];
				
				rcMath.Line edgeL = new rcMath.Line(edgeS,edgeS+edgeE);

				Vector2 intersectPos;
				if (rcMath.ClosestPointOnLine2D(edgeL, curPosEx, out intersectPos))
				{					
					zResultPos = intersectPos;
					return true;
				}
			}
			else {
				zResultSector = zCurrentSector.edgeSectors[firstEdge];
				return false;
			}
		}
		return false;
	}

	/*
	 * Find new sector and resulting position if position passes through sector
	 */
	public bool TrackSectorCollision2D(rcSectorMapSector zCurrentSector, Vector2 zCurPos, Vector2 zNewPos, 
	                                   out Vector2 zResultPos, out Vector2 zResultNormal, 
	                                   out rcSectorMapSector zResultSector, 
	                                   float zFatness = 0, rcDebug zDbg = null)
	{
		// Collects walls that can stop the move: the current sector's solid edges, plus solid
		// edges of neighbors that touch a shared edge, each pushed inward by zFatness. The
		// destination is clipped against the walls it reaches, and a nearby flagged corner is
		// handled separately. Any clamp returns true with the summed, normalized wall normal. For
		// example, with zFatness 0.5, a wall effectively sits 0.5 inside its edge.
		int edgeCount = 0;
		sEdge[] edge = new sEdge[8];
		sEdge[] hits = new sEdge[8];
		int hitsCount = 0;

		// extra edge(!) for fatness around corners
		sEdge[] extra_edges = new sEdge[4];
		int extra_count = 0;

		zResultPos = zCurPos;
		zResultNormal = Vector2.zero;
		zResultSector = zCurrentSector;

		// Squared so that corner distance tests need no square root; for example, 0.5 gives 0.25.
		float sqrFatness = zFatness * zFatness;

		// === Sweep zCurPos -> zNewPos testing against edges

		rcSectorMapSector curSector = zCurrentSector;
		Vector2 curPos = zCurPos;
		Vector2 curPosEx = zNewPos; // new pos out by zFatness

		rcSectorMapPoint[] edgePoints = curSector.points;
		Vector2[] edges = curSector.GetEdges2D();
		rcSectorMapSector[] edgeSectors = curSector.edgeSectors;

		int sectorEdgeIssues = 0;

		for (int i = 0; i < 4; ++i)
		{
			rcSectorMapPoint edgePointI = edgePoints[i];
			Vector2 edgeI = edges[i];

			Vector2 edgePosI = edgePointI.position2D; 
			rcSectorMapSector edgeSectorI = edgeSectors[i];

			Vector2 n = new Vector2(edgeI.y, -edgeI.x).normalized;

			if (edgeSectorI == null)
			{
				edgePosI += (n * zFatness);
				edge[edgeCount++] = new sEdge(edgePosI, edgePosI + edgeI, n, null);
			}
			else
			{
				// A linked edge is kept as a sector-change test, not as a wall.
				extra_edges[extra_count++] = new sEdge(edgePosI, edgePosI + edgeI, n, edgeSectorI);

				rcSectorMapPoint edgePointNext = edgePoints[(i+1) % 4];

				// check if the edge to the next sector has any solid chunks & create edges
				for (int j = 0; j < 4; ++j)
				{
					if (edgeSectorI.edgeSectors[j] == null)				
					{
						sectorEdgeIssues |= (1 << (j & 0x1f));

						// Only a neighbor wall that shares a corner with edge i can block a move
						// across it.
						rcSectorMapPoint edgePointJ = edgeSectorI.points[j];
						rcSectorMapPoint edgePointJp = edgeSectorI.points[(j+1) % 4];

						// make sure edge is included rrelative to 'current' (not next)
						if (edgePointJ == edgePointI || edgePointJ == edgePointNext ||
						    edgePointJp == edgePointI || edgePointJp == edgePointNext)
						{
							Vector2 edgePosJ = edgePointJ.position2D;
							Vector2 edgeJi = edgeSectorI.GetEdges2D()[j];

							Vector2 nJ = new Vector2(edgeJi.y, -edgeJi.x).normalized;

							edgePosJ += (nJ * zFatness);

							sEdge newEdge = new sEdge(edgePosJ, edgePosJ + edgeJi, nJ, null);

							// test against last constructed exterior edge
							sEdge extEdge = extra_edges[extra_count - 1];

							// Keeps the wall if either end lies strictly on the current sector's
							// side of the shared edge.
							float n0 = Vector3.Dot((newEdge.start - extEdge.start), extEdge.normal);
							float n1 = Vector3.Dot((newEdge.end - extEdge.start), extEdge.normal);

							if (n0 > 0 || n1 > 0) // save the blocking edge
								edge[edgeCount++] = newEdge;
						}
					}
				}
			}
		}

		// subtest edges again and create collisions lists
		for (int i = 0; i < edgeCount; ++i)
		{
			sEdge curEdge = edge[i];

			Vector2 rel = curPosEx - curEdge.start;
			float edgeDot = Vector3.Dot(rel, curEdge.normal);

			// Destination on or beyond this wall.
			if (edgeDot <= 0)
			{
				hits[hitsCount++] = curEdge;
			}
		}

		int touchingEdges = 0;

		// == Clip to edges

		for (int i = 0; i < hitsCount; ++i)
		{
			sEdge e0 = hits[i];

			Vector2 intersectPos;

			// Hits are applied in list order, so each later wall clips the already clipped point,
			// and each successful clip adds its normal.
			bool intersect = rcMath.ClosestPointOnLine2D(new rcMath.Line(e0.start, e0.end), curPosEx, out intersectPos);
			if (intersect)
			{
				// found an intersection with one of the edges, store it
				curPosEx = intersectPos;

				zResultNormal += e0.normal;

				touchingEdges++;
			}
		}

		// == check corners

		bool edgeCornerClamp = false;
		Vector2 edgeCornerRot = Vector2.zero;
		Vector2 edgeCornerPos = Vector2.zero;

		for (int i = 0; i < 4; ++i)
		{
			if (edgePoints[i].edgeFatnessCorner)
			{
				edgeCornerPos = edgePoints[i].position2D;

				Vector2 edgeCornerDir = curPos - edgeCornerPos;

				// Uses the current position, not the destination. The first flagged corner closer
				// than zFatness wins; for example, a distance of 0.4 gives 0.16 < 0.25 when
				// zFatness is 0.5.
				if ((edgeCornerDir.x * edgeCornerDir.x + edgeCornerDir.y * edgeCornerDir.y) < sqrFatness)
				{
					edgeCornerClamp = true;
					edgeCornerRot = edgeCornerDir.normalized;

					break;
				}
			}
		}

		if (edgeCornerClamp)
		{
			Vector2 cornerNorm = -new Vector2(edgeCornerRot.y, -edgeCornerRot.x);

			// Puts the destination 1.01 × zFatness from the corner, along the corner-to-current
			// direction; that is, 0.505 for zFatness 0.5.
			Vector2 cornerPos = curPosEx = (edgeCornerPos + (edgeCornerRot * zFatness) * (1.0f + 0.01f)); // 1% allowance

			sEdge cornerEdge = new sEdge(cornerPos - cornerNorm, cornerPos + cornerNorm, edgeCornerRot, null);

			Vector2 outPos;

			rcMath.ClosestPointOnLine2D_NoLimit(new rcMath.Line(cornerEdge.start, cornerEdge.end), curPosEx, out outPos);

			curPosEx = outPos;

			zResultNormal += edgeCornerRot;

			touchingEdges++;
		}


		// backup solution to state when linked sector is found

		for (int i = 0; i < extra_count; ++i)
		{
			sEdge extEdge = extra_edges[i];

			Vector2 rel = curPosEx - extEdge.start;
			float edgeDot = Vector3.Dot(rel, extEdge.normal);

			if (edgeDot <= 0)
			{
				// The first linked edge the final point reaches names the sector entered.
				zResultSector = extEdge.linksTo;
				break;
			}
		}

		// == Return it

		if (touchingEdges != 0)
		{
			zResultPos =curPosEx;

			zResultNormal.Normalize();

			// brutish move away from corner HACK
			if (touchingEdges > 1)
			{
				// With two or more contacts, the point is nudged 0.01 along the averaged normal.
				zResultPos += (zResultNormal * 0.01f);
			}

			return true;
		}

		// With no contact, zResultPos is still zCurPos rather than zNewPos, while zResultSector
		// may already name the sector entered.
		return false;
	}

	/// <summary>
	/// Walks from zStartSector, taking at each sector the first edge whose routeAtEdgeN list
	/// contains zEndSector, and moving to edgeSectors at that edge. The start sector is never
	/// stored. Each intermediate sector is stored, and finally the last sector reached. For
	/// example, Start→A→End stores A, then End, giving zNumSteps 2 and true. When start equals end,
	/// the route is just that sector.
	/// </summary>
	public bool GetShortestRoute(rcSectorMapSector zStartSector, rcSectorMapSector zEndSector, rcSectorMapSector[] zRoute, int zMaxSteps, out int zNumSteps)
	{
		int steps = 0;
		rcSectorMapSector curSector = zStartSector;
		zNumSteps = 0;

		while (curSector != zEndSector && curSector != null && zNumSteps < zMaxSteps)
		{
			if (steps > 0) // skip first
				zRoute[zNumSteps++] = curSector;

			rcSectorMapSector[][] edgeSecs = {
				curSector.routeAtEdge0, 
				curSector.routeAtEdge1, 
				curSector.routeAtEdge2, 
				curSector.routeAtEdge3
			};

			rcSectorMapSector test = curSector;
			for (int i = 0; i < 4; ++i)
			{
				if (edgeSecs[i] != null)
				{
					var found = 
						Array.Find(edgeSecs[i], (rcSectorMapSector a) => {
						return a == zEndSector;
					});

					if (found)
					{
						curSector = curSector.edgeSectors[i];
						break;
					}
				}
			}

			// could not determine route, abort
			if (test == curSector)
				curSector = null;

			steps++;
		}

		if (zNumSteps < zMaxSteps)
			zRoute[zNumSteps++] = curSector;

		// Also reached when a chosen edge has no neighbor; the route count is then cleared.
		if (curSector == null)
		{
			zNumSteps = 0;
			return false;
		}
		else {
			return zRoute[zNumSteps-1] == zEndSector;
		}
	}
}
