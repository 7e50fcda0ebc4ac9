/*
 * Carries one notification's resolved title and description, icon, display manager, elapsed and
 * total display time, and tick and cancel flags. PerformLogic is an empty hook that subclasses
 * override. Equality and hashing use only the title and description, so two instances built from
 * the same text are interchangeable in hashed collections and Equals checks.
 */
using UnityEngine;

public class rcBaseNotification
{
    protected string title;
    protected string desc;
    protected rcChallengeManager.IconType icon;
    protected rcNotificationDisplay displayManager;
    protected float upTime;
    protected float duration;
    public bool DisplayTick;
    public bool isCancelled;
    
    public rcBaseNotification()
    {
        title = string.Empty;
        desc = string.Empty;
        icon = rcChallengeManager.IconType.NONE;
        displayManager = null;
        upTime = 0.0f;
        duration = 4.0f;
    }

    /// <summary>
    /// An empty key skips the lookup and leaves an empty string. A looked-up string that contains
    /// "missing" in any letter case is replaced by the raw title key, so the key is shown instead
    /// of the looked-up text.
    /// </summary>
    public rcBaseNotification(string titleKey, string descKey, float time = 4.0f)
    {
        title = (titleKey.Length > 0) ? rcStringMgr.GetString(titleKey) : string.Empty;
        if (title.ToLower().Contains("missing"))
        {
            title = titleKey;
        }

        desc = (descKey.Length > 0) ? rcStringMgr.GetString(descKey) : string.Empty;
        if (desc.ToLower().Contains("missing"))
        {
            desc = titleKey;
        }

        icon = rcChallengeManager.IconType.NONE;
        displayManager = null;
        duration = time;
        upTime = 0.0f;
    }

    public string Title { get { return title; } set { title = value; } }
    public string Description {  get { return desc; } set { desc = value; } }
    public rcChallengeManager.IconType Icon { get { return icon; } set { icon = value; } }
    public rcNotificationDisplay DisplayManager { get { return displayManager; } set { displayManager = value; } }
    public float UpTime { get { return upTime; } set { upTime = value; } }
    public float Duration { get { return duration; } set { duration = value; } }

    public virtual void PerformLogic()
    { }

    /// <summary>
    /// Sums the two strings' hash codes, so any two notifications that Equals calls equal also hash
    /// equally.
    /// </summary>
    public override int GetHashCode() { return title.GetHashCode() + desc.GetHashCode(); }
    public override bool Equals(object y)
    {
        var a = y as rcBaseNotification;
        
        if (a == null) 
        { 
            return false; 
        }
                
        return Title == a.Title && Description == a.Description; 
    }
    
    public bool Equals(rcBaseNotification y)
    {  
        if (y == null) 
        { 
            return false; 
        }
                
        return Title == y.Title && Description == y.Description; 
    }
}
