// Stand-in for the Prime31 plugins: the namespaces that src/ names (see README).
namespace P31RestKit
{
	// src/ only names this namespace in a using line; a namespace needs a type to exist in an assembly
	internal static class Namespace
	{
	}
}
