/*
 * Derives from LevelSectionManager, adding a raceTrack reference and an empty Start.
 */
using UnityEngine;

public class rcRaceSectionManager : LevelSectionManager {

    GameObject raceTrack;

	void Start () {
	}

}
