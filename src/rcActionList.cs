using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class rcActionList : ScriptableObject
{
	public List<rcAction> actions = new List<rcAction>();
	/// <summary>
	/// Set by rcEventMgr.Stop. ExecuteAsync checks it after each action and skips the rest.
	/// </summary>
	public bool done;					// Have we fired all of our actions? 
	public bool paused;					// Waiting for user input
	
	public rcActionList(){	}
	
	public void AddAction(rcAction action)
	{
		actions.Add(action);
	}
	
	public rcActionList Clone()
	{
		// Make a deep copy of the actions and return it (don't let input change it)
		rcActionList act = Instantiate(this) as rcActionList;
		act.actions.Clear();
		foreach( rcAction action in actions )
		{
			rcAction actCopy = action.Clone(); // Make sure this instance of the action is unique
			act.actions.Add(actCopy);
		}
		return act;
	}
	
	public override string ToString()
	{
		string str = "(";
		int counter = 0;
		foreach( rcAction action in actions )
		{
			// Example output: "(PlaySound, PlayRandomSound)".
			if( counter++ > 0 ) str += ", ";
			str += action.type;
		}
		str += ")";
		return str;
	}

	public static rcActionList Combine(rcActionList A, rcActionList B)
	{
		// When only one list exists, it is returned as is, not copied. Otherwise the result holds
		// A's actions, then B's.
		if( A && !B)
			return A;
		
		if( !A && B)
			return B;
		
		rcActionList newOne = A.Clone ();
		foreach(rcAction action in B.actions)
		{
			rcAction copy = action.Clone (); // Make a copy of an action without reference
			newOne.actions.Add (copy);
		}
		return newOne;
	}

	public void DebugPrint()
	{
		foreach( rcAction act in actions )
		{
			if( act != null && act.currentSrc != null && act.currentSrc)
			{
				rcLogger.Log(act.currentSrc.name + " DONE: " + act.done + " / PLAYING: " + act.currentSrc.isPlaying + " / TIME: " + act.currentSrc.time);
			}
		}
	}

	public void SetAudioType(rcAction.AudioType aType)
	{
		foreach (rcAction act in actions)
		{
			act.userParams.audioType = aType;
		}
	}
}
