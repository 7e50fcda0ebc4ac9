/*
 * Builds and runs the head-item section of the snowman costume list. It creates one button per
 * head item from the shop screen under a parent button that opens and closes the section. A map
 * from button to head item lets Reset, ResetBoughtItems and the base class's DoUpdate check each
 * button against the hat fields of rcObjectMgr.playerSettings. The cost, purchase and selection
 * callbacks handed to DoUpdate read and write those fields. Reinitialise passes the Y below this
 * section to the face-gear controller, which passes it on in turn, so laying out the head section
 * again moves every section chained below it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class rcFrontEndCostumeButtonControllerHeadgear : rcFrontEndCostumeButtonControllerBase
{
	/// <summary>
	/// Ties each spawned button to its head item, in the same order as costumeButtons.
	/// </summary>
	private Dictionary<rcFrontEndCostumeButton, rcSnowmanController.HeadItem> buttons = new Dictionary<rcFrontEndCostumeButton, rcSnowmanController.HeadItem>();
	public rcHudMultiStateButton parentButton;
	/// <summary>
	/// Shown or hidden state of the item buttons, reset to false in StartVirtual and flipped on
	/// each parent button release.
	/// </summary>
	private bool expanded;
	public rcFrontEndCostumeButtonControllerFacegear faceGear;
	public GameObject bottomOutline;

	protected override void StartVirtual()
	{
		base.StartVirtual();
		this.expanded = false;
	}

	/// <summary>
	/// Only the button matching the saved hat is marked equipped, and only when equipActive is
	/// true; otherwise all are cleared and currentEquipedButton stays null.
	/// </summary>
	public override void Reset(bool equipActive)
	{
		this.currentEquipedButton = null;
		foreach (KeyValuePair<rcFrontEndCostumeButton, rcSnowmanController.HeadItem> keyValuePair in this.buttons)
		{
			if ((int)keyValuePair.Value == (int)rcObjectMgr.playerSettings.CustomSnowmanHat && equipActive)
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
	/// Copies the saved bought state of each head item onto its button.
	/// </summary>
	public override void ResetBoughtItems()
	{
		foreach (KeyValuePair<rcFrontEndCostumeButton, rcSnowmanController.HeadItem> keyValuePair in this.buttons)
		{
			keyValuePair.Key.SetBought(rcObjectMgr.playerSettings.BoughtHeadItems[keyValuePair.Value]);
		}
	}

	/// <summary>
	/// Spawns a button per shop head item and returns the Y below the section as if expanded. For
	/// example, startY 2, gapY 1 and 3 items return -2. Buttons stay where instantiation put them
	/// until Reinitialise places them.
	/// </summary>
	public override float Initialise(rcHudScrollingSelection scrollingSelection, rcFrontEndCostumeButton newDefaultSnowmanButton)
	{
		base.Initialise(scrollingSelection, newDefaultSnowmanButton);
		this.currentY = this.startY;
		this.parentButton.transform.position = new Vector3(this.parentButton.transform.position.x, base.transform.position.y + this.currentY, 0f);
		this.currentY -= this.gapY;
		this.costumeButtons = new rcFrontEndCostumeButton[rcFrontEndShopScreen.GetInstance().headItems.Count];
		int num = 0;
		foreach (rcFrontEndShopScreen.HeadCostumeInfo headCostumeInfo in rcFrontEndShopScreen.GetInstance().headItems)
		{
			rcFrontEndCostumeButton component = ((GameObject)UnityEngine.Object.Instantiate(this.buttonPrefab)).GetComponent<rcFrontEndCostumeButton>();
			component.transform.parent = base.transform;
			this.currentY -= this.gapY;
			this.buttons.Add(component, headCostumeInfo.id);
			// Starts equipped only when it is the saved hat and the custom snowman is active.
			bool flag = rcObjectMgr.playerSettings.CustomSnowmanHat == (int)headCostumeInfo.id && rcObjectMgr.playerSettings.UsingCustomSnowman;
			component.Initialise(headCostumeInfo.name, rcObjectMgr.playerSettings.BoughtHeadItems[headCostumeInfo.id], flag, this.GetCost(headCostumeInfo.id), headCostumeInfo.texture, true);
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
	/// Callback for DoUpdate that returns the head item's price from player settings.
	/// </summary>
	protected int GetCost(rcSnowmanController.HeadItem headItem)
	{
		return rcObjectMgr.playerSettings.headItemsCost[headItem];
	}

	/// <summary>
	/// Callback for DoUpdate that marks the head item as bought.
	/// </summary>
	protected void BoughtItem(rcSnowmanController.HeadItem headItem)
	{
		rcObjectMgr.playerSettings.BoughtHeadItems[headItem] = true;
	}

	/// <summary>
	/// Saves the chosen hat and previews it. If owned, it also becomes beforePreviewHeadwear. If
	/// not owned, the previous hat is kept in beforePreviewHeadwear only when that hat was owned,
	/// and the saved hat is switched anyway.
	/// </summary>
	protected void SelectItem(rcSnowmanController.HeadItem headItem)
	{
		if (rcObjectMgr.playerSettings.BoughtHeadItems[headItem])
		{
			rcObjectMgr.playerSettings.UsingCustomSnowman = true;
			rcObjectMgr.playerSettings.CustomSnowmanHat = (int)headItem;
			rcFrontEndShopScreen.GetInstance().beforePreviewHeadwear = headItem;
		}
		else
		{
			rcObjectMgr.playerSettings.UsingCustomSnowman = true;
			// This check must read the old saved hat before it is replaced below.
			if (rcObjectMgr.playerSettings.BoughtHeadItems[(rcSnowmanController.HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat])
			{
				rcFrontEndShopScreen.GetInstance().beforePreviewHeadwear = (rcSnowmanController.HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat;
			}
			rcObjectMgr.playerSettings.CustomSnowmanHat = (int)headItem;
		}
		rcSnowmanController.GetInstance().PreviewItem(headItem);
	}

	/// <summary>
	/// Runs the shared button handling, then opens or closes the section on a parent release and
	/// lays out the whole chain again from startY.
	/// </summary>
	protected override void UpdateVirtual()
	{
		base.UpdateVirtual();
		base.DoUpdate<rcSnowmanController.HeadItem>(this.buttons, new rcFrontEndCostumeButtonControllerBase.GetCostCallback<rcSnowmanController.HeadItem>(this.GetCost), new rcFrontEndCostumeButtonControllerBase.BoughtItemCallback<rcSnowmanController.HeadItem>(this.BoughtItem), new rcFrontEndCostumeButtonControllerBase.SelectItemCallback<rcSnowmanController.HeadItem>(this.SelectItem));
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
	/// Stacks the parent row and, when expanded, one row per item; hidden buttons share the first
	/// row. Example: newStartY 0, gapY 1 and 2 items, expanded, gives buttons at -1 and -2 and
	/// hands -3.15 to the face section.
	/// </summary>
	public void Reinitialise(float newStartY)
	{
		// Logs the start Y on every layout, including the one the initialiser runs after setup.
		Debug.LogWarning("headgear newStartY: " + newStartY);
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
		// The outline sits at -bottomY when collapsed and one gapY lower per item when expanded.
		float num = -this.bottomY;
		if (this.expanded)
		{
			num -= (float)this.costumeButtons.Length * this.gapY;
		}
		Vector3 localPosition = this.bottomOutline.transform.localPosition;
		localPosition.y = num;
		this.bottomOutline.transform.localPosition = localPosition;
		// Adds a 0.15 gap before the face section begins.
		this.currentY -= 0.15f;
		this.faceGear.Reinitialise(this.currentY);
	}
}
