// The host's part of the start: stands in for the Unity player, which would load the boot scene and the
// system prefabs from assets. It builds them in code, with only the fields the game reads at start-up.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Player
{
	public const string BootScene = "Boot";

	// usage: Player [frames] [--data DIR] [--obb DIR]; also GAME_DATA_DIR and GAME_OBB_DIR
	public static int Main(string[] args)
	{
		int frames = 200;
		string data = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		string obb = Environment.GetEnvironmentVariable("GAME_OBB_DIR");
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else if (args[i] == "--obb" && i + 1 < args.Length) obb = args[++i];
			else frames = int.Parse(args[i]);
		}
		string local = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WinterRunner");
		Start(string.IsNullOrEmpty(data) ? Path.Combine(local, "data") : data, string.IsNullOrEmpty(obb) ? Path.Combine(local, "obb") : obb);
		Host.RunFrames(frames);
		rcGameDaemon daemon = Object.FindObjectOfType(typeof(rcGameDaemon)) as rcGameDaemon;
		Console.WriteLine("Player: ran " + frames + " frames in " + Application.loadedLevelName + (daemon != null && daemon.loadingScreen.activeSelf ? ", loading screen shown" : ""));
		return 0;
	}

	// registers the system prefabs and the two scenes, then loads the boot scene
	public static void Start(string dataFolder, string obbFolder)
	{
		Directory.CreateDirectory(dataFolder);
		Host.PersistentDataPath = dataFolder;
		GooglePlayDownloader.ExpansionFolder = obbFolder;
		RegisterSystemPrefabs();
		Host.SetScene(BootScene, () => new GameObject("OBBDownloader").AddComponent<rcOBBDownloader>());
		Host.SetScene("_Main_Scene", () =>
		{
			Object.Instantiate(Resources.Load("SystemPrefabs/GameDaemon")).name = "GameDaemon";
			Object.Instantiate(Resources.Load("SystemPrefabs/GameData")).name = "GameData";
		});
		Application.LoadLevel(BootScene);
	}

	public static void RegisterSystemPrefabs()
	{
		GameObject daemonPrefab = Host.Prefab("GameDaemon");
		rcGameDaemon daemon = daemonPrefab.AddComponent<rcGameDaemon>();
		daemon.FirstLevel = "EndlessRunnerMain";
		daemon.loadingScreen = Host.Prefab("LoadingScreen", daemonPrefab);
		daemon.loadingIcon = Host.Prefab("LoadingIcon", daemon.loadingScreen);
		daemon.DebugMenuIcon = new Texture2D(16, 16);
		daemon.DebugMenuItems = new string[0];
		Host.RegisterResource("SystemPrefabs/GameDaemon", daemonPrefab);

		Register("GameData").AddComponent<ProfileManager>();

		rcIAPManager iap = Register("IAPManager").AddComponent<rcIAPManager>();
		iap.buySnowflakesInfo = new rcIAPManager.rcBuySnowflakeInfo[0];
		iap.doubleSnowflakesInfo = new rcIAPManager.rcBuySnowflakeInfo();
		iap.unlimitedSnowflakesInfo = new rcIAPManager.rcBuySnowflakeInfo();

		Register("GameServicesManager").AddComponent<rcGameServicesManager>();
		Register("AchievementManager").AddComponent<rcAchievementManager>().achievementDetails = AchievementDetails();
		Register("SnowmanFacebookManager").AddComponent<rcFacebookManager>();
	}

	// the achievements' inspector list: one entry a type, its target the count in its name (else 1), its id the type's name
	static List<rcAchievementManager.AchievementDetails> AchievementDetails()
	{
		var list = new List<rcAchievementManager.AchievementDetails>();
		foreach (rcAchievementManager.AchievementType type in Enum.GetValues(typeof(rcAchievementManager.AchievementType)))
		{
			if (type == rcAchievementManager.AchievementType.NONE) continue;
			string name = type.ToString();
			var number = System.Text.RegularExpressions.Regex.Match(name, "[0-9]+");
			var details = new rcAchievementManager.AchievementDetails();
			details.achievementType = type;
			details.displayTitle = name;
			details.displayDescription = name;
			details.target = number.Success ? int.Parse(number.Value) : 1;
			details.gameServicesID = new rcAchievementManager.AchievementDetails.AchievementGameServicesID();
			details.gameServicesID.idGooglePlay = name;
			list.Add(details);
		}
		return list;
	}

	static GameObject Register(string name)
	{
		GameObject prefab = Host.Prefab(name);
		Host.RegisterResource("SystemPrefabs/" + name, prefab);
		return prefab;
	}
}
