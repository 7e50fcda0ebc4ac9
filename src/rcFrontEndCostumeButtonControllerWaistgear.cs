/*
 * Builds and runs the waist-item section of the snowman costume list: one button per shop waist
 * item, under a parent button that opens and closes the section. Each button is mapped to its
 * waist item, so Reset, ResetBoughtItems and the base class's DoUpdate can match it to the waist
 * fields in rcObjectMgr.playerSettings. The cost, purchase and selection callbacks give DoUpdate
 * access to those fields, and selection also previews the item on the snowman. Reinitialise is the
 * end of the layout chain: instead of passing its Y to another section, it reports the Y to the
 * initialiser, which then re-initialises the scrolling selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class rcFrontEndCostumeButtonControllerWaistgear : rcFrontEndCostumeButtonControllerBase
{
	/// <summary>
	/// Ties each spawned button to its waist item, in the same order as costumeButtons.
	/// </summary>
	private Dictionary<rcFrontEndCostumeButton, rcSnowmanController.WaistItem> buttons = new Dictionary<rcFrontEndCostumeButton, rcSnowmanController.WaistItem>();
	public rcHudMultiStateButton parentButton;
	/// <summary>
	/// Whether the item buttons are shown; flipped on each parent button release.
	/// </summary>
	private bool expanded;
	public GameObject bottomOutline;
	/// <summary>
	/// Receives the end Y once this section is laid out.
	/// </summary>
	public rcFrontEndCostumeButtonInitialiser initialiser;

	protected override void StartVirtual()
	{
		base.StartVirtual();
	}

	/// <summary>
	/// With equipActive true, marks only the saved waist item's button as equipped. With false,
	/// clears every button and leaves currentEquipedButton null.
	/// </summary>
	public override void Reset(bool equipActive)
	{
		this.currentEquipedButton = null;
		foreach (KeyValuePair<rcFrontEndCostumeButton, rcSnowmanController.WaistItem> keyValuePair in this.buttons)
		{
			if ((int)keyValuePair.Value == (int)rcObjectMgr.playerSettings.CustomSnowmanWaistItem && equipActive)
			{
				keyValuePair.Key.SetEquipped(true);
				this.currentEquipedButton = keyValuePair.Key;
			}
			else
			{
				keyValuePair.Key.SetEquipped(false);
			}
		}
	}

	/// <summary>
	/// Copies the saved bought state of each waist item onto its button.
	/// </summary>
	public override void ResetBoughtItems()
	{
		foreach (KeyValuePair<rcFrontEndCostumeButton, rcSnowmanController.WaistItem> keyValuePair in this.buttons)
		{
			keyValuePair.Key.SetBought(rcObjectMgr.playerSettings.BoughtWaistItems[keyValuePair.Value]);
		}
	}

	/// <summary>
	/// Spawns a button per shop waist item and returns the Y below the section as if expanded. For
	/// example, startY -10, gapY 1 and 3 items return -14. Buttons rest at z 5 on the controller
	/// until Reinitialise places them.
	/// </summary>
	public override float Initialise(rcHudScrollingSelection scrollingSelection, rcFrontEndCostumeButton newDefaultSnowmanButton)
	{
		base.Initialise(scrollingSelection, newDefaultSnowmanButton);
		this.currentY = this.startY;
		this.parentButton.transform.position = new Vector3(this.parentButton.transform.position.x, base.transform.position.y + this.currentY, 0f);
		this.currentY -= this.gapY;
		this.costumeButtons = new rcFrontEndCostumeButton[rcFrontEndShopScreen.GetInstance().waistItems.Count];
		int num = 0;
		foreach (rcFrontEndShopScreen.WaistCostumeInfo waistCostumeInfo in rcFrontEndShopScreen.GetInstance().waistItems)
		{
			// Logs each waist item name as its button is made.
			rcLogger.Log("Waistwear=" + waistCostumeInfo.name, rcLogger.LogFilters.all);
			rcFrontEndCostumeButton component = ((GameObject)UnityEngine.Object.Instantiate(this.buttonPrefab)).GetComponent<rcFrontEndCostumeButton>();
			component.transform.parent = base.transform;
			component.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, 5f);
			this.currentY -= this.gapY;
			this.buttons.Add(component, waistCostumeInfo.id);
			// Starts equipped only when it is the saved waist item and the custom snowman is in
			// use.
			bool flag = rcObjectMgr.playerSettings.CustomSnowmanWaistItem == (int)waistCostumeInfo.id && rcObjectMgr.playerSettings.UsingCustomSnowman;
			component.Initialise(waistCostumeInfo.name, rcObjectMgr.playerSettings.BoughtWaistItems[waistCostumeInfo.id], flag, this.GetCost(waistCostumeInfo.id), waistCostumeInfo.texture, true);
			if (flag)
			{
				this.currentEquipedButton = component;
			}
			this.costumeButtons[num] = component;
			num++;
		}
		this.initialised = true;
		return this.currentY;
	}

	/// <summary>
	/// Callback for DoUpdate that returns the waist item's price from player settings.
	/// </summary>
	protected int GetCost(rcSnowmanController.WaistItem waistItem)
	{
		return rcObjectMgr.playerSettings.waistItemsCost[waistItem];
	}

	/// <summary>
	/// Callback for DoUpdate that marks the waist item as bought.
	/// </summary>
	protected void BoughtItem(rcSnowmanController.WaistItem waistItem)
	{
		rcObjectMgr.playerSettings.BoughtWaistItems[waistItem] = true;
	}

	/// <summary>
	/// Saves the chosen waist item and previews it. An owned item becomes beforePreviewWaistwear.
	/// For an unowned item, the previous item is kept there only if it was owned, and the saved
	/// item changes regardless.
	/// </summary>
	protected void SelectItem(rcSnowmanController.WaistItem waistItem)
	{
		if (rcObjectMgr.playerSettings.BoughtWaistItems[waistItem])
		{
			rcObjectMgr.playerSettings.UsingCustomSnowman = true;
			rcObjectMgr.playerSettings.CustomSnowmanWaistItem = (int)waistItem;
			rcFrontEndShopScreen.GetInstance().beforePreviewWaistwear = waistItem;
		}
		else
		{
			rcObjectMgr.playerSettings.UsingCustomSnowman = true;
			// Reads the old saved item, so it must come before the assignment below.
			if (rcObjectMgr.playerSettings.BoughtWaistItems[(rcSnowmanController.WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem])
			{
				rcFrontEndShopScreen.GetInstance().beforePreviewWaistwear = (rcSnowmanController.WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem;
			}
			rcObjectMgr.playerSettings.CustomSnowmanWaistItem = (int)waistItem;
		}
		rcSnowmanController.GetInstance().PreviewItem(waistItem);
	}

	/// <summary>
	/// Runs the shared button handling, then opens or closes the section when the parent is
	/// released and lays it out again from startY.
	/// </summary>
	protected override void UpdateVirtual()
	{
		base.UpdateVirtual();
		base.DoUpdate<rcSnowmanController.WaistItem>(this.buttons, new rcFrontEndCostumeButtonControllerBase.GetCostCallback<rcSnowmanController.WaistItem>(this.GetCost), new rcFrontEndCostumeButtonControllerBase.BoughtItemCallback<rcSnowmanController.WaistItem>(this.BoughtItem), new rcFrontEndCostumeButtonControllerBase.SelectItemCallback<rcSnowmanController.WaistItem>(this.SelectItem));
		if (this.parentButton.JustReleased)
		{
			rcObjectMgr.eventMgr.FireTap();
			if (!this.expanded)
			{
				this.expanded = true;
				this.Reinitialise(this.startY);
			}
			else
			{
				this.expanded = false;
				this.Reinitialise(this.startY);
			}
		}
	}

	/// <summary>
	/// Stacks the parent row and, when expanded, one row per item below it; hidden buttons stay on
	/// the first row. Example: newStartY -6, gapY 1 and 2 items, expanded, puts buttons at -7 and
	/// -8, leaving currentY at -9.15.
	/// </summary>
	public void Reinitialise(float newStartY)
	{
		this.startY = newStartY;
		this.currentY = newStartY;
		this.parentButton.transform.position = new Vector3(this.parentButton.transform.position.x, base.transform.position.y + this.currentY, 0f);
		this.currentY -= this.gapY;
		for (int i = 0; i < this.costumeButtons.Length; i++)
		{
			rcFrontEndCostumeButton rcFrontEndCostumeButton = this.costumeButtons[i];
			rcFrontEndCostumeButton.transform.parent = base.transform;
			rcFrontEndCostumeButton.transform.position = new Vector3(base.transform.position.x, base.transform.position.y + this.currentY, 0f);
			rcFrontEndCostumeButton.gameObject.SetActive(this.expanded);
			if (this.expanded)
			{
				this.currentY -= this.gapY;
			}
		}
		// The outline moves down by gapY per item only when expanded.
		float num = -this.bottomY;
		if (this.expanded)
		{
			num -= (float)this.costumeButtons.Length * this.gapY;
		}
		Vector3 localPosition = this.bottomOutline.transform.localPosition;
		localPosition.y = num;
		this.bottomOutline.transform.localPosition = localPosition;
		this.currentY -= 0.15f;
		// Reports the end Y measured from the initialiser's startY. For example, an end Y of -9.15
		// with startY 1 sends -10.15.
		this.initialiser.SetCurrentY(this.currentY - this.initialiser.startY);
	}
}
