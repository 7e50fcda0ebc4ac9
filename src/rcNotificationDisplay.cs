#region Using Directives

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#endregion


/// <summary>
/// Queues notifications and slides them on and off the screen.
/// </summary>
public class rcNotificationDisplay : MonoBehaviour
{
	#region Enums

	public enum NotificationBehaviour
	{
		None,
		Priority
	};

	public enum NotificationIcons
	{
		None,

	};

	#endregion

	#region Object Fields

	public rcHudText                    IconNotificationTitle;
	public rcHudText                    IconNotificationDesc;
	public rcHudText                    NotificationTitle;
	public rcHudTexture                 notificationIcon;
	public rcHudTexture                 notificationTickIcon;
	public ChallengeIconManager         ChallengeIconManager;
	public Texture2D                    defaultIcon;
	public GameObject                   StandardNotificationContainer;
	public GameObject                   IconNotificationContainer;

	
	/// <summary>
	/// All queue state is static and shared by every instance; Start clears it so nothing carries
	/// over from a previous scene.
	/// </summary>
	private static rcBaseNotification   currentNotification;
	private static rcBaseNotification   lastNotification;
	private static rcBaseNotification   lastQueued;
	private static rcBaseNotification	notificationToPop;

	private float	startY;
	private float	endY			= -0.3f;

	private float 	minUpTime		= 2.0f;

	private float	moveTime		= 0.3f;
	private float   fastMoveTime    = 0.3f;
	private float   lastMoveTime    = 0.3f;
	public float 	tickOffsetX		= -0.2f;


	#endregion

	#region Class Fields

	/// <summary>
	/// Index 0 is the notification being shown, or the next one to show. It stays in the list until
	/// HideCallback removes it.
	/// </summary>
	static List<rcBaseNotification>	notificationList = null;

	private static float			transEndY		= 0;
	private static float			transTimer		= 0;

	private static bool				isShowingNotification = false;
	private static bool				isHidingNotification  = false;
	private static bool				onScreen			  = false;

	public rcHudTexture container;
	private static float containerY;

	#endregion

	/// <summary>
	/// Gets the current notification.
	/// </summary>
	public static rcBaseNotification CurrentNotification
	{
		get { return currentNotification; }
	}
	
	#region Protected Methods

	void Awake()
	{
		notificationList = new List<rcBaseNotification>();
	}

	// Use this for initialization
	void Start()
	{
		SetY(startY);

		notificationList.Clear();
		
		currentNotification			= null;
		lastNotification            = null;
		notificationToPop			= null;
		isShowingNotification		= false;
		isHidingNotification		= false;
		onScreen					= false;
	}

	bool IsReady()
	{
		// make sure everything is set up
		if (IconNotificationTitle == null || IconNotificationDesc == null || NotificationTitle == null)
			return false;

		return true;		
	}

