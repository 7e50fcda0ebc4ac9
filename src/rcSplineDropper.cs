/*
 * Declares an empty MonoBehaviour component that holds no fields and no behaviour.
 */
using UnityEngine;

public class rcSplineDropper : MonoBehaviour
{
}
