#if !SHOW_OGRE3D_ONLY

using System;
using UnityEngine;

[ExecuteInEditMode()]
public class rcHudElement : MonoBehaviour
{
	public enum Anchor {
		NONE,
		TOP_LEFT,
		TOP_CENTRE,
		TOP_RIGHT,
		CENTRE_LEFT,
		CENTRE,
		CENTRE_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_CENTRE,
		BOTTOM_RIGHT
	};
	public Anchor anchor = Anchor.NONE;
	
	public bool ignoreAnchor = false;
	public Vector2 offsetFromAnchor = new Vector2(0,0);
	
	protected Camera hudCam = null;
	public Camera Camera { get { return hudCam; } set { hudCam = value; } }

	#region Engine Hooks

	private void Awake()
	{
		AwakeVirtual();
	}

	private void Start()
	{
		StartVirtual();
	}

	private void Update()
	{
		UpdateVirtual();
	}

	private void LateUpdate()
	{
		LateUpdateVirtual();

		if (hudCam != null)
			PostUpdate( hudCam );
	}

	#endregion

	#region Protected Interface

	protected virtual void AwakeVirtual()
	{
	}
	
	protected virtual void StartVirtual()
	{
	}

	protected virtual void UpdateVirtual()
	{
	}

	protected virtual void LateUpdateVirtual()
	{
	}

	protected float CalculateOrthographicMultiplier()
	{
		float orthMultiplier = 2;
		if(rcHudScale.useHUDSize == rcHudScale.HUDSize.Double) {
			orthMultiplier = 4;
		}
		else if(rcHudScale.useHUDSize == rcHudScale.HUDSize.ThreeQuater) {
			orthMultiplier = 1.5f;
		}
		else if(rcHudScale.useHUDSize == rcHudScale.HUDSize.Half) {
			orthMultiplier = 1;
		}
		
		return orthMultiplier;
	}
	
	protected virtual void PostUpdate( Camera camera )
	{
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		
		// adjust for anchor
		if (anchor != Anchor.NONE && !ignoreAnchor)
		{
			float width = screenWidth/screenHeight;
			float halfHeight = camera.orthographicSize;
			float halfDHeight = -halfHeight;
			float halfWidth = camera.orthographicSize*width;
			float halfDWidth = -halfWidth;
			
			float newX = offsetFromAnchor.x;
			float newY = offsetFromAnchor.y;
			
			switch (anchor)
			{
				case Anchor.TOP_LEFT:
					newX = halfDWidth + offsetFromAnchor.x;
					newY = halfHeight + offsetFromAnchor.y;
					break;
				case Anchor.TOP_CENTRE:
					newX = 0 + offsetFromAnchor.x;
					newY = halfHeight + offsetFromAnchor.y;
					break;
				case Anchor.TOP_RIGHT:
					newX = halfWidth + offsetFromAnchor.x;
					newY = halfHeight + offsetFromAnchor.y;
					break;
				case Anchor.CENTRE_LEFT:
					newX = halfDWidth + offsetFromAnchor.x;
					newY = 0 + offsetFromAnchor.y;
					break;
				case Anchor.CENTRE:
					newX = 0 + offsetFromAnchor.x;
					newY = 0 + offsetFromAnchor.y;
					break;
				case Anchor.CENTRE_RIGHT:
					newX = halfWidth + offsetFromAnchor.x;
					newY = 0 + offsetFromAnchor.y;
					break;
				case Anchor.BOTTOM_LEFT:
					newX = halfDWidth + offsetFromAnchor.x;
					newY = halfDHeight + offsetFromAnchor.y;
					break;
				case Anchor.BOTTOM_CENTRE:
					newX = 0 + offsetFromAnchor.x;
					newY = halfDHeight + offsetFromAnchor.y;
					break;
				case Anchor.BOTTOM_RIGHT:
					newX = halfWidth + newX;
					newY = halfDHeight + offsetFromAnchor.y;
					break;
			}
			transform.position = new Vector3(newX,newY,transform.position.z);
		}
	}

	#endregion
}
#endif