	void Update()
	{
		// if we've been flagged to pop and we're definitley on screen, 
		// undertake the hide, (call back) function
		if (notificationToPop != null && onScreen && !isHidingNotification)
		{
			// A pop only happens once fully on screen and not already hiding, so the show and hide
			// slides never overlap.
			HideCallback();
			notificationToPop = null;
		}
	
		// if we have not currently got a notification rising onto the screen,
		// nothing on the screen right now and things are ready, trigger the oldest
		// notification
		if (!isShowingNotification && 
			!onScreen && 
			IsReady() && 
			notificationList.Count > 0)
		{
			rcBaseNotification	nextNotification = notificationList[0];
			nextNotification.DisplayManager = this;
			
			// set the title (to be displayed)
			NotificationTitle.SetText(nextNotification.Title);

			// to determine what type of notifcation is required decide
			// what container to turn on and what icons to enable or disable
			if(nextNotification.Icon == rcChallengeManager.IconType.NONE)
			{
				StandardNotificationContainer.SetActive(true);
				IconNotificationContainer.SetActive(false);
			}
			else
			{
				StandardNotificationContainer.SetActive(false);
				IconNotificationContainer.SetActive(true);

				IconNotificationTitle.SetText(nextNotification.Title);
				IconNotificationDesc.SetText(nextNotification.Description);
				
				// find the corresponding tick texture
				if(ChallengeIconManager && ChallengeIconManager.ChallengeIconDictionary.ContainsKey(nextNotification.Icon)) 
				{
					notificationIcon.gameObject.SetActive(false);
					// The dictionary icon replaces the current one and is moved under the tick
					// icon at tickOffsetX.
					notificationIcon = ChallengeIconManager.ChallengeIconDictionary[nextNotification.Icon];
					notificationIcon.transform.parent = notificationTickIcon.transform;
					notificationIcon.transform.localPosition = new Vector3(tickOffsetX, 0.0f, 0.1f);
					notificationIcon.gameObject.SetActive(true);
				}
				else
				{
					// someone probably forgot to add the icon to the collection in the inspector
				}
			}
				
			// mark it as being current and carry out the show
			currentNotification			= nextNotification;
			isShowingNotification		= true;
			
			StartCoroutine(ShowNotification(0f));
		}

		// if we have a notification currently on the screen 
		if (currentNotification != null && onScreen)
		{
			// always increment the uptime
			currentNotification.UpTime += Time.deltaTime;
			
			// with no duration it stays until others are waiting (after the
			// minimum up time) or it gets cancelled
			if (currentNotification.Duration <= 0f)
			{
				// A notification with no time limit leaves early only after minUpTime, and only
				// when something else is waiting behind it (Count > 1, because it is still at
				// index 0), or when it is cancelled.
				if((notificationList.Count > 1 && currentNotification.UpTime >= minUpTime) || currentNotification.isCancelled)
					notificationToPop = currentNotification;
			}
			// however, if it's got a time
			else if (currentNotification.UpTime >= currentNotification.Duration)
				notificationToPop = currentNotification;	// we can pop it to remove
			// finally, if its being cancelled (manually/popped/whatever)
			// also set it to be popped to remove
			else if (currentNotification.isCancelled)
				notificationToPop = currentNotification;	// we can pop it to remove			
		}
	}

	#endregion

	#region Public Methods

	public static void CancelCurrent()
	{
		if (currentNotification != null)
		{
			if (isShowingNotification)
			{
				// During the rise, this jumps the timer to the end and freezes the end Y at the
				// current position, so the slide stops where it is and the hide starts from there.
				transTimer		= 1.0f;
				transEndY		= containerY;
			}
			
			currentNotification.isCancelled = true;
		}
	}

	public static void PushNotification(rcBaseNotification newNotif, rcNotificationDisplay.NotificationBehaviour behaviour = NotificationBehaviour.None)
	{
		// Duplicates are rejected only once something has been queued with None; before that, even
		// a duplicate goes in.
		if (lastQueued == null || !notificationList.Contains(newNotif)) 
		{
			switch(behaviour) 
			{
			case NotificationBehaviour.None:
				notificationList.Add(newNotif);
				lastQueued = newNotif;
				break;
			
			case NotificationBehaviour.Priority:
				CancelCurrent();

				if (notificationList.Count > 0) {
					// Inserted at 1 rather than 0 because index 0 is the current notification,
					// which has just been cancelled and is still waiting to be removed.
					notificationList.Insert(1, newNotif);
				}
				else {
					notificationList.Add(newNotif);
				}
				break;
			}
		}
		else
		{
			// this is a dupe
		}
	}

	public static void PushLastNotification(rcNotificationDisplay.NotificationBehaviour behaviour = NotificationBehaviour.None)
	{
		if (lastNotification != null) {
			// The last notification is pushed again only when nothing else has been queued since,
			// so it can't be added twice.
			if (lastQueued == null || lastQueued == lastNotification) {
				
				notificationList.Add(lastNotification);
				lastQueued = lastNotification;
				
			}
			else {
				// the lastest notification was not the lastQueued one!
				// a new notification was already queued up be forced to pop in before 
				// this 'last' notification got double pushed... and that would've been bad.
			}
		}
		else {
			// no 'last' notification to push! could've been cancelled before it even 
			// kicked off
		}
	}
	
