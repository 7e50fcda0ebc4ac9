/*
 * Sorts the obstacle layout objects listed on a sibling rcObjectList into buckets by difficulty
 * and pattern type at Start, then hands those buckets out on request.
 */
using UnityEngine;

using System.Collections.Generic;

public class rcObstaclePatternsList : MonoBehaviour 
{
	public enum ObstaclePatternType
	{
		straight,
		up,
		down,
		left,
		right,
		special,
		round,
	};
	
	Dictionary<KeyValuePair<int,int>, List<GameObject> > patternDict;
	public bool doubleUp = false;

	void Start()
	{
		patternDict = new Dictionary<KeyValuePair<int, int>, List<GameObject>>();
		// Pre-creates an empty list for difficulties 1 to 7 and every pattern type, so lookups for
		// these keys return an empty list rather than null.
		for(int difficulity = 1; difficulity < 8; ++difficulity)
		{
			for(int type = 0; type < (int)rcObstaclePatternsList.ObstaclePatternType.round+1; ++type)
			{
				KeyValuePair<int,int> pairKey = new KeyValuePair<int, int>(difficulity, type);
				patternDict.Add(pairKey, new List<GameObject>());
			}
		}

		rcObjectList objectList = GetComponent<rcObjectList>();
		foreach(GameObject currObject in objectList.objectList)
		{
			rcObstacleLayout layout = currObject.GetComponent<rcObstacleLayout>();
			int type = (int) layout.layoutType;
			int difficultyLevel = layout.difficulityLevel;
			
			patternDict[new KeyValuePair<int, int>(difficultyLevel, type)].Add(currObject);
		}
	}
	
	void Update()
	{

	}

	public List<GameObject> GetObstaclesList(int difficulty, int type)
	{
		if (doubleUp)
		{
			// With doubleUp, difficulty is halved by integer division and raised by one: 1 gives
			// 1, 5 gives 3, 13 gives 7.
			difficulty = (difficulty / 2) + 1;
		}

		// Keys outside the pre-created range return null.
		if(patternDict.ContainsKey(new KeyValuePair<int, int>(difficulty,type)) == false)
			return null;
		
		return patternDict[new KeyValuePair<int, int>(difficulty,type)];
	}
	
	public List<GameObject> GetObstacleListForDifficulty( int difficulty )
	{
		List<GameObject>	obstacleList	=	new List<GameObject>();
		
		// Concatenates the lists for straight through special in enum order into a new list that
		// holds the same GameObjects.
		for(int type = 0; type < (int)rcObstaclePatternsList.ObstaclePatternType.round; ++type)
			obstacleList.AddRange( GetObstaclesList(difficulty,type) );
		
		return obstacleList;
	}
}
