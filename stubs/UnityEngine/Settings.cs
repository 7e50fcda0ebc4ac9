// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class QualitySettings { }
	public sealed class RenderSettings { }
	public sealed class LightmapSettings { }
	public sealed class LightmapData { }
	public sealed class SystemInfo { }
	public sealed class Profiler { }
}
