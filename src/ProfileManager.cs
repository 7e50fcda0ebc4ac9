/*
 * Persistent singleton that saves and loads the player profile as one binary file, with
 * ProfileData carrying the settings. Awake must run before Init, which attaches game data and then
 * loads the file, or creates it from reset defaults. Unreadable files are replaced with defaults,
 * and version mismatches are rewritten after loading. The profile is also saved on pause and on
 * quit.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class ProfileManager : MonoBehaviour 
{
  const int versionNumber = 1;

  static string profileFilename = "Profile1.sav";
  static ProfileManager instance;

  bool profileExists;

  PlayerSettings playerSettings = new PlayerSettings();

  public static ProfileManager Instance()
  {
    return instance;
  }

  void Awake()
  {
    rcLogger.Log("Calling ProfileManager::Awake", rcLogger.LogFilters.all);

    instance = this;
    DontDestroyOnLoad (gameObject);

    rcObjectMgr.playerSettings = playerSettings;

    // Turns the bare file name into a full path in the persistent data folder.
    profileFilename = System.IO.Path.Combine(Application.persistentDataPath, profileFilename);

    profileExists = File.Exists(profileFilename);
  }

  public void Init(BaseGameData gameData)
  {
    rcObjectMgr.playerSettings.gameData = gameData;

    LoadOrCreateProfile();
  }

  private void LoadOrCreateProfile()
  {
    if (profileExists) {
      Load();
    }
    else { 
      rcLogger.LogWarning("No profile file found: Creating new one", rcLogger.LogFilters.all);

      // With no file present, Load saves these defaults and so creates the file.
      Reset();
      Load();
    }
  }

  #region Public Functions

  public void DebugMenu_Save_Game()
  {
    Save();
  }

  public void Save()
  {
    ProfileData data = new ProfileData(versionNumber, this);

    // FileMode.Create overwrites any existing file.
    Stream s = File.Open(profileFilename, FileMode.Create);

    BinaryFormatter serializer = new BinaryFormatter();

    serializer.Binder = new VersionDeserializationBinder();

    serializer.Serialize(s, data);
    s.Close();

    profileExists = true;
  }

  public bool Load()
  {
    if( File.Exists(profileFilename) ){
      // Built only so that the static profile version is set before deserialization compares
      // against it.
      ProfileData data = new ProfileData(versionNumber, this);

      Stream s = File.Open(profileFilename, FileMode.Open);

      BinaryFormatter serializer = new BinaryFormatter();
      serializer.Binder = new VersionDeserializationBinder();

      try {
        data = (ProfileData) serializer.Deserialize(s);
      }
      catch (System.Exception) {
        s.Close();
        rcLogger.LogWarning("Profile file unreadable: Creating new one", rcLogger.LogFilters.all);
        // An unreadable file falls back to defaults and is overwritten.
        Reset();
        Save();
        return true;
      }
      s.Close();

      if (data.IsDataCorrupt()) {
        rcLogger.Log("Profile data mismatch detected - updating to new version!", rcLogger.LogFilters.all);
        // Rewrites the file in the current version using the fixed-up settings.
        Delete(); 
        Save();
      }
    }
    else
      Save();

    return true;
  }

  public void Delete()
  {
    if (profileExists) {
      File.Delete(profileFilename);
      profileExists = false;
    }
  }

  public void Reset()
  {
    playerSettings.OnResetProfileData();
  }

#endregion

  /// <summary>
  /// Delete clears profileExists, so the reload resets to defaults and writes a new file.
  /// </summary>
  public void DebugMenu_Reset_Profile()
  {
    Delete ();
    LoadOrCreateProfile();
    Save();
  }

  public void DebugMenu_Profile_Save()
  {
    Save();
  }

  void OnApplicationPause(bool pause)
  {
    if (pause) {
      Save();
    }
  }  

  void OnApplicationQuit()
  {
    Save();
  }  
}
