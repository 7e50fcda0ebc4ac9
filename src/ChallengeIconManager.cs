/*
 * Turns the inspector-filled icon list into a lookup from challenge icon type to HUD texture at
 * Start, exposed read-only through ChallengeIconDictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeIconManager : MonoBehaviour
{
	public List<IconInfo> ChallengeIconInfo;

	Dictionary<rcChallengeManager.IconType, rcHudTexture> challengeIconDictionary = new Dictionary<rcChallengeManager.IconType, rcHudTexture>();
	public Dictionary<rcChallengeManager.IconType, rcHudTexture> ChallengeIconDictionary
	{
		get {return challengeIconDictionary;}
	}

	// Use this for initialization
	void Start () 
	{
		foreach(IconInfo iconInfo in ChallengeIconInfo)
		{
			// Dictionary.Add throws on a repeated key, so each IconType may appear only once in
			// the list.
			challengeIconDictionary.Add(iconInfo.IconType, iconInfo.HudTexture);
		}
	}

	[System.Serializable]
	public class IconInfo
	{
		public rcChallengeManager.IconType IconType;
		public rcHudTexture HudTexture;
		
	}
}
