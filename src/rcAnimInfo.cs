/*
 * Adds a private, empty nested struct AnimInfo to rcAnim.
 */
using System;
using UnityEngine;

public partial class rcAnim
{
	private struct AnimInfo
	{
	}
}
