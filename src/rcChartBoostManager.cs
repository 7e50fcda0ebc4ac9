/*
 * Wraps Chartboost interstitial ads. OnEnable initialises the binding and Start subscribes to the
 * load-failure and close events. CacheInterstitial requests an ad for the "default" location,
 * ShowInterstitial displays it, and DisplayingInterstitial reports whether one is believed to be
 * on screen.
 */
using UnityEngine;

public class rcChartBoostManager : MonoBehaviour
{
    /// <summary>
    /// Once any load fails this stays true, and every later ShowInterstitial does nothing; no code
    /// in this class sets it back to false.
    /// </summary>
    private bool failedToCacheInterstitial = false;
    private bool displayingInterstitial = false;

    public void Go()
    {
    }

	// Use this for initialization
    void Start()
    {
        Chartboost.CBManager.didFailToLoadInterstitialEvent += didFailToLoadInterstitialEvent;
        Chartboost.CBManager.didCloseInterstitialEvent += didCloseInterstitialEvent;
    }

    /// <summary>
    /// Removes the same handlers, so the static events stop calling into a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        Chartboost.CBManager.didFailToLoadInterstitialEvent -= didFailToLoadInterstitialEvent;
        Chartboost.CBManager.didCloseInterstitialEvent -= didCloseInterstitialEvent;
    }

    public bool DisplayingInterstitial
    {
        get
        {
            return displayingInterstitial;
        }
    }

    public void CacheInterstitial()
    {
        Chartboost.CBBinding.cacheInterstitial("default");

        Debug.LogError("Caching Interstitial ...");
    }

    public void ShowInterstitial()
    {
        if (!failedToCacheInterstitial)
        {
            Chartboost.CBBinding.showInterstitial("default");
            displayingInterstitial = true;
            Debug.LogError("Showing Interstitial ...");
        }
    }

    void didFailToLoadInterstitialEvent(string location)
    {
        failedToCacheInterstitial = true;
        displayingInterstitial = false;
    }

    void didCloseInterstitialEvent(string location)
    {
        displayingInterstitial = false;
    }

    void OnEnable()
    {
        Chartboost.CBBinding.init();
    }
}
