using System;
using UnityEngine;

public class rcFacebookManager : MonoBehaviour
{
	public class Gift
	{
	}
}
