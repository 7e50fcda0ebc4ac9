using System;
using UnityEngine;

public class rcPresentsDisplay : MonoBehaviour
{
}
