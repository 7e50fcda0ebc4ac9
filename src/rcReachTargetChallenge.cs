using System;
using UnityEngine;

/// <summary>
/// Complete when the tracked value, read live through its Ref, reaches endValue. Progress runs
/// from startValue to endValue; the shown progress is the value at the last Update.
/// </summary>
public class rcReachTargetChallenge : rcBaseChallenge
{
	private Ref<int> currentValue;
	private int endValue;
	private int shownValue;

	public rcReachTargetChallenge(rcChallengeManager.ChallengeType type, rcChallengeManager.ChallengeLength length, string title, string description, Ref<int> currentValue, int startValue, int endValue, bool incremental, bool resettable)
	{
		challengeType = type;
		challengeLength = length;
		this.title = title;
		this.description = description;
		this.currentValue = currentValue;
		startingValue = startValue;
		this.endValue = endValue;
		shownValue = startValue;
	}

	private float Progress(int value)
	{
		return Mathf.Clamp01((float)(value - startingValue) / (endValue - startingValue));
	}

	public override float GetShownProgress()
	{
		return Progress(shownValue);
	}

	public override float GetRealProgress()
	{
		return Progress(currentValue.Value);
	}

	public override void Update()
	{
		shownValue = currentValue.Value;
	}

	public override bool IsComplete(bool isAchievements = false)
	{
		return currentValue.Value >= endValue;
	}

	public override void SetCompleted()
	{
		currentValue.Value = endValue;
	}

	public override int GetTrackValue()
	{
		return currentValue.Value;
	}
}