	// hardPop is a forceful pop, that will arise in situations where things get tricky 
	// the scenario is it will trigger the cancel, and then it'll be pushed to do a hide 
	// in the Update loop, as long as it doesn't complete the rise to the top of the screen
	// so that it doesn't look wrong or skip over the bit where it's supposed to set in 
	// play mode before removal
	public static void PopNotification(rcBaseNotification notification, bool hardPop = false)
	{	
		// hardPop acts even when the notification given is not the current one.
		if ((currentNotification != null && notification == currentNotification) || hardPop) {
			if (isShowingNotification) {
				CancelCurrent();
			}
			else {
				// Once it is on screen, Update does the hide on its next frame.
				notificationToPop = notification;
			}
		}
	}

	void SetY(float newY)
	{
		container.offsetFromAnchor.y = newY;
		containerY = newY;
	}

	IEnumerator ShowNotification(float altMoveTime = 0f)
	{
		// This yield only waits one frame; it does not stop the coroutine.
		if (onScreen) yield return null;

		if (altMoveTime == 0f)
		{
			// shove at the back of the queue to give prescedence to anything
			// pushed immediatley before this is popped and used
			if (lastMoveTime < moveTime) {
				altMoveTime = lastMoveTime;
			}
			else {
				altMoveTime = moveTime;
			}
		}
		SetY(startY);
		
		transEndY	= endY;
		transTimer	= 0f;
		while (transTimer <= 1f)
		{
			SetY(Mathf.Lerp(startY, transEndY, transTimer));

			yield return null;			
    
			// Like the distance display, this keeps moving with fixedDeltaTime while deltaTime is
			// 0 (paused).
			transTimer += ((Time.deltaTime == 0 ? Time.fixedDeltaTime : Time.deltaTime) / (altMoveTime));
		}
		yield return null;

		// transEndY may have been changed by CancelCurrent during the rise, so the notification
		// settles there and not at endY.
		SetY(transEndY);
		
		onScreen = true;
		isShowingNotification = false;
		
		// see if it got cancelled part way up
		if (currentNotification != null) 
		{
			currentNotification.PerformLogic();

			// A cancel during the rise hides it straight away instead of waiting for Update.
			if (currentNotification.isCancelled)
				HideCallback();
		}
	}

	void HideCallback()
	{
		notificationList.Remove(currentNotification);
		lastNotification            = currentNotification;
		currentNotification			= null;
		isHidingNotification		= true;
		
		StartCoroutine(HideNotification(0f));
	}

	IEnumerator HideNotification(float altMoveTime = 0f)
	{
		if (!onScreen) yield return null;

		if (altMoveTime == 0f)
		{
			// The hide uses fastMoveTime when more notifications are waiting. lastMoveTime records
			// it for the next show.
			if (notificationList.Count > 0)
				altMoveTime = fastMoveTime;
			else
				altMoveTime = moveTime;
		}
		lastMoveTime = altMoveTime;

		// The hide starts from wherever the show stopped, which may be short of endY after a
		// cancel.
		SetY(transEndY);

		transTimer	= 0f;
		while (transTimer <= 1f)
		{
			SetY(Mathf.Lerp(transEndY, startY, transTimer));

			yield return null;			
    
			transTimer += ((Time.deltaTime == 0 ? Time.fixedDeltaTime : Time.deltaTime) / (altMoveTime));
		}
		yield return null;

		SetY(startY);
	
		onScreen = false;
		isHidingNotification = false;
	}

	public static int CountNotificationsInStack()
	{
		return notificationList.Count;
	}

	public void SetRenderersOn(bool val) 
	{
		Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
		foreach(Renderer r in renderers) {
			r.enabled = val;
		}
	}
	#endregion
}
