using System;
using UnityEngine;

namespace rcUtils
{
	public static class CameraUtils
	{
		/// <summary>
		/// The world point under screenPos on the plane that faces the camera at
		/// distanceFromCamera in front of it.
		/// </summary>
		public static Vector3 GetInputWorldSpacePositionCameraAligned(Camera cam, Vector3 screenPos, float distanceFromCamera)
		{
			return cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, distanceFromCamera));
		}
	}
}
