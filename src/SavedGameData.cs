/*
 * Adds a boot time string to the saved profile: saving writes the current local time under
 * LastBootTime, loading reads it into lastBootTime with an empty default, and reset clears it.
 */
using System;
using UnityEngine;

public class SavedGameData : BaseGameData
{
    public string lastBootTime;

    #region GameData
    public override void OnSaveProfileData(SaveProfileUtil profile)
    {
        base.OnSaveProfileData(profile);
        // Writes the time of saving, not the lastBootTime field.
        profile.AddValue("LastBootTime", System.DateTime.Now.ToString());

    }

    public override void OnLoadProfileData(LoadProfileUtil profile)
    {
        base.OnLoadProfileData(profile);

        lastBootTime = profile.GetValue("LastBootTime", string.Empty);
        rcLogger.Log("PlayerSettings.LastBootTime: " + lastBootTime, rcLogger.LogFilters.all);

        
    }

    public override void OnFixupProfileData(LoadProfileUtil profile)
    {
        base.OnFixupProfileData(profile);
    }

    public override void OnResetProfileData()
    {
        base.OnResetProfileData();

        lastBootTime = string.Empty;

    }
	#endregion
}
