/*
 * Holds a ticket button reference; its Start and Update do nothing.
 */
#region Using Directives

using UnityEngine;

#endregion

public class rcPrePlayDisplay : MonoBehaviour
{
	public rcHudButton useTicketButton;

	#region Protected Methods

	void Start()
	{

	}

	void Update()
	{

	}

	#endregion
}
