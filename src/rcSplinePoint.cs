using System;
using UnityEngine;

/// <summary>
/// An editable control point of an rcSpline (its points list); nothing in the game reads one.
/// </summary>
[Serializable]
public class rcSplinePoint
{
}
