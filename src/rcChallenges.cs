/*
 * Defines the abstract base that every challenge and achievement extends: shared text, type,
 * length and active state, plus virtual hooks whose defaults report zero progress and never
 * complete.
 */
using UnityEngine;


public abstract class rcBaseChallenge
{
	protected string title;
	protected string description;
	protected rcChallengeManager.ChallengeType challengeType;
	protected rcChallengeManager.ChallengeLength challengeLength;
	protected int startingValue;
    protected bool isActive;
	public rcChallengeManager.IconType iconType;
	public bool largeIcon =false;
	
	public string Title { get { return title; } set { title = value; } }
	public string Description { get { return description; } set { description = value; } }
	public rcChallengeManager.ChallengeType ChallengeType { get { return challengeType; } set { challengeType = value; } }
	public rcChallengeManager.ChallengeLength ChallengeLength { get { return challengeLength; } set { challengeLength = value; } }

	public int StartingValue { get { return startingValue; } }
	public bool IsActive { get { return isActive; } set { isActive = value; } }

	public virtual float GetShownProgress()
	{
		return 0f;
	}

	public virtual float GetRealProgress()
	{
		return 0f;
	}

	public abstract void SetCompleted();
	// Overridable interface for children

	public virtual void PrintInfo()
	{}

	public virtual void Update()
	{}

	/// <summary>
	/// By default a challenge is never complete. rcAchievementManager always passes true and
	/// depends on the subclass override.
	/// </summary>
	public virtual bool IsComplete(bool isAchievements = false)
	{
		return false;
	}

	public virtual void DelaySetStartValue()
	{
	}

	/// <summary>
	/// -99999 is the default returned when a subclass tracks no value.
	/// </summary>
	public virtual int GetTrackValue()
    {
        return -99999;
    }
}


public class rcChallengeFactory
{
}
