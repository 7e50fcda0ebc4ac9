/*
 * A MonoBehaviour whose Start and Update methods are both empty.
 */
using UnityEngine;

public class rcUseTicketDisplay : MonoBehaviour
{
	void Start()
    {
	    
	}
	
	void Update()
    {
	    
	}
}
