/*
 * Builds and runs the face-item section of the snowman costume list. It creates one button per
 * face item listed by the shop screen and places them under a parent button that opens and closes
 * the section. A map ties each button to its face item, so Reset, ResetBoughtItems and the base
 * class's DoUpdate can relate buttons to the face entries in rcObjectMgr.playerSettings. The cost,
 * purchase and selection callbacks read and write those entries, and selection also asks the
 * snowman controller to preview the item. Reinitialise lays the section out from a given Y and
 * passes the Y below it to the neck-gear controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class rcFrontEndCostumeButtonControllerFacegear : rcFrontEndCostumeButtonControllerBase
{
	/// <summary>
	/// Ties each spawned button to its face item. It is filled in Initialise in the same order as
	/// costumeButtons.
	/// </summary>
	private Dictionary<rcFrontEndCostumeButton, rcSnowmanController.FaceItem> buttons = new Dictionary<rcFrontEndCostumeButton, rcSnowmanController.FaceItem>();
	public rcHudMultiStateButton parentButton;
	public rcFrontEndCostumeButtonControllerNeckgear neckGear;
	/// <summary>
	/// Whether the item buttons are shown. It starts false and flips on each release of
	/// parentButton.
	/// </summary>
	private bool expanded;
	public GameObject bottomOutline;

	protected override void StartVirtual()
	{
		base.StartVirtual();
	}

	/// <summary>
	/// Marks as equipped only the button whose item matches the saved face item, and only when
	/// equipActive is true. With false, every button is unequipped and currentEquipedButton stays
	/// null.
	/// </summary>
	public override void Reset(bool equipActive)
	{
		this.currentEquipedButton = null;
		foreach (KeyValuePair<rcFrontEndCostumeButton, rcSnowmanController.FaceItem> keyValuePair in this.buttons)
		{
			if ((int)keyValuePair.Value == (int)rcObjectMgr.playerSettings.CustomSnowmanFaceItem && equipActive)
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
	/// Copies the saved bought state of each face item onto its button.
	/// </summary>
	public override void ResetBoughtItems()
	{
		foreach (KeyValuePair<rcFrontEndCostumeButton, rcSnowmanController.FaceItem> keyValuePair in this.buttons)
		{
			keyValuePair.Key.SetBought(rcObjectMgr.playerSettings.BoughtFaceItems[keyValuePair.Value]);
		}
	}

	/// <summary>
	/// Spawns one button per shop face item and returns the Y below this section as if it were
	/// expanded: the parent row plus one gapY per item. For example, startY 0, gapY 1 and 4 items
	/// return -5. Buttons sit at the controller's position with z 5 until Reinitialise places them.
	/// </summary>
	public override float Initialise(rcHudScrollingSelection scrollingSelection, rcFrontEndCostumeButton newDefaultSnowmanButton)
	{
		base.Initialise(scrollingSelection, newDefaultSnowmanButton);
		this.currentY = this.startY;
		this.parentButton.transform.position = new Vector3(this.parentButton.transform.position.x, base.transform.position.y + this.currentY, 0f);
		this.currentY -= this.gapY;
		this.costumeButtons = new rcFrontEndCostumeButton[rcFrontEndShopScreen.GetInstance().faceItems.Count];
		int num = 0;
		foreach (rcFrontEndShopScreen.FaceCostumeInfo faceCostumeInfo in rcFrontEndShopScreen.GetInstance().faceItems)
		{
			rcFrontEndCostumeButton component = ((GameObject)UnityEngine.Object.Instantiate(this.buttonPrefab)).GetComponent<rcFrontEndCostumeButton>();
			component.transform.parent = base.transform;
			component.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, 5f);
			this.currentY -= this.gapY;
			this.buttons.Add(component, faceCostumeInfo.id);
			// A button starts equipped only if it is the saved face item and the custom snowman is
			// in use.
			bool flag = rcObjectMgr.playerSettings.CustomSnowmanFaceItem == (int)faceCostumeInfo.id && rcObjectMgr.playerSettings.UsingCustomSnowman;
			component.Initialise(faceCostumeInfo.name, rcObjectMgr.playerSettings.BoughtFaceItems[faceCostumeInfo.id], flag, this.GetCost(faceCostumeInfo.id), faceCostumeInfo.texture, true);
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
	/// Callback for DoUpdate that reads the face item's price from player settings.
	/// </summary>
	protected int GetCost(rcSnowmanController.FaceItem faceItem)
	{
		return rcObjectMgr.playerSettings.faceItemsCost[faceItem];
	}

	/// <summary>
	/// Callback for DoUpdate that records the face item as bought.
	/// </summary>
	protected void BoughtItem(rcSnowmanController.FaceItem faceItem)
	{
		rcObjectMgr.playerSettings.BoughtFaceItems[faceItem] = true;
	}

	/// <summary>
	/// Saves the chosen item as the snowman's face item and previews it. An owned item also becomes
	/// beforePreviewFacewear. For an unowned item, the previous item is stored in
	/// beforePreviewFacewear only if it was owned, and the saved item still switches to the unowned
	/// one.
	/// </summary>
	protected void SelectItem(rcSnowmanController.FaceItem faceItem)
	{
		if (rcObjectMgr.playerSettings.BoughtFaceItems[faceItem])
		{
			rcObjectMgr.playerSettings.UsingCustomSnowman = true;
			rcObjectMgr.playerSettings.CustomSnowmanFaceItem = (int)faceItem;
			rcFrontEndShopScreen.GetInstance().beforePreviewFacewear = faceItem;
		}
		else
		{
			rcObjectMgr.playerSettings.UsingCustomSnowman = true;
			// Reads the old saved item, so this check has to come before that item is overwritten
			// below.
			if (rcObjectMgr.playerSettings.BoughtFaceItems[(rcSnowmanController.FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem])
			{
				rcFrontEndShopScreen.GetInstance().beforePreviewFacewear = (rcSnowmanController.FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem;
			}
			rcObjectMgr.playerSettings.CustomSnowmanFaceItem = (int)faceItem;
		}
		rcSnowmanController.GetInstance().PreviewItem(faceItem);
	}

	/// <summary>
	/// Each frame, runs the base button handling with this section's callbacks, then toggles the
	/// section when the parent button is released. Both branches lay out again from the current
	/// startY, so the sections below move as well.
	/// </summary>
	protected override void UpdateVirtual()
	{
		base.UpdateVirtual();
		base.DoUpdate<rcSnowmanController.FaceItem>(this.buttons, new rcFrontEndCostumeButtonControllerBase.GetCostCallback<rcSnowmanController.FaceItem>(this.GetCost), new rcFrontEndCostumeButtonControllerBase.BoughtItemCallback<rcSnowmanController.FaceItem>(this.BoughtItem), new rcFrontEndCostumeButtonControllerBase.SelectItemCallback<rcSnowmanController.FaceItem>(this.SelectItem));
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
	/// Places the parent row at newStartY and, when expanded, one row per button below it;
	/// collapsed buttons are hidden and all left on the first row. Example: newStartY 0, gapY 1 and
	/// 3 items, expanded, puts buttons at -1, -2 and -3 and passes -4.15 on; collapsed passes
	/// -1.15.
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
		// The bottom outline drops by one gapY per item when expanded. It is set in local space,
		// while the buttons use world positions.
		float num = -this.bottomY;
		if (this.expanded)
		{
			num -= (float)this.costumeButtons.Length * this.gapY;
		}
		Vector3 localPosition = this.bottomOutline.transform.localPosition;
		localPosition.y = num;
		this.bottomOutline.transform.localPosition = localPosition;
		// Leaves a 0.15 gap before the neck-gear section, which starts where this one ends.
		this.currentY -= 0.15f;
		this.neckGear.Reinitialise(this.currentY);
	}
}
