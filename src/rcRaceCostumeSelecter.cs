/*
 * Turns on costume items grouped by a location string: Start collects all rcCostumeItem children,
 * inactive ones included, and hides them, and SetCostume hides everything again before enabling
 * the items of every entry whose location matches exactly. An unmatched location leaves all items
 * hidden.
 */
using UnityEngine;

public class rcRaceCostumeSelecter : MonoBehaviour {

    [System.Serializable]
    public class CostumeLocation
    {
        public string location;
        public rcCostumeItem[] costumeItems;
    }

    rcCostumeItem[] costumeItems;

    public CostumeLocation[] costumeLocations;

	// Use this for initialization
	void Start () {
        costumeItems = GetComponentsInChildren<rcCostumeItem>(true);
        DeactivateAll();
    }
	
    void DeactivateAll()
    {
        foreach(rcCostumeItem item in costumeItems)
        {
            item.gameObject.SetActive(false);
        }
    }

    public void SetCostume(string location)
    {
        DeactivateAll();
        foreach(CostumeLocation costLoc in costumeLocations)
        {
            if(costLoc.location == location)
            {
                foreach(rcCostumeItem item in costLoc.costumeItems)
                {
                    item.gameObject.SetActive(true);
                }
            }
        }
    }
}
