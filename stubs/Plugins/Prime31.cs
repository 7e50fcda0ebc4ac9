// Stand-in for the Prime31 plugins' P31RestKit namespace, which src/ names only in a using line.
namespace P31RestKit
{
	// src/ only names this namespace in a using line; a namespace needs a type to exist in an assembly
	internal static class Namespace
	{
	}
}
