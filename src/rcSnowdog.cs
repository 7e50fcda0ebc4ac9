/*
 * A pickup that barks repeatedly on its own clock, which stops advancing while the player dragger
 * reports a crash. A collider on layer 11 touching it after the game has started collects it.
 * Collecting hides the model and beacon, starts the snowdog effect for the current duration, and
 * pushes the next bark 100 seconds later.
 */
using UnityEngine;

public class rcSnowdog : rcPickup 
{
	private float nextBarkTime;
	
	public Renderer dogModel;
	public GameObject beacon;
	private float timeReference;
	private rcPlayerDragger dragger;
	public float radius = 40f;
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(gameObject.transform.position, radius);
	}
	
	void Start () 
	{
		dragger = rcPlayerDragger.GetInstance();	
	}

	void Update () 
	{
		if(dragger && !dragger.InCrash)
		{
			timeReference += Time.deltaTime;
		}
		
		if(timeReference >= nextBarkTime)
		{
			rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Dog_Bark", rcAction.AudioType.SFX, gameObject, true);
			
			// The next bark comes 0.5 to 2 seconds of timeReference later.
			nextBarkTime = timeReference + Random.Range(0.5f, 2.0f);
			
		}
	}

	public override void Initialise()
	{
		base.Initialise();
		dogModel.enabled = true;
		beacon.SetActive(true);
		// Both clocks start at Time.time, so the first bark comes 0.5 to 2 seconds after setup.
		nextBarkTime = Time.time + Random.Range(0.5f, 2.0f);
		timeReference = Time.time;
	}
	
	public override void Passed()
	{
		base.Passed();
		rcNotificationDisplay.PopNotification(new rcBaseNotification("TUT_COLLECT_SNOWDOG", string.Empty, 4), false);
		nextBarkTime = Time.time + 100.0f;
	}
	
	void OnTriggerEnter(Collider other)
	{
		
		// if layer is collectable
		if(other.gameObject.layer == 11 && rcPlayerDragger.GetInstance().hasGameStarted)
		{
			isCollected = true;
			rcKISSMetrics.SendEventWithParams("Bonus Achieved", "Bonus Achieved", "Snowdog");
			rcSnowdogNew.GetInstance().SetActive(RunningGameMainController.GetInstance().currentSnowdogDuration);
			rcObjectMgr.snowmanTutorialManager.SnowdogCollection = true;
			dogModel.enabled = false;
			beacon.SetActive(false);
			nextBarkTime = Time.time + 100.0f;
		}
	}
}
