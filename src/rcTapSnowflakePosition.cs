/*
 * Marker whose transform rcTapSnowflakes finds and uses as a tap snowflake spot.
 */
using UnityEngine;

public class rcTapSnowflakePosition : MonoBehaviour
{
	
	#region Unity NonPublic Methods
	void Start()
	{
	
	}
	
	void Update()
	{
	
	}
	#endregion
}
