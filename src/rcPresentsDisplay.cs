using System;
using UnityEngine;

/// <summary>
/// HUD counter that shows "collected/total", for presents or for checkpoints.
/// </summary>
public class rcPresentsDisplay : MonoBehaviour
{
	public TextMesh text;

	public void SetPresentsNumber(int collected, int total)
	{
		text.text = collected + "/" + total;
	}
}
