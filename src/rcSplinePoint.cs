using System;
using UnityEngine;

/// <summary>
/// An editable control point of an rcSpline, baked into rcSplineBaked.DataPoint.
/// </summary>
[Serializable]
public class rcSplinePoint
{
	public Vector3 position;
	public Quaternion rotation = Quaternion.identity;
}
