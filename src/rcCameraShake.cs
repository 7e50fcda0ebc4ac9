/*
 * Shakes a transform's local position around the rest position captured by Initialise, updating in
 * LateUpdate and pausing while timeScale is 0. StartCameraShake runs it for a duration or without
 * end. Every random interval between minShakeTime and maxShakeTime a new target offset of length
 * shakeScale is picked, and the offset eases toward it. Once the shake stops, the offset decays
 * back to rest over later frames.
 */
using UnityEngine;

public class rcCameraShake : MonoBehaviour {
    
    public float shakeScale = 0.15f;
    public float shakeIntensity = 0.7f;
	public float minShakeTime = 0.02f;
	public float maxShakeTime = 0.05f;
	public Transform cameraToShake;
	public bool relaxWithTime = false;
	
	float calculateShakeTargetTimer;
	float calculateShakeTargetTimeOut;
	Vector3 shakeTarget;
	Vector3 currentShakePosition;
	Vector3 initialCameraPosition;
	float globalShakeTimer;
	float globalShakeDuration;
	bool isShaking;
	bool wasShaking;
	
	void Awake() {
		
		Initialise();
	}
	
	/// <summary>
	/// Call again after assigning cameraToShake later, since the rest position is only captured
	/// here.
	/// </summary>
	public void Initialise() {
		
		if(cameraToShake) {
			
			initialCameraPosition = cameraToShake.localPosition;			
		}
	}
	
	void LateUpdate() {
		
		if(cameraToShake && Time.timeScale != 0) {
			
			if(isShaking) {
				
				calculateShakeTargetTimer -= Time.deltaTime;
				
				if(calculateShakeTargetTimer <= 0) {
					
					shakeTarget = shakeScale * Random.onUnitSphere;
					
					calculateShakeTargetTimeOut = Random.Range(minShakeTime, maxShakeTime);
					calculateShakeTargetTimer = calculateShakeTargetTimeOut;
				}
				
				// With a finite duration the offset is scaled by the fraction left, e.g. 0.5 s
				// left of 2 s gives 0.25; without an end it stays 1.
				float relaxTime = 1;
				if(relaxWithTime && !float.IsPositiveInfinity(globalShakeDuration)) {
					relaxTime = globalShakeTimer / globalShakeDuration;
				}
				
				// Closes shakeIntensity of the gap to the target each frame, so 0.7 covers 70% per
				// frame whatever the frame time.
				currentShakePosition = (1 - shakeIntensity) * currentShakePosition + shakeIntensity * shakeTarget;
				cameraToShake.localPosition = initialCameraPosition + relaxTime * currentShakePosition;
				
				globalShakeTimer -= Time.deltaTime;
				if(globalShakeTimer <= 0) {
					
					StopCameraShake();
				}
				
			}
			else if(wasShaking) {
				
				// relax
				
				float relaxSpeed = 0.03f;
				
				// Shrinks the offset by 3% per frame until its squared length is under 0.001, then
				// snaps to rest.
				currentShakePosition = (1 - relaxSpeed) * currentShakePosition;
				
				if(currentShakePosition.sqrMagnitude < 0.001f) {
					
					currentShakePosition = Vector3.zero;
					wasShaking = false;
				}
				
				cameraToShake.localPosition = initialCameraPosition + currentShakePosition;
				
			}
		}
	}
 
	
	// Update is called once per frame
	public void Update () {
	}
	
	public void StartCameraShake(float timeOut=float.PositiveInfinity) {
		
		// Zero makes the first shaking frame pick a new target at once.
		calculateShakeTargetTimer = 0;
		
		globalShakeDuration = timeOut;
		globalShakeTimer = timeOut;
		
		isShaking = true;
		wasShaking = true;
	}
	
	public void StopCameraShake() {
		
		isShaking = false;
	}
}
