/*
 * Base for pickups: Initialise clears the collected flag and registers with the low-level level
 * controller.
 */
using UnityEngine;

public class rcPickup : MonoBehaviour
{
    protected bool isCollected;

    public virtual void Initialise()
    {
		isCollected = false;
		
		rcLevelControllerLowLevel.GetLowLevelInstance().RegisterPickup(this);
    }
	
	public virtual void Passed()
	{
    }
}
