/*
 * Bridges BinaryFormatter's custom serialization to the shared player settings. The settings write
 * and read their own values through SaveProfileUtil and LoadProfileUtil, after a version number.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable()]
public class ProfileData : ISerializable 
{
  /// <summary>
  /// Static so that the deserialization constructor can compare against the version set by the last
  /// normal constructor.
  /// </summary>
  static int g_profileVersion = 1;

  bool m_dataCorrupt = false;

  public ProfileData(int profileVersion, ProfileManager profileManager)
  {
    g_profileVersion = profileVersion;
  }
		
  public ProfileData (SerializationInfo info, StreamingContext ctxt)
  {
    int savedVersion = -1;
    try {
      savedVersion = (int) info.GetValue("ProfileVersion", typeof(int));
    }
    catch (Exception) {}

    LoadProfileUtil util = new LoadProfileUtil(info);
    rcObjectMgr.playerSettings.OnLoadProfileData(util);

    // A missing or unreadable version stays -1 and counts as a mismatch, so the settings are fixed
    // up and flagged for rewriting.
    if (savedVersion != g_profileVersion) {
      rcObjectMgr.playerSettings.OnFixupProfileData(util);
      m_dataCorrupt = true;
    }
  }
    
  public void GetObjectData (SerializationInfo info, StreamingContext ctxt)
  {
    info.AddValue("ProfileVersion", g_profileVersion);

    SaveProfileUtil util = new SaveProfileUtil(info);
    rcObjectMgr.playerSettings.OnSaveProfileData(util);
  }

  public bool IsDataCorrupt()
  {
    return m_dataCorrupt;
  }
}
