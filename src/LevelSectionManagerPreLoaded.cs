/*
 * Section manager variant that uses sections already placed in the scene instead of loading
 * bundles. The first call may return firstSection. Later calls walk the sections list round-robin,
 * activate each candidate and accept the first one that has an rcSectionInfo and passes
 * IsSectionGood. The accepted name is then recorded in the controller's permanent in-use set, so
 * it is not picked again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelSectionManagerPreLoaded : LevelSectionManager
{
	public string firstSectionName;
	public GameObject firstSection;
	public List<string> sectionNames;
	public List<GameObject> sections;
	
	/// <summary>
	/// Cursor into sections, kept across calls; it wraps with modulo, so with three sections index
	/// 2 advances to 0.
	/// </summary>
	private int nextSectionIndex = 0;

	// Use this for initialization
	void Start () 
	{
		numSectionsCreated = 0;
	}

	public override IEnumerator CreateNewSection(rcLevelControllerBase currentLevelController, rcLevelControllerBase nextLevelController, SectionLocation previousSectionLocation, string levelName)
	{
		yield return null;//need this yield to stop from crash.
		
		bool useFirstSection = false;
		if (numSectionsCreated == 0 && firstSection != null)
		{
			if (sectionLocation == SectionLocation.SUBURBAN && previousSectionLocation == SectionLocation.URBAN)
			{
				useFirstSection = false;
			}
			else
			{
				useFirstSection = true;
			}
		}
		
		if (useFirstSection)
		{
			// The true argument includes inactive children, and the first rcSectionInfo found is
			// used.
			nextSection = firstSection.GetComponentsInChildren<rcSectionInfo>(true)[0];
		}
		else
		{
			while (true)
			{
				// sections must be non-empty. A rejected candidate stays active, and the loop
				// tries the next one a frame later.
				string sectionName = sections[nextSectionIndex].name;
				GameObject sectionGO = sections[nextSectionIndex];
				sectionGO.SetActive(true);
				nextSection = sectionGO.GetComponentInChildren<rcSectionInfo>();
				nextSectionIndex++;
				nextSectionIndex = nextSectionIndex % sections.Count;
					
				if (nextSection != null && IsSectionGood(sectionName, currentLevelController, nextLevelController))
				{
					if (RunningGameMainController.GetInstance() != null)
					{
						RunningGameMainController.GetInstance().PermanantSectionsInUse.Add(sectionName);
					}
					break;
				}
				yield return null;
			}
		}
		
		numSectionsCreated++;
		
		yield return null;
	}
	
	private bool IsSectionGood(string sectionName, rcLevelControllerBase currentLevelController, rcLevelControllerBase nextLevelController)
	{
		// If either controller is missing, every section is accepted, including ones already in
		// use.
		if (currentLevelController == null || nextLevelController == null)
		{
			return true;
		}
		return (!string.IsNullOrEmpty(sectionName) &&
			currentLevelController.CanUseSection(sectionName) &&
			(nextLevelController == null || nextLevelController.CanUseSection(sectionName)) && 
			!RunningGameMainController.GetInstance().PermanantSectionsInUse.Contains(sectionName));
	}
}
