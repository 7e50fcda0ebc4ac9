/*
 * Exposes two inspector flags about hardware generation; its empty Awake acts on neither.
 */
using UnityEngine;


public class rcHardwareFilter : MonoBehaviour
{
    public bool DisableOnNewerGeneration = false;
    public bool DisableOnFirstGeneration = true;


    void Awake()
    {
    }
}
