/*
 * Shows splash textures in order on the attached rcHudTexture, advancing each after its
 * SplashScreenTimes entry, and loads LevelToLoad after the last one. A time of 0 with an
 * AdvanceButton set waits for a touch: after 2 seconds the button appears and fades in, and any
 * active touch advances. SplashScreenText holds one optional object per screen index. All text
 * starts hidden, and after each advance only the new screen's entry is shown.
 */
using UnityEngine;

[RequireComponent(typeof(rcHudTexture))]
public class rcSplashScreens : MonoBehaviour {
	public Texture2D[] SplashScreens;
	public float[] SplashScreenTimes;
	public rcHudTexture AdvanceButton;
	
	public string LevelToLoad;


// ---- Private Vars ----
	private int introScreenIndex;
	private float introScreenTimer;
	private TouchTracker touchTracker;
	private rcHudTexture hudTextureComponent;
	private Material advanceButtonMaterial;
// ---------------------
  
  public GameObject[] SplashScreenText;

	// Use this for initialization
	void Start () {
		touchTracker = rcObjectMgr.touchTracker;
		hudTextureComponent = (rcHudTexture)GetComponent(typeof(rcHudTexture));		
		hudTextureComponent.SetTexture(SplashScreens[introScreenIndex]);


			if (AdvanceButton != null)
			{
			
			AdvanceButton.gameObject.SetActive(false);
			// Editing the shared material's alpha affects every renderer that uses it; the button
			// starts fully transparent.
			advanceButtonMaterial = AdvanceButton.renderer.sharedMaterial;			
			Color color = advanceButtonMaterial.color;
			color.a = 0;
			advanceButtonMaterial.color = color;
		}
  
    HideAllText();
	}
  
  private void Update()
	{		
		// Once past the last screen, nothing more runs.
		if (introScreenIndex >= SplashScreens.Length) 
			return;
    
    int curSplashScreen = introScreenIndex;
		introScreenTimer += Time.deltaTime;
		
		//special case for the user controlled advancement
		if (SplashScreenTimes[introScreenIndex] == 0 && AdvanceButton != null)
		{
			if (introScreenTimer >= 2f)
			{
				AdvanceButton.gameObject.SetActive(true);
				Color color = advanceButtonMaterial.color;
				    
				if (touchTracker.ActiveTouchCount > 0)
				{
					introScreenIndex++;
					introScreenTimer = 0;
          
          int ss = introScreenIndex;
          
					// Keeps the index in range so the last texture stays shown while the level
					// loads.
					if (introScreenIndex >= SplashScreens.Length)
						ss = SplashScreens.Length-1;

					hudTextureComponent.SetTexture((Texture2D)SplashScreens[ss]);
					color.a = 0f;
					advanceButtonMaterial.color = color;
					AdvanceButton.gameObject.SetActive(false);
				}
			}
		}
		else if (introScreenTimer > SplashScreenTimes[introScreenIndex]) {
			introScreenIndex++;
			introScreenTimer = 0;

			int ss = introScreenIndex;
			
      if (introScreenIndex >= SplashScreens.Length) 
				ss = SplashScreens.Length-1;
      
      
			hudTextureComponent.SetTexture((Texture2D)SplashScreens[ss]);
		}
		//fade in the AdvanceButton when it becomes active
		if (AdvanceButton != null)
		{
			Color color = advanceButtonMaterial.color;
			if (AdvanceButton.gameObject.activeInHierarchy  &&  color.a < 1f)
			{
				// Alpha rises by 1 per second, so the fade takes about one second.
				color.a += 1f * Time.deltaTime;
				//make sure we end up on full alpha
				color.a = Mathf.Clamp01(color.a);
				advanceButtonMaterial.color = color;
			}
		}
    
    if (introScreenIndex != curSplashScreen)
    {
      // Reached when the final screen has just been passed.
      if (introScreenIndex == SplashScreens.Length)
			{
				this.enabled = false;
				Application.LoadLevel(LevelToLoad);
			}
      else
      {
        ShowText(introScreenIndex);
      }
    }
	}
  
  private void HideAllText()
	{		
		foreach (GameObject textToDisable in SplashScreenText)
		{
			if (textToDisable != null)
				textToDisable.SetActive(false);
		}
	}

  private void ShowText(int index)
  {
    for (int i = 0; i < SplashScreenText.Length; ++i)
    {
      GameObject textObject = SplashScreenText[i];
      if (textObject != null)
      {
        textObject.SetActive(i == index);
      }
    }
  }
}
