// Stands in for the Facebook sign-in and gift-request service: nobody is signed in unless a test signs a user in; nothing leaves the machine.
using System.Collections.Generic;

public static class FacebookService
{
	public class Request
	{
		public string id;
		public string from;
	}

	static string user;
	static int lastId;
	static readonly List<Request> received = new List<Request>();
	/// <summary>Gift requests the signed-in user sent, oldest first (their ids).</summary>
	public static readonly List<string> SentRequests = new List<string>();

	/// <summary>Test hook: signs a user in, so the next login succeeds.</summary>
	public static void SignInTestUser(string name)
	{
		user = name;
	}

	/// <summary>Test hook: a friend sends the signed-in user a gift request; returns its id.</summary>
	public static string ReceiveGiftRequest(string fromName)
	{
		Request request = new Request { id = (++lastId).ToString(), from = fromName };
		received.Add(request);
		return request.id;
	}

	/// <summary>Test hook: nobody signed in, no requests.</summary>
	public static void Reset()
	{
		user = null;
		lastId = 0;
		received.Clear();
		SentRequests.Clear();
	}

	/// <summary>Answer to a login: true if a user is signed in.</summary>
	public static bool Login()
	{
		return user != null;
	}

	/// <summary>Gift requests sent to the signed-in user, oldest first; none when nobody is signed in.</summary>
	public static List<Request> GetRequests()
	{
		return user == null ? new List<Request>() : new List<Request>(received);
	}

	public static void DeleteRequest(string id)
	{
		received.RemoveAll(r => r.id == id);
	}

	/// <summary>Sends a gift request to the user's friends; fails when nobody is signed in.</summary>
	public static bool SendGiftRequest()
	{
		if (user == null)
			return false;
		SentRequests.Add((++lastId).ToString());
		return true;
	}
}
