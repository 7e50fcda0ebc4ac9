#if !SHOW_OGRE3D_ONLY

using UnityEngine;

#region Class rcHudProgressBar

public class rcHudProgressBar : rcHudTexture
{
	float maxUV2x;


	#region Engine Hooks
	
	protected override void AwakeVirtual()
	{
		base.AwakeVirtual();
		
		maxUV2x = m_UV2.x;
	}
	
	#endregion
	
	#region Public Interface
	
	// set bar percentage
	public void SetBarPercentage(float percentage)
	{
		if (percentage < 0)
			percentage = 0;
		else if (percentage > 100)
			percentage = 100;

		float fraction = percentage * 0.01f;
		m_UV2.x = m_UV1.x + ((maxUV2x - m_UV1.x) * fraction);
	}
	
	#endregion


}
#endregion
#endif
