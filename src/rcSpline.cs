/*
 * Spline data on top of rcSplineBaked: control points, a length field, an interpolation type
 * defaulting to BSpline, and hermiteTension defaulting to 0.5.
 */
using UnityEngine;
using System.Collections.Generic;
using Diag = System.Diagnostics;

public class rcSpline : rcSplineBaked
{
  public float splineLength = 0.0f;

  public List<rcSplinePoint> points = new List<rcSplinePoint>();

	public rcSplineInterpolator.Type type = rcSplineInterpolator.Type.BSpline;

	public float hermiteTension = 0.5f;
}
