/*
 * Tests start-up and profile persistence. The first test runs the player twice in separate
 * processes over the same data and OBB folders, so the second run starts from what the first run
 * left on disk. The other two tests save and load the profile in-process. The last one truncates
 * the saved file and checks that instantiating GameData gives a fresh profile that can then be
 * loaded.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class SystemJobsTests
{
	// the start runs in its own process, as the player does: rcObjectMgr's start-up runs once a process
	static string RunPlayer(string data, string obb)
	{
		// Launches the assembly holding Player under dotnet, with 150 and the two folders as
		// arguments. Only standard output is redirected, so it is read to the end before
		// WaitForExit, and a nonzero exit code fails the test.
		var p = Process.Start(new ProcessStartInfo("dotnet", new[] { typeof(Player).Assembly.Location, "150", "--data", data, "--obb", obb }) { RedirectStandardOutput = true });
		string output = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		Assert.Equal(0, p.ExitCode);
		return output;
	}

	[Fact]
	public void A1_A2_TheStartPassesTheOBBCheckAndQueuesTheFirstLevel()
	{
		string data = Path.Combine(Scene.DataFolder, "player"), obb = Path.Combine(Scene.DataFolder, "player-obb");
		string first = RunPlayer(data, obb);

		Assert.Contains("Fetching OBB", first);
		Assert.Contains("Unity Version: 4.2.2f1", first);
		Assert.Contains("Quality Setting: name = Beautiful", first);
		Assert.Contains("No profile file found", first);
		Assert.True(File.Exists(Path.Combine(data, "Profile1.sav")));
		Assert.Contains("Loading level: EndlessRunnerMain_Baked", first);
		Assert.Contains("loading screen shown", first);

		// The second run uses the same folders, so the OBB fetch and the missing-profile message
		// must both be absent.
		string second = RunPlayer(data, obb);
		Assert.DoesNotContain("Fetching OBB", second);
		Assert.DoesNotContain("No profile file found", second);
		Assert.Contains("PlayerSettings.LastBootTime: ", second);
	}

	[Fact]
	public void A4_TheProfileIsSavedAndLoadedBack()
	{
		PlayerSettings settings = Scene.Profile();
		settings.TotalSnowflakeCount = 1234;
		ProfileManager.Instance().Save();
		// Cleared so that only the Load below can bring 1234 back; without this the assert would
		// pass even if Load read nothing.
		settings.TotalSnowflakeCount = 0;

		ProfileManager.Instance().Load();

		Assert.Equal(1234, settings.TotalSnowflakeCount);
	}

	[Fact]
	public void A4_AProfileCutShortIsReplacedByAFreshOneAtTheStart()
	{
		Scene.Profile().TotalSnowflakeCount = 1234;
		ProfileManager.Instance().Save();
		string file = Path.Combine(Scene.DataFolder, "Profile1.sav");
		byte[] cut = File.ReadAllBytes(file)[..100]; // as a save cut short leaves it

		Scene.Reset();
		File.WriteAllBytes(file, cut);
		UnityEngine.Object.Instantiate(Resources.Load("SystemPrefabs/GameData"));
		Host.Frame();

		Assert.Equal(0, rcObjectMgr.playerSettings.TotalSnowflakeCount);
		Assert.True(ProfileManager.Instance().Load());
		Scene.NoExceptions();
	}
}
