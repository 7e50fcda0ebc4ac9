/*
 * A section with several candidate splines that makes one of them the gameplay spline before
 * running the base setup. A spline matches when the last character of its name, read as a digit,
 * equals the difficulty level. If none matches, the longest of the others is used. Every other
 * spline is deactivated, one per frame, and the base Initialise is then started without being
 * awaited.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rcSectionInfoMultispline : rcSectionInfo
{
	public rcSpline[] potentialSplines;
	
	// Use this for initialization
	void Start()
	{
		// Cleared at start so only Initialise sets the gameplay spline.
		gameplaySpline = null;
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	public override IEnumerator Initialise(bool forceReinitialise, int difficultyLevel, List<GameObject> obstaclePatternPrefabs, bool placeObstacles, rcObjectCreater objectCreater, RunningGameMainController.CollectablePrefabs collectablePrefabs, float trackWidth)
	{
		bool useOneSpline = false;
		
		if (!useOneSpline)
		{
			bool foundSpline = false;
			float longestLength = 0.0f;
			rcSpline longestSpline = null;
			
			for (int i = 0; i < potentialSplines.Length; i++)
			{
				string splineName = potentialSplines[i].name;
				// Only the last character is parsed, so "Path3" gives 3, and a name not ending in
				// a digit makes int.Parse throw. Once a match is found, later names are not
				// parsed.
				int difficulty = foundSpline ? 0 : int.Parse(splineName.ToCharArray()[splineName.Length - 1] + string.Empty);
				
				if (!foundSpline && difficulty == difficultyLevel)
				{
					gameplaySpline = potentialSplines[i];
					gameplaySpline.gameObject.SetActive(true);
					foundSpline = true;
					continue;
				}
				
				// The matched spline skips this step through continue, so the longest is tracked
				// only among non-matching splines.
				if (potentialSplines[i].splineLength > longestLength)
				{
					longestSpline = potentialSplines[i];
					longestLength = potentialSplines[i].splineLength;
				}
				
				// Every spline except the matched one is deactivated; the matched one is activated,
				// as a pooled section may have deactivated it at another difficulty.
				potentialSplines[i].gameObject.SetActive(false);
				yield return null;
			}
			
			if (!foundSpline)
			{
				// Fallback when no name ended in the level's digit.
				gameplaySpline = longestSpline;
				gameplaySpline.gameObject.SetActive(true);
			}
			
			
			// Exposed to other code through SplineStartingPoint.
			splineStartingPoint = 0.0f;
			
			// Started rather than yielded, so this coroutine ends a frame later whether or not the
			// base setup has finished.
			StartCoroutine(base.Initialise(forceReinitialise, difficultyLevel, obstaclePatternPrefabs, placeObstacles,
			                               objectCreater, collectablePrefabs, trackWidth));
			yield return null;
		}
		else
		{
			float longestLength = 0.0f;
			rcSpline longestSpline = null;
			
			for (int i = 0; i < potentialSplines.Length; i++)
			{
				if (potentialSplines[i].splineLength > longestLength)
				{
					longestSpline = potentialSplines[i];
					longestLength = potentialSplines[i].splineLength;
				}
				
				yield return null;
				potentialSplines[i].gameObject.SetActive(false);
			}
			
			gameplaySpline = longestSpline;
			gameplaySpline.gameObject.SetActive(true);
			
			splineStartingPoint = 0.6f;
			
			StartCoroutine(base.Initialise(forceReinitialise, difficultyLevel, obstaclePatternPrefabs, placeObstacles,
			                               objectCreater, collectablePrefabs, trackWidth));
			yield return null;
			
		}
		
	}
}
