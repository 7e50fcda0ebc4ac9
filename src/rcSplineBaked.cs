/*
 * Stores a spline already sampled at fixed spacing as parallel lists of local-space positions,
 * tangents and rotations, and answers queries by distance. dataFlags records which lists exist,
 * and every reader checks it and yields zero values for missing channels. AllocatePoints sizes the
 * lists, length turns the spacing plus a shorter final link into total distance, and
 * GetDataPointAtTimeLS maps a 0–1 time onto two neighbouring points and blends them.
 * GetDataPointAtTime moves that result to world space, and FindClosestTimeToPoint samples it
 * coarsely and then narrows in on the time nearest a point under a chosen error function.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contains points that have been baked for use in game. Note that tangents are not normalised and can be used to calculate a movement speed at any point on the spline
/// </summary>
public class rcSplineBaked : MonoBehaviour
{
	/// <summary>
	/// Clamp pins out-of-range times to 0 or 1; Wrap keeps the fractional part, so 1.25 becomes
	/// 0.25.
	/// </summary>
	public enum AddressMode
	{
		Clamp,
		Wrap
	}

	/// <summary>
	/// Bit flags that can be combined; each set bit means the matching list is allocated and read.
	/// </summary>
	public enum DataFlags
	{
		Pos = 1,
		Tangent = 2,
		Rotation = 8,
	}

	/// <summary>
	/// Count of the first allocated list, checked in the order position, tangent, rotation; 0 when
	/// no flag is set.
	/// </summary>
	public int maxDataPoints
	{
		get
		{
			if ((dataFlags & DataFlags.Pos) != 0)
			{
				return _dataPoints_Pos.Count;
			}
			if ((dataFlags & DataFlags.Tangent) != 0)
			{
				return _dataPoints_Tangent.Count;
			}
			if ((dataFlags & DataFlags.Rotation) != 0)
			{
				return _dataPoints_Rotation.Count;
			}

			return 0;
		}
	}

	/// <summary>
	/// This and the next two accessors return null when the channel's flag is clear, even if the
	/// backing list still holds data.
	/// </summary>
	public List<Vector3> dataPoints_Pos
	{
		get
		{
			return ((dataFlags & DataFlags.Pos) == 0) ? null : _dataPoints_Pos;
		}
	}

	public List<Vector3> dataPoints_Tangent
	{
		get
		{
			return ((dataFlags & DataFlags.Tangent) == 0) ? null : _dataPoints_Tangent;
		}
	}

	public List<Quaternion> dataPoints_Rotations
	{
		get
		{
			return ((dataFlags & DataFlags.Rotation) == 0) ? null : _dataPoints_Rotation;
		}
	}

	/// <summary>
	/// Every link but the last is bakedSeperation[0] long; a closed spline has numDataPoints links
	/// and an open one numDataPoints - 1. Example: spacing 0.5, 10 points and lastLinkLength 0.3
	/// give 0.5*9+0.3 = 4.8 closed and 0.5*8+0.3 = 4.3 open.
	/// </summary>
	public float length
	{
		get
		{
			if (autoClose)
			{
				return (bakedSeperation[0] * (numDataPoints - 1)) + lastLinkLength;
			}
			else
			{
				return (bakedSeperation[0] * (numDataPoints - 2)) + lastLinkLength;
			}
		}
	}

	public struct DataPoint
	{
		public Vector3	Pos;
		public Vector3	Tangent;
		public Quaternion Rotation;

	    /// <summary>
	    /// w = 1 lets the matrix's translation move Pos, w = 0 keeps it off Tangent, and zRot is
	    /// applied on the left of Rotation; the Vector4 products are narrowed back to Vector3 by
	    /// dropping w.
	    /// </summary>
	    public void TransformBy(Matrix4x4 zMat, Quaternion zRot)
	    {
	        Pos = zMat*new Vector4(Pos.x, Pos.y, Pos.z, 1f);
	        Tangent = zMat * new Vector4(Tangent.x, Tangent.y, Tangent.z, 0f);
	        Rotation = zRot*Rotation;
	    }
	};

	/// <summary>
	/// Treats the spline as a loop whose last link returns to point 0, which changes length,
	/// interpolation and the wrap of the end index.
	/// </summary>
	public bool autoClose;
	[HideInInspector]
	public DataFlags dataFlags;

	/// <summary>
	/// Indexed by baked point; AllocatePoints gives each flagged list the same number of entries.
	/// </summary>
	public List<Vector3>	_dataPoints_Pos;
	[HideInInspector]
	public List<Vector3>	_dataPoints_Tangent;
	[HideInInspector]
	public List<Quaternion> _dataPoints_Rotation;

	/// <summary>
	/// Point count used by length and interpolation, stored apart from the list counts.
	/// </summary>
	[HideInInspector]
	public int				numDataPoints;
	/// <summary>
	/// Length of the final link, which may differ from the regular spacing; at 0 the final segment
	/// returns its end point (lerp 1).
	/// </summary>
	[HideInInspector]
	public float			lastLinkLength;
	[HideInInspector]
	public bool[]			_autoClose = new bool[1];

	/// <summary>
	/// Only element 0 is read: the distance between consecutive baked points, in the same units as
	/// length.
	/// </summary>
	public float[]			bakedSeperation = new float[] { 0.5f };

	/// <summary>
	/// Raw local-space values at one index with no interpolation; unflagged channels come back as
	/// zero vectors and a zero, not identity, quaternion.
	/// </summary>
	public DataPoint GetDataPointLS(int zIndex)
	{
		DataPoint d = new DataPoint();

		d.Pos = (dataFlags & DataFlags.Pos) == 0 ? new Vector3() : _dataPoints_Pos[zIndex];
		d.Tangent = (dataFlags & DataFlags.Tangent) == 0 ? new Vector3() : _dataPoints_Tangent[zIndex];
		d.Rotation = (dataFlags & DataFlags.Rotation) == 0 ? new Quaternion() : _dataPoints_Rotation[zIndex];           
		
		return d;
	}

	/// <summary>
	/// Replaces each flagged list with zMaxPoints zero entries and records the flags; lists for
	/// unflagged channels are left as they were, and numDataPoints and the spacing are not changed
	/// here.
	/// </summary>
	public void AllocatePoints(int zMaxPoints, DataFlags zDataFlags)
	{
		this.dataFlags = zDataFlags;

		if ((zDataFlags & DataFlags.Pos) != 0)
		{
			_dataPoints_Pos = new List<Vector3>();
			for (int i = 0; i < zMaxPoints; i++)
			{
				_dataPoints_Pos.Add(new Vector3());
			}
		}

		if ((zDataFlags & DataFlags.Tangent) != 0)
		{
			_dataPoints_Tangent = new List<Vector3>();
			for (int i = 0; i < zMaxPoints; i++)
			{
				_dataPoints_Tangent.Add(new Vector3());
			}
		}

		if ((zDataFlags & DataFlags.Rotation) != 0)
		{
			_dataPoints_Rotation = new List<Quaternion>();
			for (int i = 0; i < zMaxPoints; i++)
			{
				_dataPoints_Rotation.Add(new Quaternion());
			}
		}
	}


	/// <summary>
	/// Gets interpolated DataPoint
	/// </summary>
	/// <param name="zTime">Time, 0 - 1</param>
	/// <returns>DataPoint at time</returns>
	public DataPoint GetDataPointAtTime(float zTime, AddressMode zAddressMode, bool local = false)
	{
		DataPoint d = GetDataPointAtTimeLS(zTime, zAddressMode);

		// Interpolation runs in local space; only Pos and Tangent are then converted with the
		// transform, while Rotation stays as baked.
		if (!local)
		{
			d.Pos = transform.TransformPoint(d.Pos);
			d.Tangent = transform.TransformDirection(d.Tangent);
		}
		
		return d;
	}

	public DataPoint GetDataPointAtTimeLS(float zTime, AddressMode zAddressMode)
	{
		// Normalising first keeps the distance below within 0..length.
		zTime = (zAddressMode == AddressMode.Clamp) ? Mathf.Clamp01(zTime) : Mathf.Repeat(zTime, 1.0f);

		float zDist = zTime * length;

		int startPoint;
		float lerp;

		// Regular links are found by dividing distance by the spacing. Example: spacing 0.5, 10
		// points, closed, lastLinkLength 0.3, length 4.8; time 0.5 gives 2.4, under 4.5, so linkT
		// 4.8, startPoint 4, lerp 0.8.
		if (zDist < (length - lastLinkLength))
		{
			float linkT = zDist / bakedSeperation[0];

			startPoint = Mathf.FloorToInt(linkT);
			lerp = linkT - startPoint;
		}
		else
		{
			// The final link begins after all regular links; in the same example time 0.99 gives
			// 4.752 - 4.5 = 0.252, startPoint 9, lerp 0.84.
			if (autoClose)
			{
				zDist -= (bakedSeperation[0] * (numDataPoints - 1));
				startPoint = numDataPoints - 1;
			}
			else
			{
				zDist -= (bakedSeperation[0] * (numDataPoints - 2));
				startPoint = numDataPoints - 2;
			}

			lerp = (lastLinkLength > 0) ? (zDist / lastLinkLength) : 1.0f;
		}

		int endPoint = 0;
		if (autoClose)
		{
			// On a loop the last point links back to index 0, so startPoint 9 of 10 gives endPoint
			// 0.
			endPoint = (startPoint + 1) % numDataPoints;
		}
		else
		{
			endPoint = startPoint + 1;
		}

		DataPoint d = new DataPoint();

		// Positions and tangents blend linearly and rotations by spherical interpolation; tangent
		// length is kept, as Lerp does not normalise.
		d.Pos = (dataFlags & DataFlags.Pos) == 0 ? new Vector3() : Vector3.Lerp(_dataPoints_Pos[startPoint], _dataPoints_Pos[endPoint], lerp);
		d.Tangent = (dataFlags & DataFlags.Tangent) == 0 ? new Vector3() : Vector3.Lerp(_dataPoints_Tangent[startPoint], _dataPoints_Tangent[endPoint], lerp);
		d.Rotation = (dataFlags & DataFlags.Rotation) == 0 ? new Quaternion() : Quaternion.Slerp(_dataPoints_Rotation[startPoint], _dataPoints_Rotation[endPoint], lerp);

		return d;
	}

	/// <summary>
	/// Scores how far a sampled spline point is from a reference point; lower means closer, and
	/// FindClosestTimeToPoint keeps the lowest.
	/// </summary>
	public delegate float SplineErrorFunction(Vector3 referencePoint, DataPoint testPoint);

	public static float SquareDistance(Vector3 referencePoint, DataPoint testPoint)
	{
		Vector3 between = testPoint.Pos - referencePoint;
		float sqrDist = between.sqrMagnitude;

		return sqrDist;
	}

	/// <summary>
	/// Compares only the x offset, ignoring height and depth.
	/// </summary>
	public static float XDistance(Vector3 referencePoint, DataPoint testPoint)
	{
		Vector3 between = testPoint.Pos - referencePoint;
		float xDist = Mathf.Abs(between.x);

		return xDist;
	}

	/// <summary>
	/// zStartTimeM, zRangeM and zFirstPassStepM are distances in the spline's units, while the
	/// result is a 0–1 time. A coarse pass samples each step across the range and keeps the best
	/// time, then a second pass repeatedly halves an interval one step wide around it toward its
	/// lower-error end. Samples are world-space points with clamped addressing.
	/// </summary>
	public float FindClosestTimeToPoint(Vector3 zPoint, float zStartTimeM, float zRangeM, float zFirstPassStepM = 5.0f, int zSecondPassNumIterations = 5, SplineErrorFunction errorFunc = null)
	{
		// Without a function, squared distance between positions is used.
		if (errorFunc == null)
		{
			errorFunc = (referencePoint, testPoint) =>
			{
				Vector3 between = testPoint.Pos - referencePoint;
				float sqrDist = between.sqrMagnitude;

				return sqrDist;
			};
		}

		float lengthInv = 1.0f / (length);
		float p = float.PositiveInfinity;
		float index = 0;

		// Widening by half a step lets the coarse pass reach the end of the range: range 10 and
		// step 5 give 12.5, so samples fall 0, 5 and 10 past the start.
		zRangeM += zFirstPassStepM * 0.5f;

		float t = zStartTimeM * lengthInv;
		float ed = (zStartTimeM + zRangeM) * lengthInv;
		float tInc = zFirstPassStepM * lengthInv;

		for (float i = t; i < ed; i += tInc)
		{
			DataPoint test = GetDataPointAtTime(i, AddressMode.Clamp);
			float error = errorFunc(zPoint, test);
			if (error < p)
			{
				p = error;
				index = i;
			}
		}
        
		// Each iteration keeps the better endpoint as the answer and moves the other one to the
		// midpoint, so after 5 iterations the interval is 1/32 of a step.
		int x = zSecondPassNumIterations;

		float st = index - tInc * 0.5f;
		float et2 = index + tInc * 0.5f;

		DataPoint s = GetDataPointAtTime(st, AddressMode.Clamp);
		DataPoint e = GetDataPointAtTime(et2, AddressMode.Clamp);

		float ssd = errorFunc(zPoint, s);
		float esd = errorFunc(zPoint, e);

		do
		{
			if (ssd < esd)
			{
				index = st;
				et2 = st + (et2 - st) * 0.5f;

				e = GetDataPointAtTime(et2, AddressMode.Clamp);
				esd = errorFunc(zPoint, e);
			}
			else
			{
				index = et2;
				st += (et2 - st) * 0.5f;

				s = GetDataPointAtTime(st, AddressMode.Clamp);
				ssd = errorFunc(zPoint, s);
			}

			x--;

		} while (x > 0);

		// Halving near the ends can move slightly past 0 or 1, so the result is clamped.
		index = Mathf.Clamp01(index);

		return index;
	}

	/// <summary>
	/// Searches the whole spline in steps of 1 unit with 5 refinement iterations.
	/// </summary>
	public float FindClosestTimeToPoint(Vector3 zPoint, SplineErrorFunction errorFunc = null)
	{
		float index = (FindClosestTimeToPoint(zPoint, 0.0f, length, 1.0f, 5, errorFunc));
		return index;
	}
};
