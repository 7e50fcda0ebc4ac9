/*
 * Switches rendering from the main camera to the Camera on this object when isActive is set at
 * start, using Camera.main if no main camera is assigned. Awake also records the starting
 * orientation and its angles to the world axes.
 */
using UnityEngine;

public class rcDebugCamera : MonoBehaviour {
	public bool isActive;
	public float mouseSensitivity;
	public Camera mainCamera;
	public int yMinLimit = -80;
	public int yMaxLimit = 80;
	public float zoomDampening = 5;
	public Texture2D targetTexture;
	public float panSpeed = 0.3f;

	float xDeg = 0;
	float yDeg = 0;
	Quaternion currentRotation;
	Quaternion desiredRotation;
	Quaternion rotation;
	Camera debugCamera;
	Vector2 leftJoystickAxis;
	Vector2 rightJoystickAxis;

	void Awake() {

		rotation = transform.rotation;
		currentRotation = transform.rotation;
		desiredRotation = transform.rotation;

		// Vector3.Angle is unsigned, so both angles fall between 0 and 180.
		xDeg = Vector3.Angle(Vector3.right, transform.right );
		yDeg = Vector3.Angle(Vector3.up, transform.up );
	
		debugCamera = GetComponent<Camera>();
		debugCamera.enabled = false;

		if(mainCamera == null) {

			mainCamera = Camera.main;
		}
	}

	void Start() {

		if(isActive) {

			mainCamera.enabled = false;
			debugCamera.enabled = true;
		}
	}

	void LateUpdate() {

		if(isActive) {
		}
	}

	/// <summary>
	/// Wraps by at most one turn before clamping: -370 becomes -10 and 400 becomes 40, then the
	/// min/max limits apply.
	/// </summary>
	static float ClampAngle(float angle, float min, float max) {

		if (angle < -360) {

			angle += 360;
		}

		if (angle > 360) {

			angle -= 360;
		}

		return Mathf.Clamp(angle, min, max);
	}
}
