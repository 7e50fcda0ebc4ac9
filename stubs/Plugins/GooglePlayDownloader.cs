// Stand-in for the Google Play OBB downloader plugin (GooglePlayDownloader): expansion files live in a folder the host sets.
using System;
using System.IO;

public static class GooglePlayDownloader
{
	/// <summary>Host hook: the folder that holds the expansion (.obb) files.</summary>
	public static string ExpansionFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Android", "obb");

	public static string GetExpansionFilePath()
	{
		Directory.CreateDirectory(ExpansionFolder);
		return ExpansionFolder;
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		return FindOBB(expansionFilePath, "main.*.obb");
	}

	public static string GetPatchOBBPath(string expansionFilePath)
	{
		return FindOBB(expansionFilePath, "patch.*.obb");
	}

	static string FindOBB(string folder, string pattern)
	{
		string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, pattern) : new string[0];
		Array.Sort(files, StringComparer.Ordinal);
		return files.Length > 0 ? files[files.Length - 1] : null;
	}

	// stands in for the download: the main expansion file appears (empty)
	public static void FetchOBB()
	{
		Directory.CreateDirectory(ExpansionFolder);
		File.AppendAllText(Path.Combine(ExpansionFolder, "main.1.obb"), "");
	}
}
