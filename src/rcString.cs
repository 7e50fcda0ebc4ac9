using System;
using UnityEngine;

public class rcString : MonoBehaviour
{
}
