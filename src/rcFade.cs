using System;
using UnityEngine;

public class rcFade : MonoBehaviour
{
}
