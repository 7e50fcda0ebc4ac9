using UnityEngine;

/// <summary>
/// Empty component; it can be used as a marker on costume items.
/// </summary>
public class rcCostumeItem : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
