/*
 * Builds and runs the costume rows of the shop. rcFrontEndCostumeButton is one row that shows a
 * name, a cost coloured by whether the player can afford it, and owned and equipped markers. The
 * abstract controller base keeps the rows of one category and provides DoUpdate, a per-frame
 * handler driven by cost, bought and select callbacks. Tapping an unowned row that is already
 * selected buys it; tapping any other row selects and previews it. The chestgear controller
 * creates one row per shop chest item, supplies callbacks backed by playerSettings, and expands or
 * collapses its rows. When it lays them out, it passes the resulting Y to the waistgear controller
 * so the categories stack. Initialise must run before the update and layout code, which use the
 * rows and the scrolling selection it stores.
 */
using UnityEngine;

using System.Collections.Generic;

public class rcFrontEndCostumeButton : MonoBehaviour
{
    public rcHudText nameText;
    public rcHudButton equipButton;
    public rcHudButton buyButton;
    public rcHudButton mainButton;
    public rcHudTexture buyIcon;
    /// <summary>
    /// Every object in this array is shown while the row is equipped and hidden otherwise.
    /// </summary>
    public GameObject[] epuippedTextures;
    public GameObject snowflakeDisplay;
    public GameObject ownTick;
    public rcHudText cost;
    public rcHudTexture icon;
    public Material canAffordMaterial;
    public Material cantAffordMaterial;
    public GameObject outlineMid;

    public bool isBought;
    /// <summary>
    /// Stored by Initialise so SetBought can recolour the cost. It is 0 until then, which counts as
    /// affordable.
    /// </summary>
    int costInt;

    void Start()
    {
        equipButton.gameObject.SetActive(false);
        mainButton.gameObject.SetActive(true);
    }

    public void Initialise(string name, bool bought, bool equipped, int costAmount, Texture2D texture, bool outline)
    {
        nameText.SetText(rcStringMgr.GetString(name));
        // SetBought runs before costInt is stored, so the affordability colour is worked out again
        // below with costAmount.
        SetBought(bought);
        SetEquipped(equipped);
        cost.SetText(string.Format("{0}", costAmount));
        costInt = costAmount;
        snowflakeDisplay.SetActive(!isBought);
        if (ownTick != null)
        {
            ownTick.SetActive(isBought);
        }
        // For example, 120 snowflakes against a cost of 150 gives cantAffordMaterial, while 150 or
        // more gives canAffordMaterial.
        if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= costAmount)
        {
            cost.renderer.sharedMaterial = canAffordMaterial;
        }
        else
        {
            cost.renderer.sharedMaterial = cantAffordMaterial;
        }
        icon.SetTexture(texture);
        mainButton.gameObject.SetActive(true);
        // The outline is only ever switched on here, never off.
        if (outline)
        {
            outlineMid.SetActive(true);
        }
    }

    public void SetEquipped(bool equipped)
    {
        if (buyIcon != null)
        {
            // The buy icon appears only on a row that is selected but not owned, which is the
            // state where DoUpdate treats the next tap as a purchase.
            buyIcon.gameObject.SetActive(!isBought && equipped);
        }

        foreach (GameObject obj in epuippedTextures)
        {
            obj.SetActive(equipped);
        }
    }

    public void SetBought(bool bought)
    {
        isBought = bought;
        if (buyIcon != null)
        {
            // Marking a row as bought or unbought hides the buy icon until SetEquipped shows it
            // again.
            buyIcon.gameObject.SetActive(false);
        }
        if (ownTick != null)
        {
            ownTick.SetActive(isBought);
        }
        snowflakeDisplay.SetActive(!isBought);
        if (cost != null)
        {
            if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= costInt)
            {
                cost.renderer.sharedMaterial = canAffordMaterial;
            }
            else
            {
                cost.renderer.sharedMaterial = cantAffordMaterial;
            }
        }

    }
}

/// <summary>
/// Generic base class for buttops to be attached to child parent buttons dedicated to certain costume wearabkle categories
/// </summary>
public abstract class rcFrontEndCostumeButtonControllerBase : rcMonoBehaviourBase
{
    /// <summary>
    /// One copy is created for each item in the category.
    /// </summary>
    public GameObject buttonPrefab;

    /// <summary>
    /// startY places the parent button relative to this controller, and gapY is the vertical step
    /// between rows.
    /// </summary>
    public float startY = 0.0f;
    public float gapY = 0.0f;
    public float bottomY = 0.0f;     // Used for calculating start position of next disapline at bottom

