using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Facebook login and mystery-gift requests (on the SnowmanFacebookManager system prefab).
/// A login answers on the next frame.
/// </summary>
public class rcFacebookManager : MonoBehaviour
{
	public class Gift
	{
		public string id;
		public string from;
	}

	bool loggedIn;
	bool loggingIn;
	List<Gift> gifts = new List<Gift>();

	public bool IsLoggedIn { get { return loggedIn; } }
	public bool IsLoggingIn { get { return loggingIn; } }

	/// <summary>
	/// Gifts received and not yet accepted, newest last.
	/// </summary>
	public List<Gift> Gifts { get { return gifts; } }

	public void Go()
	{
	}

	/// <summary>
	/// userAction: true when the player asked to log in, false for the silent re-login at start-up.
	/// </summary>
	public void StartLogin(bool userAction)
	{
		if (loggedIn || loggingIn)
			return;
		rcLogger.Log("rcFacebookManager.StartLogin(" + userAction + ")", rcLogger.LogFilters.all);
		loggingIn = true;
	}

	void Update()
	{
		if (!loggingIn)
			return;
		loggingIn = false;
		loggedIn = FacebookService.Login();
		rcLogger.Log("rcFacebookManager login: " + loggedIn, rcLogger.LogFilters.all);
		if (loggedIn)
		{
			rcObjectMgr.playerSettings.LoggedIntoFacebook = true;
			DoCheckForGifts();
		}
	}

	public void DoCheckForGifts()
	{
		if (!loggedIn)
			return;
		gifts.Clear();
		foreach (FacebookService.Request request in FacebookService.GetRequests())
		{
			if (!rcObjectMgr.playerSettings.GiftsAccepted.Contains(request.id))
				gifts.Add(new Gift { id = request.id, from = request.from });
		}
	}

	public void DeleteGift(Gift gift)
	{
		FacebookService.DeleteRequest(gift.id);
		gifts.RemoveAll(g => g.id == gift.id);
	}

	/// <summary>
	/// One present a day: PlayerSettings keeps the day the last one was sent.
	/// </summary>
	public bool CanSendGift()
	{
		DateTime now = DateTime.Now;
		PlayerSettings ps = rcObjectMgr.playerSettings;
		return loggedIn && !(ps.LastPresentSentYear == now.Year && ps.LastPresentSentMonth == now.Month && ps.LastPresentSentDay == now.Day);
	}

	public void SendGift(Action<bool> callback)
	{
		callback(loggedIn && FacebookService.SendGiftRequest());
	}
}
