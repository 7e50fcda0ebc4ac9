/*
 * Builds and runs the neck-item section of the snowman costume list: one button per shop neck
 * item, under a parent button that opens and closes the section. The buttons are mapped to their
 * neck items, so Reset, ResetBoughtItems and the base class's DoUpdate can compare them with the
 * neck fields of rcObjectMgr.playerSettings. DoUpdate receives this class's cost, purchase and
 * selection callbacks, which read and write those fields. Reinitialise lays the section out from a
 * given Y and hands the Y below it to the chest-gear controller, so a layout from above passes
 * through here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class rcFrontEndCostumeButtonControllerNeckgear : rcFrontEndCostumeButtonControllerBase
{
	/// <summary>
	/// Ties each spawned button to its neck item, in the same order as costumeButtons.
	/// </summary>
	private Dictionary<rcFrontEndCostumeButton, rcSnowmanController.NeckItem> buttons = new Dictionary<rcFrontEndCostumeButton, rcSnowmanController.NeckItem>();
	public rcHudMultiStateButton parentButton;
	/// <summary>
	/// False until the first parent button release, then toggled on each release.
	/// </summary>
	private bool expanded;
	public rcFrontEndCostumeButtonControllerChestgear chestGear;
	public GameObject bottomOutline;

	protected override void StartVirtual()
	{
		base.StartVirtual();
	}

	/// <summary>
	/// With equipActive true, only the button for the saved neck item is marked equipped. With
	/// false, all buttons are cleared and currentEquipedButton is left null.
	/// </summary>
	public override void Reset(bool equipActive)
	{
		this.currentEquipedButton = null;
		foreach (KeyValuePair<rcFrontEndCostumeButton, rcSnowmanController.NeckItem> keyValuePair in this.buttons)
		{
			if ((int)keyValuePair.Value == (int)rcObjectMgr.playerSettings.CustomSnowmanNeckItem && equipActive)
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
	/// Copies the saved bought state of each neck item onto its button.
	/// </summary>
	public override void ResetBoughtItems()
	{
		foreach (KeyValuePair<rcFrontEndCostumeButton, rcSnowmanController.NeckItem> keyValuePair in this.buttons)
		{
			keyValuePair.Key.SetBought(rcObjectMgr.playerSettings.BoughtNeckItems[keyValuePair.Value]);
		}
	}

	/// <summary>
	/// Creates a button per shop neck item and returns the Y below the section as if expanded: one
	/// gapY for the parent row plus one per item. For example, startY -5, gapY 1 and 2 items return
	/// -8. New buttons sit at z 5 on the controller until Reinitialise moves them.
	/// </summary>
	public override float Initialise(rcHudScrollingSelection scrollingSelection, rcFrontEndCostumeButton newDefaultSnowmanButton)
	{
		base.Initialise(scrollingSelection, newDefaultSnowmanButton);
		this.currentY = this.startY;
		this.parentButton.transform.position = new Vector3(this.parentButton.transform.position.x, base.transform.position.y + this.currentY, 0f);
		this.currentY -= this.gapY;
		this.costumeButtons = new rcFrontEndCostumeButton[rcFrontEndShopScreen.GetInstance().neckItems.Count];
		int num = 0;
		foreach (rcFrontEndShopScreen.NeckCostumeInfo neckCostumeInfo in rcFrontEndShopScreen.GetInstance().neckItems)
		{
			// Logs each neck item name as its button is created.
			rcLogger.Log("Neckwear=" + neckCostumeInfo.name, rcLogger.LogFilters.all);
			rcFrontEndCostumeButton component = ((GameObject)UnityEngine.Object.Instantiate(this.buttonPrefab)).GetComponent<rcFrontEndCostumeButton>();
			component.transform.parent = base.transform;
			component.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, 5f);
			this.currentY -= this.gapY;
			this.buttons.Add(component, neckCostumeInfo.id);
			// Starts equipped only when it is the saved neck item and the custom snowman is
			// active.
			bool flag = rcObjectMgr.playerSettings.CustomSnowmanNeckItem == (int)neckCostumeInfo.id && rcObjectMgr.playerSettings.UsingCustomSnowman;
			component.Initialise(neckCostumeInfo.name, rcObjectMgr.playerSettings.BoughtNeckItems[neckCostumeInfo.id], flag, this.GetCost(neckCostumeInfo.id), neckCostumeInfo.texture, true);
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
	/// Callback for DoUpdate that reads the neck item's price from player settings.
	/// </summary>
	protected int GetCost(rcSnowmanController.NeckItem neckItem)
	{
		return rcObjectMgr.playerSettings.neckItemsCost[neckItem];
	}

	/// <summary>
	/// Callback for DoUpdate that records the neck item as bought.
	/// </summary>
	protected void BoughtItem(rcSnowmanController.NeckItem neckItem)
	{
		rcObjectMgr.playerSettings.BoughtNeckItems[neckItem] = true;
	}

	/// <summary>
	/// Saves the chosen neck item and previews it. An owned item becomes beforePreviewNeckwear. For
	/// an unowned item, the previous item is stored there only if it was owned, and the saved item
	/// still changes to the unowned one.
	/// </summary>
	protected void SelectItem(rcSnowmanController.NeckItem neckItem)
	{
		if (rcObjectMgr.playerSettings.BoughtNeckItems[neckItem])
		{
			rcObjectMgr.playerSettings.UsingCustomSnowman = true;
			rcObjectMgr.playerSettings.CustomSnowmanNeckItem = (int)neckItem;
			rcFrontEndShopScreen.GetInstance().beforePreviewNeckwear = neckItem;
		}
		else
		{
			rcObjectMgr.playerSettings.UsingCustomSnowman = true;
			// Has to read the old saved item before it is overwritten below.
			if (rcObjectMgr.playerSettings.BoughtNeckItems[(rcSnowmanController.NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem])
			{
				rcFrontEndShopScreen.GetInstance().beforePreviewNeckwear = (rcSnowmanController.NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem;
			}
			rcObjectMgr.playerSettings.CustomSnowmanNeckItem = (int)neckItem;
		}
		rcSnowmanController.GetInstance().PreviewItem(neckItem);
	}

	/// <summary>
	/// Runs the shared button handling each frame, then toggles the section on a parent release and
	/// lays it out again from startY, which also moves the chest section.
	/// </summary>
	protected override void UpdateVirtual()
	{
		base.UpdateVirtual();
		base.DoUpdate<rcSnowmanController.NeckItem>(this.buttons, new rcFrontEndCostumeButtonControllerBase.GetCostCallback<rcSnowmanController.NeckItem>(this.GetCost), new rcFrontEndCostumeButtonControllerBase.BoughtItemCallback<rcSnowmanController.NeckItem>(this.BoughtItem), new rcFrontEndCostumeButtonControllerBase.SelectItemCallback<rcSnowmanController.NeckItem>(this.SelectItem));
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
	/// Places the parent row at newStartY and, if expanded, each button one gapY lower than the
	/// last; hidden buttons all sit on the first row. Example: newStartY -3, gapY 1 and 2 items,
	/// expanded, gives -4 and -5 and passes -6.15 on; collapsed passes -4.15.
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
		// The outline drops by gapY per item only when the section is expanded.
		float num = -this.bottomY;
		if (this.expanded)
		{
			num -= (float)this.costumeButtons.Length * this.gapY;
		}
		Vector3 localPosition = this.bottomOutline.transform.localPosition;
		localPosition.y = num;
		this.bottomOutline.transform.localPosition = localPosition;
		// Leaves a 0.15 gap before the chest section, which starts where this one ends.
		this.currentY -= 0.15f;
		this.chestGear.Reinitialise(this.currentY);
	}
}
