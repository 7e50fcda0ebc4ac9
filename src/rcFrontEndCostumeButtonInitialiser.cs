/*
 * Sets up the costume list and keeps it consistent with the snowman choice. Initialise gives each
 * controller, in list order, the Y where the previous one ended, then asks the head controller to
 * lay out the chained sections again from its own start Y. Update refreshes the equipped marks
 * when UsingCustomSnowman changes, and handles taps on the default snowman button by switching the
 * shown model and unequipping every costume item. The reset, bought-state and activation calls are
 * forwarded to every controller, but only after Initialise has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class rcFrontEndCostumeButtonInitialiser : MonoBehaviour
{
	public rcFrontEnd frontEndController;
	public rcFrontEndCostumeButton defaultSnowmanButton;
	public List<rcFrontEndCostumeButtonControllerBase> controllers;
	public rcFrontEndCostumeButtonControllerHeadgear headController;
	public float startY;
	public float maxY;
	public GameObject billySnowman;
	public GameObject costumeSnowman;
	private bool isInitialised;
	private rcHudScrollingSelection scrollingSelection;
	/// <summary>
	/// Value of UsingCustomSnowman seen at the end of the last Update, used to notice changes made
	/// elsewhere.
	/// </summary>
	private bool oldUseCostumeSnowman;

	private void Awake()
	{
	}

	/// <summary>
	/// The scrolling selection must be fetched before Initialise, because each controller is given
	/// it.
	/// </summary>
	private void Start()
	{
		this.scrollingSelection = base.GetComponent<rcHudScrollingSelection>();
		this.defaultSnowmanButton.SetBought(true);
		this.Initialise();
		this.billySnowman.SetActive(!rcObjectMgr.playerSettings.UsingCustomSnowman);
		this.costumeSnowman.SetActive(rcObjectMgr.playerSettings.UsingCustomSnowman);
	}

	private void Update()
	{
		if (!this.isInitialised)
		{
			this.Initialise();
		}
		// A change, such as a costume selection setting the flag to true, marks the saved items as
		// equipped again.
		if (rcObjectMgr.playerSettings.UsingCustomSnowman != this.oldUseCostumeSnowman)
		{
			foreach (rcFrontEndCostumeButtonControllerBase rcFrontEndCostumeButtonControllerBase in this.controllers)
			{
				rcFrontEndCostumeButtonControllerBase.Reset(true);
			}
		}
		// Counts only when the scrolling selection reports no movement.
		if (this.defaultSnowmanButton.equipButton.Released && !this.scrollingSelection.WasMoved())
		{
			rcObjectMgr.eventMgr.FireTap();
			rcObjectMgr.playerSettings.UsingCustomSnowman = false;
			this.billySnowman.SetActive(true);
			this.costumeSnowman.SetActive(false);
			this.defaultSnowmanButton.SetEquipped(!rcObjectMgr.playerSettings.UsingCustomSnowman);
			foreach (rcFrontEndCostumeButtonControllerBase rcFrontEndCostumeButtonControllerBase2 in this.controllers)
			{
				rcFrontEndCostumeButtonControllerBase2.Reset(false);
			}
		}
		// Stored after the default-button branch, so that branch's own switch to false does not
		// trigger the Reset(true) above on the next frame.
		this.oldUseCostumeSnowman = rcObjectMgr.playerSettings.UsingCustomSnowman;
	}

	/// <summary>
	/// Re-initialises the scrolling selection after the last section is laid out.
	/// </summary>
	public void SetCurrentY(float newY)
	{
		this.scrollingSelection.Initialise(false);
	}

	/// <summary>
	/// Each controller's startY is the Y where the previous controller ended, and maxY ends as the
	/// Y below the last one. The final head Reinitialise then positions every section from the head
	/// down.
	/// </summary>
	private void Initialise()
	{
		rcLogger.LogWarning("Initialising Costume button initialiser", rcLogger.LogFilters.all);
		this.defaultSnowmanButton.SetEquipped(!rcObjectMgr.playerSettings.UsingCustomSnowman);
		this.isInitialised = true;
		this.maxY = this.startY;
		foreach (rcFrontEndCostumeButtonControllerBase rcFrontEndCostumeButtonControllerBase in this.controllers)
		{
			rcLogger.LogWarning("Initialising rcFrontEndCostumeButtonControllerBase " + rcFrontEndCostumeButtonControllerBase.name, rcLogger.LogFilters.all);
			rcFrontEndCostumeButtonControllerBase.startY = this.maxY;
			this.maxY = rcFrontEndCostumeButtonControllerBase.Initialise(this.scrollingSelection, this.defaultSnowmanButton);
		}
		this.headController.Reinitialise(this.headController.startY);
	}

	public void ResetBoughtItems()
	{
		if (this.isInitialised)
		{
			rcLogger.LogWarning("ResetBoughtItems", rcLogger.LogFilters.all);
			foreach (rcFrontEndCostumeButtonControllerBase rcFrontEndCostumeButtonControllerBase in this.controllers)
			{
				rcFrontEndCostumeButtonControllerBase.ResetBoughtItems();
			}
		}
	}

	public void Reset()
	{
		if (this.isInitialised)
		{
			foreach (rcFrontEndCostumeButtonControllerBase rcFrontEndCostumeButtonControllerBase in this.controllers)
			{
				rcFrontEndCostumeButtonControllerBase.Reset(true);
			}
		}
	}

	public void ActivateButtons()
	{
		if (this.isInitialised)
		{
			foreach (rcFrontEndCostumeButtonControllerBase rcFrontEndCostumeButtonControllerBase in this.controllers)
			{
				rcFrontEndCostumeButtonControllerBase.ActivateButtons();
			}
		}
	}

	public void DeactivateButtons()
	{
		if (this.isInitialised)
		{
			foreach (rcFrontEndCostumeButtonControllerBase rcFrontEndCostumeButtonControllerBase in this.controllers)
			{
				rcFrontEndCostumeButtonControllerBase.DeactivateButtons();
			}
		}
	}

	/// <summary>
	/// Unity calls OnEnable before Start, so the first call finds nothing initialised; later
	/// enables refresh the bought marks.
	/// </summary>
	private void OnEnable()
	{
		this.ResetBoughtItems();
	}
}
