/*
 * Tags a GameObject with the snowman section it belongs to, defaulting to snowman.
 */
using UnityEngine;

public class rcSnowmanSectionTap : MonoBehaviour 
{
	public enum SnowmanSection
	{
		snowman,
		billy,
		otherSnowman
	}
	
	public SnowmanSection sectionType = SnowmanSection.snowman;
}
