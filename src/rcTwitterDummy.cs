/*
 * Offers a static Twitter-style API. init and both postStatusUpdate overloads do nothing,
 * showLoginDialog raises loginSucceededEvent at once with a fixed username, and both status checks
 * return true.
 */
using UnityEngine;

public class rcTwitterDummy : MonoBehaviour
{
	public delegate void LoginSucceededDelegate( string username );
	public static event LoginSucceededDelegate loginSucceededEvent;
	
	// Use this for initialization
	void Start ()
	{
		
	}

	// Update is called once per frame
    void Update()
    {
	
	}
	
	public static void init( string appKey, string appSecret )
	{
		
	}
	
	
	public static void showLoginDialog()
	{
        if (loginSucceededEvent != null)
            loginSucceededEvent("Foo");
	}
	
	
	public static void postStatusUpdate( string message )
	{
		
	}
	
	
	public static void postStatusUpdate( string message, string image )
	{
		
	}
	
	public static bool isLoggedIn()
	{
        return true;
	}
	
	
	public static bool canUserTweet()
	{
        return true;
	}
}
