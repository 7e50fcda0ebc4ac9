/*
 * Keeps this object a fixed distance along the camera ray through a screen point given as a
 * fraction of the screen, recomputing it every frame so it follows camera moves and resolution
 * changes.
 */
using UnityEngine;

public class rcCameraAnchor : MonoBehaviour
{
    public Camera attachedCamera;
    public Vector3 screenPoint = Vector3.zero;
    public float distance = 10f;
	
    // Use this for initialization
	void Start ()
	{
        // screenPoint is a 0..1 fraction, so (0.5, 0.5) on a 1280x720 screen becomes pixel (640,
        // 360).
        Vector3 screenPointInPixels = new Vector3(screenPoint.x * Screen.width, screenPoint.y * Screen.height, 0f);
        Ray ray = attachedCamera.ScreenPointToRay(screenPointInPixels);
        transform.position = ray.origin + (ray.direction * distance);
    }
	
	// Update is called once per frame
	void Update ()
	{
        Vector3 screenPointInPixels = new Vector3(screenPoint.x * Screen.width, screenPoint.y * Screen.height, 0f);
        Ray ray = attachedCamera.ScreenPointToRay(screenPointInPixels);
        transform.position = ray.origin + (ray.direction * distance);
    }
}
