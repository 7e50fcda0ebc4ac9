/*
 * Spins a collectible snowflake every frame and handles its one-time collection. Collection hides
 * the mesh and collider, stops the attract particles, notifies the game controller, may show a
 * burst, and may count a tap. Init resets everything for reuse, and collection is refused until
 * Init re-enables the renderer.
 */
using UnityEngine;

public class rcTapSnowflake : MonoBehaviour {

	public bool HasBeenCollected {
		get { return collected; }
	}

	private float elapsedTime;

	public float rotationSpeed = 1.0f;

	public ParticleSystem attactEffect;
	public GameObject burstEffect;

	public GameObject snowflakeObject;

	private bool collected;


	private void Update() {
		this.elapsedTime += Time.deltaTime * this.rotationSpeed;
		// Turns 180 degrees per unit of elapsedTime with a ±9-degree sine wobble; at elapsedTime
		// 0.25 the sine term is about zero, giving 45 degrees.
		float rotationAmount = (elapsedTime  + Mathf.Sin(elapsedTime * 6.28f + 1.57f) * 0.05f) * 180;
		this.snowflakeObject.transform.localRotation = Quaternion.Euler(-90, rotationAmount, 0.0f);
	}

	public void Init() {
		this.snowflakeObject.renderer.enabled = true;
		this.collider.enabled = true;	
		this.collected = false;
		if(this.burstEffect != null){
			this.burstEffect.gameObject.SetActive(false);
		}
		if (this.attactEffect != null) {
			this.attactEffect.enableEmission = true;
		}
	}

	public void CollectedSnowflake(bool playParticles = true, bool collectedByTap = true) {

		// Repeat calls return early here, so the controller is notified only once per Init.
		if (this.collected || this.snowflakeObject.renderer.enabled == false) {
			return;
		}

		this.collected = true;

		// disable the collider
		this.collider.enabled = false;
		
		// hide the snowflake
		this.snowflakeObject.renderer.enabled = false;
		
		// stop the attract effect
		if (this.attactEffect != null && playParticles) {
			// With playParticles false, the attract effect keeps emitting.
			this.attactEffect.enableEmission = false;
		}
		
		// notify the main game controller that we collected this snowflake
		RunningGameMainController.GetInstance().SnowflakeCollected(false, true);

		// show the burst effect
		if(this.burstEffect != null && playParticles && rcObjectMgr.showSnowflakeParticles){
			this.burstEffect.gameObject.SetActive(true);
		}
		// count as tapped if appropriate
		if(collectedByTap){
			// The controller is notified regardless; only tap collections increment this counter.
			rcObjectMgr.playerSettings.SnowflakesTappedThisGame++;
		}
	}

	public void Deactivate() {
		this.gameObject.SetActive(false);
	}

}