    /// <summary>
    /// Running Y offset. It moves down by gapY for each placed row and is returned to the caller
    /// for the next category.
    /// </summary>
    protected float currentY = 0.0f;

    protected rcHudScrollingSelection scrollingSelection;
    protected rcFrontEndCostumeButton defaultSnowmanButton;

    protected bool initialised;
    /// <summary>
    /// The row that was tapped last, or the one restored by Reset. A second tap on it while it is
    /// unowned triggers a purchase.
    /// </summary>
    protected rcFrontEndCostumeButton currentEquipedButton;
    /// <summary>
    /// Stays null until a subclass Initialise fills it, so ActivateButtons and DeactivateButtons
    /// need Initialise first.
    /// </summary>
    protected rcFrontEndCostumeButton[] costumeButtons = null;

    public GameObject billySnowman;
    /// <summary>
    /// Selecting any costume row hides billySnowman and shows this model.
    /// </summary>
    public GameObject costumeSnowman;

    public abstract void Reset(bool equipActive);

    public abstract void ResetBoughtItems();

    public virtual float Initialise(rcHudScrollingSelection newScrollingSelection, rcFrontEndCostumeButton newDefaultSnowmanButton)
    {
        scrollingSelection = newScrollingSelection;
        defaultSnowmanButton = newDefaultSnowmanButton;
        // The base only stores the references. Subclasses return the Y offset where the next
        // category should start.
        return 0.0f;
    }

    public void ActivateButtons()
    {
        foreach (var costumeButton in costumeButtons)
        {
            costumeButton.mainButton.disabled = false;
        }
    }

    public void DeactivateButtons()
    {
        foreach (var costumeButton in costumeButtons)
        {
            costumeButton.mainButton.disabled = true;
        }
    }

    protected override void StartVirtual()
    {
        base.StartVirtual();

    }

    protected override void UpdateVirtual()
    {
        base.UpdateVirtual();
    }

    protected delegate int GetCostCallback<ItemType>(ItemType item);
    protected delegate void BoughtItemCallback<ItemType>(ItemType item);
    protected delegate void SelectItemCallback<ItemType>(ItemType item);

    /// <summary>
    /// Handles at most one released row per frame, because both paths break out of the loop, and
    /// ignores releases that ended a scroll drag. For example, with 200 snowflakes and a cost of
    /// 150, a purchase leaves 50, adds 150 to TotalPurchaseCost and adds one to
    /// TotalNumItemsPurchased. With BoughtUnlimitedSnowflakes the purchase goes ahead whatever the
    /// count.
    /// </summary>
    protected void DoUpdate<ItemType>(Dictionary<rcFrontEndCostumeButton, ItemType> buttons, GetCostCallback<ItemType> costCallback, BoughtItemCallback<ItemType> boughtItemCallback, SelectItemCallback<ItemType> selectItemCallback)
    {
        foreach (var pair in buttons)
        {
            if (pair.Key.mainButton.Released && !scrollingSelection.WasMoved())
            {
                Debug.Log("Pressed Costume Button");
                if (currentEquipedButton == pair.Key && !pair.Key.isBought)
                {
                    rcLogger.Log("Buying " + pair.Value, rcLogger.LogFilters.all);
                    int requiredSnowflakes = costCallback(pair.Value);
                    if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= requiredSnowflakes || rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes)
                    {
                        rcObjectMgr.playerSettings.TotalSnowflakeCount -= requiredSnowflakes;
                        rcObjectMgr.playerSettings.TotalNumItemsPurchased++;
                        rcObjectMgr.playerSettings.TotalPurchaseCost += requiredSnowflakes;
                        rcObjectMgr.playerSettings.LastShopPurchaseCost = requiredSnowflakes;
                        rcLogger.Log("Total Purchase Cost: " + rcObjectMgr.playerSettings.TotalPurchaseCost, rcLogger.LogFilters.all);

                        pair.Key.SetBought(true);
                        boughtItemCallback(pair.Value);
                        rcKISSMetrics.SendEventWithParams("Bought Shop Item", "Bought Shop Item", pair.Value.ToString());
                        // Buttons are refreshed after each purchase, then the shop is asked
                        // whether every cloth item is now owned.
                        rcFrontEndShopScreen.GetInstance().RefreshButtons(false, true);
                        if (rcFrontEndShopScreen.GetInstance().GetAreAllClothItemPurchased())
                        {
                            rcObjectMgr.playerSettings.HasBoughtAllCostumes = 1;
                            rcLogger.LogError("Has Purchased All Costumes", rcLogger.LogFilters.all);
                        }

                    }
                    else
                    {
                        rcLogger.Log("requiredSnowflakes=" + requiredSnowflakes, rcLogger.LogFilters.all);
                        // Too few snowflakes opens the shop's buy dialog with the required amount.
                        rcFrontEndShopScreen.GetInstance().ShowInstanceBuyDialog(requiredSnowflakes);
                    }

                    // A purchase attempt does not also select the row in the same frame.
                    break;
                }

                rcObjectMgr.eventMgr.Fire("ID_Event_SFX_GUI_Cloth", rcAction.AudioType.SFX, true);
                Debug.LogWarning("equip pressed");
                // Selecting unequips the default snowman row and the previously selected row, then
                // marks this row as the selection.
                defaultSnowmanButton.SetEquipped(false);
                billySnowman.SetActive(false);
                costumeSnowman.SetActive(true);
                selectItemCallback(pair.Value);

                rcLogger.Log("currentEquipedButton=" + currentEquipedButton, rcLogger.LogFilters.all);
                if (currentEquipedButton != null)
                {
                    currentEquipedButton.SetEquipped(false);
                }

                currentEquipedButton = pair.Key;
                currentEquipedButton.SetEquipped(true);
                break;
            }

            if (pair.Key.equipButton.Released && !scrollingSelection.WasMoved())
            {
            }
        }
    }
}

