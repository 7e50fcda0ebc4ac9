using UnityEngine;

/// A dialog to pop up so that people can share their progress with their friends.
public class rcTweetDisplay : MonoBehaviour
{
    /// Send a tweet
    public rcHudButton messageButton;
    
    /// Send the Twitter message?
    public rcHudMultiStateButton sendButton;
    
    /// Forget about the twitter stuff
    public rcHudMultiStateButton cancelButton;
    
    /// A simple thumbnail for the tweet
    public rcHudTexture thumbnail;
    
    /// What we're actually posting to Twitter!
    public TextMesh tweetMessage;
    public TextMesh buttonMessage;

    private rcTwitterManager tweeterManagerRef;
    /// <summary>
    /// Set to 3 in OnEnable, so both buttons are ignored for the first 3 frames after the dialog is
    /// shown, and the tap that opened it is not read as send or cancel.
    /// </summary>
    private int ticksIgnore;


    private void Awake()
    {
    }

    private void Start()
    {
        // Subscribed until OnDestroy, so results still arrive after the dialog has been hidden
        // with SetActive(false).
        TwitterManager.requestDidFailEvent += requestDidFail;
        TwitterManager.requestDidFinishEvent += requestDidComplete;
    }

    private void OnDestroy()
    {
        TwitterManager.requestDidFailEvent -= requestDidFail;
        TwitterManager.requestDidFinishEvent -= requestDidComplete;
    }

    private TweetCallback tweetCallback;

    public void StartProcess(rcTwitterManager twitterManager, TweetCallback callback)
    {
        tweeterManagerRef = twitterManager;
        tweetCallback = callback;
    }


    /// Update the buttons
    private void Update()
    {
        // See if this is the first time we've shown and ignore some frames
        if (ticksIgnore > 0)
        {
            ticksIgnore--;
            return;
        }
        
        // Send and cancel are both read in the same frame.
        if (sendButton.JustReleased)
        {
            // Send the tweet
            rcObjectMgr.eventMgr.FireTap();
            rcLogger.Log("Send Twitter Message: " + tweetMessage.text);
            tweeterManagerRef.PostToTwitter(tweetMessage.text, thumbnail.m_Texture);
            // The dialog hides straight away; the outcome arrives later through requestDidComplete
            // or requestDidFail.
            this.gameObject.SetActive(false);
        }

        if (cancelButton.JustReleased)
        {
            rcObjectMgr.eventMgr.FireTap();
            this.gameObject.SetActive(false);
        }
    }

    /// We completed posting the tweet.
    /// 
    /// This gets called with result as a dictionary of objects.
    private void requestDidComplete(object result)
    {
        // A null result returns without calling the callback.
        if (result == null)
            return;

        // log the result
        Prime31.Utils.logObject(result);

        // check if the response has an error
        if (Prime31.Json.jsonEncode(result).Contains("errors"))
        {
            // there is an error so the request failed
            rcLogger.Log(" ------- Tweet Error!");
            
            if(tweetCallback != null)
                tweetCallback(false);
        }
        else
        {
            // success!
            rcLogger.Log(" ------- Tweet Success");
            if(tweetCallback != null)
                tweetCallback(true);
        }
    }

    private void requestDidFail(object result)
    {
        rcLogger.LogError("------- Tweet Failed!");
        if(tweetCallback != null)
            tweetCallback(false);
    }

    public delegate void TweetCallback(bool success);

    private void OnEnable()
    {
        ticksIgnore = 3;
    }
}
