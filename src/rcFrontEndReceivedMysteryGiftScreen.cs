/*
 * A gift screen driven by one accept button in two phases. The first press opens the present,
 * consumes the current gift and shows a random clothing item from the shop. The second press
 * either reopens the screen for the next gift or leaves to the shop or to another level.
 * OnActivate sets up the unopened state, taking the gift from the end of the gift list unless
 * isBought is set. nbGifts counts the presents that remain. When every costume is already owned,
 * the screen goes straight to the opened state with the prize hidden.
 */
using UnityEngine;

public class rcFrontEndReceivedMysteryGiftScreen : rcFrontEndScreen
{
	public rcFrontEndShop frontEndController;
	
	// main buttons
	public rcHudButton backButton;
	public rcHudButton acceptButton;
	public TextMesh commonTitle;
	public TextMesh text;
	public TextMesh buttonText;
	
	public GameObject unopenedPresent;
	public GameObject openedPresent;
	public rcHudTexture openedPresentHudTexture;
	public TextMesh openPresentText;
	public bool isBought = false;
	public int nbGifts = 0;
	
	private rcFacebookManager.Gift gift;
	
	void Awake()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// open present
		if (acceptButton.Released && unopenedPresent.gameObject.activeInHierarchy)
		{
			rcObjectMgr.eventMgr.FireTap();
			
			unopenedPresent.gameObject.SetActive(false);
			
			if (gift!=null)
			{
				// delete the gift
				rcObjectMgr.facebookManager.DeleteGift(gift);
				rcObjectMgr.playerSettings.GiftsAccepted.Add(gift.id);
			}
			
			buttonText.text = rcStringMgr.GetString("FE_BONUS_BUTTON");
			string newCostumeTitle;
			Texture2D newCostumeTexture;
			frontEndController.shopScreen.GetRandomClothesItem(out newCostumeTitle, out newCostumeTexture);
			openedPresentHudTexture.m_Texture = newCostumeTexture;
			openedPresentHudTexture.m_UV1.Set(0, 0);
			openedPresentHudTexture.m_UV2.Set(1, 1);
			openedPresentHudTexture.m_SpriteOrigin = new Vector2(0.5f, 0.5f);
			openPresentText.GetComponent<rcString>().Key = newCostumeTitle;
			
			openedPresent.gameObject.SetActive(true);
			gift = null;
			// One present is used per opening. With the default of one set in OnActivate, this
			// reaches zero, so the next press leaves the screen.
			nbGifts--;
		}
		else if (acceptButton.Released && openedPresent.gameObject.activeInHierarchy)
		{
			rcObjectMgr.eventMgr.FireTap();
			
			if(rcObjectMgr.playerSettings.HasBoughtAllCostumes > 0)
			{
				if (gift!=null)
				{
					// delete the gift
					rcObjectMgr.facebookManager.DeleteGift(gift);
					rcObjectMgr.playerSettings.GiftsAccepted.Add(gift.id);
				}
				
				openedPresentHudTexture.gameObject.SetActive(true);
				openPresentText.gameObject.SetActive(true);
			}
			
			// Example: with nbGifts set to 2 before activation, the first opening leaves 1, so
			// this reopens for the second gift. After that it is 0 and the screen exits.
			if (nbGifts>0)
				OnActivate(false);
			else if (isBought)
			{
				frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.SHOP);
			}
			else
			{
				rcObjectMgr.gameDaemon.LevelToLoad = "ChartBoost_Baked";
				rcObjectMgr.gameDaemon.UnloadLevel(true);
			}

		}
	}
	
	override public void OnActivate(bool firstScreen)
	{
		if (isBought)
		{
			gift=null;
			text.GetComponent<rcString>().Key = "FE_PRESENT_PROMPT_BOUGHT";
		}
		else
		{
			rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Success_Small_1",rcAction.AudioType.SFX,true);
			// Takes the newest gift, the last in the list. The list must not be empty here, or
			// indexing at Count-1 throws.
			gift = rcObjectMgr.facebookManager.Gifts[rcObjectMgr.facebookManager.Gifts.Count-1];
			text.GetComponent<rcString>().Key = "FE_PRESENT_PROMPT";
			text.GetComponent<rcString>().Parameters = new string[]{gift.from.ToUpper()};
		}
		
		backButton.gameObject.SetActive(false);
		commonTitle.gameObject.SetActive(false);
		
		if (nbGifts==0)
			nbGifts=1;
		
		unopenedPresent.gameObject.SetActive(true);
		openedPresent.gameObject.SetActive(false);
		buttonText.text = rcStringMgr.GetString("FE_OPEN_GIFT_BUTTON");
		if(rcObjectMgr.playerSettings.HasBoughtAllCostumes > 0)
		{
			nbGifts = 0;
			text.GetComponent<rcString>().Key = "FE_PRESENT_PROMPT_FULL";
			buttonText.text = rcStringMgr.GetString("FE_BUTTON_OK");
			unopenedPresent.gameObject.SetActive(false);
			openedPresent.gameObject.SetActive(true);
			openedPresentHudTexture.gameObject.SetActive(false);
			openPresentText.gameObject.SetActive(false);
		}
	}

	override public void OnExit()
	{		
		backButton.gameObject.SetActive(true);
		commonTitle.gameObject.SetActive(true);
	}
}
