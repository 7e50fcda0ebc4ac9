using System;
using UnityEngine;

public class rcTouchServer : MonoBehaviour
{
	public struct Touch
	{
	}
}
