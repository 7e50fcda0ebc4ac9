/*
 * Lays the test section objects end to end along a path and starts the player on the first
 * section's gameplay spline. Whenever the player's queued spline is cleared, it queues the next
 * section's spline, cycling back to the first after the last.
 */
using UnityEngine;

public class ArtSourceController : MonoBehaviour 
{
	public rcSplineFollower player;
    public rcSectionInfo.SectionScene sceneType;
	public GameObject[] testSections;
	public Vector3 startPos;
	rcSpline splineToFollow ;
	
	rcObstacleLayout[] modes;
	
	int currentSection;
	
	void Start () 
	{
		rcCameraController cc = player.GetComponent<rcCameraController>();
		cc.SetCameraMode(true);
		
		// Each section goes at the running position, which then advances by its sectionLengthZ in
		// z and its pathOffset in x and y; e.g. start (0,0,0), length 100, offset (5,2) puts the
		// next at (5,2,100).
		Vector3 currentPos =  startPos;
		foreach(GameObject go in testSections)
		{
			go.transform.position = currentPos;
			
			rcLogger.Log("Moving " + go.name, rcLogger.LogFilters.all);
			rcSectionInfo sectionInfo = go.GetComponentInChildren<rcSectionInfo>();
			currentPos.z += sectionInfo.sectionLengthZ;
			currentPos.x += sectionInfo.pathOffset.x;
			currentPos.y += sectionInfo.pathOffset.y;
		}
		
		player.SetNewSpline(testSections[0].GetComponentInChildren<rcSectionInfo>().gameplaySpline, 0f);
		currentSection = 0;
		if( currentSection < testSections.Length-1)
		{
			player.nextSpline = testSections[currentSection + 1].GetComponentInChildren<rcSectionInfo>().gameplaySpline;
		}
		else
		{
			player.nextSpline = testSections[0].GetComponentInChildren<rcSectionInfo>().gameplaySpline;
		}
	}

	void Update()
	{
		// A null nextSpline means the queued one was taken, so advance with wrap-around; with
		// three sections, reaching index 2 queues section 0.
		if(player.nextSpline == null)
		{
			currentSection++;
			if(currentSection >= testSections.Length)
			{
				currentSection = 0;
			}
			if( currentSection < testSections.Length-1)
			{
				player.nextSpline = testSections[currentSection + 1].GetComponentInChildren<rcSectionInfo>().gameplaySpline;
			}
			else
			{
				player.nextSpline = testSections[0].GetComponentInChildren<rcSectionInfo>().gameplaySpline;
			}		
					
		}
	}
}