public class rcFrontEndCostumeButtonControllerChestgear : rcFrontEndCostumeButtonControllerBase
{
    public rcHudMultiStateButton parentButton;

    /// <summary>
    /// Toggled by the parent button. Collapsed rows are hidden and take no vertical space.
    /// </summary>
    bool expanded = false;

    public rcFrontEndCostumeButtonControllerWaistgear waistGear;

    public GameObject bottomOutline;

    /// <summary>
    /// Maps each row to the chest item it stands for. Filled by Initialise and used by Reset,
    /// ResetBoughtItems and DoUpdate.
    /// </summary>
    private Dictionary<rcFrontEndCostumeButton, rcSnowmanController.ChestItem> buttons = new Dictionary<rcFrontEndCostumeButton, rcSnowmanController.ChestItem>();

    protected override void StartVirtual()
    {
        base.StartVirtual();
    }

    // Updates the button positons to the the default and the stored chestwear item 
    public override void Reset(bool equipActive)
    {
        // Only the row whose item matches CustomSnowmanChestItem is marked equipped, and only when
        // equipActive is true. Otherwise every row is unequipped and no row is selected.
        rcLogger.Log("rcFrontEndCostumeButtonControllerChestgear Reset: " + equipActive, rcLogger.LogFilters.all);

        currentEquipedButton = null;
        foreach (var chestButton in buttons)
        {
            //For each item check if it's equpped and set
            if ((int)chestButton.Value == rcObjectMgr.playerSettings.CustomSnowmanChestItem && equipActive)
            {
                chestButton.Key.SetEquipped(true);
                currentEquipedButton = chestButton.Key;
            }
            else
            {
                chestButton.Key.SetEquipped(false);
            }
        }
    }

    public override void ResetBoughtItems()
    {
        foreach (var chestButton in buttons)
        {
            //For each found item check if it has be purchased or not
            chestButton.Key.SetBought(rcObjectMgr.playerSettings.BoughtChestItems[chestButton.Value]);
        }
    }

    /// <summary>
    /// Places the parent button at startY and moves one gap down. Rows are created at the
    /// controller's position with z 5 and are not laid out until Reinitialise, but each still
    /// lowers currentY by gapY. For example, with startY 0, gapY 0.3 and four items, it returns
    /// -1.5.
    /// </summary>
    public override float Initialise(rcHudScrollingSelection scrollingSelection, rcFrontEndCostumeButton newDefaultSnowmanButton)
    {
        base.Initialise(scrollingSelection, newDefaultSnowmanButton);

        currentY = startY; 
        {
            parentButton.transform.position = new Vector3(parentButton.transform.position.x, transform.position.y + currentY, 0);
            currentY -= gapY;
        }
        costumeButtons = new rcFrontEndCostumeButton[rcFrontEndShopScreen.GetInstance().chestItems.Count];
        int count = 0;
        foreach (var item in rcFrontEndShopScreen.GetInstance().chestItems)
        {
            rcLogger.Log("Chestwear=" + item.name, rcLogger.LogFilters.all);
            rcFrontEndCostumeButton newButton = ((GameObject)Instantiate(this.buttonPrefab)).GetComponent<rcFrontEndCostumeButton>();
            newButton.transform.parent = transform;
            newButton.transform.position = new Vector3(transform.position.x, transform.position.y, 5.0f);

            currentY -= gapY;
            buttons.Add(newButton, item.id);

            // A row starts equipped only when the custom snowman is in use and its item is the
            // saved chest item.
            bool isEquipped = rcObjectMgr.playerSettings.CustomSnowmanChestItem == (int)item.id && rcObjectMgr.playerSettings.UsingCustomSnowman;
            newButton.Initialise(item.name, rcObjectMgr.playerSettings.BoughtChestItems[item.id], isEquipped, GetCost(item.id), item.texture, true);
            if (isEquipped)
            {
                currentEquipedButton = newButton;
            }
            costumeButtons[count] = newButton;
            ++count;
        }

        initialised = true;
        return currentY;
    }

