/*
 * Holds a mesh plus, hidden from the Inspector, a box offset and scale and a world position, scale
 * and rotation.
 */
using UnityEngine;

public class rcMeshedBoxCollider : MonoBehaviour {

	public Mesh mesh;

	[HideInInspector]
	public Vector3 boxOffsetAtRebuild;
	[HideInInspector]
	public Vector3 boxScaleAtRebuild;
	[HideInInspector]
	public Vector3 worldPosAtRebuilt;
	[HideInInspector]
	public Vector3 worldScaleAtRebuilt;
	[HideInInspector]
	public Quaternion worldRotAtRebuilt;



}
