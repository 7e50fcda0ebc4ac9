using UnityEngine;

/// <summary>
/// Holds a reference from a child collider to the head object.
/// </summary>
public class rcChildColliderPointer : MonoBehaviour
{
    public GameObject head;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
