// Stand-in for the Prime31 plugin core (see README).
using System;
using UnityEngine;

namespace Prime31
{
	public class AbstractManager : MonoBehaviour
	{
	}
}
