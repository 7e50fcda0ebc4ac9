/*
 * A shop list entry that shows an item's icon, name, subtitle and snowflake cost, and swaps to a
 * bought display once the item is owned. Names and subtitles are set as keys on both the normal
 * and the bought text, so either view shows the same item. The cost text uses one material when
 * the player's snowflake total covers the price and another when it does not.
 */
using UnityEngine;

public class rcFrontEndShopItemButton : MonoBehaviour
{        
    public rcString nameText;
    public rcString boughtNameText;
    public GameObject costDisplay;
    public TextMesh costText;
	public rcString subTitleText;
	public rcString boughtSubTitleText;
    public rcHudTexture lockedIcon;
    public rcHudTexture unlockedIcon;
    public rcHudButton mainButton;
    public rcHudTexture boughtDisplay;
	
	public Material canAffordMaterial;
	public Material cantAffordMaterial;
	
    bool isBought;
	
	float oldAlpha = 1.0f;
    public float newAlpha = 1.0f;
	
	void OnEnable()
	{
		SetAlpha();
	}
	
	public void SetAlpha()
	{
		// Reapplies only when the object is active and newAlpha has changed since it was last
		// applied. OnEnable calls this, so a change made while the object was inactive takes
		// effect when it is enabled.
		if(gameObject.activeInHierarchy && newAlpha!=oldAlpha)
		{
			oldAlpha = newAlpha;
			foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>())
			{
				// Only renderers that carry an rcHudText and whose material has a _Color property
				// get the new alpha.
				rcHudText text = renderer.GetComponent<rcHudText>();
				if(text!=null)
				{
					if(renderer.material.HasProperty("_Color"))
					{
						Color colour = renderer.material.GetColor("_Color");
						colour.a = newAlpha;
						renderer.material.SetColor("_Color", colour);
					}
				}
				
			}
		}
	}
	public void SetIcon(Texture2D texture, bool large)
	{
        // Large icons are scaled to 0.3 and stop preserving texels. Calls that are not large leave
        // the current scale and setting as they are.
        if (large)
        {
            lockedIcon.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            unlockedIcon.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            lockedIcon.preserveTexels = false;
            unlockedIcon.preserveTexels = false;
        }

        lockedIcon.SetTexture(texture);
        unlockedIcon.SetTexture(texture);
        
        lockedIcon.gameObject.SetActive(true);
        unlockedIcon.gameObject.SetActive(true);
	}
	
	public void SetName(string name)
	{
		nameText.Key = name;
        boughtNameText.Key = name;
	}
	
	public void SetSubTitle(string subTitle)
	{
		subTitleText.Key = subTitle;
        boughtSubTitleText.Key = subTitle;
	}
	
	public void SetBought(bool bought)
	{
		isBought = bought;
		
		costDisplay.SetActive(!isBought);
		
        mainButton.gameObject.SetActive(!bought);
        boughtDisplay.gameObject.SetActive(bought);
	}
	
	public void SetCost(int price)
	{
		costText.text = "" + price;
		if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= price)
			costText.renderer.sharedMaterial = canAffordMaterial;
		else
			costText.renderer.sharedMaterial = cantAffordMaterial;
	}
	
	public void SetCost(string priceStr)
	{
		int price = 0;
		// A price that is not numeric is shown as given and leaves the material unchanged. A
		// numeric price also counts as unaffordable while newAlpha is not exactly 1.
		if (int.TryParse(priceStr, out price))
		{
			costText.text = "" + price;
			if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= price && newAlpha==1.0f)
				costText.renderer.sharedMaterial = canAffordMaterial;
			else
				costText.renderer.sharedMaterial = cantAffordMaterial;
		}
		else
			costText.text = priceStr;
	}
}
