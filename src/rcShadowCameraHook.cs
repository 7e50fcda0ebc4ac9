/*
 * Attached to a camera, it forwards each pre-render event to the assigned shadow controller.
 */
using UnityEngine;

public class rcShadowCameraHook : MonoBehaviour
{
	public rcShadowCameraHook()
	{
	}

	public rcShadowController ShadowController
	{
		get;
		set;
	}

	void OnPreRender()
	{
		if (ShadowController != null)
		{
			ShadowController.PreRender();
		}
	}
}
