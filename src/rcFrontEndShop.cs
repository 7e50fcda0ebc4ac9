/*
 * A shop front end that registers the shop, gift and challenges screens. It opens the gift screen
 * when gifts are waiting and the shop otherwise, then stops all audio and starts the shop music.
 * Prepare runs from StartVirtual before the base start. Each update sets the challenges object and
 * the shop title from which screens are active. Going back re-enables the shop screen's back
 * button.
 */
using UnityEngine;

public class rcFrontEndShop : rcFrontEndBase {

	//screens:
	public rcFrontEndShopScreen shopScreen;
	public rcFrontEndReceivedMysteryGiftScreen mysteryGiftScreen;
	public rcFrontEndChallengesScreen challengeScreen;
    public rcSnowflakeDisplay snowflakeDisplay;
	
	public GameObject challengesGO;
	
	public GameObject ShopTitle;
	public override void Prepare()
	{
		screens.Add(SCREEN.SHOP, shopScreen);
        screens.Add(SCREEN.RECIEVED_MYSTERY_GIFT, mysteryGiftScreen);
		screens.Add(SCREEN.CHALLENGES, challengeScreen);

        snowflakeDisplay.Show(-1, 0);
		if (rcObjectMgr.facebookManager.Gifts.Count>0)
		{
			ChangeScreen(SCREEN.RECIEVED_MYSTERY_GIFT);
		}
		else
		{
			ChangeScreen(SCREEN.SHOP);
		}
		
		rcObjectMgr.eventMgr.StopAllPlayingAudio();
		rcObjectMgr.eventMgr.Fire("ID_Event_Music_Shop", rcAction.AudioType.Music, true);
	}
	
	protected override void StartVirtual()
	{
        Prepare();
		base.StartVirtual();	
	}
	
	protected override void UpdateVirtual()
	{
		// The shop title is hidden while challenges or the gift screen are showing; the gift check
		// runs last and does not re-show it over challenges.
		if(challengesGO)
		{
			if(!challengeScreen.gameObject.activeSelf)
			{
				challengesGO.SetActive(false);
				ShopTitle.gameObject.SetActive(true);
			}
			else
			{
				challengesGO.SetActive(true);
				ShopTitle.gameObject.SetActive(false);
			}
		}
		
		if(mysteryGiftScreen)
		{
			if(mysteryGiftScreen.gameObject.activeSelf)
			{
				ShopTitle.gameObject.SetActive(false);
			}
			else
			{
				ShopTitle.gameObject.SetActive(!(challengesGO && challengeScreen.gameObject.activeSelf));
			}
		}
		
		base.UpdateVirtual();
	}
	
	public override void GoBack()
	{
		base.GoBack();
		shopScreen.SetBackButtonActive(true);
	}
}
