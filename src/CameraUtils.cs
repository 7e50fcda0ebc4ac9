using System;
using UnityEngine;

namespace rcUtils
{
	public static class CameraUtils
	{
	}
}
