// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
namespace UnityEngine.SocialPlatforms
{
	// src/ only names this namespace in a using line; a namespace needs a type to exist in an assembly
	internal static class Namespace
	{
	}
}