    protected int GetCost(rcSnowmanController.ChestItem chestItem)
    {
        return rcObjectMgr.playerSettings.chestItemsCost[chestItem];
    }

    protected void BoughtItem(rcSnowmanController.ChestItem chestItem)
    {
        rcObjectMgr.playerSettings.BoughtChestItems[chestItem] = true;
    }

    protected void SelectItem(rcSnowmanController.ChestItem chestItem)
    {
        
        // An owned item becomes both the saved choice and the restore target in
        // beforePreviewChestwear. For an unowned item, the restore target becomes the current
        // chest item only if that one is owned, and then the unowned item is stored as the chest
        // item. In both cases the custom snowman is switched on and the item is previewed.
        if (rcObjectMgr.playerSettings.BoughtChestItems[chestItem])
        {
            rcObjectMgr.playerSettings.UsingCustomSnowman = true;
            rcObjectMgr.playerSettings.CustomSnowmanChestItem = (int)chestItem;
            rcFrontEndShopScreen.GetInstance().beforePreviewChestwear = chestItem;
        }
        else
        {
            rcObjectMgr.playerSettings.UsingCustomSnowman = true;
            if(rcObjectMgr.playerSettings.BoughtChestItems[(rcSnowmanController.ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem])
            {
                rcFrontEndShopScreen.GetInstance().beforePreviewChestwear = (rcSnowmanController.ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem;
            }
            rcObjectMgr.playerSettings.CustomSnowmanChestItem = (int)chestItem;
        }
        rcSnowmanController.GetInstance().PreviewItem(chestItem);
    }

    protected override void UpdateVirtual()
    {
        base.UpdateVirtual();

        // The chest item methods serve as the cost, bought and select callbacks for the generic
        // handler.
        DoUpdate<rcSnowmanController.ChestItem>(buttons, GetCost, BoughtItem, SelectItem);

        // Both presses lay the rows out again from the same startY, only with expanded flipped.
        if (parentButton.JustReleased)
        {
            rcObjectMgr.eventMgr.FireTap();
            //Expand
            if (!expanded)
            {
                expanded = true;
                Reinitialise(startY);
            }
            //Contract
            else
            {
                expanded = false;
                Reinitialise(startY);
            }
        }
    }

    /// <summary>
    /// Positions the parent button, then each row one gap lower when expanded. Collapsed rows all
    /// sit at the same Y and are hidden. The bottom outline goes to -bottomY, lowered by the rows'
    /// total height when expanded. The final Y, with an extra 0.15 gap, is passed on to the
    /// waistgear controller. For example, with startY 0, gapY 0.3 and four rows expanded, rows sit
    /// at -0.3 to -1.2 and waistGear gets -1.65. When collapsed, it gets -0.45.
    /// </summary>
    public void Reinitialise(float newStartY)
    {
        startY = newStartY;
        currentY = newStartY;
        {
            parentButton.transform.position = new Vector3(parentButton.transform.position.x, transform.position.y + currentY, 0);
            currentY -= gapY;
        }

        for (int i = 0; i < costumeButtons.Length; ++i)
        {
            rcFrontEndCostumeButton costumeButton = costumeButtons[i];
            costumeButton.transform.parent = transform;
            // Laid-out rows use z 0, unlike the z 5 they were created with.
            costumeButton.transform.position = new Vector3(transform.position.x, transform.position.y + currentY, 0);
            costumeButton.gameObject.SetActive(expanded);
            if (expanded)
            {
                currentY -= gapY;
            }
        }
        float outlineY = -bottomY;
        if (expanded)
        {
            outlineY -= (costumeButtons.Length * gapY);
        }
        Vector3 pos = bottomOutline.transform.localPosition;
        pos.y = outlineY;
        bottomOutline.transform.localPosition = pos;

        currentY -= 0.15f;

        waistGear.Reinitialise(currentY);
    }
}
