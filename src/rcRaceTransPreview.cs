/*
 * Runs in edit mode as well as play, so moving progression in the inspector previews both paths.
 * The camera rides cameraSpline and looks at the snowman, while this object rides friendSpline and
 * faces along its tangent.
 */
using UnityEngine;

[ExecuteInEditMode]
public class rcRaceTransPreview : MonoBehaviour
{
	public rcSpline cameraSpline;
	public GameObject snowman;
	public Camera previewCamera;
	public rcSpline friendSpline;

	public float progression;
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		// progression is a percentage, and the 0.01 factor turns it into spline time: 50 gives
		// 0.5, and 100 gives 1.
		progression = Mathf.Clamp(progression, 0.0f, 100.0f);
		if (cameraSpline != null)
		{
			rcSplineBaked.DataPoint camDataPoint =
				cameraSpline.GetDataPointAtTime(progression * 0.01f, rcSplineBaked.AddressMode.Clamp, false);
			
			previewCamera.transform.position = camDataPoint.Pos;
			previewCamera.transform.LookAt(snowman.transform.position, Vector3.up);
		}
		if (friendSpline != null)
		{
			rcSplineBaked.DataPoint friendDataPoint = 
				friendSpline.GetDataPointAtTime(progression * 0.01f, rcSplineBaked.AddressMode.Clamp, false);
			
			transform.position = friendDataPoint.Pos;
			transform.LookAt(transform.position + friendDataPoint.Tangent * 10.0f, Vector3.up);
		}
	}
}
