/*
 * Extension helpers for hierarchy path strings and in-place array shuffling.
 */
using UnityEngine;
using System;

public static class rcExtensions {
	/// <summary>
	/// Joins names from the root down to the item with backslashes, for example Root\Child\Item.
	/// </summary>
	public static string GetPath(this Transform item)
    {
        string result = item.name;
        for (Transform tRoot = item.parent; tRoot != null; tRoot = tRoot.parent)
            result = tRoot.name + "\\" + result;
        return result;
    }
	
	//	Path from the root to this object
	public static string GetPath(this GameObject item) {
		return GetPath (item.transform);
	}
	
	public static string GetPath( this Component item ) {
		return GetPath (item.transform);
	}

    // Fisher-Yates Shuffle
    public static void Shuffle<T>(this T[] array)
    {
        // Each step swaps a random index below n with index n-1, so arrays of length 0 or 1 are
        // left unchanged.
        for (int n = array.Length; n > 1;)
        {
            int randomIndex = UnityEngine.Random.Range(0, n);
            T temp = array[randomIndex];
            array[randomIndex] = array[--n];
            array[n] = temp;
        }
    }
}
