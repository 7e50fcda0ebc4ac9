/*
 * Tracks Twitter login state and posts a fixed image with a message. Start wires five handlers to
 * the static TwitterManager events and initialises the Android plugin, and OnDestroy removes them.
 * StartLogin opens the login dialog and sets isLoggingIn; the login handlers later update
 * isLoggedIn and clear isLoggingIn.
 */
using UnityEngine;
using System.Collections;

public class rcTwitterManager : MonoBehaviour {
	
	private bool isLoggedIn;
	private bool isLoggingIn;
	
	public bool IsLoggedIn{ get{ return isLoggedIn; } }
	public bool IsLoggingIn{ get{ return isLoggingIn; } }
	
	
	// Use this for initialization
	void Start ()
	{
		// Handlers are added on each Start and removed in OnDestroy.
		TwitterManager.loginSucceededEvent += new System.Action<string>(loginSucceeded);
		TwitterManager.loginFailedEvent += new System.Action<string>(loginFailed);
		TwitterManager.requestDidFinishEvent += new System.Action<object>(requestDidFinishEvent);
		TwitterManager.requestDidFailEvent += new System.Action<string>(requestDidFailEvent);
		TwitterManager.tweetSheetCompletedEvent += new System.Action<bool>(tweetSheetCompletedEvent);
		
		TwitterAndroid.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	void OnDestroy ()
	{
		// Removing a newly built delegate works because C# delegate equality compares the target
		// method and instance.
		TwitterManager.loginSucceededEvent -= new System.Action<string>(loginSucceeded);
		TwitterManager.loginFailedEvent -= new System.Action<string>(loginFailed);
		TwitterManager.requestDidFinishEvent -= new System.Action<object>(requestDidFinishEvent);
		TwitterManager.requestDidFailEvent -= new System.Action<string>(requestDidFailEvent);
		TwitterManager.tweetSheetCompletedEvent -= new System.Action<bool>(tweetSheetCompletedEvent);
	}
	
	public void CheckedLoggedIn()
	{
		isLoggedIn = TwitterAndroid.isLoggedIn();
	}

	public void StartLogin()
	{
		TwitterAndroid.showLoginDialog();
		// Stays true until loginSucceeded or loginFailed runs.
		isLoggingIn = true;
 	}

	// UI TAG
  	public void PostToTwitter(string message, Texture2D texture)
 	{
  		rcLogger.Log("User Sent Post to Twitter", rcLogger.LogFilters.all);
  		// Let's make sure the user is logged in first
    	if(TwitterAndroid.isLoggedIn())
    	{
			// The image comes from the streaming assets folder and is read asynchronously by
			// tweetImage before posting.
			string path = string.Empty;
          	// Local file
			path = Application.streamingAssetsPath + "/TwitterCard/postcard1.jpg";
        	
        	if(!string.IsNullOrEmpty(path))
				StartCoroutine(tweetImage(path, message));

     		rcLogger.Log("User Sent a Twitter Card" + " - image path" + path, rcLogger.LogFilters.all);
		}
		else
		{
    		// A post attempt while the plugin reports no login clears the cached state that
    		// IsLoggedIn exposes.
    		rcLogger.Log("ERROR: User is now logged out of twitter", rcLogger.LogFilters.all);
    		isLoggedIn = false;
    	}
    
    }

	IEnumerator tweetImage(string path, string message) {
		// WWW is used because streaming assets on Android sit inside the package and cannot be
		// read with plain file IO; the using block disposes the request after the post call.
		using(WWW www = new WWW(path)) {
			yield return www;
		
			if(www.error != null)
			{
				rcLogger.Log("WWW: Error opening file: " + www.error.ToString(), rcLogger.LogFilters.all);
			}
			byte [] b=www.bytes;
			TwitterAndroid.postStatusUpdate(message, b);
		}
	}

	void loginSucceeded( string username )
	{
		rcLogger.Log("Successfully logged in to Twitter: " + username, rcLogger.LogFilters.all);
        // Records the login with the analytics service before updating the login state.
        rcKISSMetrics.SendEventWithParams("Logged into Social Network", "Logged into Social Network", "Twitter");
		
		isLoggedIn = true;
		isLoggingIn = false;
	}
	
	
	void loginFailed( string error )
	{
		rcLogger.Log("Twitter login failed: " + error, rcLogger.LogFilters.all);
		isLoggedIn = false;
		isLoggingIn = false;
	}
	
	
	void requestDidFailEvent( string error )
	{
		rcLogger.Log("requestDidFailEvent: " + error, rcLogger.LogFilters.all);
	}
	
	
	void requestDidFinishEvent( object result )
	{
		// Null results are ignored; any other result is logged in full by the Prime31 helper.
		if( result != null ) {
			rcLogger.Log("requestDidFinishEvent", rcLogger.LogFilters.all);
			Prime31.Utils.logObject(result);
		}
	}


	void tweetSheetCompletedEvent( bool didSucceed )
	{
		rcLogger.Log("tweetSheetCompletedEvent didSucceed: " + didSucceed, rcLogger.LogFilters.all);
	}
}
